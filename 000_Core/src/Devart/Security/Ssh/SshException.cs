using System;

namespace Devart.Security.Ssh
{
  /// <summary>
  /// An SSH failure (an algorithm the tunnel does not know, a refused session), with the packet it came with where
  /// there is one. Its other copy stands in 101's SshUtils.cs, which is left out with the SSH packet layer.
  /// </summary>
  internal class SshException : Exception
  {
    internal readonly byte[] data;

    public SshException(string message, byte[] data)
      : base(message)
    {
      this.data = data;
    }

    public SshException(string message)
      : base(message)
    {
    }
  }
}
