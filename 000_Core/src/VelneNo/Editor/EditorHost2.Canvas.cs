using System;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// The control's canvas: the DrawContext its parts measure with (line height, character
  /// width, text widths) and draw through, kept on the control's font.
  /// </summary>
  internal partial class EditorHost2
  {
    private DrawContext painter;
    private Font painterFont;

    public Canvas GetPainter()
    {
      if (painter == null)
        painter = new DrawContext();
      if (painterFont != Font)
      {
        painterFont = Font;
        painter.SetFont(Font);
      }
      return painter;
    }

    public Canvas apd()
    {
      return GetPainter();
    }

    public Canvas GetCanvas()
    {
      return GetPainter();
    }
  }
}
