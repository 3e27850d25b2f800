namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Separator rows are set apart from the Default data rows.
  /// </summary>
  public enum RowType
  {
    Default,
    Separator,
  }
}
