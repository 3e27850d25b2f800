using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The diagram's Wrap to Subquery command: the FROM item (one table chosen on the diagram, or the subquery that holds
  /// the statement; null for the whole statement) put into a subquery of its own. Written from StatementControl, which
  /// makes it with the statement, the item and the builder. The wrap is not written yet: like the builder's other
  /// unwritten kinds, Do raises NotSupportedException.
  /// </summary>
  public class WrapStatementAction : Action<FromListItem>
  {
    public WrapStatementAction(SelectStatement statement, FromListItem item, QueryBuilderControl queryBuilder)
      : base(ActionType.WrapExpression, statement, item, queryBuilder)
    {
    }
  }
}
