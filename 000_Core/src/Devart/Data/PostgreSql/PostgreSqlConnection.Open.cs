using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The session's first step, which Connect takes before it asks the server anything: the protocol handler of the
  /// connection string's protocol (2.0, else 3.0) opens the socket (through the SSH tunnel, TLS or proxy the options
  /// name), sends the startup packet and signs in.
  /// </summary>
  internal sealed partial class PostgreSqlConnection
  {
    private void OpenServerConnection()
    {
      PgSqlConnectionOptions options = Options;
      serverConnection = options.Protocol() == ProtocolVersion.Ver20 ? (ProtocolHandler)new Protocol20(this) : new ProtocolV3Handler(this);
      serverConnection.Open(options.Host(), options.Port(), options.ConnectionTimeout(), options.Database(), options.UserId(), options.Password(),
        options.IntegratedSecurity(), GetSslOptions(), GetTunnel(), GetProxy(), 0, false);
    }
  }
}
