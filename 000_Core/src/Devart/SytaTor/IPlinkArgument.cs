using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The settings of an SSH tunnel that plink opens: the SSH server and its user, the local port the tunnel listens on and the server it forwards to.
  /// </summary>
  public interface IPlinkArgument
  {
    string PlinkExePath { get; }

    string User { get; }

    string Port { get; }

    string LocalPort { get; }

    string Host { get; }

    string SshHost { get; }

    string PuttyPort { get; }

    string Password { get; }

    string PpkPath { get; }

    int TimeoutSec { get; }
  }
}
