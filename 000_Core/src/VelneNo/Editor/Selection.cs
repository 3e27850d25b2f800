using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The edit control's selection under its property API (077: edit.Selection), over the
  /// control's TextSelectionController (080): one selection state, which this class reads and
  /// changes. 077's CustomSelection derives from it; SyntaxEdit.CreateSelection makes it.
  /// </summary>
  internal partial class Selection
  {
    private readonly ISyntaxEdit owner;
    private SelectionOptions options = EditConsts.DefaultSelectionOptions;

    public Selection(ISyntaxEdit owner)
    {
      this.owner = owner;
    }

    public ISyntaxEdit Owner
    {
      get { return owner; }
    }

    /// <summary>The selection state of the owner (080's controller).</summary>
    protected TextSelectionController Controller
    {
      get { return ((EditorHost2)owner).GetSelection(); }
    }

    private EditorHost2 Host
    {
      get { return (EditorHost2)owner; }
    }

    public event EventHandler SelectionChanged
    {
      add { Controller.AddSelectionChangedHandler(value); }
      remove { Controller.RemoveSelectionChangedHandler(value); }
    }

    public SelectionOptions Options
    {
      get { return options; }
      set { options = value; }
    }

    public virtual string SelectedText
    {
      get { return Controller.GetSelectedTextWithNewlines(); }
      set { Controller.SetSelectedText(value); }
    }

    public SelectionType SelectionType
    {
      get { return Controller.GetSelectionType(); }
      set { Controller.SetSelectionType(value); }
    }

    /// <summary>The selected range: (column, line) of its start and its extent.</summary>
    public Rectangle SelectionRect
    {
      get { return Controller.GetSelectionRectangle(); }
      set { Controller.SetSelectionRectangle(value); }
    }

    public bool IsEmpty
    {
      get { return Controller.IsSelectionNone() || Controller.IsSelectionRectangleActive(); }
    }

    /// <summary>Text offset where the selection starts.</summary>
    public int SelectionStart
    {
      get { return Controller.GetCaretIndex(); }
      set { Controller.SetCaretIndex(value); }
    }

    /// <summary>Length of the selected text.</summary>
    public int SelectionLength
    {
      get { return IsEmpty ? 0 : Controller.GetTextLength(); }
      set
      {
        if (value <= 0)
          Clear();
        else
          Controller.SelectToCaretOffset(value);
      }
    }

    public Color BackColor
    {
      get { return Controller.GetBackColor(); }
      set { Controller.SetBackColor(value); }
    }

    /// <summary>Number of selected strings (one a line).</summary>
    public int SelectedCount()
    {
      return IsEmpty ? 0 : Controller.GetSelectedLineCount();
    }

    public string SelectedString(int index)
    {
      return Controller.GetSelectedLineText(index);
    }

    public void SetSelection(SelectionType type, Rectangle rect)
    {
      Controller.SetSelection(type, rect);
    }

    public void SetSelection(SelectionType type, Point start, Point end)
    {
      Controller.SetSelectionRange(type, start, end);
    }

    /// <summary>Makes <paramref name="position"/> the fixed end of a selection that the caret extends.</summary>
    public void UpdateSelStart(Point position)
    {
      Controller.SetAnchor(position, false);
    }

    public void Clear()
    {
      Controller.ClearSelection();
    }

    public void SelectAll()
    {
      Controller.SelectAll();
    }

    public void SelectLine()
    {
      Controller.SelectCurrentLine();
    }

    public virtual void SelectWord()
    {
      Controller.SelectCurrentWord();
    }

    public virtual void SelectLineUp(SelectionType selectionType)
    {
      Controller.RunCommandGfp(selectionType);
    }

    public virtual void SelectLineDown(SelectionType selectionType)
    {
      Controller.RunCommandGfq(selectionType);
    }

    public int BeginUpdate()
    {
      return Controller.BeginUpdate();
    }

    public int EndUpdate()
    {
      return Controller.EndUpdate();
    }

    /// <summary>Deletes the selected text.</summary>
    public bool Delete()
    {
      return Controller.DeleteSelectedText();
    }

    public virtual void DeleteLine()
    {
      Controller.DeleteCurrentLine();
    }

    public virtual void DeleteLeft()
    {
      if (!IsEmpty)
        Delete();
      else
        Host.GetDocument().DeleteCharsLeft(1);
    }

    public virtual void DeleteRight()
    {
      if (!IsEmpty)
        Delete();
      else
        Host.GetDocument().DeleteCharsRight(1);
    }

    public virtual void DeleteWordLeft()
    {
      Host.DeleteWordLeft();
    }

    public virtual void DeleteWordRight()
    {
      Host.DeleteWordRight();
    }

    /// <summary>Columns of the selection on line <paramref name="index"/>; false when the line holds none.</summary>
    public virtual bool GetSelectionForLine(int index, out int left, out int right)
    {
      return GetSelectionForLine(index, out left, out right, false);
    }

    /// <summary>As above; with <paramref name="catEmptyLine"/> a selected empty line counts.</summary>
    public bool GetSelectionForLine(int index, out int left, out int right, bool catEmptyLine)
    {
      return Controller.TryGetLineSpan(index, out left, out right, catEmptyLine);
    }

    public bool IsPosInSelection(Point position)
    {
      return Controller.IsPointSelected(position);
    }

    /// <summary>Inserts <paramref name="s"/> at the caret, replacing the selection.</summary>
    public virtual void InsertString(string s)
    {
      Controller.InsertText(s, SelectionType.Stream);
    }

    public virtual void NewLine()
    {
      Controller.PerformEnterKey();
    }

    public virtual void ProcessShiftTab()
    {
      Controller.BackTabOrOutdent();
    }

    public void Indent()
    {
      Controller.ApplyAddIndent();
    }

    public void UnIndent()
    {
      Controller.ApplyIndentLine();
    }

    public void LowerCase()
    {
      Controller.ApplyLowerCase();
    }

    public void UpperCase()
    {
      Controller.ApplyUpperCase();
    }

    public void CommentSelection()
    {
      Controller.CommentLine();
    }

    public void UncommentSelection()
    {
      Controller.UncommentLine();
    }

    /// <summary>Moves (<paramref name="deleteOrigin"/>) or copies the selected text to <paramref name="position"/>.</summary>
    public void Move(Point position, bool deleteOrigin)
    {
      if (IsEmpty)
        return;
      string text = SelectedText;
      if (deleteOrigin)
      {
        Rectangle rect = SelectionRect;
        Point end = new Point(rect.Right, rect.Bottom);
        if (position.Y > end.Y)
          position.Y -= rect.Height;
        else if (position.Y == end.Y && position.X >= end.X)
        {
          position.X -= rect.Height == 0 ? rect.Width : end.X;
          position.X += rect.Height == 0 ? 0 : rect.Left;
          position.Y = rect.Top;
        }
        Delete();
      }
      Clear();
      owner.Position = position;
      InsertString(text);
    }

    /// <summary>Moves the selected lines (or the caret line) one line up or down, past their neighbour.</summary>
    public virtual void ShiftSelectedLines(bool up)
    {
      Rectangle selection = IsEmpty ? new Rectangle(0, owner.Position.Y, 0, 0) : SelectionRect;
      SelectionType type = SelectionType;
      Point position = owner.Position;
      int count = Host.GetBuffer().Count;
      int first = up ? selection.Y - 1 : selection.Bottom + 1;
      int last = up ? selection.Bottom + 1 : selection.Y;
      if (first < 0 || first > count - 1 || last > count - 1 + (up ? 1 : 0))
        return;
      BeginUpdate();
      try
      {
        SetSelection(SelectionType.Stream, new Rectangle(0, first, 0, 1));
        Move(new Point(0, last), true);
        selection.Offset(0, up ? -1 : 1);
        position.Y += up ? -1 : 1;
        owner.Position = position;
        SetSelection(type, selection);
      }
      finally
      {
        EndUpdate();
      }
    }

    public bool CanCopy()
    {
      return Controller.CanCutOrCopy();
    }

    public bool CanCut()
    {
      return Controller.CanCutOrCopy() && !Host.GetDocument().GetReadOnlyMode();
    }

    public virtual bool CanPaste()
    {
      return Controller.CanPasteText();
    }

    public void Copy()
    {
      if (CanCopy())
        WriteToClipboard();
    }

    public void Cut()
    {
      if (CanCut())
        Controller.CutSelection();
    }

    public void CutLine()
    {
      Controller.CutLine();
    }

    public virtual void Paste()
    {
      Controller.PasteText();
    }

    /// <summary>Puts the selected text (or the caret line when nothing is selected) on the clipboard.</summary>
    protected virtual void WriteToClipboard()
    {
      string text = IsEmpty && Owner.Position.Y < Host.GetBuffer().Count ? Host.GetBuffer().GetLineText(Owner.Position.Y) + Environment.NewLine : SelectedText;
      if (!string.IsNullOrEmpty(text))
        Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, text), true);
    }
  }
}
