using System;
using System.Data;

namespace Devart.Data
{
  /// <summary>
  /// The typed IDataRecord accessors of the record readers (080 RecordReaderBase.cs holds the
  /// schema, ordinals and lifetime half). Each reader overrides the accessors it serves
  /// (RowReaderBase, JsonDataReader, BatchReader, CachedDataReader, ...); an accessor a reader
  /// does not serve is not supported, as in the sibling version of this class (085's
  /// RecordReaderBase).
  /// </summary>
  abstract partial class RecordReaderBase
  {
    public virtual bool GetBoolean(int i)
    {
      throw new NotSupportedException();
    }

    public virtual byte GetByte(int i)
    {
      throw new NotSupportedException();
    }

    public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public virtual char GetChar(int i)
    {
      throw new NotSupportedException();
    }

    public virtual long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      throw new NotSupportedException();
    }

    public IDataReader GetData(int i)
    {
      throw new NotSupportedException();
    }

    public virtual DateTime GetDateTime(int i)
    {
      throw new NotSupportedException();
    }

    public virtual decimal GetDecimal(int i)
    {
      throw new NotSupportedException();
    }

    public virtual double GetDouble(int i)
    {
      throw new NotSupportedException();
    }

    public virtual float GetFloat(int i)
    {
      throw new NotSupportedException();
    }

    public virtual Guid GetGuid(int i)
    {
      throw new NotSupportedException();
    }

    public virtual short GetInt16(int i)
    {
      throw new NotSupportedException();
    }

    public virtual int GetInt32(int i)
    {
      throw new NotSupportedException();
    }

    public virtual long GetInt64(int i)
    {
      throw new NotSupportedException();
    }

    public virtual string GetString(int i)
    {
      throw new NotSupportedException();
    }

    public virtual object GetValue(int i)
    {
      throw new NotSupportedException();
    }

    public virtual bool IsDBNull(int i)
    {
      throw new NotSupportedException();
    }
  }
}
