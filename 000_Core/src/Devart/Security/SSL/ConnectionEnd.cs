namespace Devart.Security.SSL
{
  /// <summary>Which end of the connection an SSL session's options are for (a: plain, c: the client's SSL end).</summary>
  internal enum ConnectionEnd
  {
    a,
    c
  }
}
