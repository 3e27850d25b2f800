namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>The theme of a subquery (a query-based source) on the query diagram (no file held it; DiagramThemeApplier registers it by source type).</summary>
  internal class QueryBasedTheme : SimpleTableTheme
  {
  }
}
