using System;
using System.Data.SqlTypes;

namespace Devart.Data.MySql
{
  /// <summary>A value of a BLOB column or parameter, or null.</summary>
  internal struct MySqlBlob : INullable
  {
    public static readonly MySqlBlob Null = new MySqlBlob(null);

    private readonly byte[] value;

    public MySqlBlob(byte[] value)
    {
      this.value = value;
    }

    public bool IsNull
    {
      get { return value == null; }
    }

    public byte[] Value
    {
      get
      {
        if (value == null)
          throw new SqlNullValueException();
        return value;
      }
    }

    /// <summary>The value's bytes (the buffer itself).</summary>
    public byte[] d()
    {
      return value;
    }

    public byte[] ByteBuffer
    {
      get { return value; }
    }

    public long Length
    {
      get { return value == null ? 0 : value.Length; }
    }

    public override string ToString()
    {
      return value == null ? "Null" : BitConverter.ToString(value);
    }
  }
}
