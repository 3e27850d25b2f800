namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a dependency's change of a table it watches.</summary>
  internal delegate void PgSqlTableChangedEventHandler(object sender, PgSqlTableChangedEventArgs e);
}
