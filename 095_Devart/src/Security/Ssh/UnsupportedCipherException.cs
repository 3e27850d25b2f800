/*
 * Reports an unsupported cipher, optionally holding a related byte payload.
 */
using System;

namespace Devart.Security.Ssh
{
  internal class UnsupportedCipherException : Exception
  {
    private byte[] payload;

    public UnsupportedCipherException(string message, byte[] payload)
      : base(message)
    {
      this.payload = payload;
    }

    public UnsupportedCipherException(string message)
      : base(message)
    {
    }
  }
}
