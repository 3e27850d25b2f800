using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// A text editor has painted its text: the editor, the control that painted (the editor's
  /// edit control or one of its split panes), the graphics it painted with, so that a listener
  /// may draw over the text, and the rectangle painted (empty when the whole control was).
  /// </summary>
  public class TextPaintEventArgs : EventArgs
  {
    private readonly ITextEditor editor;
    private readonly object source;
    private readonly Graphics graphics;
    private readonly Rectangle clipRectangle;

    public TextPaintEventArgs(ITextEditor editor, object source, Graphics graphics, Rectangle clipRectangle)
    {
      this.editor = editor;
      this.source = source;
      this.graphics = graphics;
      this.clipRectangle = clipRectangle;
    }

    public ITextEditor Editor
    {
      get { return editor; }
    }

    public object Source
    {
      get { return source; }
    }

    public Graphics Graphics
    {
      get { return graphics; }
    }

    public Rectangle ClipRectangle
    {
      get { return clipRectangle; }
    }
  }
}
