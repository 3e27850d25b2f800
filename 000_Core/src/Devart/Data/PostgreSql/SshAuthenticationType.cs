namespace Devart.Data.PostgreSql
{
  /// <summary>How the SSH tunnel of a connection signs in.</summary>
  internal enum SshAuthenticationType
  {
    Password,
    PublicKey,
    KeyboardInteractive
  }
}
