using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// SyntaxEdit's appearance and editing API as 077's CustomSyntaxEdit and TextEditorBase use it:
  /// read-only, word wrap, border, indent, white space, braces, current-line mark, line styles,
  /// the painter, text/screen conversion, caret moves, inserts and key handling, and the
  /// source-state notification — each over EditorHost2's parts (SourceEditor, the selection
  /// controller, the canvas).
  /// </summary>
  internal partial class SyntaxEdit
  {
    private bool acceptTabs = true;
    private EditBorderStyle borderStyle = EditBorderStyle.Normal3D;
    private Color borderColor = SystemColors.ControlDark;
    private IndentOptions indentOptions = IndentOptions.AutoIndent;
    private EditWhiteSpace whiteSpace;
    private EditBraces braces;
    private LineSeparator lineSeparator;
    private EditLineStyles lineStyles;
    private CanvasPainter painterApi;
    private int keyMode;

    /// <summary>A click in the gutter.</summary>
    public event EventHandler GutterClick;

    /// <summary>The source's state changed (caret moved, text edited, ...).</summary>
    public event EventHandler<NotifyEventArgs> SourceStateChanged;

    public bool ReadOnly
    {
      get { return Source.ReadOnly; }
      set
      {
        Source.ReadOnly = value;
        Invalidate();
      }
    }

    public bool Modified
    {
      get { return Source.Modified; }
      set
      {
        SourceEditor source = Source as SourceEditor;
        if (source != null)
          source.SetOverwriteFlag(value);
      }
    }

    public bool WordWrap
    {
      get { return IsWordWrapEnabled(); }
      set { SetWordWrap(value); }
    }

    /// <summary>Lays the display lines out again (the wrap width or mode changed).</summary>
    public void UpdateWordWrap()
    {
      DisplayLines.UpdateWordWrap();
      Invalidate();
    }

    /// <summary>Whether Tab is typed into the text (else it moves the focus).</summary>
    public bool AcceptTabs
    {
      get { return acceptTabs; }
      set { acceptTabs = value; }
    }

    public EditBorderStyle BorderStyle
    {
      get { return borderStyle; }
      set
      {
        if (borderStyle != value)
        {
          borderStyle = value;
          RecreateHandleIfCreated();
        }
      }
    }

    public Color BorderColor
    {
      get { return borderColor; }
      set
      {
        borderColor = value;
        Invalidate();
      }
    }

    public IndentOptions IndentOptions
    {
      get { return indentOptions; }
      set { indentOptions = value; }
    }

    public EditWhiteSpace WhiteSpace
    {
      get
      {
        if (whiteSpace == null)
          whiteSpace = new EditWhiteSpace(this);
        return whiteSpace;
      }
    }

    public EditBraces Braces
    {
      get
      {
        if (braces == null)
          braces = new EditBraces(this);
        return braces;
      }
    }

    public LineSeparator LineSeparator
    {
      get
      {
        if (lineSeparator == null)
          lineSeparator = new LineSeparator(this);
        return lineSeparator;
      }
      set
      {
        lineSeparator = value;
        Invalidate();
      }
    }

    public EditLineStyles LineStyles
    {
      get
      {
        if (lineStyles == null)
          lineStyles = new EditLineStyles(Invalidate);
        return lineStyles;
      }
    }

    /// <summary>The painter on the control's canvas (its font is the control's).</summary>
    public IPainter Painter
    {
      get
      {
        Canvas canvas = GetPainter();
        if (painterApi == null || painterApi.Canvas != canvas)
          painterApi = new CanvasPainter(canvas);
        return painterApi;
      }
    }

    /// <summary>The control's client area.</summary>
    public Rectangle ClientRect
    {
      get { return ClientRectangle; }
    }

    public int ClientHeight
    {
      get { return GetTextAreaHeight(); }
    }

    public int LinesInHeight
    {
      get { return GetLinesPerPage(); }
    }

    public int CharsInWidth
    {
      get { return Math.Max(GetTextBounds().Width / GetCharWidth(), 1); }
    }

    /// <summary>The source's lines (as Lines).</summary>
    public ITextStrings Strings
    {
      get { return Lines; }
    }

    /// <summary>Width of the client area; with <paramref name="withGutter"/> the gutter is counted.</summary>
    public int GetClientWidth(bool withGutter)
    {
      return l(withGutter).Width;
    }

    public Point TextToScreen(Point position)
    {
      return c(position.X, position.Y, false);
    }

    public Point TextToScreen(int x, int y)
    {
      return c(x, y, false);
    }

    /// <summary>Client point of a display position (column, display line).</summary>
    public Point DisplayToScreen(int x, int y)
    {
      return c(x, y, true);
    }

    /// <summary>True when <paramref name="position"/> lies within the text (not past a line end or the last line).</summary>
    public bool IsValidText(Point position)
    {
      ITextStrings lines = Lines;
      return lines != null && position.Y >= 0 && position.Y < lines.Count && position.X >= 0 && position.X <= lines[position.Y].Length;
    }

    public void MoveTo(Point position)
    {
      MoveTo(position.X, position.Y);
    }

    public void MoveTo(int x, int y)
    {
      Source.MoveTo(x, y);
      ScrollToPoint(Position);
      OnSourceStateChanged(NotifyState.PositionChanged, 0, 0);
    }

    public void MoveFileBegin()
    {
      MoveTo(0, 0);
    }

    public void MoveCharRight()
    {
      MoveCaretRight();
      OnSourceStateChanged(NotifyState.PositionChanged, 0, 0);
    }

    public virtual void MoveWordLeft()
    {
      GetSelection().MoveToPreviousWord();
      OnSourceStateChanged(NotifyState.PositionChanged, 0, 0);
    }

    public virtual void MoveWordRight()
    {
      GetSelection().MoveToNextWord();
      OnSourceStateChanged(NotifyState.PositionChanged, 0, 0);
    }

    /// <summary>Inserts <paramref name="text"/> at the caret; the caret ends after it.</summary>
    public void Insert(string text)
    {
      if (!string.IsNullOrEmpty(text))
      {
        GetSelection().InsertText(text, SelectionType.Stream);
        Selection.Clear(); // 080's InsertText leaves the text it inserted selected
      }
    }

    /// <summary>Inserts <paramref name="text"/> at the caret; the caret stays at the insert point.</summary>
    public void InsertBlock(string text)
    {
      Point start = Position;
      Insert(text);
      Source.MoveTo(start.X, start.Y);
    }

    /// <summary>Deletes the text from <paramref name="rect"/>'s location up to (Right, Bottom).</summary>
    public void DeleteBlock(Rectangle rect)
    {
      Selection.SetSelection(SelectionType.Stream, rect.Location, new Point(rect.Right, rect.Bottom));
      Selection.Delete();
    }

    /// <summary>Handles a typed character (overridden for auto-closing pairs).</summary>
    public virtual void ProcessKeyPress(char key)
    {
      if (ReadOnly)
        return;
      if (key == '\t' && !acceptTabs)
        return;
      InternalProcessKey(key);
    }

    protected virtual void InternalProcessKey(char ch)
    {
      if (ch == '\r')
        Selection.NewLine();
      else if (ch == '\t')
        Selection.InsertString("\t");
      else
        c(ch);
      OnSourceStateChanged(NotifyState.Edit | NotifyState.EditChanged | NotifyState.PositionChanged, Position.Y, Position.Y);
    }

    /// <summary>Runs an editing or caret key as if it were pressed; true when it was handled.</summary>
    public bool ProcessKey(Keys key)
    {
      switch (key)
      {
        case Keys.Delete:
          if (!ReadOnly)
            Selection.DeleteRight();
          break;
        case Keys.Back:
          if (!ReadOnly)
            Selection.DeleteLeft();
          break;
        case Keys.Left:
          MoveCaretLeft();
          break;
        case Keys.Right:
          MoveCaretRight();
          break;
        case Keys.Up:
          MoveCaretUp();
          break;
        case Keys.Down:
          MoveCaretDown();
          break;
        case Keys.Home:
          if ((indentOptions & IndentOptions.JumpToIndent) != 0)
            MoveToIndentStart();
          else
            MoveToLineStart();
          break;
        case Keys.End:
          MoveTo(Lines != null && Position.Y < Lines.Count ? Lines[Position.Y].Length : 0, Position.Y);
          break;
        case Keys.PageUp:
          PageUp();
          break;
        case Keys.PageDown:
          PageDown();
          break;
        case Keys.Control | Keys.Home:
          MoveToDocumentStart();
          break;
        case Keys.Control | Keys.End:
          MoveToDocumentEnd();
          break;
        case Keys.Control | Keys.Left:
          MoveWordLeft();
          break;
        case Keys.Control | Keys.Right:
          MoveWordRight();
          break;
        default:
          return false;
      }
      ScrollToPoint(Position);
      OnSourceStateChanged(NotifyState.PositionChanged, Position.Y, Position.Y);
      return true;
    }

    /// <summary>Raises SourceStateChanged; overrides react to the source's changes first.</summary>
    protected virtual void OnSourceStateChanged(NotifyState state, int offset, int len)
    {
      EventHandler<NotifyEventArgs> handler = SourceStateChanged;
      if (handler != null)
        handler(this, new NotifyEventArgs(state, offset, len));
    }

    public override void OnDocumentChanged(object sender, PositionChangedEventArgs e)
    {
      base.OnDocumentChanged(sender, e);
      OnSourceStateChanged(NotifyState.Edit | NotifyState.EditChanged, e.startColumn, e.endColumn);
    }

    protected override void OnCaretMoved()
    {
      base.OnCaretMoved();
      OnSourceStateChanged(NotifyState.PositionChanged, 0, 0);
    }

    protected override bool IsInputKey(Keys keyData)
    {
      Keys key = keyData & Keys.KeyCode;
      if (key == Keys.Left || key == Keys.Right || key == Keys.Up || key == Keys.Down)
        return true;
      if (key == Keys.Tab && acceptTabs && (keyData & Keys.Control) == 0)
        return true;
      return base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (!e.Handled && InIncrementalSearch)
        ProcessIncrementalSearchKey(e);
      if (!e.Handled && ProcessKey(e.KeyData))
        e.Handled = true;
      if (!e.Handled && KeyList.TryExecuteBinding(e.KeyData, ref keyMode))
        e.SuppressKeyPress = true;
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      base.OnKeyPress(e);
      if (e.Handled)
        return;
      if (InIncrementalSearch && !char.IsControl(e.KeyChar))
      {
        IncrementalSearch(e.KeyChar.ToString(), false);
        e.Handled = true;
        return;
      }
      if (e.KeyChar == '\r' || e.KeyChar == '\t' || !char.IsControl(e.KeyChar))
      {
        ProcessKeyPress(e.KeyChar);
        e.Handled = true;
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      FinishIncrementalSearch();
      if (e.X < GetTextBounds().Left)
      {
        EventHandler handler = GutterClick;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
      else if (e.Button == MouseButtons.Left)
      {
        if (CanFocus)
          Focus();
        MoveTo(ScreenToText(e.X, e.Y));
      }
    }

    protected override CreateParams CreateParams
    {
      get
      {
        const int WS_BORDER = 0x00800000;
        const int WS_EX_CLIENTEDGE = 0x00000200;
        CreateParams cp = base.CreateParams;
        if (borderStyle == EditBorderStyle.FixedSingle)
          cp.Style |= WS_BORDER;
        else if (borderStyle == EditBorderStyle.Normal3D)
          cp.ExStyle |= WS_EX_CLIENTEDGE;
        return cp;
      }
    }

    private void RecreateHandleIfCreated()
    {
      if (IsHandleCreated)
        RecreateHandle();
      else
        Invalidate();
    }
  }
}
