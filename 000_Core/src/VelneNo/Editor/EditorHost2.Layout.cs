using System;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// The control's layout as the display lines, the selection and the scroll manager read it:
  /// the page layout, the scroll state, the outline host, word wrap, text measuring and the
  /// text-to-client mapping. The control is also the surface its parts repaint (PaintSurface).
  /// </summary>
  internal partial class EditorHost2 : PaintSurface
  {
    private PrintPreviewPageList pages;
    private bool wrapAtMargin;

    /// <summary>The page layout (pages are shown when its mode is LayoutMode.c).</summary>
    public LayoutModel apj()
    {
      if (pages == null)
        pages = new PrintPreviewPageList(this);
      return pages;
    }

    /// <summary>The scroll state (offsets and scroll bars).</summary>
    public IItemOwner apx()
    {
      return scrolling;
    }

    /// <summary>The outline and undo host of the control.</summary>
    public EditorHost apt()
    {
      return layout;
    }

    /// <summary>The source's lines.</summary>
    public ITextBuffer ao4()
    {
      return GetBuffer();
    }

    /// <summary>Whether lines are wrapped.</summary>
    public bool al1()
    {
      return IsWordWrapEnabled();
    }

    public void al2(bool value)
    {
      SetWordWrap(value);
    }

    /// <summary>Whether wrapped lines break at the ruler's right margin rather than the window's edge.</summary>
    public bool al3()
    {
      return wrapAtMargin;
    }

    public void al4(bool value)
    {
      if (wrapAtMargin != value)
      {
        wrapAtMargin = value;
        Invalidate();
      }
    }

    /// <summary>The line delimiter put between lines of copied text.</summary>
    public string al8()
    {
      return GetBuffer().q5();
    }

    /// <summary>Whether the text may not be changed (paste is refused).</summary>
    public bool adi()
    {
      return document.GetReadOnlyMode();
    }

    /// <summary>Whether the text may not be changed (a new line is refused).</summary>
    public bool ado()
    {
      return document.GetReadOnlyMode();
    }

    /// <summary>The client point of a text position (column, line), after the scroll offsets.</summary>
    public Point aof(int column, int line)
    {
      Canvas canvas = apd();
      Rectangle bounds = GetTextBounds();
      int x = bounds.Left + (column - ((IItemOwner)scrolling).a0g()) * Math.Max(canvas.aj(), 1);
      int y = bounds.Top + (line - ((IItemOwner)scrolling).a0e()) * Math.Max(canvas.ak(), 1);
      return new Point(x, y);
    }

    /// <summary>
    /// Measures styled text from a position (length -1: to its end) against a width: the chars
    /// that fit come back in count, the width they take is returned. The styles draw in the
    /// control's font, so they share its metrics.
    /// </summary>
    public int up(string text, short[] styles, int start, int length, int width, out int count, bool exact)
    {
      if (length < 0)
        length = Math.Max(text.Length - start, 0);
      return apd().MeasureText(text, start, length, width, out count, exact);
    }

    /// <summary>The width of styled text from a position (length -1: to its end).</summary>
    public int us(string text, short[] styles, int start, int length)
    {
      if (length < 0)
        length = Math.Max(text.Length - start, 0);
      return apd().MeasureText(text, start, length);
    }
  }
}
