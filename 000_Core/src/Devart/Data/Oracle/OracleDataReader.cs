using System;
using System.Collections.Generic;
using System.Data;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's public reader, which no file holds; written from 097's callers (OracleQueue:
  /// cmd.ExecuteReader(), Read, GetString; LazyDataReader and OracleScript take it) on 000_Core's
  /// DataReaderBase: the rows of one result, fetched by its command, read forward by ordinal or name.
  /// </summary>
  internal partial class OracleDataReader : Devart.Common.DataReaderBase
  {
    private readonly string[] names;
    private readonly Type[] types;
    private readonly IList<object[]> rows;
    private readonly int recordsAffected;
    private int position = -1;

    internal OracleDataReader(CommandBehavior behavior, string[] names, Type[] types, IList<object[]> rows, int recordsAffected)
      : base(behavior)
    {
      this.names = names;
      this.types = types;
      this.rows = rows;
      this.recordsAffected = recordsAffected;
    }

    public override int FieldCount
    {
      get { return names.Length; }
    }

    public override bool HasRows
    {
      get { return rows.Count != 0; }
    }

    public override int RecordsAffected
    {
      get { return recordsAffected; }
    }

    public override bool Read()
    {
      base.Read();
      if (position < rows.Count)
        position++;
      return position < rows.Count;
    }

    public override void Close()
    {
      closed = true;
    }

    protected override bool HasRecord()
    {
      return position >= 0 && position < rows.Count;
    }

    public override bool IsEndOfData()
    {
      return position >= rows.Count;
    }

    public override string GetName(int ordinal)
    {
      return names[ordinal];
    }

    public override Type GetFieldType(int ordinal)
    {
      return types[ordinal];
    }

    public override string GetDataTypeName(int ordinal)
    {
      return types[ordinal].Name;
    }

    public override object GetValue(int ordinal)
    {
      CheckNotClosed("GetValue");
      CheckHasRow();
      return rows[position][ordinal] ?? DBNull.Value;
    }

    public override int GetValues(object[] values)
    {
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++)
        values[i] = GetValue(i);
      return count;
    }

    public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
    public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
    public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
    public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
    public override DateTimeOffset GetDateTimeOffset(int ordinal) { return (DateTimeOffset)GetValue(ordinal); }
    public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
    public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
    public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
    public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }
    public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
    public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
    public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
    public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal)); }

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
    {
      byte[] data = (byte[])GetValue(ordinal);
      if (buffer == null)
        return data.Length;
      int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
      Array.Copy(data, dataOffset, buffer, bufferOffset, count);
      return count;
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
    {
      string data = GetString(ordinal);
      if (buffer == null)
        return data.Length;
      int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
      data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
      return count;
    }
  }
}
