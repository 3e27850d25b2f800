using System;
using System.Data.SqlTypes;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// A value of a BINARY or VARBINARY column or parameter, or null; as text it is read in the
  /// encoding it came with.
  /// </summary>
  internal struct MySqlBinary : INullable
  {
    public static readonly MySqlBinary Null = new MySqlBinary((byte[])null);

    private readonly byte[] value;
    private readonly Encoding encoding;

    public MySqlBinary(byte[] value)
    {
      this.value = value;
      encoding = Encoding.Default;
    }

    /// <summary>The bytes of a text in the default encoding.</summary>
    public MySqlBinary(string text)
      : this(text == null ? null : Encoding.Default.GetBytes(text))
    {
    }

    public MySqlBinary(byte[] buffer, int offset, int length, Encoding encoding)
    {
      value = new byte[length];
      Array.Copy(buffer, offset, value, 0, length);
      this.encoding = encoding ?? Encoding.Default;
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

    public byte[] b()
    {
      return Value;
    }

    public byte[] GetBytes() { return Value; }

    public long Length
    {
      get { return value == null ? 0 : value.Length; }
    }

    public override string ToString()
    {
      return value == null ? "Null" : (encoding ?? Encoding.Default).GetString(value);
    }
  }
}
