using System;
using System.Globalization;
using System.Text;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL macaddr (6 bytes) or macaddr8 (8 bytes) value, written by the server as
  /// "08:00:2b:01:02:03".
  /// </summary>
  [Serializable]
  internal struct PgSqlMacAddress
  {
    public static readonly PgSqlMacAddress Null = new PgSqlMacAddress { isNull = true };
    internal static readonly PgSqlMacAddress c = Null;

    private byte[] bytes;
    private bool isNull;

    public PgSqlMacAddress(byte[] bytes)
    {
      if (bytes == null)
        throw new ArgumentNullException("bytes");
      if (bytes.Length != 6 && bytes.Length != 8)
        throw new ArgumentException("A MAC address has 6 or 8 bytes.", "bytes");
      this.bytes = (byte[])bytes.Clone();
      isNull = false;
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public byte[] GetBytes()
    {
      return bytes == null ? new byte[0] : (byte[])bytes.Clone();
    }

    /// <summary>Reads the hex digits of the address, whatever separates them (":", "-", "." or none).</summary>
    public static PgSqlMacAddress Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      StringBuilder digits = new StringBuilder();
      foreach (char ch in value.Trim())
        if (Uri.IsHexDigit(ch))
          digits.Append(ch);
        else if (ch != ':' && ch != '-' && ch != '.')
          throw new FormatException("Wrong format value: " + value);
      if (digits.Length != 12 && digits.Length != 16)
        throw new FormatException("Wrong format value: " + value);
      byte[] result = new byte[digits.Length / 2];
      for (int i = 0; i < result.Length; i++)
        result[i] = byte.Parse(digits.ToString(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
      return new PgSqlMacAddress(result);
    }

    public override string ToString()
    {
      if (isNull)
        return string.Empty;
      StringBuilder text = new StringBuilder();
      foreach (byte b in bytes)
        text.Append(text.Length == 0 ? "" : ":").Append(b.ToString("x2", CultureInfo.InvariantCulture));
      return text.ToString();
    }

    public override bool Equals(object obj)
    {
      return obj is PgSqlMacAddress && ToString() == obj.ToString() && ((PgSqlMacAddress)obj).isNull == isNull;
    }

    public override int GetHashCode()
    {
      return ToString().GetHashCode();
    }
  }
}
