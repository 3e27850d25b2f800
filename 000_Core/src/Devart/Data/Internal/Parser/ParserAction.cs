namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// Semantic action that the generated SQL grammar asks its action handler to perform; the
  /// arguments go along as an object array.
  /// </summary>
  internal enum ParserAction
  {
    EnterRule,
    LeaveRule,
    BeginStatement,
    EndStatement,
    BeginScope,
    CreateNode,
    CreateExpression,
    CreateClause,
    CreateClauseNode,
    CreateParenthesized,
    CreateAlias,
    AddClause,
    AddClauseNode
  }
}
