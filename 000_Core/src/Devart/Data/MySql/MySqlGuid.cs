using System;
using System.Data.SqlTypes;

namespace Devart.Data.MySql
{
  /// <summary>
  /// A GUID stored in a BINARY(16) column (its 16 bytes) or a CHAR(36) column (its text), or
  /// null.
  /// </summary>
  internal struct MySqlGuid : INullable
  {
    public static readonly MySqlGuid Null = new MySqlGuid();

    private readonly Guid value;
    private readonly bool hasValue;

    public MySqlGuid(Guid value)
    {
      this.value = value;
      hasValue = true;
    }

    /// <summary>The GUID of 16 bytes at offset (Guid.ToByteArray's order).</summary>
    public MySqlGuid(byte[] buffer, int offset, int length)
    {
      if (length != 16)
        throw new ArgumentException("A GUID takes 16 bytes.", "length");
      byte[] bytes = new byte[16];
      Array.Copy(buffer, offset, bytes, 0, 16);
      value = new Guid(bytes);
      hasValue = true;
    }

    /// <summary>The GUID a text gives (any form Guid parses).</summary>
    public MySqlGuid(string text)
    {
      value = new Guid(text.Trim());
      hasValue = true;
    }

    public bool IsNull
    {
      get { return !hasValue; }
    }

    public Guid Guid
    {
      get
      {
        if (!hasValue)
          throw new SqlNullValueException();
        return value;
      }
    }

    public byte[] ToByteArray()
    {
      return Guid.ToByteArray();
    }

    /// <summary>The 16 bytes of a BINARY(16) column.</summary>
    public byte[] c()
    {
      return ToByteArray();
    }

    /// <summary>The text of the GUID in a Guid.ToString format ("D" for a CHAR(36) column).</summary>
    public string b(string format)
    {
      return Guid.ToString(format);
    }

    public override string ToString()
    {
      return hasValue ? value.ToString("D") : "Null";
    }
  }
}
