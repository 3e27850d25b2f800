namespace Devart.Data.PostgreSql
{
  /// <summary>Handles an adapter's row update before it runs.</summary>
  internal delegate void PgSqlRowUpdatedEventHandler(object sender, PgSqlRowUpdatedEventArgs e);
}
