namespace Devart.Security.SSL
{
  /// <summary>How an SSL session checks the server's certificate.</summary>
  internal enum CertificateVerification
  {
    a,
    b
  }
}
