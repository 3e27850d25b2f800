namespace Devart.Data.PostgreSql
{
  /// <summary>Handles an error of a dependency's listener.</summary>
  internal delegate void PgSqlErrorEventHandler(object sender, PgSqlErrorEventArgs e);
}
