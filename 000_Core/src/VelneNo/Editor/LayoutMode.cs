namespace VelneNo.Editor
{
  /// <summary>
  /// How the editor lays out its view (normal, split, page layout).
  /// </summary>
  public enum LayoutMode
  {
    a = 0,
    b = 1,
    c = 2,
    Normal = a,
    PageLayout = c,
    Split = c
  }
}
