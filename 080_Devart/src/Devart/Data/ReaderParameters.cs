/*
 * Turns the rows of a record reader into successive parameter sets. The constructor declares one
 * parameter per schema column. Each IsReadOnly call moves the reader on and copies the current
 * row's values into those parameters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  internal sealed class ReaderParameters : ParameterCollection, IReadOnlyParameterCollection, IParameterCollection, IEnumerable<IParameter>, IEnumerable
  {
    private IDataRecordReader reader;

    internal ReaderParameters(IDataRecordReader reader)
    {
      this.reader = reader;
      IEnumerator<ColumnInfo> enumerator = reader.Schema.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          ColumnInfo column = enumerator.Current;
          // The column alias takes precedence, so an aliased column is bound under its alias.
          this.Add(column.Alias ?? column.Name, column.DbType, (object) null);
        }
      }
      finally
      {
        if (enumerator != null)
          enumerator.Dispose();
      }
    }

    /// <summary>
    /// Returns false once the reader has nothing more, leaving the previous values in place. For a
    /// row (5, DBNull) with fields 'id' and 'name', id gets 5 and name gets null. Fields are
    /// matched by reader.GetName, and a name not declared in the constructor throws
    /// InvalidOperationException.
    /// </summary>
    public bool IsReadOnly()
    {
      if (!this.reader.NextResult())
        return false;
      for (int index = 0; index < this.reader.FieldCount; ++index)
      {
        string name = this.reader.GetName(index);
        IParameter parameter = this[name];
        object value = this.reader.IsDBNull(index) ? (object) null : this.reader.GetValue(index);
        parameter.Value = value;
      }
      return true;
    }
  }
}
