/*
 * Reads rows supplied as a list of dictionaries from field name to value, fetched once from the
 * provider with the stored parameters on first use. NextResult moves a row index forward. The
 * getters look up the current field by name in the current row, replace picklist values with their
 * option names, and convert the result with Convert. GetValue chooses the typed getter from the
 * field's DbType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devart.Data
{
  internal class DictionaryDataReader : RecordReaderBase
  {
    #region Fields

    private ax provider;
    private IParameterCollection parameters;
    private bool exhausted;
    /// <summary>
    /// Stays null until the first access to IsClosed or NextResult, then holds the single fetched
    /// list for the reader's lifetime.
    /// </summary>
    List<Dictionary<String, System.Object>> rows;
    /// <summary>
    /// Starts at -1 so the first NextResult moves to row 0. Reading a field before that call
    /// indexes the list at -1 and throws.
    /// </summary>
    private int rowIndex;
    #endregion
    #region Constructors

    internal DictionaryDataReader(ax dataProvider, ColumnInfoCollection metadata, IParameterCollection procparams)
      : base(metadata, 0)
    {
      provider = dataProvider;
      parameters = procparams;
      rowIndex = -1;
    }

    #endregion
    #region Dispose/Finalize

    protected override void DisposeCore(bool disposing)
    {
      base.DisposeCore(disposing);
    }

    #endregion
    #region Methods

    public override bool HasRows
    {
      get { return exhausted; }
    }

    public override bool IsClosed
    {
      get
      {
        if (rows == null)
          rows = (List<Dictionary<String, System.Object>>)provider.bna(parameters);
        return rows.Count > 0;
      }
    }

    public override bool NextResult()
    {
      if (exhausted)
        return false;

      if (rows == null)
        rows = (List<Dictionary<String, System.Object>>)provider.bna(parameters);
      
      // Example with two rows: the calls return true, true and then false. After that, exhausted
      // short-circuits further calls without moving the index.
      rowIndex++;
      if (rowIndex >= rows.Count)
      {
        exhausted = true;
        return false;
      }

      return true;
    }

    #endregion
    #region IDataRecord methods

    public override bool GetBoolean(int i)
    {
      return Convert.ToBoolean(GetMappedValue(i));
    }

    public override DateTime GetDateTime(int i)
    {
      return Convert.ToDateTime(GetMappedValue(i));
    }

    public override byte GetByte(int i)
    {
      return Convert.ToByte(GetMappedValue(i));
    }

    /// <summary>
    /// Rows hold whole values, so partial byte and char reads throw NotSupportedException.
    /// </summary>
    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override char GetChar(int i)
    {
      return Convert.ToChar(GetMappedValue(i));
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override decimal GetDecimal(int i)
    {
      return Convert.ToDecimal(GetMappedValue(i));
    }

    public override double GetDouble(int i)
    {
      return Convert.ToDouble(GetMappedValue(i));
    }

    public override float GetFloat(int i)
    {
      return Convert.ToSingle(GetMappedValue(i));
    }

    public override Guid GetGuid(int i)
    {
      // The value's string form is parsed. A missing or null value becomes an empty string, and
      // Guid's constructor throws FormatException on it.
      return new Guid(Convert.ToString(GetMappedValue(i)));
    }

    public override short GetInt16(int i)
    {
      return Convert.ToInt16(GetMappedValue(i));
    }

    public override int GetInt32(int i)
    {
      return Convert.ToInt32(GetMappedValue(i));
    }

    public override long GetInt64(int i)
    {
      return Convert.ToInt64(GetMappedValue(i));
    }

    public override string GetString(int i)
    {
      return Convert.ToString(GetMappedValue(i));
    }

    public override object GetValue(int i)
    {
      FieldDefinition cf = GetFields()[i];
      // Picklist mapping happens first, so String fields return the option name. DbTypes not
      // listed here return the mapped value unconverted.
      switch (cf.DbType)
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
          return GetMappedValue(i);
      }
    }

    /// <summary>
    /// Looks up a picklist option by Name, then by Value, both case-insensitively. A value that
    /// matches neither is returned as stored. A null or missing value is returned as null.
    /// </summary>
    private object GetMappedValue(int index)
    {
      FieldDefinition cf = GetFields()[index];
      object value;
      // A missing key leaves value null, which is then returned as null.
      rows[rowIndex].TryGetValue(GetFields()[index].Name, out value);

      if (value == null || cf.EnumValues == null || cf.EnumValues.Length == 0)
        return value;

      // Names are tried before values. Example: for an option with Name "Open" and Value "1", a
      // stored "1" returns "Open" and a stored "open" also returns "Open".
      EnumOption jt = cf.EnumValues.FirstOrDefault(i => string.Equals(i.Name, value.ToString(), StringComparison.InvariantCultureIgnoreCase)) ??
        cf.EnumValues.FirstOrDefault(i => string.Equals(i.Value, value.ToString(), StringComparison.InvariantCultureIgnoreCase));

      if (jt != null)
        return jt.Name;

      return value;
    }

    public override bool IsDBNull(int i)
    {
      object val;
      // A missing key, a null and DBNull.Value all count as null.
      if (!rows[rowIndex].TryGetValue(GetFields()[i].Name, out val))
        return true;

      if (val != null && val != DBNull.Value)
        return false;

      return true;
    }
    #endregion
  }
}
