using System;
using System.Data.SqlTypes;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// A text value of a CHAR, VARCHAR or TEXT column or parameter, or null. Its bytes are made in
  /// the encoding set last (the connection's, before it is written into a statement or a LOAD
  /// DATA stream).
  /// </summary>
  internal struct MySqlString : INullable, IComparable
  {
    public static readonly MySqlString Null = new MySqlString(null);

    private readonly string value;
    private Encoding encoding;
    private byte[] bytes;

    public MySqlString(string value)
      : this(value, Encoding.Default)
    {
    }

    public MySqlString(string value, Encoding encoding)
    {
      this.value = value;
      this.encoding = encoding ?? Encoding.Default;
      bytes = null;
    }

    public bool IsNull
    {
      get { return value == null; }
    }

    public string Value
    {
      get
      {
        if (value == null)
          throw new SqlNullValueException();
        return value;
      }
    }

    /// <summary>Sets the encoding of the value's bytes.</summary>
    public void a(Encoding encoding)
    {
      SetEncoding(encoding);
    }

    public void SetEncoding(Encoding encoding)
    {
      if (encoding != null && !encoding.Equals(this.encoding))
      {
        this.encoding = encoding;
        bytes = null;
      }
    }

    /// <summary>The value's bytes in its encoding.</summary>
    public byte[] d()
    {
      return ByteBuffer;
    }

    public byte[] ByteBuffer
    {
      get
      {
        if (bytes == null && value != null)
          bytes = (encoding ?? Encoding.Default).GetBytes(value);
        return bytes;
      }
    }

    /// <summary>The number of the value's bytes.</summary>
    public long Length
    {
      get { return value == null ? 0 : ByteBuffer.Length; }
    }

    public int CompareTo(object obj)
    {
      string other = obj is MySqlString ? ((MySqlString)obj).value : obj as string;
      return string.CompareOrdinal(value, other);
    }

    public override string ToString()
    {
      return value ?? "Null";
    }
  }
}
