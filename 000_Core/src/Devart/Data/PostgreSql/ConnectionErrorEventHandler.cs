namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a connection's Error event (a server error on that connection).</summary>
  internal delegate void ConnectionErrorEventHandler(object sender, PgSqlErrorEventArgs2 e);
}
