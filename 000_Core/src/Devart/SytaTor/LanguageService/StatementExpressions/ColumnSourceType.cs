namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>Where a column that a statement offers comes from (the kinds that 004's editors name).</summary>
  public enum ColumnSourceType
  {
    Unknown,
    Asterisk
  }
}
