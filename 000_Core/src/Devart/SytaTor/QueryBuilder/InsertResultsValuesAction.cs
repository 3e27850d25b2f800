using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The INSERT ... SELECT page's action: the target column (by its validated name) that a select item's value goes
  /// into. Written from InsertResultsEditor, which makes it with the column, the value's text and the builder. Like the
  /// builder's other DML kinds it is not written yet (the parser reads no DML, so no such statement reaches the page):
  /// Do raises NotSupportedException.
  /// </summary>
  public class InsertResultsValuesAction : Action<string>
  {
    public InsertResultsValuesAction(string columnName, string value, QueryBuilderControl queryBuilder)
      : base(ActionType.InsertClause_AddValue, columnName, value, queryBuilder)
    {
    }
  }
}
