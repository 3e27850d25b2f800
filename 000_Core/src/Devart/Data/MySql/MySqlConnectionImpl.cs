using System;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The opening of a MySQL physical connection (the rest of the class stands in 095's
  /// MySqlConnectionImpl.cs, whose constructor calls Initialize and then reads Session): the
  /// managed protocol session (ProtocolSession) is made for the options' charset and Unicode
  /// setting and connects over TCP/IP, with TLS, an SSH tunnel, a proxy or an HTTP tunnel as the
  /// options say.
  /// </summary>
  internal partial class MySqlConnectionImpl
  {
    private void Initialize(MySqlConnection connection, string userId, string password, string host, string database, int port, int connectionTimeout, MySqlProtocol protocol, bool compress, bool embedded)
    {
      SetOwner(connection);
      if (embedded)
        throw new NotSupportedException(ErrorMessages.GetString("EmbeddedServerNotSupported"));

      ProtocolSession protocolSession = new ProtocolSession(ConnectionOptions.GetCharacterSet(), ConnectionOptions.GetUnicode());
      protocolSession.SetTransport(TransportType.a);
      protocolSession.SetCompressed(compress);
      protocolSession.SetTimeout(connectionTimeout);
      protocolSession.SetUserName(userId);
      protocolSession.Connect(host, userId, password, database, port, null, 0, GetSshOptions(), GetSslSettings(), GetProxyInfo(), default(global::Devart.Common.ConnectionOptions), GetHttpTunnelOptions(), 0);
      session = protocolSession;
    }
  }
}
