namespace Devart.Data.PostgreSql
{
  /// <summary>Handles an adapter's row update after it ran.</summary>
  internal delegate void PgSqlRowUpdatedEventHandler2(object sender, PgSqlRowUpdatedEventArgs2 e);
}
