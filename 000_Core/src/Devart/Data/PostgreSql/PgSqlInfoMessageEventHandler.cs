namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a connection's InfoMessage event (a notice the server sent).</summary>
  internal delegate void PgSqlInfoMessageEventHandler(object sender, PgSqlInfoMessageEventArgs e);
}
