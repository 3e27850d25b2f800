using System.Collections.Generic;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The rows of a QuickBooksLoader batch as the batch executor reads them (099 QuickBooksLoader makes it, no file
  /// holds it): the statement's parameters, and IsReadOnly moves to the next queued row and sets each parameter
  /// from the row's slot that the loader registered it under.
  /// </summary>
  internal sealed class QuickBooksLoaderObjectReader : ParameterCollection, IReadOnlyParameterCollection
  {
    private readonly Dictionary<int, string> slots;
    private IEnumerator<object[]> rows;

    internal QuickBooksLoaderObjectReader(IParameterCollection request, Dictionary<int, string> slots)
    {
      this.slots = slots;
      foreach (IParameter parameter in request)
        Add(parameter.Name, parameter.DbType);
    }

    internal void Init(Dictionary<object, object[]> batch)
    {
      rows = new List<object[]>(batch.Values).GetEnumerator();
    }

    public bool IsReadOnly()
    {
      if (!rows.MoveNext())
        return false;
      foreach (KeyValuePair<int, string> slot in slots)
        this[slot.Value].Value = rows.Current[slot.Key] == System.DBNull.Value ? null : rows.Current[slot.Key];
      return true;
    }
  }
}
