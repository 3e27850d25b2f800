using System;

namespace Devart.Security.Ssh
{
  /// <summary>How an SSH client signs in to its server (by password, by public key, or by keyboard-interactive answers); FallBackHMAC is the tunnel's default.</summary>
  internal enum HostKeyVerification
  {
    Password,
    PublicKey,
    KeyboardInteractive,
    FallBackHMAC
  }
}
