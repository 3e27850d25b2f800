namespace Devart.Security.SSL
{
  /// <summary>The TLS alert an SSL error reports.</summary>
  internal enum AlertDescription
  {
    UnexpectedMessage = 10,
    CertificateUnknown = 46,
    ProtocolVersion = 70,
    InternalError = 80
  }
}
