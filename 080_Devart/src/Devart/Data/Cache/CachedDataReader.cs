/*
 * Wraps an open DbDataReader as a RecordReaderBase and forwards every typed getter for column i
 * straight to the wrapped reader's current row. NextResult moves the wrapped reader forward one
 * row with Read and records whether the rows have run out, and HasRows reports that recorded flag.
 * Disposal closes the wrapped reader, drops the reference and then runs the base disposal.
 */
using System;
using System.Data.Common;

namespace Devart.Data.Cache
{
  internal class CachedDataReader : RecordReaderBase
  {
    private bool endOfData;
    private DbDataReader reader;

    /// <summary>
    /// A negative RecordsAffected, such as -1, reaches the base as 0, while 5 stays 5. The reader
    /// must be non-null, because RecordsAffected is read before the field is assigned.
    /// </summary>
    internal CachedDataReader(DbDataReader reader, ColumnInfoCollection columns)
      : base(columns, reader.RecordsAffected <= 0 ? 0 : reader.RecordsAffected)
    {
      this.reader = reader;
    }

    protected override void DisposeCore(bool disposing)
    {
      // The null check and the reset together mean repeated disposal closes the wrapped reader
      // only once; the base disposal runs on every call.
      if (reader != null)
      {
        reader.Close();
        reader = null;
      }
      base.DisposeCore(disposing);
    }

    /// <summary>
    /// IsClosed returns the wrapped reader's HasRows (false once it is released), and HasRows
    /// returns endOfData.
    /// </summary>
    public override bool IsClosed
    {
      get { return reader != null && reader.HasRows; }
    }

    public override bool HasRows
    {
      get { return endOfData; }
    }

    public override bool NextResult()
    {
      // endOfData starts false and turns true on the first Read that finds no row, so HasRows
      // reports false until the rows are exhausted.
      endOfData = !reader.Read();
      return !endOfData;
    }

    public override bool GetBoolean(int i)
    {
      return reader.GetBoolean(i);
    }

    public override byte GetByte(int i)
    {
      return reader.GetByte(i);
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      return reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
    }

    public override char GetChar(int i)
    {
      return reader.GetChar(i);
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      return reader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
    }

    public override DateTime GetDateTime(int i)
    {
      return reader.GetDateTime(i);
    }

    public override decimal GetDecimal(int i)
    {
      return reader.GetDecimal(i);
    }

    public override double GetDouble(int i)
    {
      return reader.GetDouble(i);
    }

    public override float GetFloat(int i)
    {
      return reader.GetFloat(i);
    }

    public override Guid GetGuid(int i)
    {
      return reader.GetGuid(i);
    }

    public override short GetInt16(int i)
    {
      return reader.GetInt16(i);
    }

    public override int GetInt32(int i)
    {
      return reader.GetInt32(i);
    }

    public override long GetInt64(int i)
    {
      return reader.GetInt64(i);
    }

    public override string GetString(int i)
    {
      return reader.GetString(i);
    }

    public override object GetValue(int i)
    {
      return reader.GetValue(i);
    }

    public override bool IsDBNull(int i)
    {
      return reader.IsDBNull(i);
    }
  }
}
