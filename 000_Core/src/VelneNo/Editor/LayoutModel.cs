namespace VelneNo.Editor
{
  /// <summary>
  /// The page layout of an editor (its PrintPreviewPageList) as the display lines, the scroll
  /// manager and the ruler read it: whether pages are shown, the pages and the layout's extent.
  /// </summary>
  internal interface LayoutModel
  {
    LayoutMode LayoutMode();

    PageItem GetNearestPage(int x, int y);

    PageItem GetPage(int index);

    /// <summary>The layout mode (LayoutMode.c shows pages).</summary>
    LayoutMode ayd();

    void aye(LayoutMode mode);

    /// <summary>The width of a page with its margins.</summary>
    int ayn();

    /// <summary>The height of all pages.</summary>
    int ayo();

    /// <summary>The page at client coordinates.</summary>
    PageItem axz(int x, int y);
  }
}
