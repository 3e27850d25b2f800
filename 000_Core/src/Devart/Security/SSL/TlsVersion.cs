namespace Devart.Security.SSL
{
  /// <summary>The TLS version an SSL session asks for (the connection tries b, then a or c).</summary>
  internal enum TlsVersion
  {
    a,
    b,
    c
  }
}
