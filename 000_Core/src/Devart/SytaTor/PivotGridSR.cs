namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the pivot grid that no built resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class PivotGridSR
  {
    public static string PivotGridCaption
    {
      get { return "PivotGridCaption"; }
    }

    public static string PivotGridItem
    {
      get { return "PivotGridItem"; }
    }

    public static string PivotGridItemDescription
    {
      get { return "PivotGridItemDescription"; }
    }
  }
}
