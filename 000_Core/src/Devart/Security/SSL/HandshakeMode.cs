namespace Devart.Security.SSL
{
  /// <summary>How an SSL session's handshake runs.</summary>
  internal enum HandshakeMode
  {
    a
  }
}
