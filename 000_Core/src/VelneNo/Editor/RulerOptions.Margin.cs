namespace VelneNo.Editor
{
  /// <summary>The ruler's right margin (its column width) as the scroll manager and the selection read it when lines wrap at the margin.</summary>
  internal partial class RulerOptions
  {
    public int sn()
    {
      return GetColumnWidth();
    }
  }
}
