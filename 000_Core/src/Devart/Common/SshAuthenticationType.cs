namespace Devart.Common
{
  /// <summary>How a connection's SSH tunnel signs in.</summary>
  internal enum SshAuthenticationType
  {
    Password,
    PublicKey,
    KeyboardInteractive
  }
}
