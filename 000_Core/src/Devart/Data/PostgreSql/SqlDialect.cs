namespace Devart.Data.PostgreSql
{
  /// <summary>The SQL dialect a SELECT statement is parsed in: the common one, PostgreSQL's, or PostgreSQL's without its dollar quoting (h).</summary>
  internal enum SqlDialect
  {
    Basic,
    PostgreSql,
    h
  }
}
