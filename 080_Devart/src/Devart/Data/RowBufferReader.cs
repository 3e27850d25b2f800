/*
 * Reads the rows a RowBuffer builds from a parameter collection as a forward-only data reader.
 * NextResult or IsClosed asks the buffer for rows on first use; NextResult then moves _index from
 * -1 through the list, and the getters look fields up in the current row by the schema column
 * name, convert them with Convert and map enum values to their names.
 */
namespace Devart.Data
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;

  internal class RowBufferReader : RecordReaderBase
  {
    RowBuffer _parentReader;
    IParameterCollection _parameters;
    bool _closed;
    List<Dictionary<string, object>> _rows;
    /// <summary>
    /// Starts at -1 so the first NextResult lands on row 0.
    /// </summary>
    int _index;

    internal RowBufferReader(RowBuffer parentReader, ColumnInfoCollection reader, IParameterCollection parameters)
      : base(reader, 0)
    {
      _parentReader = parentReader;
      _parameters = parameters;
      _index = -1;
    }

    protected override void DisposeCore(bool disposing)
    {
      base.DisposeCore(disposing);
    }

    public override bool HasRows
    {
      // HasRows and IsClosed return the inverse of the usual meaning: HasRows becomes true only
      // once the rows are used up, and IsClosed tells whether the result has rows.
      get { return _closed; }
    }

    public override bool IsClosed
    {
      get
      {
        // Whichever of this property and NextResult runs first fetches the rows.
        if (_rows == null)
          _rows = (List<Dictionary<string, object>>)_parentReader.GetValue(_parameters);
        return _rows.Count > 0;
      }
    }

    public override bool NextResult()
    {
      // Once the rows are used up the reader stays finished on later calls.
      if (_closed) return false;
      // Rows are built from the current parameters only once, so later parameter changes are not
      // seen by this reader.
      if (_rows == null)
        _rows = (List<Dictionary<string, object>>)_parentReader.GetValue(_parameters);

      _index++;
      if (_index >= _rows.Count)
      {
        _closed = true;
        return false;
      }
      return true;
    }

    public override bool GetBoolean(int i)
    {
      // Getters go through Convert, so a missing or null field gives a default: false, 0 for
      // numbers, an empty string from GetString, DateTime.MinValue from GetDateTime.
      return Convert.ToBoolean(GetRawValue(i));
    }

    public override DateTime GetDateTime(int i)
    {
      return Convert.ToDateTime(GetRawValue(i));
    }

    public override byte GetByte(int i)
    {
      return Convert.ToByte(GetRawValue(i));
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override char GetChar(int i)
    {
      return Convert.ToChar(GetRawValue(i));
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override decimal GetDecimal(int i)
    {
      return Convert.ToDecimal(GetRawValue(i));
    }

    public override double GetDouble(int i)
    {
      return Convert.ToDouble(GetRawValue(i));
    }

    public override float GetFloat(int i)
    {
      return Convert.ToSingle(GetRawValue(i));
    }

    public override Guid GetGuid(int i)
    {
      return new Guid(Convert.ToString(GetRawValue(i)));
    }

    public override short GetInt16(int i)
    {
      return Convert.ToInt16(GetRawValue(i));
    }

    public override int GetInt32(int i)
    {
      return Convert.ToInt32(GetRawValue(i));
    }

    public override long GetInt64(int i)
    {
      return Convert.ToInt64(GetRawValue(i));
    }

    public override string GetString(int i)
    {
      return Convert.ToString(GetRawValue(i));
    }

    public override object GetValue(int i)
    {
      // The column's DbType picks the getter, so the CLR type returned follows the schema rather
      // than the stored object's type.
      ColumnInfo column = Schema[i];
      switch (column.DbType)
      {
        case DbType.String:
          return GetString(i);
        case DbType.Guid:
          return GetGuid(i);
        case DbType.Boolean:
          return GetBoolean(i);
        case DbType.Int16:
          return GetInt16(i);
        case DbType.Int32:
          return GetInt32(i);
        case DbType.Int64:
          return GetInt64(i);
        case DbType.Double:
          return GetDouble(i);
        case DbType.Decimal:
          return GetDecimal(i);
        case DbType.Single:
          return GetFloat(i);
        case DbType.Date:
        case DbType.DateTime:
        case DbType.Time:
          return GetDateTime(i);
        default:
          return GetRawValue(i);
      }
    }

    private object GetRawValue(int i)
    {
      ColumnInfo prop = Schema[i];
      // A field that the current row lacks is read as null, as IsDBNull reports it.
      object value;
      _rows[_index].TryGetValue(Schema[i].Name, out value);
      if (value == null || prop.EnumValues == null || prop.EnumValues.Length == 0)
        return value;

      // An enum column maps a raw value to a declared name, matching its text case-insensitively
      // first against names, then against values: with an entry named "Active" whose value is "1",
      // both 1 and "active" read as "Active". Unmatched values return unchanged.
      EnumValueInfo v = prop.EnumValues.FirstOrDefault(q => string.Equals(q.Name, value.ToString(), StringComparison.InvariantCultureIgnoreCase));
      if (v == null)
        v = prop.EnumValues.FirstOrDefault(q => string.Equals(q.Value, value.ToString(), StringComparison.InvariantCultureIgnoreCase));
      if (v != null)
        return v.Name;
      return value;
    }

    public override bool IsDBNull(int i)
    {
      object value;
      // A stored null and DBNull.Value also count as null.
      if (!_rows[_index].TryGetValue(Schema[i].Name, out value))
        return true;
      else if (value == null)
        return true;
      else
        return value == DBNull.Value;
    }
  }
}
