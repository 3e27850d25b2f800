namespace VelneNo.Editor
{
  /// <summary>The page layout under the names the gutter and the marker hit test read it by.</summary>
  internal partial class PrintPreviewPageList
  {
    public LayoutMode GetLayoutMode()
    {
      return LayoutMode();
    }

    public int GetPageCount()
    {
      return PageCount();
    }

    /// <summary>The first page (the one a layout without further pages shows).</summary>
    public PageItem GetDefaultPage()
    {
      return FirstPage();
    }

    public PageItem GetPageAt(int x, int y)
    {
      return GetPageAtCoordinates(x, y);
    }
  }
}
