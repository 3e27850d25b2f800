using System;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Common
{
  /// <summary>Decides whether the server's certificate is accepted on a TLS connection.</summary>
  internal delegate bool ConnectionParameters(X509Certificate certificate, X509Chain chain);
}
