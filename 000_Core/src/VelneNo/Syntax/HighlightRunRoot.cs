using System.Collections;
using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The root node the node tracker (QC's NodeTracker) keeps: Select(rect) takes out what lies in
  /// the rectangle (SyntaxNode.RemoveIntersecting), Select(x, y, dx, dy) moves what lies at or
  /// after (x, y) by the offsets (SyntaxNode.ShiftBounds).
  /// </summary>
  internal class HighlightRunRoot : SyntaxNode
  {
    public bool Select(Rectangle rectangle, IComparer comparer)
    {
      return this.RemoveIntersecting(rectangle, comparer);
    }

    public bool Select(int x, int y, int offsetX, int offsetY, IComparer comparer)
    {
      return this.ShiftBounds(x, y, offsetX, offsetY, comparer);
    }
  }
}
