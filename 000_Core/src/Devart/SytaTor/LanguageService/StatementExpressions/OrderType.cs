namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The sort order of an item of an ORDER BY list (the designer's sort commands name them Ascending and
  /// Descending too).</summary>
  public enum OrderType
  {
    None,
    Asc,
    Desc,
    Ascending = Asc,
    Descending = Desc
  }
}
