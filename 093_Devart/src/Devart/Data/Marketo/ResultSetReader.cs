/*
 * Feeds rows of values into a copy of a parameter collection. SetRows supplies the row source, and
 * each IsReadOnly call moves to the next row and writes its values into the named parameters,
 * mapped by column position.
 */
using System.Collections.Generic;

using Devart.Data;

namespace Devart.Data.Marketo
{
  internal class ResultSetReader : ParameterCollection, IReadOnlyParameterCollection
  {
    private IEnumerator<object[]> rows;
    private Dictionary<int, string> parameterNames;
    private int rowIndex;

    internal ResultSetReader(IParameterCollection parameters, Dictionary<int, string> parameterNames)
    {
      rowIndex = 0;
      this.parameterNames = parameterNames;
      // The incoming parameters are copied into this collection, so the name lookups in IsReadOnly
      // find them here.
      SqlTypeMapper.CopyParameters(parameters, this);
    }

    /// <summary>
    /// Replaces any earlier source and restarts the row count. The enumerator is created here, so
    /// enumeration begins on the first IsReadOnly call.
    /// </summary>
    public void SetRows(IEnumerable<object[]> source)
    {
      rowIndex = 0;
      rows = source.GetEnumerator();
    }

    /// <summary>
    /// Returns true after loading a row, and false once the source is exhausted, leaving the
    /// parameters with the last row's values.
    /// </summary>
    public bool IsReadOnly()
    {
      if (rows.MoveNext())
      {
        object[] values = rows.Current;
        // Only positions listed in parameterNames are assigned. Other parameters keep their
        // previous values. SetRows must be called before IsReadOnly.
        for (int i = 0; i < values.Length; i++)
          if (parameterNames.ContainsKey(i))
            this[parameterNames[i]].Value = values[i];
        rowIndex++;
        return true;
      }
      return false;
    }
  }
}
