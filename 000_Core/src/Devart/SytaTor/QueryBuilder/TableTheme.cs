namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>The theme of a table on the query diagram (no file held it; DiagramThemeApplier registers it by source type).</summary>
  internal class TableTheme : SimpleTableTheme
  {
  }
}
