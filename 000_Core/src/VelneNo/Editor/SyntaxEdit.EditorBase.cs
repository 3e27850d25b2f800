using System;
using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The members 077's TextEditorBase and CodeEditor call on the edit control: the word at the
  /// caret, replacing a range, going to a line, whole-line selection after indenting or
  /// commenting, the split views and hit testing, composed from the control's own parts.
  /// </summary>
  internal partial class SyntaxEdit
  {
    private ISyntaxEdit horzSplitEdit;
    private ISyntaxEdit vertSplitEdit;

    /// <summary>Raised after a horizontal split view was created (<see cref="HorzSplitEdit"/>).</summary>
    public event EventHandler SplitHorz;

    /// <summary>Raised after a vertical split view was created (<see cref="VertSplitEdit"/>).</summary>
    public event EventHandler SplitVert;

    public ISyntaxEdit HorzSplitEdit
    {
      get { return horzSplitEdit; }
    }

    public ISyntaxEdit VertSplitEdit
    {
      get { return vertSplitEdit; }
    }

    /// <summary>Creates the split view of the given direction (once) and announces it.</summary>
    public void Split(bool vertical)
    {
      if (vertical)
      {
        if (vertSplitEdit == null)
          vertSplitEdit = CreateSplitEdit(true);
        if (SplitVert != null)
          SplitVert(this, EventArgs.Empty);
      }
      else
      {
        if (horzSplitEdit == null)
          horzSplitEdit = CreateSplitEdit(false);
        if (SplitHorz != null)
          SplitHorz(this, EventArgs.Empty);
      }
    }

    /// <summary>The word under the caret; empty when the caret is not on a word.</summary>
    public string GetTextAtCursor()
    {
      Point position = Position;
      if (position.Y < 0 || position.Y >= Lines.Count)
        return string.Empty;
      string line = Lines[position.Y];
      int start;
      int end;
      if (!Lines.FindWordBoundsInLine(position.Y, Math.Min(position.X, line.Length), out start, out end) || end <= start)
        return string.Empty;
      start = Math.Max(0, start);
      end = Math.Min(line.Length, end);
      return end > start ? line.Substring(start, end - start) : string.Empty;
    }

    /// <summary>Shows the caret where the source has it, after the window origin was restored.</summary>
    public void UpdateCaret()
    {
      OnCaretMoved();
      Invalidate();
    }

    /// <summary>Replaces the text between two (column, line) positions.</summary>
    public void ReplaceText(Point startPos, Point endPos, string text)
    {
      Source.BeginUpdate();
      try
      {
        if (startPos != endPos)
        {
          Selection.SetSelection(SelectionType.Stream, startPos, endPos);
          Selection.Delete();
        }
        MoveTo(startPos);
        if (!string.IsNullOrEmpty(text))
          Insert(text);
      }
      finally
      {
        Source.EndUpdate();
      }
    }

    /// <summary>Moves the caret to the start of a zero-based line and shows it.</summary>
    public void MoveToLine(int line)
    {
      line = Math.Max(0, Math.Min(line, Lines.Count - 1));
      Selection.Clear();
      MoveTo(0, line);
      MakeVisible(new Point(0, line), true);
    }

    /// <summary>
    /// Widens a stream selection to whole lines: from the start of its first line to the end of its
    /// last; a selection that ends at column 0 of a later line keeps that end.
    /// </summary>
    public void AdjustSelection()
    {
      if (Selection.IsEmpty)
        return;
      Rectangle rect = Selection.SelectionRect;
      Point start = new Point(0, rect.Top);
      Point end = new Point(rect.Right, rect.Bottom);
      if (end.Y < start.Y)
      {
        start.Y = end.Y;
        end.Y = rect.Top;
      }
      if (end.X != 0 || end.Y == start.Y)
        end.X = end.Y < Lines.Count ? Lines[end.Y].Length : 0;
      Selection.SetSelection(SelectionType.Stream, start, end);
    }

    /// <summary>What the client point (x, y) is over; the text position when it is over text.</summary>
    public void GetHitTest(int x, int y, HitTestInfo hitInfo)
    {
      hitInfo.HitTest = HitTest.None;
      hitInfo.Pos = -1;
      hitInfo.Line = -1;
      if (!ClientRectangle.Contains(x, y))
        return;
      if (Gutter.Visible && Gutter.Rect.Contains(x, y))
      {
        hitInfo.HitTest = HitTest.Gutter;
        return;
      }
      Point position = ScreenToText(x, y);
      if (position.Y < 0 || position.Y >= Lines.Count)
      {
        hitInfo.HitTest = HitTest.Below;
        return;
      }
      hitInfo.Pos = position.X;
      hitInfo.Line = position.Y;
      hitInfo.HitTest = position.X <= Lines[position.Y].Length ? HitTest.Text : HitTest.AfterLineEnd;
    }
  }
}
