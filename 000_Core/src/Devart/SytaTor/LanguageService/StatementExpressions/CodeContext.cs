namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// The place of a statement that a text is parsed for (IDbLanguageService.GetExpression): a whole statement
  /// (Unknown), an item of one of its lists, or a condition.
  /// </summary>
  public enum CodeContext
  {
    Unknown,
    SelectList,
    FromList,
    JoinList,
    WhereList,
    GroupList,
    HavingList,
    OrderList,
    SubLink,
    IsIsNotOperator
  }
}
