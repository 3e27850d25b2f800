namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a connection's SchemaNotice event (the tables and columns a statement changed).</summary>
  internal delegate void NoticeEventHandler(object sender, PgSqlSchemaEventArgs e);
}
