namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>Called for each subquery that SelectStatement.FindSubQueries meets; true stops the search.</summary>
  public delegate bool SubQueryEnumerator(SelectStatement currentStatement, int transitionOffset);
}
