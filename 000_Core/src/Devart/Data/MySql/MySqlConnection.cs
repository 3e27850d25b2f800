namespace Devart.Data.MySql
{
  /// <summary>
  /// What the statement preparer reads of a MySQL connection (the rest of the class stands in
  /// 095's MySqlConnection.cs): its protocol session (aj), whose k() and l() say whether 16-byte
  /// binary and 36-character columns are GUIDs, and what its server knows of date-time values
  /// (bc; null while the connection is closed).
  /// </summary>
  internal partial class MySqlConnection
  {
    internal MySqlConnectionBase aj()
    {
      return GetProtocolHandler();
    }

    internal object bc()
    {
      MySqlConnectionImpl session = GetInnerConnection() as MySqlConnectionImpl;
      return session == null ? null : new ServerDateTimeSupport(session.ServerVersionNumber);
    }
  }
}
