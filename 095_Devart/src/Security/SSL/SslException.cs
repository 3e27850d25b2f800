/*
 * An SSL failure that keeps the SslContext it arose in, available through GetContext.
 */
using System;
using System.Security.Cryptography;
using System.Security.Policy;

using Devart.Common;
using System.Net.Sockets;

namespace Devart.Security.SSL
{
  internal class SslException : ProviderException
  {
    private SslContext context;

    /// <summary>
    /// Passes null as the inner exception.
    /// </summary>
    public SslException(SslContext argument, string message)
      : this(null, argument, message)
    {
    }

    public SslException(Exception innerException, SslContext argument, string message)
      : base(message, innerException)
    {
      this.context = argument;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public SslContext GetContext()
    {
      return context;
    }
  }
}
