namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>The theme of a view on the query diagram (no file held it; DiagramThemeApplier registers it by source type).</summary>
  internal class ViewTheme : SimpleTableTheme
  {
  }
}
