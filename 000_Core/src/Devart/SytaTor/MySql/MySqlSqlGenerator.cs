using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// MySQL's writer of the query builder's statements (004's SqlGenerator, which the builder asks the connection's
  /// factory for as "SqlGenerator"): the formatter of MySQL's language service, the model's operators and functions.
  /// </summary>
  public class MySqlSqlGenerator : SqlGenerator
  {
    public MySqlSqlGenerator() : base(Devart.Shell.Constants.MySqlProviderId)
    {
      operators = new Operators();
      functions = new Functions();
    }
  }
}
