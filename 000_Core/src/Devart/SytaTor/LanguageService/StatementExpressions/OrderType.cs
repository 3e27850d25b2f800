namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The sort order of an item of an ORDER BY list.</summary>
  public enum OrderType
  {
    None,
    Asc,
    Desc
  }
}
