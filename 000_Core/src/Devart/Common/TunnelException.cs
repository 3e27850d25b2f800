using System;

namespace Devart.Common
{
  /// <summary>
  /// An error of a connection's tunnel (SSH, HTTP or proxy) while it connects: its key (a(),
  /// "ConnectoToSSHServer" when the SSH server could not be reached) and its message.
  /// </summary>
  internal class TunnelException : Exception
  {
    private readonly string key;

    public TunnelException(string key, string message)
      : base(message)
    {
      this.key = key;
    }

    public TunnelException(string key, string message, Exception innerException)
      : base(message, innerException)
    {
      this.key = key;
    }

    public string a()
    {
      return key;
    }
  }
}
