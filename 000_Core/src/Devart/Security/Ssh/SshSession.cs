using System;
using Devart.Common;

namespace Devart.Security.Ssh
{
  /// <summary>
  /// Stand-in for a session of the SSH client library (the SSH transport, key exchange, ciphers and sign-in), which
  /// no file of the tree holds and no served package gives on net48: a tunnel's session is counted by its users as the
  /// tunnel's pool expects, and opening it refuses with NotSupportedException, so a connection with SSH options fails
  /// at its start with that message.
  /// </summary>
  internal sealed class SshSession
  {
    public const int DefaultPort = 22;

    private int refCount;

    public SshSession(ConnectionSettings settings)
    {
      Host = settings.Host;
      Port = settings.Port;
      Username = settings.Username;
      throw new NotSupportedException(string.Format("SSH tunnels are not available: no SSH client to connect to {0}:{1}.", settings.Host, settings.Port));
    }

    public string Host { get; private set; }
    public int Port { get; private set; }
    public string Username { get; private set; }

    public int RefCount
    {
      get { return refCount; }
    }

    public SshSession AddRef()
    {
      System.Threading.Interlocked.Increment(ref refCount);
      return this;
    }

    public void Release()
    {
      System.Threading.Interlocked.Decrement(ref refCount);
    }

    public SshChannelStream Connect(string remoteHost, int remotePort)
    {
      throw new NotSupportedException("SSH tunnels are not available.");
    }
  }
}
