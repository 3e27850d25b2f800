using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Which rulers the page layout shows (PrintPreviewPageList.VisibleBars): the horizontal bar
  /// over the pages, the vertical bar beside them, both or none.
  /// </summary>
  [Flags]
  internal enum RulerBars
  {
    None = 0,
    Horizontal = 1,
    Vertical = 2
  }
}
