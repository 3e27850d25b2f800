using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The syntax edit control: EditorHost2's parts (source, display lines, selection, gutter,
  /// ruler, scrolling) on one Windows Forms control, with the hooks those parts call back
  /// through a cast to SyntaxEditor. 077's SyntaxEdit puts the property-style API on it.
  /// </summary>
  internal partial class SyntaxEditor : EditorHost2
  {
    private bool layoutValid;

    public SyntaxEditor()
    {
      shortcuts = new ShortcutRegistry(this);
    }

    /// <summary>Recomputes the layout (gutter width, text area) and repaints.</summary>
    public void RefreshLayout()
    {
      layoutValid = false;
      UpdateLayout();
      Invalidate();
    }

    public void UpdateLayout()
    {
      layoutValid = true;
      PerformLayout();
    }

    public new void UpdateStyles()
    {
      base.UpdateStyles();
    }

    public void UpdateResizeRedraw()
    {
      if (!layoutValid)
        UpdateLayout();
      Invalidate();
    }

    public void RefreshHighlighting()
    {
      Invalidate();
    }

    public bool IsLayoutValid()
    {
      return layoutValid;
    }

    /// <summary>Scroll offsets changed: (old vertical, old horizontal) were replaced.</summary>
    public void c(int oldVertical, int oldHorizontal)
    {
      Invalidate();
    }

    /// <summary>Client point of a text position (column, line); <paramref name="wrapped"/> picks the row a wrapped position belongs to.</summary>
    public Point c(int column, int line, bool wrapped)
    {
      Rectangle text = GetTextBounds();
      int lineHeight = Math.Max(Font.Height, 1);
      return new Point(text.Left + column * GetCharWidth(), (line - GetTopLine()) * lineHeight);
    }

    /// <summary>Types a character at the caret; '\r' comes after Enter has broken the line (PerformEnterKey) and types nothing more.</summary>
    public void c(char ch)
    {
      if (ch != '\r')
        InsertTypedChar(ch);
    }

    /// <summary>Shift+Tab hook: true when something else (a snippet field) took it.</summary>
    public bool c(Point position)
    {
      return false;
    }

    /// <summary>Tab hook: true when something else (a snippet field) took it.</summary>
    public bool b(Point position)
    {
      return false;
    }

    public Point b(Point position, bool wrapped)
    {
      return c(position.X, position.Y, wrapped);
    }

    /// <summary>Region covered by a selection of <paramref name="type"/> over the text rectangle <paramref name="rect"/>.</summary>
    public Region a(SelectionType type, Rectangle rect, bool startWrapped, bool endWrapped)
    {
      Point start = c(rect.Left, rect.Top, startWrapped);
      Point end = c(rect.Right, rect.Bottom, endWrapped);
      int lineHeight = Math.Max(Font.Height, 1);
      Rectangle text = GetTextBounds();
      if (type == SelectionType.Block || start.Y == end.Y)
        return new Region(Rectangle.FromLTRB(Math.Min(start.X, end.X), start.Y, Math.Max(start.X, end.X), end.Y + lineHeight));
      Region region = new Region(Rectangle.FromLTRB(start.X, start.Y, text.Right, start.Y + lineHeight));
      region.Union(Rectangle.FromLTRB(text.Left, start.Y + lineHeight, text.Right, end.Y));
      region.Union(Rectangle.FromLTRB(text.Left, end.Y, end.X, end.Y + lineHeight));
      return region;
    }

    /// <summary>Text position under a client point; <paramref name="autoScroll"/> is set when the point lies outside the text area.</summary>
    public Point a(int x, int y, ref bool autoScroll)
    {
      Rectangle text = GetTextBounds();
      autoScroll = !text.Contains(x, y);
      return ScreenToText(x, y);
    }

    /// <summary>True when an inner control of the editor has the focus; it is returned.</summary>
    public bool a(out Control focused)
    {
      focused = null;
      foreach (Control child in Controls)
      {
        if (child.ContainsFocus)
        {
          focused = child;
          return true;
        }
      }
      return false;
    }

    /// <summary>Selection-changed hook (runs before the selection's subscribers).</summary>
    public void p()
    {
      Invalidate();
    }

    /// <summary>Caret-moved hook.</summary>
    public void r()
    {
      ScrollToPoint(GetCaretPosition());
      OnCaretMoved();
    }

    /// <summary>Runs after the caret moved (SyntaxEdit reports it as a source state change).</summary>
    protected virtual void OnCaretMoved()
    {
    }

    /// <summary>Enter hook: true when something else (a completion list) took it.</summary>
    public bool x()
    {
      return false;
    }

    /// <summary>The editor's area; with <paramref name="withGutter"/> the gutter is included.</summary>
    public Rectangle l(bool withGutter)
    {
      return withGutter ? ClientRectangle : GetTextBounds();
    }

    public Rectangle GetClientRectangle(bool withGutter)
    {
      return l(withGutter);
    }

    public int GetTextAreaHeight()
    {
      return GetTextBounds().Height;
    }

    /// <summary>Client region of a text rectangle (columns, lines).</summary>
    public Region RectToView(Rectangle rect)
    {
      int lineHeight = Math.Max(Font.Height, 1);
      Rectangle text = GetTextBounds();
      int top = (rect.Top - GetTopLine()) * lineHeight;
      long bottom = (long)(rect.Bottom - GetTopLine() + 1) * lineHeight;
      return new Region(Rectangle.FromLTRB(text.Left, Math.Max(top, 0), text.Right, (int)Math.Min(Math.Max(bottom, 0), text.Bottom)));
    }

    public Color GetBackgroundColor(bool readOnly)
    {
      return readOnly && GetDocument().GetReadOnlyMode() ? SystemColors.Control : BackColor;
    }

    public SyntaxEditSettings CreateAccessor()
    {
      return new SyntaxEditSettings(this);
    }

    /// <summary>Applies deserialized settings (a SyntaxEditSettings) to this editor.</summary>
    public void ApplySettings(object settings)
    {
      SyntaxEditSettings accessor = settings as SyntaxEditSettings;
      if (accessor != null)
        accessor.AttachModel(this);
    }

    protected int GetCharWidth()
    {
      return Math.Max(TextRenderer.MeasureText("WW", Font).Width - TextRenderer.MeasureText("W", Font).Width, 1);
    }
  }
}
