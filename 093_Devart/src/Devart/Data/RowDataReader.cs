/*
 * Exposes the rows rendered from a ParameterRowSet as a forward-only data reader, using a schema
 * of ColumnInfo entries. NextResult moves between rows: the first call renders the row set against
 * the given parameters, and each later call moves to the next row until the end. The typed getters
 * read the current row's value by column name through GetRawValue, which maps enum values to their
 * names, and then convert it with Convert. GetValue chooses a getter from the column's DbType.
 * Callers such as DateRangeReader call NextResult once and then read column 0.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace Devart.Data
{
  internal class RowDataReader : RecordReaderBase
  {
    internal RowDataReader(ParameterRowSet dt, ColumnInfoCollection props, IParameterCollection addInfo) : base(props, 0)
    {
      this.rowSet = dt;
      this.parameters = addInfo;
      // An index of -1 marks that rows have not been rendered yet; NextResult renders them at that
      // point.
      this.index = -1;
    }
    private ParameterRowSet rowSet;
    private IParameterCollection parameters;
    private bool finished;
    private List<Dictionary<string, object>> rows;
    private int index;

    protected override void DisposeCore(bool disposing)
    {
      base.DisposeCore(disposing);
    }

    public override bool HasRows
    { get {
      return this.finished;
    } }

    public override bool IsClosed
    { get {
      return !this.finished;
    } }

    /// <summary>
    /// With two rows: the first call renders them and sets index 0, returning true; the second sets
    /// index 1, returning true; the third reaches 2 &gt;= 2, sets finished and returns false. Every
    /// call after that returns false at once, and an empty row set returns false on the first call.
    /// </summary>
    public override bool NextResult()
    {
      if (this.finished)
        return false;

      // Rendering happens only once, so parameter values are read at the time of the first call.
      if (this.index < 0)
        this.rows = (List<Dictionary<string, object>>)this.rowSet.Render(this.parameters);

      this.index++;

      if (this.index >= this.rows.Count)
      {
        this.finished = true;
        return false;
      }
      else
        return true;
    }

    public override bool GetBoolean(int i)
    {
      return Convert.ToBoolean(this.GetRawValue(i));
    }

    public override DateTime GetDateTime(int i)
    {
      return Convert.ToDateTime(this.GetRawValue(i));
    }

    public override byte GetByte(int i)
    {
      return Convert.ToByte(this.GetRawValue(i));
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override char GetChar(int i)
    {
      return Convert.ToChar(this.GetRawValue(i));
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public override decimal GetDecimal(int i)
    {
      return Convert.ToDecimal(this.GetRawValue(i));
    }

    public override double GetDouble(int i)
    {
      return Convert.ToDouble(this.GetRawValue(i));
    }

    public override float GetFloat(int i)
    {
      return Convert.ToSingle(this.GetRawValue(i));
    }

    /// <summary>
    /// The value is parsed from its string form, and the Guid constructor throws FormatException if
    /// that string is not a valid GUID.
    /// </summary>
    public override Guid GetGuid(int i)
    {
      return new Guid(Convert.ToString(this.GetRawValue(i)));
    }

    public override short GetInt16(int i)
    {
      return Convert.ToInt16(this.GetRawValue(i));
    }

    public override int GetInt32(int i)
    {
      return Convert.ToInt32(this.GetRawValue(i));
    }

    public override long GetInt64(int i)
    {
      return Convert.ToInt64(this.GetRawValue(i));
    }

    public override string GetString(int i)
    {
      return Convert.ToString(this.GetRawValue(i));
    }

    /// <summary>
    /// Date, DateTime and Time are all read through GetDateTime; any DbType not listed returns the
    /// raw value without conversion.
    /// </summary>
    public override Object GetValue(int i)
    {
      ColumnInfo prop = this.Schema[i];
      switch (prop.DbType)
      {
        case DbType.String:
          return this.GetString(i);
        case DbType.Guid:
          return this.GetGuid(i);
        case DbType.Boolean:
          return this.GetBoolean(i);
        case DbType.Int16:
          return this.GetInt16(i);
        case DbType.Int32:
          return this.GetInt32(i);
        case DbType.Int64:
          return this.GetInt64(i);
        case DbType.Double:
          return this.GetDouble(i);
        case DbType.Decimal:
          return this.GetDecimal(i);
        case DbType.Single:
          return this.GetFloat(i);
        case DbType.Date:
        case DbType.DateTime:
        case DbType.Time:
          return this.GetDateTime(i);
        default:
          return this.GetRawValue(i);
      }
    }

    /// <summary>
    /// The row dictionary's indexer throws KeyNotFoundException when the column name is missing.
    /// Enum matching tries Name first, then Value, ignoring case. For example, with EnumValues
    /// {Name "Open", Value "1"}, a raw 1 matches on Value and returns "Open"; a value that matches
    /// neither is returned unchanged.
    /// </summary>
    private object GetRawValue(int ordinal)
    {
      ColumnInfo prop = this.Schema[ordinal];
      object val = this.rows[this.index][this.Schema[ordinal].Name];

      if (prop.EnumValues == null || prop.EnumValues.Length == 0)
        return val;

      EnumValueInfo eval = prop.EnumValues.FirstOrDefault(ev => string.Equals(ev.Name, val.ToString(), StringComparison.InvariantCultureIgnoreCase)) ??
               prop.EnumValues.FirstOrDefault(ev => string.Equals(ev.Value, val.ToString(), StringComparison.InvariantCultureIgnoreCase));
      if (eval != null)
        return eval.Name;

      return val;
    }

    /// <summary>
    /// A missing key, null and DBNull.Value all count as null. The reader must be on a row, meaning
    /// NextResult has returned true.
    /// </summary>
    public override bool IsDBNull(int i)
    {
      object val;
      if (!this.rows[this.index].TryGetValue(this.Schema[i].Name, out val))
        return true;
      if (val == null)
        return true;
      return val == DBNull.Value;
    }
  }
}
