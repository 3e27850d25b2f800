using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// SyntaxEdit's painter (SyntaxPaint, CustomDraw), key list, hint window and the editing and
  /// notification members 077's CustomSyntaxEdit and CustomSelection call.
  /// </summary>
  internal partial class SyntaxEdit
  {
    private ISyntaxPaint syntaxPaint;
    private HintPopup codeCompletionHint;
    private bool vertNavigate;

    public SyntaxEdit()
    {
      shortcuts = new KeyList(this);
    }

    /// <summary>The key bindings (a <see cref="VelneNo.Editor.KeyList"/>).</summary>
    public ShortcutRegistry KeyList
    {
      get { return shortcuts; }
    }

    /// <summary>The painter (made once by <see cref="CreateSyntaxPaint"/>).</summary>
    public ISyntaxPaint SyntaxPaint
    {
      get
      {
        if (syntaxPaint == null)
          syntaxPaint = CreateSyntaxPaint();
        return syntaxPaint;
      }
    }

    /// <summary>Called around the painting of each part (the painter's CustomDraw).</summary>
    public event CustomDrawEventHandler CustomDraw
    {
      add { SyntaxPaint.CustomDraw += value; }
      remove { SyntaxPaint.CustomDraw -= value; }
    }

    /// <summary>The hint window shown beside the completion list.</summary>
    public HintPopup CodeCompletionHint
    {
      get
      {
        if (codeCompletionHint == null)
          codeCompletionHint = new HintPopup(this);
        return codeCompletionHint;
      }
    }

    /// <summary>The control shows its own context menu on a right click.</summary>
    public bool UseDefaultMenu
    {
      get { return GetContextMenuEnabled(); }
      set { SetContextMenuEnabled(value); }
    }

    /// <summary>
    /// True while the caret moves up and down from one column (the column is kept across short
    /// lines); a horizontal move or a new selection ends it.
    /// </summary>
    public bool VertNavigate
    {
      get { return vertNavigate; }
      set { vertNavigate = value; }
    }

    /// <summary>The lines as displayed.</summary>
    protected TextEditor displayLines
    {
      get { return GetDisplayLines(); }
    }

    protected virtual ISyntaxPaint CreateSyntaxPaint()
    {
      return new EditSyntaxPaint(this);
    }

    /// <summary>Paints the view onto <paramref name="e"/>'s surface as the control paints itself.</summary>
    internal void PaintTo(PaintEventArgs e)
    {
      OnPaint(e);
    }

    /// <summary>The client area without the border; with <paramref name="withGutter"/> the gutter is counted.</summary>
    public Rectangle GetClientRect(bool withGutter)
    {
      return l(withGutter);
    }

    /// <summary>Text position (column, line) under the client point.</summary>
    public Point ScreenToText(Point point)
    {
      return ScreenToText(point.X, point.Y);
    }

    public bool BreakLine()
    {
      return GetDocument().SplitLine();
    }

    public bool UnBreakLine()
    {
      return GetDocument().JoinWithNextLine();
    }

    /// <summary>
    /// Inserts <paramref name="text"/> at <paramref name="position"/> as one update of
    /// <paramref name="reason"/>; with <paramref name="select"/> the text from
    /// <paramref name="anchor"/> to the insert's end is selected; with
    /// <paramref name="keepPosition"/> the caret goes back to <paramref name="position"/>.
    /// </summary>
    protected void InsertTextFromProvider(IDataObject data, string text, Point position, Point anchor, bool select, UpdateReason reason, bool keepPosition)
    {
      if (text == null && data != null)
        text = data.GetData(DataFormats.UnicodeText) as string;
      if (string.IsNullOrEmpty(text))
        return;
      ITextSource source = Source;
      ((ITextNotify)source).BeginUpdate(reason);
      try
      {
        Selection.Clear();
        source.MoveTo(position.X, position.Y);
        Insert(text);
        Point end = Position;
        if (select)
          Selection.SetSelection(SelectionType.Stream, anchor, end);
        if (keepPosition)
          source.MoveTo(position.X, position.Y);
      }
      finally
      {
        source.EndUpdate();
      }
    }

    /// <summary>The outline ranges changed (the source was parsed): the view is laid out again; with <paramref name="update"/> at once.
    /// A source parsed off the UI thread (the completion's parse) hands the layout on to the control's own thread.</summary>
    protected void OnOutlineChanged(bool update)
    {
      if (InvokeRequired)
      {
        if (IsHandleCreated)
          BeginInvoke(new Action<bool>(OnOutlineChanged), update);
        return;
      }
      RefreshLayout();
      if (update)
        Update();
    }

    /// <summary>The selection changed: the caret-following state ends and the view repaints.</summary>
    protected virtual void OnSelectionChanged()
    {
      vertNavigate = false;
      Invalidate();
    }
  }
}
