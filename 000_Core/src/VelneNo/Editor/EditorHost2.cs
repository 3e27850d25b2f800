using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The editor control's surface as its parts see it: the control that owns the source
  /// (SourceEditor), its display lines (TextEditor), selection, gutter, ruler, scrolling and
  /// layout, and hands them to each other. SyntaxEditor is the control built on it.
  /// </summary>
  internal partial class EditorHost2 : Control, IDocumentListener
  {
    private readonly SourceEditor document;
    private readonly TextEditor lines;
    private readonly TextSelectionController selection;
    private readonly Gutter gutter;
    private readonly RulerOptions ruler;
    private readonly RichTextScrollManager scrolling;
    private readonly EditorHost layout;
    private TextStyleModel bracketStyle;
    protected ShortcutRegistry shortcuts;
    private bool wordWrap;
    private int updateCount;

    public EditorHost2()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
      document = CreateTextSource() as SourceEditor ?? new SourceEditor();
      document.SetHighlightService(this);
      document.AttachListener(this);
      lines = CreateDisplayStrings();
      selection = new TextSelectionController(this);
      gutter = new Gutter(this);
      ruler = new RulerOptions(this);
      scrolling = new RichTextScrollManager(this);
      layout = new EditorHost(this);
    }

    /// <summary>Makes the lines the control shows of its source (called once, from the constructor, after the source).</summary>
    protected virtual DisplayStrings CreateDisplayStrings()
    {
      return new DisplayStrings(this, document.GetDocument());
    }

    /// <summary>Makes the source the control edits (called once, from the constructor); 077's editor makes its own kind.</summary>
    protected virtual VelneNo.Editor.TextSource.ITextSource CreateTextSource()
    {
      return new SourceEditor();
    }

    /// <summary>The source the control edits.</summary>
    public SourceEditor GetDocument()
    {
      return document;
    }

    public void SetDocument(SourceEditor value)
    {
      if (value != null && value != document)
        document.SetDocument(value.GetDocument());
      Invalidate();
    }

    public SourceEditor GetEditor()
    {
      return document;
    }

    /// <summary>The bracket-matching style, over the source's brackets and bracket mode.</summary>
    public TextStyleModel app()
    {
      if (bracketStyle == null)
        bracketStyle = new TextStyleModel(this);
      return bracketStyle;
    }

    public SourceEditor ao2()
    {
      return document;
    }

    /// <summary>The source's text buffer (its lines).</summary>
    public ITextBuffer GetBuffer()
    {
      return document.GetDocument();
    }

    /// <summary>The source's syntax service (a highlighter, often an ISyntaxHighlighter).</summary>
    public SyntaxDefinition uu()
    {
      return document.GetSyntaxService();
    }

    /// <summary>The source's lines as strings.</summary>
    public string[] GetLines()
    {
      return document.GetLines();
    }

    /// <summary>The display lines (the source as the control shows it).</summary>
    public TextEditor GetSource()
    {
      return lines;
    }

    /// <summary>The display lines over the source's text buffer.</summary>
    public TextEditor GetView()
    {
      return lines;
    }

    public TextEditor GetDisplayLines()
    {
      return lines;
    }

    public HoverMarkerSettings GetMarkerSettings()
    {
      return layout;
    }

    public TextEditor ao6()
    {
      return lines;
    }

    public TextSelectionController GetSelection()
    {
      return selection;
    }

    public TextSelectionController ao7()
    {
      return selection;
    }

    public Gutter GetGutter()
    {
      return gutter;
    }

    public Gutter ao9()
    {
      return gutter;
    }

    public RulerOptions GetRuler()
    {
      return ruler;
    }

    public RulerOptions apb()
    {
      return ruler;
    }

    public RichTextScrollManager GetScrollManager()
    {
      return scrolling;
    }

    public EditorHost GetLayout()
    {
      return layout;
    }

    public ShortcutRegistry ape()
    {
      return shortcuts;
    }

    public Point GetCaretPosition()
    {
      return document.GetCaretPosition();
    }

    public void SetCaretPosition(Point value)
    {
      document.SetCaretPosition(value);
      Invalidate();
    }

    public TextAppearance GetSelectionMode()
    {
      return document.GetSelectionMode();
    }

    /// <summary>The whole client area.</summary>
    public Rectangle ap7()
    {
      return ClientRectangle;
    }

    /// <summary>The client area right of the gutter, where the text is drawn.</summary>
    public Rectangle GetTextBounds()
    {
      Rectangle rect = ClientRectangle;
      int width = gutter.GetTotalWidth();
      rect.X += width;
      rect.Width = Math.Max(rect.Width - width, 0);
      return rect;
    }

    /// <summary>The whole client rectangle (the area of the one page outside split layout).</summary>
    public Rectangle GetClientRect()
    {
      return ClientRectangle;
    }

    public void MoveToLineStart()
    {
      document.MoveCaretTo(0, GetCaretPosition().Y);
    }

    public bool IsWordWrapEnabled()
    {
      return wordWrap;
    }

    public void SetWordWrap(bool value)
    {
      if (wordWrap != value)
      {
        wordWrap = value;
        Invalidate();
      }
    }

    public void ClearWordWrap()
    {
      SetWordWrap(false);
    }

    public bool IsPaintLocked()
    {
      return updateCount > 0;
    }

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      if (updateCount > 0 && --updateCount == 0)
        Invalidate();
    }

    public void SetTopLine(int line)
    {
      scrolling.SetVerticalOffset(Math.Max(0, Math.Min(line, Math.Max(lines.Count - 1, 0))));
      Invalidate();
    }

    public int GetTopLine()
    {
      return scrolling.GetVerticalOffset();
    }

    /// <summary>Selects whole lines from <paramref name="first"/> up to (not including) <paramref name="last"/>.</summary>
    public void SelectRange(int first, int last)
    {
      document.MoveCaretTo(0, first);
      MoveSelectionTo(last, 0);
    }

    public void MoveSelectionTo(int line, int column)
    {
      line = Math.Max(0, Math.Min(line, Math.Max(lines.Count - 1, 0)));
      string text = lines.Count > 0 ? document.GetDocument().GetLineText(line) : string.Empty;
      document.MoveCaretTo(Math.Min(column, text.Length), line);
      Invalidate();
    }

    /// <summary>
    /// The source's notifications: an edit moves the display lines' markers from the caret by its
    /// deltas, a deleted block drops the markers in it, and the end of an edit (text or caret)
    /// repaints the view; an edit that changed the text or the modified state is the control's
    /// TextChanged, where the editors built on it learn of edits.
    /// </summary>
    void IChangeListener.OnDocumentChanged(object sender, EventArgs e)
    {
      if (e is EditEventArgs)
      {
        EditEventArgs edit = (EditEventArgs)e;
        lines.ApplyEditAction(edit.Kind, GetCaretPosition().X, GetCaretPosition().Y, edit.Line, edit.Column);
        // The code editor (077) learns of each edit, before the caret moves past it, as the
        // source's change with its reason and deltas (columns, lines).
        TextSource.UpdateReason reason = edit.Kind == EditAction.Insert || edit.Kind == EditAction.InsertBlock || edit.Kind == EditAction.BreakLine ? TextSource.UpdateReason.Insert
          : edit.Kind == EditAction.Delete || edit.Kind == EditAction.DeleteBlock || edit.Kind == EditAction.UnbreakLine ? TextSource.UpdateReason.Delete : TextSource.UpdateReason.Unknown;
        if (reason != TextSource.UpdateReason.Unknown)
          OnTextChanged(new PositionChangedEventArgs(reason, edit.Line, edit.Column));
      }
      else if (e is RegionEventArgs)
        lines.UpdateMarkersInRect(((RegionEventArgs)e).Region);
      else
      {
        if ((document.GetEditState() & (EditEventKind.TextChanged | EditEventKind.ModifiedChanged)) != 0)
          OnTextChanged(e);
        if (!IsPaintLocked())
          Invalidate();
      }
    }

    public virtual void OnDocumentChanged(object sender, PositionChangedEventArgs e)
    {
      if (!IsPaintLocked())
        Invalidate();
    }

    public void MoveCaretLeft()
    {
      Point caret = GetCaretPosition();
      if (caret.X > 0)
        document.MoveCaretTo(caret.X - 1, caret.Y);
      else if (caret.Y > 0)
        document.MoveCaretTo(document.GetDocument().GetLineText(caret.Y - 1).Length, caret.Y - 1);
    }

    public void MoveCaretRight()
    {
      Point caret = GetCaretPosition();
      ITextBuffer buffer = document.GetDocument();
      if (caret.Y < buffer.Count && caret.X < buffer.GetLineText(caret.Y).Length)
        document.MoveCaretTo(caret.X + 1, caret.Y);
      else if (caret.Y + 1 < buffer.Count)
        document.MoveCaretTo(0, caret.Y + 1);
    }

    public void MoveCaretUp()
    {
      Point caret = GetCaretPosition();
      if (caret.Y > 0)
        document.MoveCaretTo(caret.X, caret.Y - 1);
    }

    public void MoveCaretDown()
    {
      Point caret = GetCaretPosition();
      if (caret.Y + 1 < document.GetDocument().Count)
        document.MoveCaretTo(caret.X, caret.Y + 1);
    }

    public void MoveToDocumentStart()
    {
      document.MoveCaretTo(0, 0);
    }

    public void MoveToDocumentEnd()
    {
      ITextBuffer buffer = document.GetDocument();
      int last = Math.Max(buffer.Count - 1, 0);
      document.MoveCaretTo(buffer.Count > 0 ? buffer.GetLineText(last).Length : 0, last);
    }

    public void MoveToLastLine()
    {
      document.MoveCaretTo(GetCaretPosition().X, Math.Max(document.GetDocument().Count - 1, 0));
    }

    public void MoveToIndentStart()
    {
      Point caret = GetCaretPosition();
      if (caret.Y >= document.GetDocument().Count)
        return;
      string text = document.GetDocument().GetLineText(caret.Y);
      int indent = 0;
      while (indent < text.Length && char.IsWhiteSpace(text[indent]))
        indent++;
      document.MoveCaretTo(caret.X == indent ? 0 : indent, caret.Y);
    }

    public void PageUp()
    {
      Point caret = GetCaretPosition();
      document.MoveCaretTo(caret.X, Math.Max(caret.Y - GetLinesPerPage(), 0));
    }

    public void PageDown()
    {
      Point caret = GetCaretPosition();
      document.MoveCaretTo(caret.X, Math.Min(caret.Y + GetLinesPerPage(), Math.Max(document.GetDocument().Count - 1, 0)));
    }

    public void ScrollUp()
    {
      SetTopLine(GetTopLine() - 1);
    }

    public void ScrollDown()
    {
      SetTopLine(GetTopLine() + 1);
    }

    public void DeleteWordLeft()
    {
      Point caret = GetCaretPosition();
      if (caret.Y >= document.GetDocument().Count)
        return;
      string text = document.GetDocument().GetLineText(caret.Y);
      int start = Math.Min(caret.X, text.Length);
      while (start > 0 && char.IsWhiteSpace(text[start - 1]))
        start--;
      while (start > 0 && char.IsLetterOrDigit(text[start - 1]))
        start--;
      document.DeleteCharsLeft(Math.Max(caret.X - start, 1));
    }

    public void DeleteWordRight()
    {
      Point caret = GetCaretPosition();
      if (caret.Y >= document.GetDocument().Count)
        return;
      string text = document.GetDocument().GetLineText(caret.Y);
      int end = Math.Min(caret.X, text.Length);
      while (end < text.Length && char.IsLetterOrDigit(text[end]))
        end++;
      while (end < text.Length && char.IsWhiteSpace(text[end]))
        end++;
      document.DeleteCharsRight(Math.Max(end - caret.X, 1));
    }

    public void IndentSelection()
    {
      selection.Indent();
    }

    public void UnindentSelection()
    {
      selection.Unindent();
    }

    public void InsertTypedChar(char ch)
    {
      if (incrementalActive)
      {
        ApplyIncrementalText(incrementalText + ch, true);
        return;
      }
      if (document.GetReadOnlyMode())
        return;
      if (selection.IsSelectionNone())
        document.InsertText(ch.ToString());
      else
        selection.ReplaceSelectionWith(ch.ToString()); // the typed character takes the selection's place
    }

    /// <summary>Lines that fit in the text area.</summary>
    public int GetLinesPerPage()
    {
      int lineHeight = Math.Max(Font.Height, 1);
      return Math.Max(GetTextBounds().Height / lineHeight, 1);
    }

    /// <summary>Text position (column, line) under a client point.</summary>
    public Point ScreenToText(int x, int y)
    {
      int lineHeight = Math.Max(Font.Height, 1);
      int charWidth = Math.Max(TextRenderer.MeasureText("WW", Font).Width - TextRenderer.MeasureText("W", Font).Width, 1); // as the paint's columns
      int line = GetTopLine() + Math.Max(y, 0) / lineHeight;
      int column = Math.Max(x - GetTextBounds().Left, 0) / charWidth;
      return new Point(column, line);
    }

    public Point ScreenToPosition(int x, int y)
    {
      return ScreenToText(x, y);
    }

    public void ScrollToPoint(Point position)
    {
      int visible = GetLinesPerPage();
      if (position.Y < GetTopLine())
        SetTopLine(position.Y);
      else if (position.Y >= GetTopLine() + visible)
        SetTopLine(position.Y - visible + 1);
    }
  }
}
