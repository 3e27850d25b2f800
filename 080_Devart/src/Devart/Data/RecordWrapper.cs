/*
 * Wraps another record reader and forwards every member to it, adding only a separately stored
 * field count and disposal of the inner reader. Calls, the Closed event and both indexers all go
 * to the inner reader unchanged. The wrapper therefore behaves as the inner reader in every
 * respect but FieldCount2 and Dispose. After Dispose the inner reference is null, and any
 * forwarded member then throws NullReferenceException.
 */
using System;
using System.Data;

namespace Devart.Data
{
  internal sealed class RecordWrapper : IDataRecordReader, IDataRecord, IDisposable
  {
    private IDataRecordReader inner;
    private int fieldCount;

    /// <summary>
    /// A fieldCount of -1, the default, means no count was supplied; the value is only exposed
    /// through FieldCount2.
    /// </summary>
    internal RecordWrapper(IDataRecordReader reader, int fieldCount = -1)
    {
      this.inner = reader;
      this.fieldCount = fieldCount;
    }

    /// <summary>
    /// Disposes the inner reader once; later calls do nothing because the reference has been
    /// cleared.
    /// </summary>
    public void Dispose()
    {
      if (this.inner != null)
      {
        this.inner.Dispose();
        this.inner = (IDataRecordReader) null;
      }
    }

    /// <summary>
    /// Returns the constructor value, which can differ from FieldCount, the inner reader's own
    /// count. A wrapper built with 3 over a five-column reader reports 3 here and 5 there.
    /// </summary>
    public int FieldCount2
    {
      get
      {
        return this.fieldCount;
      }
    }

    public ColumnInfoCollection Schema
    {
      get
      {
        return this.inner.Schema;
      }
    }

    public bool HasRows
    {
      get
      {
        return this.inner.HasRows;
      }
    }

    public bool IsClosed
    {
      get
      {
        return this.inner.IsClosed;
      }
    }

    public bool NextResult()
    {
      return this.inner.NextResult();
    }

    /// <summary>
    /// Handlers are attached to the inner reader's event directly, so removing one must pass the
    /// same delegate that was added.
    /// </summary>
    public event EventHandler Closed
    {
      add
      {
        this.inner.Closed += value;
      }
      remove
      {
        this.inner.Closed -= value;
      }
    }

    public int FieldCount
    {
      get
      {
        return this.inner.FieldCount;
      }
    }

    public bool GetBoolean(int i)
    {
      return this.inner.GetBoolean(i);
    }

    public byte GetByte(int i)
    {
      return this.inner.GetByte(i);
    }

    public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      return this.inner.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
    }

    public char GetChar(int i)
    {
      return this.inner.GetChar(i);
    }

    public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      return this.inner.GetChars(i, fieldoffset, buffer, bufferoffset, length);
    }

    public IDataReader GetData(int i)
    {
      return this.inner.GetData(i);
    }

    public string GetDataTypeName(int i)
    {
      return this.inner.GetDataTypeName(i);
    }

    public DateTime GetDateTime(int i)
    {
      return this.inner.GetDateTime(i);
    }

    public Decimal GetDecimal(int i)
    {
      return this.inner.GetDecimal(i);
    }

    public double GetDouble(int i)
    {
      return this.inner.GetDouble(i);
    }

    public Type GetFieldType(int i)
    {
      return this.inner.GetFieldType(i);
    }

    public float GetFloat(int i)
    {
      return this.inner.GetFloat(i);
    }

    public Guid GetGuid(int i)
    {
      return this.inner.GetGuid(i);
    }

    public Int16 GetInt16(int i)
    {
      return this.inner.GetInt16(i);
    }

    public int GetInt32(int i)
    {
      return this.inner.GetInt32(i);
    }

    public long GetInt64(int i)
    {
      return this.inner.GetInt64(i);
    }

    public string GetName(int i)
    {
      return this.inner.GetName(i);
    }

    public int GetOrdinal(string name)
    {
      return this.inner.GetOrdinal(name);
    }

    /// <summary>
    /// The out value is whatever the inner reader assigns.
    /// </summary>
    public bool TryGetOrdinal(string name, out int ordinal)
    {
      return this.inner.TryGetOrdinal(name, out ordinal);
    }

    public string GetString(int i)
    {
      return this.inner.GetString(i);
    }

    public object GetValue(int i)
    {
      return this.inner.GetValue(i);
    }

    public int GetValues(object[] values)
    {
      return this.inner.GetValues(values);
    }

    public bool IsDBNull(int i)
    {
      return this.inner.IsDBNull(i);
    }

    /// <summary>
    /// The cast reaches the inner reader's IDataRecord indexer; the integer indexer below does the
    /// same.
    /// </summary>
    public object this[string name]
    {
      get
      {
        return ((IDataRecord) this.inner)[name];
      }
    }

    public object this[int i]
    {
      get
      {
        return ((IDataRecord) this.inner)[i];
      }
    }
  }
}
