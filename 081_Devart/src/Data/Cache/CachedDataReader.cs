/*
 * Adapts a DbDataReader to the ResultSetBase interface by forwarding each typed getter to the
 * wrapped reader with the same ordinal. It tracks end of data itself, setting a flag when ReadNext
 * finds no more rows. Releasing resources closes the wrapped reader and drops the reference to it.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Cache
{
  internal class CachedDataReader : ResultSetBase
  {
    internal CachedDataReader(DbDataReader reader, CommandContext query)
      : base(query, reader.RecordsAffected < 0 ? 0 : reader.RecordsAffected)
    {
      this.reader = reader;
    }

    protected override void ReleaseResources(bool disposing)
    {
      // The null check makes release idempotent: a second call skips Close and goes straight to
      // the base.
      if (this.reader != null)
      {
        reader.Close();

        this.reader = null;
      }
      
      base.ReleaseResources(disposing);
    }

    public override bool HasRows
    {
      get { return reader.HasRows; }
    }

    public override bool IsEndOfData
    {
      // Stays false until a ReadNext call returns false. It is not derived from HasRows, so an
      // empty result reports false until the first read.
      get { return endOfData; }
    }

    public override bool ReadNext()
    {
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

    public override Int64 GetBytes(int i, Int64 fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      return reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
    }

    public override char GetChar(int i)
    {
      return reader.GetChar(i);
    }

    public override Int64 GetChars(int i, Int64 fieldoffset, char[] buffer, int bufferoffset, int length)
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

    public override Int16 GetInt16(int i)
    {
      return reader.GetInt16(i);
    }

    public override Int32 GetInt32(int i)
    {
      return reader.GetInt32(i);
    }

    public override Int64 GetInt64(int i)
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

    private bool endOfData;
    private DbDataReader reader;
  }
}
