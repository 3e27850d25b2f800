namespace VelneNo.Editor
{
  /// <summary>The page list as the editor's layout model (LayoutModel's short names).</summary>
  internal partial class PrintPreviewPageList : LayoutModel
  {
    public LayoutMode ayd()
    {
      return LayoutMode();
    }

    public void aye(LayoutMode mode)
    {
      SetLayoutMode(mode);
    }

    public int ayn()
    {
      return PageWidth();
    }

    public int ayo()
    {
      return TotalHeight();
    }

    public PageItem axz(int x, int y)
    {
      return GetPageAtCoordinates(x, y);
    }
  }
}
