using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// 088's CompositeIdColumn (a line inserted into its parent): the number of the new line, one past the highest
  /// line id of the parent's lines read before the write (the service numbers a record's lines in order).
  /// </summary>
  internal partial class CompositeIdColumn
  {
    private int GetDependantLineNumber(IParameterCollection recordInfo)
    {
      _LineNumbers.Clear();
      foreach (JToken line in currentLines ?? new JArray())
        if (line["lineid"] != null)
          _LineNumbers.Add((int)line["lineid"]);
      return _LineNumbers.Count == 0 ? 1 : _LineNumbers.Max() + 1;
    }
  }
}
