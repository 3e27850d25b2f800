namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a script's statement before it runs (the handler may give a reader and the action to take).</summary>
  internal delegate void PgSqlExecuteEventHandler(object sender, PgSqlExecuteEventArgs e);
}
