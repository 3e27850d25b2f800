namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>Finds the item of a statement (a FROM item, a select item) that the expression names, or null.</summary>
  public delegate Expression FindItemHandler(SelectStatement statement, Expression expression, SelectClauseType clause);
}
