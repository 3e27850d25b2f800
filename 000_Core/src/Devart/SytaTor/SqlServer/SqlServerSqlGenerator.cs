using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// SQL Server's writer of the query builder's statements (004's SqlGenerator, which the builder asks the
  /// connection's factory for as "SqlGenerator"): the formatter of SQL Server's language service, the language's
  /// operators and functions.
  /// </summary>
  public class SqlServerSqlGenerator : SqlGenerator
  {
    public SqlServerSqlGenerator() : base(Devart.Shell.Constants.SqlProviderId)
    {
      operators = new Operators();
      functions = new Functions();
    }
  }
}
