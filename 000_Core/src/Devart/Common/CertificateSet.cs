using System;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Common
{
  /// <summary>Chooses the client certificate that a TLS connection sends to the server.</summary>
  internal delegate X509Certificate CertificateSet(X509CertificateCollection certificates);
}
