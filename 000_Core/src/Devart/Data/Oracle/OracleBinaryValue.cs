using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's RAW value as the provider hands it out, which no file holds: written from its callers
  /// (the value readers, the direct-path loader, the type converter): the bytes it was made from, or their
  /// text in hexadecimal.
  /// </summary>
  internal sealed class OracleBinaryValue
  {
    private readonly byte[] value;

    public OracleBinaryValue(byte[] value)
    {
      this.value = value;
    }

    public static OracleBinaryValue FromBytes(byte[] value)
    {
      return new OracleBinaryValue(value);
    }

    /// <summary>A RAW's text, two hexadecimal digits a byte (the type converter's).</summary>
    public static OracleBinaryValue Parse(string text)
    {
      if (text.Length % 2 != 0)
        throw new FormatException();
      byte[] bytes = new byte[text.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
        bytes[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
      return new OracleBinaryValue(bytes);
    }

    public byte[] GetValue()
    {
      return value;
    }
  }
}
