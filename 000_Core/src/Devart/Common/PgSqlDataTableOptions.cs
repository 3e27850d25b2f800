namespace Devart.Common
{
  /// <summary>
  /// The options a PostgreSQL data table keeps (PgSqlDataTable.Options); the table holds the
  /// value, and no file reads a member of it.
  /// </summary>
  internal sealed class PgSqlDataTableOptions
  {
  }
}
