using System;

namespace Devart.Security.Ssh
{
  /// <summary>
  /// Stand-in for a channel of the SSH client library, which no file of the tree holds: a channel is opened only by
  /// an SshSession, which refuses to connect (see SshSession), so no SshChannel is ever made.
  /// </summary>
  internal sealed class SshChannel
  {
    private SshChannel()
    {
    }

    public object EventHandler { get; private set; }

    public void Close()
    {
    }

    public void Send(byte[] buffer, int offset, int count)
    {
      throw new NotSupportedException("SSH channels are not available.");
    }
  }
}
