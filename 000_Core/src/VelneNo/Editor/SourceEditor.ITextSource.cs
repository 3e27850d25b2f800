using System.Collections;
using System.Drawing;
using VelneNo.Syntax;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// SourceEditor (080) as ITextSource: the property-style source that 077 reaches through
  /// SyntaxEdit.Source, each member over SourceEditor's own (caret, edit nesting, undo switch,
  /// read-only mode, position/offset conversion).
  /// </summary>
  internal partial class SourceEditor
  {
    private BookMarks bookMarks;
    private NotifyState notifyState;
    private UndoOptions undoOptions = UndoOptions.EnableUndo;
    private readonly ArrayList notifiers = new ArrayList();

    ITextStrings ITextSource.Lines
    {
      get { return GetDocument() as ITextStrings; }
    }

    /// <summary>Makes a line buffer of this source its own (SetDocument only copies lines): 077's CustomTextSource gives its CustomTextStrings.</summary>
    protected void SetBuffer(IEditorSettings value)
    {
      buffer.RemoveListener(this);
      buffer = value;
      buffer.AddListener(this);
    }

    IBookMarks ITextSource.BookMarks
    {
      get
      {
        if (bookMarks == null)
          bookMarks = new BookMarks(this);
        return bookMarks;
      }
    }

    Point INavigate.Position
    {
      get { return GetCaretPosition(); }
      set { SetCaretPosition(value); }
    }

    int ITextSource.UpdateCount
    {
      get { return GetEditDepth(); }
    }

    NotifyState ITextNotify.State
    {
      get { return notifyState; }
      set { notifyState = value; }
    }

    /// <summary>The edit controls that show this source: the control that owns it.</summary>
    IList ITextSource.Edits
    {
      get
      {
        ArrayList edits = new ArrayList();
        ISyntaxEdit edit = GetHighlightService() as ISyntaxEdit;
        if (edit != null)
          edits.Add(edit);
        return edits;
      }
    }

    ISyntaxEdit ITextSource.ActiveEdit
    {
      get { return GetHighlightService() as ISyntaxEdit; }
    }

    UndoOptions ITextSource.UndoOptions
    {
      get { return undoOptions; }
      set
      {
        if ((undoOptions & UndoOptions.EnableUndo) != (value & UndoOptions.EnableUndo))
        {
          if ((value & UndoOptions.EnableUndo) != 0)
            ResumeUndo();
          else
            SuspendUndo();
        }
        undoOptions = value;
      }
    }

    NavigateOptions ITextSource.NavigateOptions
    {
      get { return (NavigateOptions)GetSelectionMode(); }
    }

    bool ITextSource.ReadOnly
    {
      get { return GetReadOnlyMode(); }
      set { SetReadOnlyMode(value); }
    }

    bool ITextSource.Modified
    {
      get { return modified; }
    }

    void ITextSource.MoveTo(int x, int y)
    {
      MoveCaretTo(x, y);
    }

    void ITextSource.SetNavigateOptions(NavigateOptions value)
    {
      SetSelectionMode((TextAppearance)value);
    }

    int ITextSource.BeginUpdate()
    {
      return BeginEditDefault();
    }

    /// <summary>Navigation and plain updates don't end the pending edit's highlights; every other reason is an edit.</summary>
    int ITextNotify.BeginUpdate(UpdateReason reason)
    {
      if ((reason & UpdateReason.Navigate) != 0)
        return BeginEdit(EditAction.Navigate);
      if (reason == UpdateReason.Unknown || reason == UpdateReason.Other || reason == UpdateReason.State || reason == UpdateReason.SelectionChanged)
        return BeginEdit(EditAction.Update);
      return BeginEdit(EditAction.Insert);
    }

    int ITextSource.EndUpdate()
    {
      return EndEdit();
    }

    /// <summary>Keeps a listener of the source (077's results tracker, bookmark map); an IDocumentListener gets the source's edits through AttachListener.</summary>
    void ITextSource.AddNotifier(object notifier)
    {
      if (notifier == null || notifiers.Contains(notifier))
        return;
      notifiers.Add(notifier);
      IDocumentListener listener = notifier as IDocumentListener;
      if (listener != null)
        AttachListener(listener);
    }

    void ITextSource.RemoveNotifier(object notifier)
    {
      if (!notifiers.Contains(notifier))
        return;
      notifiers.Remove(notifier);
      IDocumentListener listener = notifier as IDocumentListener;
      if (listener != null)
        DetachListener(listener);
    }

    void ITextSource.LinesChanged(int first, int last)
    {
      MarkLinesDirty(first, last);
    }

    Point ITextSource.AbsolutePositionToTextPoint(int position)
    {
      return OffsetToPoint(position);
    }

    int ITextSource.TextPointToAbsolutePosition(Point position)
    {
      return PointToOffset(position);
    }

    void IUndo.DisableUndo()
    {
      SuspendUndo();
    }

    void IUndo.EnableUndo()
    {
      ResumeUndo();
    }
  }
}
