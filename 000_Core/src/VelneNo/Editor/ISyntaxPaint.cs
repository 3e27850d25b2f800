using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>The edit control's painter (edit.SyntaxPaint): paints the window and calls CustomDraw handlers.</summary>
  internal interface ISyntaxPaint
  {
    event CustomDrawEventHandler CustomDraw;

    /// <summary>
    /// Paints the edit's view into <paramref name="painter"/>'s surface (begun with BeginPaint):
    /// <paramref name="rect"/> of the view, shifted by <paramref name="origin"/> and scaled.
    /// </summary>
    void PaintWindow(IPainter painter, int startLine, Rectangle rect, Point origin, float scaleX, float scaleY, bool specialPaint, bool printing);
  }
}
