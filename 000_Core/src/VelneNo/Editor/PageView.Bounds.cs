using System;
using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// A page's area and the lines it holds, as the gutter, the ruler and the marker hit test read
  /// them: the area is the page's client area; a page holds as many whole lines as its content
  /// area is high, after the lines of the pages before it.
  /// </summary>
  internal partial class PageView
  {
    public Rectangle GetBounds()
    {
      return ClientArea;
    }

    public Rectangle aw7()
    {
      return ClientArea;
    }

    public int GetEndLine()
    {
      int lineHeight = document != null ? Math.Max(document.Host().apd().ak(), 1) : 1;
      int linesPerPage = Math.Max(ContentArea.Height / lineHeight, 1);
      return (PageIndex + 1) * linesPerPage - 1;
    }
  }
}
