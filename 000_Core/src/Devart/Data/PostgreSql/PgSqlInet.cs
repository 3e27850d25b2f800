using System;
using System.Globalization;
using System.Net;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL inet or cidr value: a host or network address with the bits of its netmask,
  /// written by the server as "192.168.0.1/24" (the mask left out when it covers the whole address).
  /// </summary>
  [Serializable]
  internal struct PgSqlInet
  {
    public static readonly PgSqlInet Null = new PgSqlInet { isNull = true };
    public static readonly PgSqlInet Empty = Null;
    internal static readonly PgSqlInet d = Null;

    private IPAddress address;
    private byte mask;
    private bool isNull;

    public PgSqlInet(IPAddress address, byte mask)
    {
      this.address = address;
      this.mask = mask;
      isNull = false;
    }

    /// <summary>An address from its bytes (4 for IPv4, 16 for IPv6) and the bits of its netmask.</summary>
    public PgSqlInet(byte[] addressBytes, byte mask)
      : this(new IPAddress(addressBytes), mask)
    {
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public IPAddress GetAddress()
    {
      return address;
    }

    public byte GetMask()
    {
      return mask;
    }

    private byte FullMask()
    {
      return (byte)(address.GetAddressBytes().Length * 8);
    }

    public static PgSqlInet Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      string text = value.Trim();
      int slash = text.IndexOf('/');
      IPAddress address = IPAddress.Parse(slash < 0 ? text : text.Substring(0, slash));
      byte mask = slash < 0 ? (byte)(address.GetAddressBytes().Length * 8) : byte.Parse(text.Substring(slash + 1), CultureInfo.InvariantCulture);
      return new PgSqlInet(address, mask);
    }

    public override string ToString()
    {
      if (isNull)
        return string.Empty;
      return mask == FullMask() ? address.ToString() : address + "/" + mask.ToString(CultureInfo.InvariantCulture);
    }

    public override bool Equals(object obj)
    {
      return obj is PgSqlInet && (((PgSqlInet)obj).isNull ? isNull : !isNull && ((PgSqlInet)obj).address.Equals(address) && ((PgSqlInet)obj).mask == mask);
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : address.GetHashCode() ^ mask;
    }
  }
}
