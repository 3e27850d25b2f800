using System;

namespace Devart.Security
{
  /// <summary>A failure of the security layer (TLS, certificates, keys); SslException derives from it.</summary>
  internal class SecurityException : Exception
  {
    public SecurityException()
    {
    }

    public SecurityException(string message)
      : base(message)
    {
    }

    public SecurityException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
