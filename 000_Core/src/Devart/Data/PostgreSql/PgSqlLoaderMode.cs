namespace Devart.Data.PostgreSql
{
  /// <summary>The format the loader sends its rows to the server's COPY in.</summary>
  internal enum PgSqlLoaderMode
  {
    Text,
    Binary
  }
}
