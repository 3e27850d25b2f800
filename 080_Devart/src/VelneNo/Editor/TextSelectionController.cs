/*
 * Holds an editor's selection as a type (None, Stream or Block) plus a rectangle whose Location is
 * the start point and whose Location plus Size is the end point. It also carries out the
 * selection, clipboard and text-transform commands that act on that selection. Every change goes
 * through SetSelection and UpdateSelectionState, which normalize the type, repaint the old and new
 * regions and raise the change event; inside BeginUpdate/EndUpdate pairs the event is left to the
 * outermost EndUpdate. Keyboard commands and mouse dragging both funnel into ExtendSelection: a
 * command moves the caret, and the selection is rebuilt from the anchor to the new caret. Drag
 * ticks from a timer read the mouse and, depending on dragMode, either move the caret or extend
 * with MoveCaretToDragPosition as the command, while transforms rewrite the selected lines one by
 * one and reinsert the result through InsertText.
 */
namespace VelneNo.Editor
{
  using System;
  using System.Text;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Collections;
  using System.IO;

  using VelneNo.Common;
  using VelneNo.Syntax;

  /// <summary>
  /// Stream rectangles are not geometric. For a selection from (5,2) to (3,4) the stored rectangle
  /// is X=5, Y=2, Width=-2, Height=2, so Left/Top give the start and Right/Bottom give the end.
  /// Code below relies on Top..Bottom being the buffer lines touched.
  /// </summary>
  internal class TextSelectionController : EditorBase
  {
    /// <summary>
    /// All buffer, caret and view calls go through this host. The parameterless constructor leaves
    /// it null, which SetEditOptions checks for.
    /// </summary>
    private EditorHost2 host;
    /// <summary>
    /// DisplayKind flags are read bitwise throughout. Bit value 1 forces every selection to None,
    /// bit value 2 makes CanStartDrag return false, and named flags such as q, i, j, s, k, p and h
    /// switch clipboard and editing behaviour.
    /// </summary>
    private DisplayKind options = Defaults.DefaultPrintFlags;
    /// <summary>
    /// ValidateSelectionType reads these flags as the allowed selection types: zero allows none,
    /// cb.b permits Stream and cb.c permits Block.
    /// </summary>
    private cb indentMode = Defaults.DefaultCaretFlags;
    /// <summary>
    /// The five colors are compared in RefreshSelectionIfNeeded, and each setter repaints the
    /// selection when its value changes.
    /// </summary>
    private Color backColor = Defaults.SelectedTextColor;
    private Color foreColor = Defaults.SelectionColor;
    private Color caretColor = Defaults.InactiveTitleTextColor;
    private Color lineColor = Defaults.InactiveTitleColor;
    private Color gutterColor = Defaults.InactiveTitleFillColor;
    private SelectionType selectionType;
    /// <summary>
    /// Together with savedSelectionType, this is the snapshot taken by the outermost BeginUpdate so
    /// that EndUpdate can tell whether anything changed.
    /// </summary>
    private Rectangle savedSelectionRect = Rectangle.Empty;
    /// <summary>
    /// See the class comment for how the corners are stored; this is Rectangle.Empty whenever the
    /// type is None.
    /// </summary>
    private Rectangle selectionRect;
    /// <summary>
    /// BeginUpdate nesting depth. While it is above zero, SetSelection raises no event and
    /// MoveSelectionEdges does nothing.
    /// </summary>
    private int updateCount;
    /// <summary>
    /// startWrapped and endWrapped are taken from the view's GetAutoScroll when the caret sits on
    /// the selection's start or end. They are passed along whenever a corner is resolved to view
    /// coordinates or painted, and both are reset when the selection becomes None.
    /// </summary>
    private bool startWrapped;
    private bool endWrapped;
    private SelectionType savedSelectionType;
    /// <summary>
    /// Fixed end of a selection being extended; ExtendSelection builds from here to the caret.
    /// </summary>
    private Point anchor = new Point(0, 0);
    /// <summary>
    /// UndoBatch.a means no drag is in progress: OnDragTick returns at once, and StopDragTimer
    /// resets the mode to it. In OnDragTick, b moves the caret only, c extends from the anchor, d
    /// extends with word snapping (SnapToWord acts only in this mode), and e extends by whole lines
    /// until the pointer leaves column 0.
    /// </summary>
    private UndoBatch dragMode;
    /// <summary>
    /// Last text position under the mouse; MoveCaretToDragPosition moves the caret here. InsertText
    /// also sets it to the end of the inserted text.
    /// </summary>
    private Point dragPosition = new Point(0, 0);
    /// <summary>
    /// Whether the drag lies after the anchor. It is set in mode d and decides which side of a word
    /// SnapToWord picks.
    /// </summary>
    private bool dragForward;
    /// <summary>
    /// Created disabled. StartDragTimer starts it, and each Tick calls OnDragTick, so the drag is
    /// re-evaluated on every tick and not only on mouse moves.
    /// </summary>
    private System.Windows.Forms.Timer dragTimer;
    private Command extendCommand;
    /// <summary>
    /// Each transform field wraps one of the string methods below. They are created once in the
    /// constructor and handed to ApplyTransform or ApplyTransformToSelection by the command
    /// methods.
    /// </summary>
    private cz tabifyTransform;
    private cz untabifyTransform;
    private cz indentTransform;
    private cz unindentTransform;
    private cz lowerCaseTransform;
    private cz upperCaseTransform;
    private cz capitalizeTransform;
    private cz removeSpacesTransform;
    private cz commentTransform;
    private cz uncommentTransform;
    private EventHandler selectionChanged;

    /// <summary>
    /// Binds the drag command and all transforms to this instance; host stays null until the other
    /// constructor sets it.
    /// </summary>
    public TextSelectionController()
    {
      this.extendCommand = new Command(this.MoveCaretToDragPosition);
      this.tabifyTransform = new cz(this.TabifyString);
      this.untabifyTransform = new cz(this.UntabifyString);
      this.indentTransform = new cz(this.IndentString);
      this.unindentTransform = new cz(this.UnindentString);
      this.lowerCaseTransform = new cz(this.LowerCaseString);
      this.upperCaseTransform = new cz(this.UpperCaseString);
      this.capitalizeTransform = new cz(this.CapitalizeString);
      this.removeSpacesTransform = new cz(this.RemoveSpacesInString);
      this.commentTransform = new cz(this.CommentString);
      this.uncommentTransform = new cz(this.UncommentString);

      // The timer starts disabled; its Interval comes from Defaults.ByteCharSize.
      this.dragTimer = new System.Windows.Forms.Timer();
      this.dragTimer.Enabled = false;
      this.dragTimer.Interval = Defaults.ByteCharSize;
      this.dragTimer.Tick += new EventHandler(this.OnDragTick);
    }

    public TextSelectionController(EditorHost2 host) : this() { this.host = host; }

    /// <summary>
    /// The finalizer disposes the drag timer.
    /// </summary>
    ~TextSelectionController()
    {
      this.dragTimer.Dispose();
    }

    /// <summary>
    /// Swaps the two values so that a &lt;= b; for (7, 3) the result is (3, 7). TryGetLineSpan uses
    /// it to order a row's column range.
    /// </summary>
    private void OrderRange(ref int a, ref int b) { if ( b < a ) { int c = a; a = b; b = c; } }

    private void ReverseRectangle(ref Rectangle selectionRect, bool b)
    {
      Point p1 = selectionRect.Location;
      Point p2 = selectionRect.Location + selectionRect.Size;

      selectionRect.Location = p2;

      selectionRect.Width = p1.X - selectionRect.X;
      selectionRect.Height = p1.Y - selectionRect.Y;
    }

    /// <summary>
    /// Coerces a requested type into one the indentMode flags allow, making at most one conversion
    /// between Stream and Block.
    /// </summary>
    private void ValidateSelectionType(ref SelectionType selectionType)
    {
      // With no flags at all, nothing may be selected.
      if (this.indentMode == 0)
      {
        selectionType = SelectionType.None;
        return;
      }

      switch (selectionType)
      {
        case SelectionType.Stream:
          if ((this.indentMode & cb.b) == 0)
            selectionType = SelectionType.Block;

          break;
        case SelectionType.Block:
          if ((this.indentMode & cb.c) == 0)
            selectionType = SelectionType.Stream;

          break;
      }
    }

    /// <summary>
    /// Core of keyboard and mouse selection: origin is the fixed end, method moves the caret, and
    /// the new selection runs from origin to wherever the caret ends up. Everything sits inside
    /// BeginUpdate/EndUpdate, so at most one change event is raised, when EndUpdate compares with
    /// the saved state.
    /// </summary>
    private void ExtendSelection(SelectionType oldType, SelectionType newType, Point origin, Command method)
    {
      Rectangle newSelectionRect = this.GetSelectionRectangle();
      int old_sel_start_x = origin.X, old_sel_start_y = origin.Y;
      int new_sel_end_x = old_sel_start_x, new_sel_end_y = old_sel_start_y;

      // A block request falls back to Stream when host.apd().ai() is false, before the indentMode
      // check can convert it further.
      if (newType == SelectionType.Block && !this.host.apd().ai())
        newType = SelectionType.Stream;

      this.ValidateSelectionType(ref newType);

      this.BeginUpdate();
      try
      {
        TextEditor view = (TextEditor)this.host.ao6();

        // When there is no selection, or the origin is not one of the selection's ends (see
        // IsPointInSelection), the working rectangle starts empty at origin.
        if (oldType == SelectionType.None || !this.IsPointInSelection(origin))
        {
          newSelectionRect.X = origin.X;
          newSelectionRect.Y = origin.Y;
          newSelectionRect.Width = 0;
          newSelectionRect.Height = 0;
        }

        // The origin's view position is computed before the command runs; the end point is
        // computed after it.
        Point posStart = view.GetPointWithScroll(old_sel_start_x, old_sel_start_y);

        if (method != null)
        {
          // For block selections when host.al1() is false, the command runs with TextAppearance.b
          // added to the editor's selection mode. The finally block passes the previous mode back
          // even if the command throws.
          if (newType == SelectionType.Block && !this.host.al1())
          {
            SourceEditor editor = (this.host.GetDocument() as SourceEditor);
            TextAppearance appearance = editor.GetSelectionMode();

            try
            {
              editor.a(appearance | TextAppearance.b);
              method();
            }
            finally
            {
              editor.a(appearance);
            }
          }
          else
          {
            method();
          }
        }

        // The caret position after the command is the new selection end.
        new_sel_end_x = this.host.GetCaretPosition().X;
        new_sel_end_y = this.host.GetCaretPosition().Y;

        // A caret at or past the last line is clamped to column 0 of line index Count, one past
        // the last line. With 10 lines, (7, 12) becomes (0, 10).
        if (new_sel_end_y >= this.host.GetBuffer().Count)
        {
          new_sel_end_x = 0;
          new_sel_end_y = this.host.GetBuffer().Count;
        }

        // Block corners are converted to view coordinates and reordered into top-left and
        // bottom-right, so dragging up or left still yields a positive rectangle before
        // ResolvePoint maps them back. A start of (12,5) and an end of (4,2) become (4,2) and
        // (12,5).
        if (newType == SelectionType.Block)
        {
          Point posEnd = view.GetPointWithScroll(new_sel_end_x, new_sel_end_y);
          if (posEnd.X < posStart.X)
          {
            int tmp = posStart.X;
            posStart.X = posEnd.X;
            posEnd.X = tmp;
          }

          if (posEnd.Y < posStart.Y)
          {
            int tmp = posStart.Y;
            posStart.Y = posEnd.Y;
            posEnd.Y = tmp;
          }

          posStart = view.ResolvePoint(posStart.X, posStart.Y, true, false, false);
          posEnd = view.ResolvePoint(posEnd.X, posEnd.Y, true, false, false);
          newSelectionRect = new Rectangle(posStart.X, posStart.Y, posEnd.X - posStart.X, posEnd.Y - posStart.Y);
        }
        else
        {
          // For a stream, Location is the origin and Size is the distance to the caret, which may
          // be negative. If the caret is on an earlier line, or earlier on the same line,
          // ReverseRectangle swaps the ends. Example: origin (10,3) and caret (4,3) give Width -6,
          // Height 0, which is reversed to X=4, Width 6.
          newSelectionRect = new Rectangle(old_sel_start_x, old_sel_start_y, new_sel_end_x - old_sel_start_x,
            new_sel_end_y - old_sel_start_y);

          if (newSelectionRect.Height < 0 || (newSelectionRect.Width < 0 && newSelectionRect.Height == 0))
            this.ReverseRectangle(ref newSelectionRect, false);
        }

        // The current selection area is repainted before startWrapped and endWrapped are updated
        // below, because GetSelectionRegion reads those flags and must use the ones the area was
        // painted with.
        if (this.host.GetDocument().GetEditDepth() == 0 && !this.IsSelectionNone())
        {
          Region region = this.GetSelectionRegion(this.GetSelectionType(), this.GetSelectionRectangle());

          if (region != null)
          {
            ((SyntaxEditor)this.host).Invalidate(region);
            region.Dispose();
          }
        }

        // Only the flag for the corner the caret sits on is refreshed; the other keeps its value.
        if (newType != SelectionType.None)
        {
          if (newSelectionRect.Location == this.host.GetCaretPosition())
            this.startWrapped = view.GetAutoScroll();

          if (this.host.GetCaretPosition() == new Point(newSelectionRect.Right, newSelectionRect.Bottom))
            this.endWrapped = view.GetAutoScroll();
        }

        // SetSelection validates the type again and collapses empty rectangles to None.
        this.SetSelection(newType, newSelectionRect);
      }
      finally
      {
        this.EndUpdate();
      }
    }

    /// <summary>
    /// Sets the anchor to the caret unless the caret sits on an end of the current selection.
    /// Successive calls therefore keep extending from the same anchor while the caret stays on the
    /// selection's moving end.
    /// </summary>
    private void ExtendSelection(SelectionType newType, Command method)
    {
      this.ExtendSelectionToCaret(true);
      this.ExtendSelection(this.selectionType, newType, this.anchor, method);
    }

    /// <summary>
    /// Start of the selection, or the caret when there is none; GetCaretIndex and
    /// SelectToCaretOffset measure from here.
    /// </summary>
    private Point GetSelectionStart()
    {
      if (!this.IsSelectionNone())
        return this.selectionRect.Location;

      return this.host.GetCaretPosition();
    }

    /// <summary>
    /// When edit option 0x400 is set and pos lies in a word, pos moves to the edge of that word
    /// facing away from the anchor, unless the anchor is inside the same word on the same line.
    /// Example: anchor (2,5) and pos (7,5) in a word spanning columns 6..9. The anchor is outside
    /// and pos is after it, so X becomes 10 (word ends are inclusive, hence +1).
    /// </summary>
    private Point AdjustToWordBounds(Point pos)
    {
      Point validPos = pos;

      int minpos = 0, maxpos = 0;
      if ((0x00000400 & (int)this.GetEditOptions()) != 0
        && this.host.GetBuffer().FindWordBoundsInLine(pos.Y, pos.X, out minpos, out maxpos))
        if (pos.Y != this.anchor.Y || this.anchor.X < minpos || this.anchor.X > maxpos)
        {
          bool isAfter = (pos.Y > this.anchor.Y) || ((pos.Y == this.anchor.Y) && !(pos.X < this.anchor.X));
          validPos.X = isAfter ? maxpos + 1 : minpos;
        }

      return validPos;
    }

    /// <summary>
    /// Acts only in word-drag mode (UndoBatch.d). It clamps pos into the document, then moves it to
    /// the start of its word, or to one past its last character when toRight is set. Block
    /// selections clamp with TextAppearance.b added to the selection mode, which is restored
    /// afterwards.
    /// </summary>
    private void SnapToWord(ref Point pos, bool toRight)
    {
      if (this.dragMode == UndoBatch.d)
      {
        if (this.selectionType == SelectionType.Block)
        {
          SourceEditor editor = (this.host.GetDocument() as SourceEditor);
          TextAppearance appearance = editor.GetSelectionMode();

          try
          {
            editor.a(appearance | TextAppearance.b);
            editor.ClampPosition(ref pos);
          }
          finally
          {
            editor.a(appearance);
          }
        }
        else
          this.host.GetDocument().ClampPosition(ref pos);

        int start, end;
        if (this.host.GetBuffer().FindWordBoundsInLine(pos.Y, pos.X, out start, out end))
          pos.X = toRight ? end + 1 : start;
      }
    }

    /// <summary>
    /// The command ExtendSelection runs during drags. The raw mouse position is adjusted to word
    /// bounds, snapped in word mode, then set as the caret, which ExtendSelection reads as the new
    /// end.
    /// </summary>
    private void MoveCaretToDragPosition()
    {
      Point validCurLoc = this.AdjustToWordBounds(this.dragPosition);

      this.SnapToWord(ref validCurLoc, this.dragForward);

      if (this.selectionType == SelectionType.Block)
      {
        SourceEditor editor = (this.host.GetDocument() as SourceEditor);
        TextAppearance appearance = editor.GetSelectionMode();

        try
        {
          editor.a(appearance | TextAppearance.b);
          this.host.SetCaretPosition(validCurLoc);
        }
        finally
        {
          editor.a(appearance);
        }
      }
      else
        this.host.SetCaretPosition(validCurLoc);
    }

    /// <summary>
    /// Rebuilds the string, replacing each maximal run of spaces with whatever IEditorSettings.a
    /// returns for the run's length and the value rg gives at the run's start. Other characters are
    /// copied as they are. For "ab   c", the run starts at i=2, k stops at 4, and a receives length
    /// 3.
    /// </summary>
    private string TabifyString(string text)
    {
      string ret = string.Empty;
      for (int i = 0; i < text.Length; i++)
      {
        if (text[i] == ' ')
        {
          int k = i;
          while (k + 1 < text.Length && text[k + 1] == ' ')
            k++;

          // Afterwards i jumps to the run's last space, so the loop's increment resumes just past
          // it.
          ret += ((IEditorSettings)this.host.GetBuffer()).a(
            k - i + 1, this.host.GetBuffer().rg(text, i), false);
          i = k;
        }
        else
        {
          ret += text[i];
        }
      }

      return ret;
    }

    private string UntabifyString(string alpha)
    {
      return this.host.GetBuffer().rf(alpha);
    }

    /// <summary>
    /// Prefixes one indent unit: rd(0) spaces when the buffer's indent mode is on, otherwise a
    /// single tab.
    /// </summary>
    private string IndentString(string alpha)
    {
      ITextBuffer buffer = this.host.GetBuffer();
      return (buffer.GetIndentMode() ? new string(' ', buffer.rd(0)) : "\t") + alpha;
    }

    /// <summary>
    /// Removes at most one indent unit of leading whitespace. k is rd(0) in indent mode or 1
    /// otherwise, and only whitespace within the first k characters goes. With k=4, "  x" loses 2
    /// characters, "      x" loses 4, and "x" loses none. Empty strings come back unchanged.
    /// </summary>
    private string UnindentString(string alpha)
    {
      if (alpha != string.Empty)
      {
        ITextBuffer buffer = this.host.GetBuffer();
        int k = buffer.GetIndentMode() ? buffer.rd(0) : 1;
        string y = alpha.Substring(0, Math.Min(k, alpha.Length));
        k = y.Length;
        k -= y.TrimStart(null).Length;

        if (k > 0)
          alpha = alpha.Remove(0, k);
      }

      return alpha;
    }

    private string LowerCaseString(string alpha) { return alpha.ToLower(); }

    private string UpperCaseString(string alpha) { return alpha.ToUpper(); }

    /// <summary>
    /// Lowercases everything, then uppercases each character that is not a break character and is
    /// either first or follows a break character. With space as a break character, "hELLO wORLD"
    /// becomes "Hello World".
    /// </summary>
    private string CapitalizeString(string alpha)
    {
      char[] chars = alpha.ToLower().ToCharArray();

      ITextBuffer buffer = this.host.GetBuffer();
      for (int i = 0; i < chars.Length; i++)
      {
        bool capitalize = !buffer.IsBreakChar(chars[i]);

        if (i != 0)
          capitalize = capitalize && buffer.IsBreakChar(chars[i - 1]);

        if (capitalize)
          chars[i] = char.ToUpper(chars[i]);
      }

      return new string(chars);
    }

    /// <summary>
    /// Drops every space and tab, inner ones included: "a b\tc" becomes "abc". UnindentOrTab
    /// applies it to a selection.
    /// </summary>
    private string RemoveSpacesInString(string alpha)
    {
      string result = string.Empty;
      string text = alpha;
      for (int i = 0; i < text.Length; i++)
      {
        char c = text[i];
        switch (c)
        {
          case ' ': continue;
          case '\t': continue;
        }
        result += c;
      }
      return result;
    }

    /// <summary>
    /// Prepends the prefix returned by the syntax service's a8b. Without an ISyntaxHighlighter, or
    /// with an empty prefix, the text is returned as is.
    /// </summary>
    private string CommentString(string text)
    {
      if (this.host.uu() is ISyntaxHighlighter)
      {
        string prefix = ((ISyntaxHighlighter)this.host.uu()).a8b();
        if (prefix != string.Empty)
          return prefix + text;
      }

      return text;
    }

    /// <summary>
    /// Removes the first occurrence of the prefix only when it starts within the leading
    /// whitespace, that is, at an index not beyond the count of leading whitespace characters. With
    /// "//", the line "   // x" becomes "    x", while "x // y" is left alone.
    /// </summary>
    private string UncommentString(string text)
    {
      if (this.host.uu() is ISyntaxHighlighter)
      {
        string prefix = ((ISyntaxHighlighter)this.host.uu()).a8b();
        if (prefix != string.Empty)
        {
          int index = text.IndexOf(prefix);
          if (index >= 0 && index <= text.Length - text.TrimStart(null).Length)
            return text.Remove(index, prefix.Length);
        }
      }
      return text;
    }

    /// <summary>
    /// Region used to paint a selection. It reads the current wrap flags, so callers compute it
    /// before those flags change.
    /// </summary>
    private Region GetSelectionRegion(SelectionType type, Rectangle rect)
    {
      return ((SyntaxEditor)this.host).a(type, rect, this.startWrapped, this.endWrapped);
    }

    /// <summary>
    /// Substring from start to end, clipped to the text. An end of int.MaxValue or past the length
    /// gives the rest of the line, and a start at or past the length gives an empty string. The
    /// open-ended ranges from GetLineRanges arrive here.
    /// </summary>
    private string SubstringRange(string text, int start, int end)
    {
      if (start < text.Length)
      {
        if (end < text.Length)
          return text.Substring(start, end - start);
        else
          return text.Substring(start);
      }

      return string.Empty;
    }

    /// <summary>
    /// Same clipping as the string overload, over a short array, casting each element to char.
    /// </summary>
    private string SubstringRange(short[] chars, int start, int end)
    {
      if (start < chars.Length)
      {
        char[] result = new char[Math.Min(end, chars.Length) - start];
        for (int i = 0; i < result.Length; i++)
          result[i] = (char)chars[i + start];
        return new string(result);
      }
      return string.Empty;
    }

    /// <summary>
    /// Appends the selected column ranges of buffer line `line` to map and returns the map's total
    /// count, including entries added by earlier calls. An end of int.MaxValue means the range runs
    /// to the end of the line; lines outside the selection add nothing.
    /// </summary>
    private int GetLineRanges(int line, ArrayList map)
    {
      switch (this.selectionType)
      {
        case SelectionType.Block:
        {
          // A block selection is defined on view rows, and one buffer line can span several of
          // them. Every view row from the line's column 0 to the column qd gives for it is
          // therefore checked.
          TextEditor view = (TextEditor)this.host.ao6();
          Point linePos = view.GetPointWithScroll(0, line);

          for (int y = linePos.Y; y <= view.GetPointWithScroll(this.host.GetBuffer().qd(line), line).Y; y++)
          {
            int beg;
            int end;
            if (this.TryGetLineSpan(y, out beg, out end, false))
            {
              // Each row's span is mapped back to buffer points and the piece on this buffer line
              // is kept. It is opened to int.MaxValue when the span continues onto a later line,
              // and starts at 0 when the span began on an earlier one.
              Point startPos = view.GetPoint(beg, y);
              Point endPos = view.ResolvePoint(end, y, false, false, true);
              if (line >= startPos.Y && line <= endPos.Y)
              {
                if (line == startPos.Y)
                  if (line == endPos.Y)
                  {
                    beg = startPos.X;
                    end = endPos.X;
                  }
                  else
                  {
                    beg = startPos.X;
                    end = int.MaxValue;
                  }
                else if (line == endPos.Y)
                {
                  beg = 0;
                  end = endPos.X;
                }
                else
                {
                  beg = 0;
                  end = int.MaxValue;
                }
                map.Add(new MutableTextSpan(beg, line, end, line));
              }
            }
          }
          break;
        }
        case SelectionType.Stream:
        {
          if (line <= this.selectionRect.Bottom && line >= this.selectionRect.Top)
          {
            int beg;
            int end;
            if (line == this.selectionRect.Top)
              if (line == this.selectionRect.Bottom)
              {
                beg = this.selectionRect.Left;
                end = this.GetSelectionRectangle().Right;
              }
              else
              {
                beg = this.selectionRect.Left;
                end = int.MaxValue;
              }
            else if (line == this.selectionRect.Bottom)
            {
              beg = 0;
              end = this.selectionRect.Right;
            }
            else
            {
              beg = 0;
              end = int.MaxValue;
            }
            map.Add(new MutableTextSpan(beg, line, end, line));
          }
          break;
        }
      }
      return map.Count;
    }

    /// <summary>
    /// Writes one line of multi-line inserted text. For lines after the first, a block insert moves
    /// the caret down one row, while other types split the line and call SelectRange with column 0
    /// and the following line. The returned length lets InsertText step back before the next block
    /// row.
    /// </summary>
    private int InsertLinePart(SelectionType type, string text, bool newLine)
    {
      if (newLine)
        if (type == SelectionType.Block)
          this.host.MoveCaretDown();
        else
        {
          this.host.GetDocument().SplitLine();
          this.host.SelectRange(0, this.host.GetCaretPosition().Y + 1);
        }

      this.host.GetDocument().InsertText(text);

      return text.Length;
    }

    private CommandTable GetCommandTable()
    {
      return ((ShortcutRegistry)this.host.ape()).GetCommands();
    }

    /// <summary>
    /// Passes a string of count tabs, together with count, to rg. ReindentLines feeds the result to
    /// rc to build the indentation for level n.
    /// </summary>
    private int GetTabbedLength(int count)
    {
      return this.host.GetBuffer().rg(new string('\t', count), count);
    }

    /// <summary>
    /// host.p() runs before any subscribers are called.
    /// </summary>
    protected internal void RaiseSelectionChanged()
    {
      ((SyntaxEditor)this.host).p();
      if (this.selectionChanged != null)
        this.selectionChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Puts the selection on the clipboard as plain text, optionally as RTF too. The selection type
    /// is stored under DataFormats.Serializable so PasteText can restore a block selection.
    /// </summary>
    protected void CopyToClipboard()
    {
      DataObject dataObject = new DataObject();
      string text = this.GetSelectedTextWithNewlines();

      if (text != string.Empty)
      {
        dataObject.SetText(text);

        // With DisplayKind.q set, an IEditorSettings exporter writes the text in FileFormat.b to a
        // StringWriter, and the result is added as RTF. The raw text from GetSelectedText is
        // passed along only when the document's abz() is true.
        if ((this.options & DisplayKind.q) != 0)
        {
          IEditorSettings exporter = new IEditorSettings((SourceEditor)null);
          exporter.a(this.host);
          exporter.a(text, this.host.GetDocument().abz() ? this.GetSelectedText() : null);

          StringWriter sw = new StringWriter();
          try
          {
            exporter.WriteContent(sw, FileFormat.b);
            text = sw.ToString();
            if (text != string.Empty)
              dataObject.SetText(text, TextDataFormat.Rtf);
          }
          finally
          {
            sw.Close();
          }
        }
      }
      else
        dataObject.SetData(text);

      // The type is stored only when something is selected.
      if (this.GetSelectionType() != SelectionType.None)
        dataObject.SetData(DataFormats.Serializable, this.GetSelectionType());
      // The second argument asks Windows Forms to keep the data on the clipboard after the
      // application exits.
      Clipboard.SetDataObject(dataObject, true);
    }

    /// <summary>
    /// In OnDragTick, Alt held down turns a drag into a block selection.
    /// </summary>
    protected bool IsAltPressed() { return (Control.ModifierKeys & Keys.Alt) != 0; }

    /// <summary>
    /// Applies newType and newRect to the given fields after normalizing: edit option 1 or a
    /// collapsed rectangle forces None, and None resets the rectangle to Empty and clears both wrap
    /// flags. changed is set whenever the request differs from the current state, even if
    /// normalization ends where it started. Example: Stream with (4,2,0,0) is collapsed, so the
    /// result is None with Rectangle.Empty.
    /// </summary>
    protected void UpdateSelectionState(ref SelectionType currentType, SelectionType newType, ref Rectangle currentRect, Rectangle newRect, ref bool changed)
    {
      changed = false;
      if (currentType != newType || currentRect != newRect)
      {
        // Painting happens only outside document edits (edit depth 0). The old region is captured
        // before the fields change, then joined with the new one so the control is invalidated
        // once; both regions are disposed here.
        bool updateRequired = (this.host.GetDocument().GetEditDepth() == 0);
        Region a = updateRequired ? this.GetSelectionRegion(currentType, currentRect) : null;

        if ((1 & (int)this.options) != 0)
          newType = SelectionType.None;
        else if (this.IsRectangleCollapsed(newType, newRect))
          newType = SelectionType.None;

        if (newType == SelectionType.None)
        {
          newRect = Rectangle.Empty;
          this.startWrapped = false;
          this.endWrapped = false;
        }

        changed = true;
        currentRect = newRect;
        currentType = newType;

        if (updateRequired)
        {
          Region b = this.GetSelectionRegion(newType, newRect);

          if (a == null)
            a = b;
          else if (b != null)
          {
            a.Union(b);
            b.Dispose();
          }

          if (a != null)
          {
            ((SyntaxEditor)this.host).Invalidate(a, false);
            a.Dispose();
          }
        }
      }
    }

    /// <summary>
    /// Reindents the selected lines, or the single line `line` when nothing is selected, using the
    /// syntax service's text and indent level for each line. Everything runs in one edit
    /// (EditAction.g) and one update block. The selection and caret are saved through
    /// SaveSelectionState before the edits and restored in finally.
    /// </summary>
    protected void ReindentLines(bool refresh, bool includeEmpty, int line)
    {
      if (!((SourceEditor)this.host.GetDocument()).CanCopy())
        return;

      // With no selection, the whole of `line` is selected as a one-line stream. If that
      // collapses, as on an empty line, the method does nothing further.
      if (this.IsSelectionNone())
        this.SetSelection(SelectionType.Stream,
          new Rectangle(0, line, this.host.GetBuffer().GetLineText(line).Length, 0));

      if (!this.IsSelectionNone())
      {
        SourceEditor editor = (SourceEditor)this.host.GetDocument();

        this.BeginUpdate();
        editor.BeginEdit(EditAction.g);
        editor.SetEditState(editor.GetEditState() | EditEventKind.v);

        SelectionType rt;
        int by, bx, bw;

        this.SaveSelectionState((bi)editor, out rt, out by, out bx, out bw);

        try
        {
          if (refresh)
            editor.RefreshView();

          ISyntaxHighlighter si = (ISyntaxHighlighter)this.host.GetDocument().GetSyntaxService();
          IEditorSettings settings = (IEditorSettings)this.host.GetBuffer();

          for (int f = this.selectionRect.Top; f <= this.selectionRect.Bottom; f++)
          {
            // Lines for which qc returns null are skipped.
            LineContent lineContent = settings.qc(f);

            if (lineContent != null)
            {
              string s = lineContent.pu();
              string t = s.TrimStart(null);

              // Blank lines are left alone unless includeEmpty is set.
              if (t != string.Empty || includeEmpty)
              {
                // a is the replacement text from a77, m is the current indent width in characters,
                // and n is the level from a76. With a negative n, p stays empty.
                string a = si.a77(f, s, lineContent.pw());
                int m = s.Length - t.Length;
                int n = si.a76(f, false);

                if (n >= 0 || a != s)
                {
                  string p = (n >= 0) ? settings.rc(this.GetTabbedLength(n), 0) : string.Empty;

                  // When the text itself changes, the whole line is rewritten as indent plus
                  // trimmed text, with notifications suspended if the length is unchanged. The
                  // continue still runs the finally, so ResumeNotifications pairs with
                  // SuspendNotifications.
                  if (a != s)
                  {
                    bool repLen = a.Length == s.Length;
                    if (repLen)
                      editor.SuspendNotifications();
                    try
                    {
                      editor.MoveCaretTo(0, f);
                      editor.DeleteCharsRight(int.MaxValue);
                      editor.InsertText(p + a.TrimStart(null));
                      continue;
                    }
                    finally
                    {
                      if (repLen)
                        editor.ResumeNotifications();
                    }
                  }
                  else
                  {
                    // When only the indentation differs, the first m characters are replaced by p.
                    // For s = "    foo" and p = "\t", 4 characters are deleted and a tab is
                    // inserted.
                    if (p != s.Substring(0, m))
                    {
                      if (m >= 0)
                      {
                        editor.MoveCaretTo(0, f);
                        editor.DeleteCharsRight(m);
                      }
                      editor.InsertText(p);
                    }
                  }
                }
              }
            }
          }
        }
        finally
        {
          this.RestoreSelectionState((bi)editor, rt, by, bx, bw);
          editor.EndEdit();
          this.EndUpdate();
        }
      }
    }

    /// <summary>
    /// With no selection there are no locked lines to report. This guards pasting, cutting a line
    /// and tab-indenting.
    /// </summary>
    private bool HasLockedLines()
    {
      if (!this.IsSelectionNone())
      {
        Rectangle rect = this.GetSelectionRectangle();

        // The loop runs through Bottom, so the selection's last line is checked too.
        for (int w = rect.Top; w <= this.GetSelectionRectangle().Bottom; w++)
          if (this.host.GetDocument().IsLineLocked(w))
            return true;
      }

      return false;
    }

    /// <summary>
    /// True when point lies inside the text bounds but within one character cell of their edge; the
    /// inner rectangle is the bounds shrunk by apd().aj() horizontally and apd().ak() vertically.
    /// Example: bounds (0,0,400,300) with 8-by-16 cells give an inner rectangle of (8,16,384,268),
    /// so (200,10) is on the border and (200,100) is not.
    /// </summary>
    protected internal bool IsPointOnSelectionBorder(Point point)
    {
      Rectangle toleranceRect = this.host.GetTextBounds();
      Rectangle smallerToleranceRect = toleranceRect;

      smallerToleranceRect.Inflate(-this.host.apd().aj(), -this.host.apd().ak());
      // When host.al1() is true and either al3() is false or the point is at or past the column
      // aof gives, only the top and bottom bands count, and X is not checked.
      if (this.host.al1())
      {
        if (!this.host.al3() || point.X >= this.host.aof(this.host.apb().sn(), 0).X)
        {
          if (point.Y >= toleranceRect.Top && point.Y <= toleranceRect.Bottom)
            return (point.Y >= smallerToleranceRect.Top) ? point.Y > smallerToleranceRect.Bottom : true;
          return false;
        }
      }

      if (toleranceRect.Contains(point))
        return !smallerToleranceRect.Contains(point);

      return false;
    }

    /// <summary>
    /// Scrolls at most one step, checking top, bottom, left and right in that order, when point is
    /// within one character of that edge. The step is one character height or width in
    /// LayoutMode.c, otherwise 1. Returns whether either scroll offset changed. Example: with
    /// bounds.Top 0, charHeight 16 and point.Y 5, 5 - 16 &lt; 0, so the vertical offset drops by
    /// one step.
    /// </summary>
    protected internal bool ScrollIntoView(Point point)
    {
      Rectangle bounds = this.host.GetTextBounds();
      int oldX = this.host.apx().a0g();
      int oldY = this.host.apx().a0e();
      bool flag = this.host.apj().ayd() == LayoutMode.c;
      int charHeight = this.host.apd().ak();
      int charWidth = this.host.apd().aj();

      if (point.Y - charHeight < bounds.Top)
      {
        IItemOwner owner = this.host.apx();
        owner.a0f(owner.a0e() - (flag ? charHeight : 1));
      }
      else if (point.Y + charHeight > bounds.Bottom)
      {
        IItemOwner owner = this.host.apx();
        owner.a0f(owner.a0e() + (flag ? charHeight : 1));
      }
      else if (point.X - charWidth < bounds.Left)
      {
        IItemOwner owner = this.host.apx();
        owner.a0h(owner.a0g() - (flag ? charWidth : 1));
      }
      else if (point.X + charWidth > bounds.Right)
      {
        IItemOwner owner = this.host.apx();
        owner.a0h(owner.a0g() + (flag ? charWidth : 1));
      }

      return (oldX != this.host.apx().a0g()) ? true : (oldY != this.host.apx().a0e());
    }

    /// <summary>
    /// Start and end are passed with their wrap flags to the host's b. The box spans the two
    /// results plus one line height (apd().ak()), so the last line is covered. A zero rectangle
    /// comes back when nothing is selected.
    /// </summary>
    protected internal Rectangle GetSelectionBounds()
    {
      if (!this.IsSelectionNone())
      {
        Point point = ((SyntaxEditor)this.host).b(this.selectionRect.Location, this.startWrapped);
        Point point2 = ((SyntaxEditor)this.host).b(this.selectionRect.Location + this.selectionRect.Size, this.endWrapped);
        return new Rectangle(point.X, point.Y, point2.X - point.X, (point2.Y - point.Y) + this.host.apd().ak());
      }
      return new Rectangle(0, 0, 0, 0);
    }

    /// <summary>
    /// Timer handler for mouse drags. It returns at once when no drag mode is set or a document
    /// edit is open. The pointer is converted with TextAppearance.b removed from the selection
    /// mode, which is restored afterwards. Work is done only when the text position changed, except
    /// in line mode (e), which is re-evaluated on every tick.
    /// </summary>
    protected internal void OnDragTick(object sender, EventArgs e)
    {
      if (this.dragMode == UndoBatch.a || this.host.GetDocument().GetEditDepth() > 0)
        return;

      Point point = this.host.PointToClient(Cursor.Position);
      bool autoScroll = false;
      Point newPos = Point.Empty;

      SourceEditor editor = (this.host.GetDocument() as SourceEditor);
      TextAppearance appearance = editor.GetSelectionMode();
      try
      {
        editor.a(appearance & ~TextAppearance.b);
        newPos = ((SyntaxEditor)this.host).a(point.X, point.Y, ref autoScroll);
      }
      finally
      {
        editor.a(appearance);
      }

      if (!newPos.Equals(this.dragPosition) || this.dragMode == UndoBatch.e)
      {
        TextEditor view = this.host.ao6() as TextEditor;
        switch (this.dragMode)
        {
          // Mode b moves the caret to the pointer only when the pointer is inside the text area
          // and off its border band.
          case UndoBatch.b:
            if (this.host.GetTextBounds().Contains(point) && !this.IsPointOnSelectionBorder(point))
            {
              this.BeginUpdate();
              // The view's scroll offset is raised by one around each caret or selection change
              // and lowered in finally, keeping the two in step even if the change throws.
              view.SetScrollOffset(view.GetScrollOffset() + 1);
              try
              {
                view.SetAutoScroll(autoScroll);
                this.host.SetCaretPosition(newPos);
              }
              finally
              {
                view.SetScrollOffset(view.GetScrollOffset() - 1);
                this.EndUpdate();
              }
            }
            break;

          // Mode c extends from the anchor to the pointer. A timer call passes a non-null e, so
          // oldType is None.
          case UndoBatch.c:
            this.BeginUpdate();
            view.SetScrollOffset(view.GetScrollOffset() + 1);
            try
            {
              this.dragPosition = newPos;
              view.SetAutoScroll(autoScroll);
              this.ExtendSelection(e != null ? SelectionType.None : this.selectionType, this.IsAltPressed() ? SelectionType.Block : SelectionType.Stream, this.anchor, this.extendCommand);
            }
            finally
            {
              view.SetScrollOffset(view.GetScrollOffset() - 1);
              this.EndUpdate();
            }
            break;

          case UndoBatch.e:
            this.BeginUpdate();
            view.SetScrollOffset(view.GetScrollOffset() + 1);
            try
            {
              view.SetAutoScroll(autoScroll);
              Point curLoc = this.anchor;

              if (newPos.Y < this.anchor.Y)
                curLoc = new Point(0, this.anchor.Y + 1);
              else if (newPos.Y >= this.anchor.Y)
                curLoc.X = 0;

              // Leaving column 0 switches the drag to mode c for the rest of the drag.
              if (newPos.X != 0)
              {
                curLoc.X = 0;
                this.dragMode = UndoBatch.c;
              }
              else if (newPos.Y >= this.anchor.Y)
                newPos.Y += 1;

              // The extension is skipped when neither the end nor the origin changed.
              if (!this.dragPosition.Equals(newPos) || !this.anchor.Equals(curLoc))
              {
                this.dragPosition = newPos;
                this.ExtendSelection(e != null ? SelectionType.None : this.selectionType, this.IsAltPressed() ? SelectionType.Block : SelectionType.Stream, curLoc, this.extendCommand);
              }
            }
            finally
            {
              view.SetScrollOffset(view.GetScrollOffset() - 1);
              this.EndUpdate();
            }
            break;

          // Mode d judges direction from the previous drag position against the anchor, before
          // dragPosition is updated. The origin snaps to the start of the anchor's word when
          // dragging forward and past its end when dragging backward, so the anchor's word stays
          // selected.
          case UndoBatch.d:
            this.BeginUpdate();
            view.SetScrollOffset(view.GetScrollOffset() + 1);
            try
            {
              view.SetAutoScroll(autoScroll);

              this.dragForward = this.dragPosition.Y > this.anchor.Y || this.dragPosition.Y == this.anchor.Y && !(this.dragPosition.X < this.anchor.X);

              Point origin = this.anchor;
              this.SnapToWord(ref origin, !this.dragForward);

              this.dragPosition = newPos;

              this.ExtendSelection(e != null ? SelectionType.None : this.selectionType, this.IsAltPressed() ? SelectionType.Block : SelectionType.Stream, origin, this.extendCommand);
            }
            finally
            {
              view.SetScrollOffset(view.GetScrollOffset() - 1);
              this.EndUpdate();
            }
            break;

          default:
            return;
        }
      }
    }

    /// <summary>
    /// Gives the selected column range on view row y. A multi-row stream yields start.X..MaxValue
    /// on its first row, 0..end.X on its last row, and 0..MaxValue in between. A block, or a
    /// selection on a single row, gives start.X..end.X, ordered. With catEmptyLine set, an empty
    /// range counts as not selected.
    /// </summary>
    protected internal bool TryGetLineSpan(int y, out int range1, out int range2, bool catEmptyLine)
    {
      bool result = false;
      range1 = 0;
      range2 = 0;

      if (!this.IsSelectionNone())
      {
        TextEditor view = (TextEditor)this.host.ao6();
        Point start = view.ResolvePointSimple(this.selectionRect.Left, this.selectionRect.Top, this.startWrapped);
        Point end = view.ResolvePointSimple(this.selectionRect.Right, this.selectionRect.Bottom, this.endWrapped);
        result = (y >= start.Y && y <= end.Y);

        if (result)
        {
          if ((this.selectionType == SelectionType.Block) ||
            (start.Y == end.Y))
          {
            range1 = start.X;
            range2 = end.X;
            // A zero-width block over several rows selects whole rows instead. The exception is
            // its last row when the block sits at column 0, which gets 0..0.
            if ((this.selectionType == SelectionType.Block) && range1 == range2 && start.Y != end.Y)
            {
              if (!(range1 == 0 && y == end.Y))
                range2 = int.MaxValue;
              range1 = 0;
            }
          }
          else if (y == start.Y)
          {
            range1 = start.X;
            range2 = int.MaxValue;
          }
          else if (y == end.Y)
          {
            range1 = 0;
            range2 = end.X;
          }
          else
          {
            range1 = 0;
            range2 = int.MaxValue;
          }

          this.OrderRange(ref range1, ref range2);
        }
      }

      if (result)
        return catEmptyLine ? range2 > range1 : true;
      return false;
    }

    /// <summary>
    /// For a stream this is true only when point equals the selection's start or end exactly, not
    /// anywhere between. For a block, points are compared in view coordinates: the point must be on
    /// the start or end row and in the start or end column. With no selection it returns true.
    /// </summary>
    protected internal bool IsPointInSelection(Point point)
    {
      switch (this.selectionType)
      {
        case SelectionType.Stream:
          if (this.selectionRect.Top != point.Y || this.selectionRect.Left != point.X)
          {
            if (this.selectionRect.Bottom == point.Y)
              return this.selectionRect.Right == point.X;
            return false;
          }
          return true;
        case SelectionType.Block:
          {
            TextEditor view = (TextEditor)this.host.ao6();
            Point start = view.ResolvePointSimple(this.selectionRect.Left, this.selectionRect.Top, this.startWrapped);
            Point end = view.ResolvePointSimple(this.selectionRect.Right, this.selectionRect.Bottom, this.endWrapped);
            Point e = view.GetPointFromPoint(point);
            if (start.Y != e.Y && end.Y != e.Y)
              return false;
            if (start.X != e.X)
              return (end.X == e.X);
            return true;
          }
      }
      return true;
    }

    /// <summary>
    /// True when rect, read with the current selection type, would collapse to no selection.
    /// </summary>
    protected internal bool IsRectangleSelected(Rectangle rect) { return this.IsRectangleCollapsed(this.selectionType, rect); }

    /// <summary>
    /// Stream: a negative height, or a zero height with width &lt;= 0, is empty, so (4,2,0,0)
    /// collapses while (4,2,-3,1) does not, since it spans two lines. Block: a negative height is
    /// empty; otherwise it collapses only when the resolved start X lies right of the end X, so a
    /// zero-width block stays. Any other type counts as collapsed.
    /// </summary>
    protected internal bool IsRectangleCollapsed(SelectionType type, Rectangle rect)
    {
      switch (type)
      {
        case SelectionType.Stream:
          if (rect.Height >= 0)
          {
            if (rect.Height != 0)
              return false;
            return rect.Width <= 0;
          }
          return true;
        case SelectionType.Block:
          {
            TextEditor view = (TextEditor)this.host.ao6();
            if (rect.Height >= 0)
              return view.ResolvePointSimple(rect.Left, rect.Top, this.startWrapped).X > view.ResolvePointSimple(rect.Right, rect.Bottom, this.endWrapped).X;
            return true;
          }
      }
      return true;
    }

    protected internal bool IsSelectionRectangleActive() { return this.IsRectangleSelected(this.selectionRect); }

    /// <summary>
    /// Repaints the current selection area; this is skipped while a document edit is open.
    /// </summary>
    protected internal void InvalidateSelection()
    {
      if (this.host.GetDocument().GetEditDepth() == 0)
      {
        Region a = this.GetSelectionRegion(this.selectionType, this.selectionRect);
        if (a != null)
        {
          ((SyntaxEditor)this.host).Invalidate(a, false);
          a.Dispose();
        }
      }
    }

    /// <summary>
    /// Repaints when DisplayKind.f is set or either compared color pair differs.
    /// </summary>
    protected internal void RefreshSelectionIfNeeded()
    {
      if (!this.IsSelectionNone())
        if ((this.options & DisplayKind.f) != 0
            || this.GetBackColor() != this.GetCaretColor()
            || this.GetForeColor() != this.GetLineColor())
          this.InvalidateSelection();
    }

    protected internal void ExtendSelectionToCaret(bool keep) { this.SetAnchor(this.host.GetCaretPosition(), keep); }

    /// <summary>
    /// With keep set, an existing anchor survives when point is on an end of the selection;
    /// otherwise point becomes the anchor.
    /// </summary>
    protected internal void SetAnchor(Point point, bool keep)
    {
      if (!keep || this.selectionType == SelectionType.None || !this.IsPointInSelection(point))
        this.anchor = point;
    }

    /// <summary>
    /// If the selection may be deleted, it is deleted and nothing else happens. When the caret
    /// column is at least qd of its line, the next line is joined on. With select, a stream
    /// extension by the SelectStreamPageDown command and its deletion run as one edit, and a
    /// selection that could not be deleted is cleared. Otherwise one character right of the caret
    /// is deleted.
    /// </summary>
    protected internal void MoveRight(bool select)
    {
      if (this.CanDeleteSelection())
      {
        this.DeleteSelectedText();
        return;
      }

      if (this.host.GetCaretPosition().X >=
        this.host.GetBuffer().qd(this.host.GetCaretPosition().Y))
      {
        this.host.GetDocument().JoinWithNextLine();
        return;
      }

      if (select)
      {
        bool deleted = true;
        this.host.GetDocument().BeginEdit(EditAction.c);
        this.BeginUpdate();
        try
        {
          this.SelectStreamPageDown();
          deleted = this.DeleteSelectedText();
        }
        finally
        {
          this.EndUpdate();
          this.host.GetDocument().EndEdit();
        }

        if (deleted || this.IsSelectionNone())
          return;

        this.ClearSelection();

        return;
      }

      this.host.GetDocument().DeleteCharsRight(1);
    }

    /// <summary>
    /// Leftward counterpart of MoveRight. At column 0 on a later line, SelectRange receives column
    /// qd of the previous line and that line, then the two lines are joined in one edit; at (0,0)
    /// nothing happens. The select path uses the SelectStreamPageUp command.
    /// </summary>
    protected internal void MoveLeft(bool select)
    {
      if (this.CanDeleteSelection())
      {
        this.DeleteSelectedText();
        return;
      }

      if (this.host.GetCaretPosition().X == 0)
      {
        if (this.host.GetCaretPosition().Y > 0)
        {
          this.host.GetDocument().BeginEdit(EditAction.e);
          try
          {
            this.host.SelectRange(
              this.host.GetBuffer().qd(this.host.GetCaretPosition().Y - 1), this.host.GetCaretPosition().Y - 1);

            this.host.GetDocument().JoinWithNextLine();
          }
          finally
          {
            this.host.GetDocument().EndEdit();
          }
        }
      }
      else
      {
        if (select)
        {
          bool deleted = true;
          this.BeginUpdate();
          this.host.GetDocument().BeginEdit(EditAction.c);
          try
          {
            this.SelectStreamPageUp();
            deleted = this.DeleteSelectedText();
          }
          finally
          {
            this.host.GetDocument().EndEdit();
            this.EndUpdate();
          }
          if (deleted || this.IsSelectionNone())
            return;
          this.ClearSelection();
          return;
        }

        this.host.GetDocument().DeleteCharsLeft(1);
      }
    }

    /// <summary>
    /// Pushes the selection ends and the caret onto the document's caret stack and returns their
    /// indexes. top and bottom are -1 when nothing is selected.
    /// </summary>
    protected internal void SaveSelectionState(bi document, out SelectionType mode, out int top, out int bottom, out int cury)
    {
      mode = this.GetSelectionType();
      if (!this.IsSelectionNone())
      {
        top = document.PushCaret(this.selectionRect.Location);
        bottom = document.PushCaret(new Point(this.selectionRect.Right, this.selectionRect.Bottom));
      }
      else
      {
        top = -1;
        bottom = -1;
      }

      cury = document.PushCaret(document.GetCaretPosition());
    }

    /// <summary>
    /// The caret is popped first and handed to document.acu, then the end and the start are popped,
    /// reversing the push order, and rebuild the selection with the saved type. When the indexes
    /// are -1 the selection is cleared.
    /// </summary>
    protected internal void RestoreSelectionState(bi document, SelectionType mode, int top, int bottom, int cury)
    {
      document.acu(document.PopCaret(cury));
      if (top >= 0 && bottom >= 0)
      {
        Point p1 = document.PopCaret(bottom);
        Point p2 = document.PopCaret(top);
        this.SetSelectionRange(mode, p2, p1);
        return;
      }

      this.ClearSelection();
    }

    /// <summary>
    /// Passes the start (false) and the end (true), with the four coordinates, to GeometryHelper.a.
    /// The rectangle is rebuilt only when either call reports a change. This does nothing inside
    /// update blocks or with no selection.
    /// </summary>
    protected internal void MoveSelectionEdges(int x1, int y1, int x2, int y2)
    {
      if (this.updateCount == 0 && !this.IsSelectionNone())
      {
        Point start = this.selectionRect.Location;
        Point end = new Point(this.selectionRect.Right, this.selectionRect.Bottom);
        bool flag = GeometryHelper.a(x1, y1, x2, y2, ref start, false);
        bool flag2 = GeometryHelper.a(x1, y1, x2, y2, ref end, true);

        if (flag || flag2)
          this.SetSelection(this.selectionType, new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y));
      }
    }

    protected internal void StartDragTimer()
    {
      this.dragTimer.Start();
    }

    /// <summary>
    /// Stops the timer and resets the mode and the direction, but only when a drag mode is set.
    /// </summary>
    protected internal void StopDragTimer()
    {
      if (this.dragMode != UndoBatch.a)
      {
        this.dragTimer.Stop();
        this.dragMode = UndoBatch.a;
        this.dragForward = false;
      }
    }

    /// <summary>
    /// True when DisplayKind.j is set, DisplayKind.i is clear and something is selected.
    /// ReplaceSelectionWith and PerformEnterKey then delete the selection before inserting.
    /// </summary>
    protected internal bool IsAutoCopyEnabled()
    {
      return ((this.options & DisplayKind.j) != 0) && ((this.options & DisplayKind.i) == 0) && !this.IsSelectionNone();
    }

    /// <summary>
    /// When DisplayKind.i is set, MoveLeft and MoveRight do not delete the selection, and PasteText
    /// keeps it selected.
    /// </summary>
    protected internal bool CanDeleteSelection()
    {
      return ((this.options & DisplayKind.i) == 0) && !this.IsSelectionNone();
    }

    /// <summary>
    /// Clipboard.GetDataObject can throw, for example when the clipboard is held elsewhere. Any
    /// exception becomes null, which callers test for.
    /// </summary>
    protected internal System.Windows.Forms.IDataObject GetClipboardData()
    {
      try
      {
        return Clipboard.GetDataObject();
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Converts (x, y) to a view point and tests it against that row's span: beg &lt;= X &lt; end
    /// is inside, and X == end also counts when atEnd is set. With span 3..7, X = 7 is inside only
    /// with atEnd.
    /// </summary>
    protected internal bool IsPointInSelectionRow(int x, int y, bool atEnd)
    {
      if (!this.IsSelectionNone())
      {
        Point pos = this.host.ao6().GetPointWithScroll(x, y);
        int beg, end;

        if (this.TryGetSelectionSpan(pos.Y, out beg, out end))
        {
          if (pos.X >= beg)
            if (pos.X >= end)
              if (atEnd)
                return pos.X == end;
              else
                return false;
            else
              return true;
          else
            return false;
        }
      }
      return false;
    }

    /// <summary>
    /// Copies the options and colors first and the selection last, so the copied options already
    /// apply when the selection is validated.
    /// </summary>
    public void CopyStateFrom(EditorBase source)
    {
      this.SetEditOptions(source.GetEditOptions());
      this.SetForeColor(source.GetForeColor());
      this.SetBackColor(source.GetBackColor());
      this.SetLineColor(source.GetLineColor());
      this.SetCaretColor(source.GetCaretColor());
      this.SetGutterColor(source.GetGutterColor());
      this.SetSelection(source.GetSelectionType(), source.GetSelectionRectangle());
    }

    public void ApplyTransform(cz transform)
    {
      this.ApplyTransformToSelection(transform, false, false);
    }

    /// <summary>
    /// Rewrites text through transform. Without a selection it acts only when force is set. With
    /// one, each selected line is transformed, the results are joined with the string
    /// document.GetFileName() returns, and they are reinserted through InsertText, which reselects
    /// the new text.
    /// </summary>
    public void ApplyTransformToSelection(cz transform, bool force, bool wholeLine)
    {
      if (force || !this.IsSelectionNone())
      {
        int posShift = 0;
        bi document = this.host.GetDocument();

        // No selection: with wholeLine, the caret line is replaced and the caret keeps its
        // distance from the line end. Caret 5 in a 7-character line that grows to 9 ends at 5 - 7
        // + 9 = 7. Without wholeLine, only the character under the caret is replaced, and nothing
        // happens at or past the line end.
        if (this.IsSelectionNone())
        {
          ITextBuffer buffer = document.GetDocument();
          Point point = document.GetCaretPosition();
          string lineText = buffer.GetLineText(point.Y);
          if (wholeLine || document.GetCaretPosition().X < lineText.Length)
          {
            document.BeginEdit(EditAction.h);
            try
            {
              if (wholeLine)
              {
                posShift = document.GetCaretPosition().X - lineText.Length;
                document.MoveCaretToColumn(0);
                document.DeleteCharsRight(int.MaxValue);
                lineText = transform(lineText);
                posShift += lineText.Length;
                document.InsertText(lineText);
                document.MoveCaretToColumn(posShift);
              }
              else
              {
                char str = lineText[point.X];
                document.DeleteCharsRight(1);
                document.InsertText(transform(str.ToString()));
              }
            }
            finally
            {
              document.EndEdit();
            }
          }
          return;
        }

        posShift = 0;
        Rectangle rect;
        // wholeLine moves the start to column 0 of the first line, and the width is set to the old
        // Right so the end point stays put. posShift remembers the old start column.
        if (wholeLine)
        {
          rect = this.GetSelectionRectangle();
          posShift = rect.Left;
          this.SetSelectionRectangle(new Rectangle(0, rect.Top, rect.Right, rect.Height));
        }

        StringBuilder builder = new StringBuilder();

        int selectionSize = this.GetSelectedLineCount();
        for (int i = 0; i < selectionSize; i++)
        {
          string text = this.GetSelectedLineText(i);
          string newText;

          // The last line of a stream selection that ends at column 0 holds no selected
          // characters, so it passes through untransformed.
          if (i == selectionSize - 1 && this.selectionType == SelectionType.Stream
            && this.selectionRect.Right == 0)
          {
            newText = text;
          }
          else
          {
            newText = transform(text);
          }

          // posShift adds the first line's length change so that the start can be restored
          // afterwards. A start column of 4 and a first line gaining a 2-character prefix give a
          // restored start of 0 + 6 = 6, and the result is never below 0.
          if (wholeLine && i == 0)
            posShift += newText.Length - text.Length;

          builder.Append(newText);
          if (i < selectionSize - 1)
            builder.Append(document.GetFileName());
        }

        // InsertText deletes the old selection and selects the inserted text, whose Left is 0 when
        // wholeLine widened it.
        this.InsertText(builder.ToString(), (this.GetSelectionType() != SelectionType.None) ? this.GetSelectionType() : SelectionType.Stream);

        if (wholeLine)
        {
          rect = this.GetSelectionRectangle();
          this.SetSelectionRange(this.GetSelectionType(),
            new Point(Math.Max(rect.Left + posShift, 0), rect.Top),
            new Point(rect.Right, rect.Bottom));
        }
      }
    }

    /// <summary>
    /// Same as TryGetLineSpan with catEmptyLine set, so an empty range on row y reads as not
    /// selected.
    /// </summary>
    public bool TryGetSelectionSpan(int y, out int range1, out int range2)
    {
      return this.TryGetLineSpan(y, out range1, out range2, true);
    }

    public bool IsPointSelected(Point point) { return this.IsPointInSelectionRow(point.X, point.Y, false); }

    public bool IsCellSelected(int x, int y) { return this.IsPointInSelectionRow(x, y, false); }

    public void ClearSelection() { this.SetSelectionType(SelectionType.None); }

    /// <summary>
    /// Drops the selected text at point, moving it when move is set and copying it otherwise. It
    /// acts only when point is outside the selection, the document is not locked and something is
    /// selected. It returns whether those conditions held, not whether text was inserted.
    /// </summary>
    public bool TrySelectAt(Point point, bool move)
    {
      bool result = !this.IsPointSelected(point) && !this.host.GetDocument().GetLockedMode() && !this.IsSelectionNone();
      if (result)
      {
        bool deleted = true;
        SelectionType type = this.selectionType;
        bi document = this.host.GetDocument();
        this.BeginUpdate();
        document.BeginEdit(EditAction.h);
        try
        {
          // The drop point is pushed before the source is deleted and popped after, so the
          // position handed to document.acu is the one the document returns after the deletion.
          int offset = document.PushCaret(point);
          string oldSelText = this.GetSelectedTextWithNewlines();

          if (move)
            deleted = this.DeleteSelectedText();

          document.acu(document.PopCaret(offset));

          if (deleted)
          {
            this.ClearSelection();
            this.InsertText(oldSelText, type);
          }
        }
        finally
        {
          document.EndEdit();
          this.EndUpdate();
        }

        if (!deleted && !this.IsSelectionNone())
          this.ClearSelection();
      }
      return result;
    }

    public void SetSelection(SelectionType type, Rectangle rect)
    {
      // Validates the requested type against indentMode first, so a mode change cannot leave a
      // disallowed type.
      this.ValidateSelectionType(ref type);

      // The change event is raised here only outside update blocks; inside one, EndUpdate compares
      // against the saved state instead.
      bool changed = false;
      this.UpdateSelectionState(ref this.selectionType, type, ref this.selectionRect, rect, ref changed);
      if (changed && this.updateCount == 0)
        this.RaiseSelectionChanged();

      if (this.IsSelectionNone())
        this.selectionType = SelectionType.None;
    }

    /// <summary>
    /// The end is stored as a size relative to the start: start (3,1) and end (2,4) give X=3, Y=1,
    /// Width=-1, Height=3.
    /// </summary>
    public void SetSelectionRange(SelectionType type, Point start, Point end)
    {
      this.SetSelection(type, new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y));
    }

    /// <summary>
    /// Each of these runs its RunCommand counterpart as a stream extension.
    /// </summary>
    public void SelectStreamLeft() { this.RunCommandGfh(SelectionType.Stream); }
    public void SelectStreamRight() { this.RunCommandGfi(SelectionType.Stream); }
    public void SelectStreamPageUp() { this.RunCommandGfl(SelectionType.Stream); }
    public void SelectStreamPageDown() { this.RunCommandGfm(SelectionType.Stream); }
    public void SelectStreamHome() { this.RunCommandGfj(SelectionType.Stream); }
    public void SelectStreamEnd() { this.RunCommandGfk(SelectionType.Stream); }
    public void SelectStreamWordLeft() { this.RunCommandGfn(SelectionType.Stream); }
    public void SelectStreamWordRight() { this.RunCommandGfo(SelectionType.Stream); }
    public void SelectStreamUp() { this.RunCommandGfp(SelectionType.Stream); }
    public void SelectStreamDown() { this.RunCommandGfq(SelectionType.Stream); }
    public void SelectStreamBackspace() { this.RunCommandGfr(SelectionType.Stream); }
    public void SelectStreamLine() { this.RunCommandGfs(SelectionType.Stream); }
    public void SelectStreamParagraph() { this.RunCommandGft(SelectionType.Stream); }
    public void SelectStreamDocument() { this.RunCommandGfu(SelectionType.Stream); }

    /// <summary>
    /// Selects the caret's view row as a stream, from its column 0 to column 0 of the next row. The
    /// positions are computed with TextAppearance.c added to the selection mode, which is restored
    /// in finally.
    /// </summary>
    public void SelectCurrentLine()
    {
      SourceEditor editor = (this.host.GetDocument() as SourceEditor);
      TextAppearance appearance = editor.GetSelectionMode();

      try
      {
        editor.a(appearance | TextAppearance.c);
        Point linePos = this.host.ao6().GetPointFromPoint(this.host.GetCaretPosition());

        linePos.X = 0;

        Point start = this.host.ao6().GetPointNoAdjust(linePos);

        linePos.Y += 1;

        Point end = this.host.ao6().GetPointNoAdjust(linePos);

        this.SetSelectionRange(SelectionType.Stream, start, end);
      }
      finally
      {
        editor.a(appearance);
      }
    }

    /// <summary>
    /// Selects the word at the caret as a stream, with the anchor on its first character and the
    /// caret one past its last. A caret where CanBreakAt is true but false one column earlier steps
    /// back one, so the word just before it is chosen. Example: "foo bar" with the caret at 3 uses
    /// column 2, bounds 0..2, selection (0,y,3,0) and caret 3.
    /// </summary>
    public void SelectCurrentWord()
    {
      ITextBuffer buffer = this.host.GetBuffer();
      Point pos = this.host.GetCaretPosition();
      string lineText = this.host.GetBuffer().GetLineText(pos.Y);

      if (pos.X > 0 && pos.X < lineText.Length &&
          this.host.GetBuffer().CanBreakAt(lineText, pos.X) && !this.host.GetBuffer().CanBreakAt(lineText, pos.X - 1))
      {
        pos.X -= 1;
      }

      int start, end;

      if (buffer.FindWordBoundsInLine(pos.Y, pos.X, out start, out end))
      {
        this.host.SelectRange(end + 1, pos.Y);
        this.anchor = new Point(start, pos.Y);
        this.SetSelection(SelectionType.Stream, new Rectangle(start, pos.Y, end - start + 1, 0));
      }
    }

    /// <summary>
    /// From the caret, skips positions where CanBreakAt holds, moving to the next line at each line
    /// end, until a word character is found; that word is then selected. Returns false, changing
    /// nothing, when the end of the buffer is reached first.
    /// </summary>
    public bool MoveToNextWord()
    {
      ITextBuffer buffer = this.host.GetBuffer();
      Point pos = this.host.GetCaretPosition();

      while (pos.Y < buffer.Count)
      {
        string lineText = buffer.GetLineText(pos.Y);
        int sl = lineText.Length;

        while (pos.X < sl && buffer.CanBreakAt(lineText, pos.X))
          pos.X += 1;

        if (pos.X < sl)
        {
          break;
        }
        else
        {
          pos.Y += 1;
          pos.X = 0;
        }
      }

      if (pos.Y < buffer.Count)
      {
        this.host.SetCaretPosition(pos);
        this.SelectCurrentWord();
      }

      return pos.Y < buffer.Count;
    }

    /// <summary>
    /// First moves forward over the rest of the non-break run under the caret, then calls
    /// MoveToNextWord, so the selected word is the one after that run. Starting on a break
    /// character, it selects the next word directly.
    /// </summary>
    public bool MoveToPreviousWord()
    {
      ITextBuffer buffer = this.host.GetBuffer();
      Point pos = this.host.GetCaretPosition();
      string lineText = buffer.GetLineText(pos.Y);

      while (pos.X < lineText.Length && !buffer.CanBreakAt(lineText, pos.X))
        pos.X += 1;

      this.host.SetCaretPosition(pos);

      return this.MoveToNextWord();
    }

    /// <summary>
    /// Selects from (0,0) to column qd of the last line, anchored at the caret; an empty buffer
    /// selects nothing.
    /// </summary>
    public void SelectAll()
    {
      if (this.host.GetBuffer().Count > 0)
      {
        this.anchor = this.host.GetCaretPosition();
        this.SetSelection(SelectionType.Stream, new Rectangle(0, 0,
          this.host.GetBuffer().qd(this.host.GetBuffer().Count - 1), this.host.GetBuffer().Count - 1));
      }
    }

    /// <summary>
    /// Each RunCommand passes one command from the host's command table to ExtendSelection with the
    /// given type.
    /// </summary>
    public void RunCommandGfh(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command09); }
    public void RunCommandGfi(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command10); }
    public void RunCommandGfl(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command13); }
    public void RunCommandGfm(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command14); }
    public void RunCommandGfj(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command11); }
    public void RunCommandGfk(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command12); }
    public void RunCommandGfn(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command15); }
    public void RunCommandGfo(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command16); }
    public void RunCommandGfp(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command17); }
    public void RunCommandGfq(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command18); }
    public void RunCommandGfr(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command19); }
    public void RunCommandGfs(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command20); }
    public void RunCommandGft(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command21); }
    public void RunCommandGfu(SelectionType type) { this.ExtendSelection(type, this.GetCommandTable().Command22); }

    /// <summary>
    /// Extends with Command72, keeping the current type or using Stream when nothing is selected;
    /// InsertLineBelow does the same with Command74.
    /// </summary>
    public void InsertLineAbove()
    {
      this.ExtendSelection(this.GetSelectionType() != SelectionType.None ? this.GetSelectionType() : SelectionType.Stream, this.GetCommandTable().Command72);
    }

    public void InsertLineBelow()
    {
      this.ExtendSelection(this.GetSelectionType() != SelectionType.None ? this.GetSelectionType() : SelectionType.Stream, this.GetCommandTable().Command74);
    }

    /// <summary>
    /// Extends from the caret with Command76, then widens the result to take in brackets: t adds
    /// one column at the end, and f also moves the start one column left. A bracket at the caret
    /// sets t, an opening bracket just before the caret sets both, and a closing bracket just
    /// before it sets neither. Example: (4,2,6,0) with f and t becomes (3,2,8,0).
    /// </summary>
    public void SelectBracketPair()
    {
      Point curPos = this.host.GetCaretPosition();
      bool f = false;
      bool t = false;

      if (Array.IndexOf<char>(this.host.app().GetOpenBrackets(), this.host.GetBuffer().qi(curPos)) >= 0)
      {
        f = false;
        t = true;
      }
      else if (Array.IndexOf<char>(this.host.app().GetCloseBrackets(), this.host.GetBuffer().qi(curPos)) >= 0)
      {
        f = false;
        t = true;
      }
      else if (curPos.X > 0 && Array.IndexOf<char>(this.host.app().GetOpenBrackets(), this.host.GetBuffer().qi(new Point(curPos.X - 1, curPos.Y))) >= 0)
      {
        f = true;
        t = true;
      }
      else if (curPos.X > 0 && Array.IndexOf<char>(this.host.app().GetCloseBrackets(), this.host.GetBuffer().qi(new Point(curPos.X - 1, curPos.Y))) >= 0)
      {
        f = false;
        t = false;
      }

      this.ExtendSelection(this.selectionType, this.GetSelectionType() != SelectionType.None ? this.GetSelectionType() : SelectionType.Stream, curPos, this.GetCommandTable().Command76);

      if (f || t)
      {
        // The widening is skipped if the caret did not move or no selection resulted; f also needs
        // a start column above 0.
        if (!this.host.GetCaretPosition().Equals(curPos) && !this.IsSelectionNone())
        {
          Rectangle rect = this.GetSelectionRectangle();

          if (f && rect.X > 0)
          {
            rect.X -= 1;
            rect.Width += 1;
          }
          if (t)
            rect.Width += 1;

          this.SetSelection(this.selectionType, rect);
        }
      }
    }

    /// <summary>
    /// Needs an ISyntaxHighlighter. It selects the caret line when nothing is selected, forces
    /// Stream, then prefixes every selected line; UncommentLine does the reverse.
    /// </summary>
    public void CommentLine()
    {
      if (!(this.host.uu() is ISyntaxHighlighter))
        return;

      if (this.IsSelectionNone())
        this.SelectCurrentLine();

      this.SetSelectionType(SelectionType.Stream);
      this.ApplyTransformToSelection(this.commentTransform, false, true);
    }

    public void UncommentLine()
    {
      if (!(this.host.uu() is ISyntaxHighlighter))
        return;

      if (this.IsSelectionNone())
        this.SelectCurrentLine();

      this.SetSelectionType(SelectionType.Stream);
      this.ApplyTransformToSelection(this.uncommentTransform, false, true);
    }

    /// <summary>
    /// Requires DisplayKind.k and a SourceEditor whose CanCopy is true. When a8c returns a run, the
    /// caret line is reindented inside one edit, with the caret pushed before and popped after, and
    /// EditEventKind.m is added to the edit state.
    /// </summary>
    public void GoToMatchingBracket()
    {
      if ((this.GetEditOptions() & DisplayKind.k) != 0)
        if (((SourceEditor)this.host.GetDocument()).CanCopy())
        {
          SourceEditor editor = (SourceEditor)this.host.GetDocument();
          ISyntaxHighlighter highlighter = (ISyntaxHighlighter)editor.GetSyntaxService();

          Point point2;
          HighlightRun run = highlighter.a8c(editor.GetCaretPosition(), out point2);

          if (run != null)
          {
            run.a95();
            highlighter.a8h(point2);

            editor.BeginEdit(EditAction.b);
            try
            {
              int index = editor.PushCaret(editor.GetCaretPosition());

              this.ClearSelection();
              this.ReindentLines(false, true, this.host.GetCaretPosition().Y);
              this.ClearSelection();

              editor.SetEditState(editor.GetEditState() | EditEventKind.m);

              editor.acu(editor.PopCaret(index));
            }
            finally
            {
              editor.EndEdit();
            }
          }
        }
    }

    /// <summary>
    /// Selects the run a8c finds and reindents those lines. When the bracket mode is nonzero and
    /// ai9() is false, it sets a highlight rectangle from the selection start to point2; it then
    /// restores the caret, highlights the bracket and clears the selection. The rectangle is built
    /// while selectionRect still holds the run.
    /// </summary>
    public void SelectToMatchingBracket()
    {
      if ((this.GetEditOptions() & DisplayKind.k) != 0)
        if (((SourceEditor)this.host.GetDocument()).CanCopy())
        {
          SourceEditor editor = (SourceEditor)this.host.GetDocument();
          ISyntaxHighlighter highlighter = (ISyntaxHighlighter)editor.GetSyntaxService();
          Point point = editor.GetCaretPosition();

          editor.RefreshView();

          Point point2;
          HighlightRun run = highlighter.a8c(point, out point2);

          if (run != null)
          {
            CellRange range = run.a95();

            range.bt();

            this.SetSelectionRange(SelectionType.Stream, range.bt(), range.bv());

            int index = editor.PushCaret(editor.GetCaretPosition());

            this.ReindentLines(false, false, this.host.GetCaretPosition().Y);

            if (this.host.app().GetBracketMode() != 0 && !this.host.app().ai9())
            {
              editor.SetHighlightRects(new Rectangle[] {
                new Rectangle(this.selectionRect.Left, this.selectionRect.Top,
                  point2.X - this.selectionRect.Left,
                  point2.Y - this.selectionRect.Top) });
            }

            editor.acu(editor.PopCaret(index));

            editor.HighlightBracket();
            this.ClearSelection();
          }
        }
    }

    /// <summary>
    /// Reindents the selection or the caret line after refreshing the view; SelectToLineIndex does
    /// the same for `line` without the refresh.
    /// </summary>
    public void SelectToLineStart() { this.ReindentLines(true, false, this.host.GetCaretPosition().Y); }
    public void SelectToLineIndex(int line) { this.ReindentLines(false, false, line); }

    /// <summary>
    /// Reindents the whole document while keeping the user's selection and caret, all in one edit.
    /// They are saved, SelectAll plus SelectToLineStart reindent everything, and then they are
    /// restored.
    /// </summary>
    public void SelectWholeLines()
    {
      SourceEditor editor = (this.host.GetDocument() as SourceEditor);
      if (!editor.CanCopy())
        return;

      editor.BeginEdit(EditAction.h);
      try
      {
        SelectionType rt;
        int by, bx, bw;

        this.SaveSelectionState((bi)editor, out rt, out by, out bx, out bw);

        this.SelectAll();
        this.SelectToLineStart();

        this.RestoreSelectionState((bi)editor, rt, by, bx, bw);
      }
      finally
      {
        editor.EndEdit();
      }
    }

    /// <summary>
    /// ApplyTransform needs a selection, so this does nothing without one.
    /// </summary>
    public void ApplyTrimLeadingSpaces() { this.ApplyTransform(this.tabifyTransform); }

    public void ApplyRemoveIndent() { this.ApplyTransform(this.untabifyTransform); }

    /// <summary>
    /// Indent and unindent act even without a selection (force), and on whole lines unless the
    /// selection is a block.
    /// </summary>
    public void ApplyAddIndent() { this.ApplyTransformToSelection(this.indentTransform, true, !(this.GetSelectionType() == SelectionType.Block)); }

    public void ApplyIndentLine() { this.ApplyTransformToSelection(this.unindentTransform, true, !(this.GetSelectionType() == SelectionType.Block)); }

    /// <summary>
    /// Case changes act even without a selection, and then only on the character under the caret.
    /// </summary>
    public void ApplyLowerCase() { this.ApplyTransformToSelection(this.lowerCaseTransform, true, false); }

    public void ApplyUpperCase() { this.ApplyTransformToSelection(this.upperCaseTransform, true, false); }

    public void ApplyTitleCase() { this.ApplyTransformToSelection(this.capitalizeTransform, true, false); }

    /// <summary>
    /// Without a selection, this acts only when the caret is inside the leading whitespace and
    /// before the line end. The SelectStreamBackspace command selects, spaces and tabs are removed
    /// from that selection, and it is cleared. "    foo" with the caret at 4 qualifies, while a
    /// caret at 5 does not. With a selection, every space and tab in it is removed.
    /// </summary>
    public void UnindentOrTab()
    {
      if (this.IsSelectionNone())
      {
        ITextBuffer buffer = this.host.GetBuffer();
        Point curpos = this.host.GetCaretPosition();
        string line = buffer.GetLineText(curpos.Y);
        if (this.host.GetCaretPosition().X >= line.Length)
          return;

        if (this.host.GetCaretPosition().X > line.Length - line.TrimStart(null).Length)
          return;

        this.SelectStreamBackspace();
        this.ApplyTransform(this.removeSpacesTransform);
        this.ClearSelection();
        return;
      }

      this.ApplyTransform(this.removeSpacesTransform);
    }

    /// <summary>
    /// Collects the markers inside the selection, or the one at the caret if none are found, and
    /// toggles them as one group.
    /// </summary>
    public void ExpandSelectionToSyntax()
    {
      TextEditor view = (TextEditor)this.host.ao6();
      ArrayList markers = new ArrayList();

      if (!this.IsSelectionNone())
        view.CollectMarkersInRange(markers, this.selectionRect.Location,
          this.selectionRect.Location + this.selectionRect.Size);

      if (markers.Count == 0)
      {
        IMarker marker = view.FindMarkerAt(this.host.GetCaretPosition());
        if (marker != null)
          markers.Add(marker);
      }

      if (markers.Count != 0)
        view.ToggleMarkerGroup(markers, null);
    }

    public void DeleteToLineEnd()
    {
      this.host.ao6().ApplyHighlightMarkers();
    }

    /// <summary>
    /// Moves the caret to whichever selection end it is not on, inside one update block.
    /// </summary>
    public void ToggleLineBoundary()
    {
      if (!this.IsSelectionNone())
      {
        this.BeginUpdate();
        try
        {
          if (this.host.GetCaretPosition() == this.selectionRect.Location + this.selectionRect.Size)
            this.host.SetCaretPosition(this.selectionRect.Location);
          else
            this.host.SetCaretPosition(this.selectionRect.Location + this.selectionRect.Size);
        }
        finally
        {
          this.EndUpdate();
        }
      }
    }

    /// <summary>
    /// With no selection, DisplayKind.s lets CutSelection fall back to the caret line.
    /// </summary>
    public bool CanCutOrCopy()
    {
      if (this.IsSelectionNone())
        return (this.options & DisplayKind.s) != 0;
      return true;
    }

    /// <summary>
    /// Requires an unlocked document, a selection or DisplayKind.s, and no locked line in the
    /// selection.
    /// </summary>
    public bool CanPasteSelection()
    {
      if (!this.host.GetDocument().GetLockedMode())
        if (!this.IsSelectionNone() || (this.options & DisplayKind.s) != 0)
          return !this.HasLockedLines();
      return false;
    }

    /// <summary>
    /// Needs host.adi() to be false, an unlocked caret line, and text on the clipboard in Unicode
    /// or ANSI form.
    /// </summary>
    public bool CanPasteText()
    {
      if (this.host.adi() || this.host.GetDocument().IsLineLocked(this.host.GetCaretPosition().Y))
        return false;

      IDataObject data = this.GetClipboardData();
      if (data != null)
        if (data.GetDataPresent(DataFormats.UnicodeText) || data.GetDataPresent(DataFormats.Text))
          return !this.HasLockedLines();
      return false;
    }

    /// <summary>
    /// Copies the selection, or the caret line when DisplayKind.s allows that with none, and
    /// deletes nothing. The selection is cleared when DisplayKind.h is set or when the line was
    /// selected only for this call.
    /// </summary>
    public void CutSelection()
    {
      if (this.CanCutOrCopy())
      {
        bool noSelection = this.IsSelectionNone();
        if (noSelection)
          this.SelectCurrentLine();
        this.CopyToClipboard();
        if ((this.options & DisplayKind.h) != 0 || noSelection)
          this.ClearSelection();
      }
    }

    /// <summary>
    /// Copies, then deletes the selection, or the caret line when nothing is selected.
    /// </summary>
    public void CutLine()
    {
      if (this.CanPasteSelection())
      {
        if (this.IsSelectionNone())
          this.SelectCurrentLine();

        this.CopyToClipboard();
        this.DeleteSelectedText();
      }
    }

    /// <summary>
    /// Pastes clipboard text, preferring Unicode text. A SelectionType stored under
    /// DataFormats.Serializable by CopyToClipboard makes a copied block paste as a block; anything
    /// else pastes as a stream. Afterwards, DisplayKind.p with indent mode runs ApplyRemoveIndent
    /// on the pasted text, and DisplayKind.k reindents a multi-line paste. The selection is then
    /// cleared unless DisplayKind.i is set, and the anchor moves to the caret.
    /// </summary>
    public void PasteText()
    {
      IDataObject data = this.GetClipboardData();

      object text = data != null ?
        data.GetData(DataFormats.UnicodeText) : null;

      if (text == null && data != null)
      {
        text = data.GetData(DataFormats.Text);
      }

      if (text != null && data != null)
      {
        object w = data.GetData(DataFormats.Serializable);
        this.InsertText((string)text, w is SelectionType && ((SelectionType)w) != SelectionType.None ?
          (SelectionType)w : SelectionType.Stream);

        if ((this.options & DisplayKind.p) != 0 && this.host.GetBuffer().GetIndentMode())
          this.ApplyRemoveIndent();

        if ((this.options & DisplayKind.k) != 0 && !this.IsSelectionNone() && this.selectionRect.Height > 0)
          this.SelectToLineStart();

        if ((this.options & DisplayKind.i) == 0)
          this.ClearSelection();

        this.ExtendSelectionToCaret(false);
      }
    }

    /// <summary>
    /// Deletes the selected text and clears the selection, returning false without change when
    /// host.adi() is true. A stream goes through DeleteRectangle, whose result is returned. A block
    /// is deleted range by range from last to first, so earlier ranges keep valid coordinates while
    /// later text is removed. An open-ended range deletes to the line end and joins the next line.
    /// </summary>
    public bool DeleteSelectedText()
    {
      if (this.host.adi())
        return false;
      bool deleted = true;

      if (!this.IsSelectionNone())
      {
        bi document = this.host.GetDocument();
        document.BeginEdit(EditAction.c);
        try
        {
          this.BeginUpdate();
          try
          {
            if (this.selectionType == SelectionType.Stream)
              deleted = document.DeleteRectangle(this.GetSelectionRectangle());
            else
            {
              ArrayList ranges = new ArrayList();
              for (int i = this.selectionRect.Top; i <= this.selectionRect.Bottom; i++)
                this.GetLineRanges(i, ranges);

              for (int i = ranges.Count - 1; i >= 0; i--)
              {
                CellRange range = (CellRange)ranges[i];
                document.MoveCaretTo(range.bt().X, range.bt().Y);
                // An open-ended range passes int.MaxValue as the count; otherwise the count is end
                // minus start, so range 4..9 deletes 5 characters.
                document.DeleteCharsRight(range.bv().X == int.MaxValue ? range.bv().X : range.bv().X - range.bt().X);
                if (range.bv().X == int.MaxValue)
                  document.JoinWithNextLine();
              }
            }
          }
          finally
          {
            document.EndEdit();
          }

          if (deleted)
            this.ClearSelection();
        }
        finally
        {
          this.EndUpdate();
        }
      }

      return deleted;
    }

    /// <summary>
    /// Starts a batch of selection changes. Only the outermost call snapshots the selection, and
    /// the new depth is returned.
    /// </summary>
    public int BeginUpdate()
    {
      if (this.updateCount == 0)
      {
        this.savedSelectionRect = this.selectionRect;
        this.savedSelectionType = this.selectionType;
      }

      this.updateCount++;

      return this.updateCount;
    }

    /// <summary>
    /// When the outermost batch ends, the change event is raised once if the type or rectangle
    /// differs from the snapshot, however many changes happened inside.
    /// </summary>
    public int EndUpdate()
    {
      this.updateCount--;

      if (this.updateCount == 0)
        if (!this.savedSelectionRect.Equals(this.selectionRect) || this.savedSelectionType != this.selectionType)
          this.RaiseSelectionChanged();

      return this.updateCount;
    }

    /// <summary>
    /// A drag may start only in an unlocked document without edit option 2, and from a point
    /// IsPointSelected rejects.
    /// </summary>
    public bool CanStartDrag(Point point)
    {
      if (!this.host.GetDocument().GetLockedMode() && (2 & (int)this.options) == 0)
        return !this.IsPointSelected(point);
      return false;
    }

    public void TrySelectFromPoint(Point point, bool move)
    {
      this.TrySelectAt(point, move);
    }

    /// <summary>
    /// Maps a point relative to the selection back to document coordinates. For a stream, row 0 is
    /// offset by the start column and later rows only by the start line: with a start of (4,10),
    /// (2,0) gives (6,10) and (2,1) gives (2,11). A block offsets both coordinates, and
    /// ToSelectionPoint reverses the mapping.
    /// </summary>
    public Point ToDocumentPoint(Point point)
    {
      switch (this.selectionType)
      {
        case SelectionType.Stream:
          if (point.Y == 0)
            return new Point(point.X + this.selectionRect.Left, this.selectionRect.Top);
          else
            return new Point(point.X, this.selectionRect.Top + point.Y);
        case SelectionType.Block:
          return new Point(point.X + this.selectionRect.Left, point.Y + this.selectionRect.Top);
        default:
          return point;
      }
    }

    public Point ToSelectionPoint(Point point)
    {
      switch (this.selectionType)
      {
        case SelectionType.Stream:
          if (point.Y == this.selectionRect.Top)
            return new Point(point.X - this.selectionRect.Left, 0);
          else
            return new Point(point.X, point.Y - this.selectionRect.Top);
        case SelectionType.Block:
          return new Point(point.X - this.selectionRect.Left, point.Y - this.selectionRect.Top);
        default:
          return point;
      }
    }

    /// <summary>
    /// Replaces the selection, or inserts at the caret, with text in the given shape. It runs
    /// inside one update block and one edit with TextAppearance.b added to the selection mode. The
    /// inserted text ends up selected, and the anchor and dragPosition are set to its corners so
    /// further extension starts from it.
    /// </summary>
    public void InsertText(string text, SelectionType type)
    {
      this.BeginUpdate();
      SourceEditor editor = this.host.GetDocument() as SourceEditor;
      editor.BeginEdit(EditAction.h);
      TextAppearance appearance = editor.GetSelectionMode();
      try
      {
        editor.a(appearance | TextAppearance.b);
        ((SyntaxEditor)this.host).r();

        Point point = this.IsSelectionNone() ?
          editor.GetCaretPosition() : this.GetSelectionRectangle().Location;

        // If the caret sat at the selection start, it is put back at the start of the inserted
        // text instead of staying at its end.
        bool keepCaret =
          !this.IsSelectionNone() && editor.GetCaretPosition().Equals(point);

        string lineText = editor.GetDocument().GetLineText(point.Y);
        int length = lineText.Length;

        // Without indent mode, a point past the line end gets its X recomputed as the line length
        // plus the length of the string rc builds for the gap.
        if (point.X > length && !editor.GetDocument().GetIndentMode())
          point.X = length + editor.GetDocument().rc(
            point.X - length, editor.GetDocument().rg(lineText, length)).Length;

        // Nothing is inserted when DeleteSelectedText refuses, which happens when host.adi() is
        // true.
        if (this.DeleteSelectedText())
        {
          if (text != string.Empty && text != null)
          {
            if (type == SelectionType.Stream)
            {
              editor.PasteText(text);
              this.SetSelectionRange(SelectionType.Stream, point, this.host.GetCaretPosition());
              if (keepCaret)
                this.host.SetCaretPosition(point);
            }
            else
            {
              editor.acu(point);
              editor.BeginEdit(EditAction.b);

              try
              {
                string[] lines = Line.a(text);
                length = 0;
                for (int j = 0; j < lines.Length; j++)
                {
                  if (j > 0 && type == SelectionType.Block)
                  {
                    editor.MoveCaretBy(-length, 0);
                  }

                  length = this.InsertLinePart(type, lines[j], j != 0);
                }
                this.SetSelectionRange(type, point, this.host.GetCaretPosition());
                if (keepCaret)
                  this.host.SetCaretPosition(point);
              }
              finally
              {
                this.host.GetDocument().EndEdit();
              }
            }
          }

          this.anchor = new Point(this.selectionRect.Left, this.selectionRect.Top);
          this.dragPosition = new Point(this.selectionRect.Right, this.selectionRect.Bottom);
        }
      }
      finally
      {
        editor.a(appearance);
        editor.EndEdit();
        this.EndUpdate();
      }
    }

    /// <summary>
    /// Number of buffer lines from Top to Bottom; a rectangle with Y=3 and Height=2 covers 3 lines.
    /// </summary>
    public int GetSelectedLineCount()
    {
      if (this.selectionType == SelectionType.None)
        return 0;
      return this.GetSelectionRectangle().Bottom - this.GetSelectionRectangle().Top + 1;
    }

    /// <summary>
    /// Text of the selected part of the line `index` lines below Top, or null when nothing is
    /// selected there. A block line spanning several view rows has its pieces joined with
    /// host.al8(), the same separator GetSelectedTextWithNewlines puts between lines.
    /// </summary>
    public string GetSelectedLineText(int index)
    {
      if (this.IsSelectionNone())
        return null;

      int top = this.selectionRect.Top;
      ArrayList ranges = new ArrayList();
      this.GetLineRanges(index + top, ranges);

      if (ranges.Count == 0)
        return null;

      switch (this.GetSelectionType())
      {
        case SelectionType.Block:
          {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < ranges.Count; i++)
            {
              CellRange range = (CellRange)ranges[i];
              builder.Append(this.SubstringRange(
                this.host.GetBuffer().GetLineText(range.bt().Y), range.bt().X, range.bv().X));
              if (i != ranges.Count - 1)
                builder.Append(this.host.al8());
            }
            return builder.ToString();
          }

        case SelectionType.Stream:
          {
            CellRange range = (CellRange)ranges[0];
            return this.SubstringRange(
              this.host.GetBuffer().GetLineText(range.bt().Y), range.bt().X, range.bv().X);
          }

        default:
          return null;
      }
    }

    /// <summary>
    /// Like GetSelectedLineText, but cut from the line's pw() array. Separators are replaced with
    /// as many '\0' characters as al8() has, so the layout matches the text version. A stream line
    /// whose qc() is null gives an empty string.
    /// </summary>
    public string GetSelectedLineRawText(int index)
    {
      if (this.IsSelectionNone())
        return null;

      int top = this.selectionRect.Top;
      ArrayList ranges = new ArrayList();
      this.GetLineRanges(index + top, ranges);

      if (ranges.Count == 0)
        return null;

      switch (this.GetSelectionType())
      {
        case SelectionType.Block:
          {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < ranges.Count; i++)
            {
              CellRange range = (CellRange)ranges[i];
              ITextBuffer buffer = this.host.GetBuffer();
              Point start = range.bt();
              LineContent lineContent = buffer.qc(start.Y);
              if (lineContent != null)
              {
                builder.Append(this.SubstringRange(lineContent.pw(), range.bt().X, range.bv().X));
              }
              if (i != ranges.Count - 1)
                builder.Append(new string('\0', this.host.al8().Length));
            }
            return builder.ToString();
          }
        case SelectionType.Stream:
          {
            CellRange range = (CellRange)ranges[0];
            ITextBuffer buffer = this.host.GetBuffer();
            Point start = range.bt();
            LineContent lineContent = buffer.qc(start.Y);

            if (lineContent == null)
              return string.Empty;

            return this.SubstringRange(lineContent.pw(), range.bt().X, range.bv().X);
          }
        default:
          return null;
      }
    }

    /// <summary>
    /// These forward to MoveLeft or MoveRight, where the select flag picks the path that selects by
    /// a command and then deletes.
    /// </summary>
    public void Unindent() { this.MoveLeft(false); }
    public void UnindentAndSelect() { this.MoveLeft(true); }
    public void Indent() { this.MoveRight(false); }
    public void IndentAndSelect() { this.MoveRight(true); }

    /// <summary>
    /// Returns early when host.ado() is true. Inside one edit, and only while host.x() is false,
    /// the selection is first deleted when IsAutoCopyEnabled, then InsertLineAbove runs. If it
    /// succeeds and the cursor mode has TextAlignment.b, text from TryGetSelectedText is pasted
    /// onto a blank line, selected, reindented and deselected; otherwise '\r' is handed to the
    /// host's c.
    /// </summary>
    public void PerformEnterKey()
    {
      if (this.host.ado())
        return;

      bool deleted = true;
      SourceEditor editor = this.host.GetDocument() as SourceEditor;
      editor.BeginEdit(EditAction.d);

      try
      {
        if (!((SyntaxEditor)this.host).x())
        {
          if (this.IsAutoCopyEnabled())
            deleted = this.DeleteSelectedText();

          if (editor.InsertLineAbove() && (editor.GetCursorMode() & TextAlignment.b) != 0)
          {
            string s = string.Empty;
            bool hasText;
            if (editor.CanSelectAll() && editor.GetDocument().GetLineText(editor.GetCaretPosition().Y).Trim() == string.Empty)
              hasText = editor.TryGetSelectedText(out s);
            else
              hasText = false;

            if (hasText)
            {
              Point point = editor.GetCaretPosition();
              editor.PasteText(s);
              this.SetSelectionRange(SelectionType.Stream, point, this.host.GetCaretPosition());

              this.SelectToLineStart();
              editor.acu(point);
              this.ClearSelection();

              // If the line is still blank after reindenting, the characters before the caret are
              // deleted and PasteFromClipboard runs.
              if (editor.GetDocument().GetLineText(editor.GetCaretPosition().Y).Trim() == string.Empty)
              {
                editor.DeleteCharsLeft(editor.GetCaretPosition().X);
                editor.PasteFromClipboard();
              }
            }
            else
              ((SyntaxEditor)this.host).c('\r');
          }
        }
      }
      finally
      {
        editor.EndEdit();
      }

      // A selection that could not be deleted is cleared afterwards.
      if (!deleted && !this.IsSelectionNone())
        this.ClearSelection();
    }

    /// <summary>
    /// Undo and Redo run only while host.x() is false, calling InsertLineBelow and
    /// InsertLineAfterCaret respectively.
    /// </summary>
    public void Undo()
    {
      if (!((SyntaxEditor)this.host).x())
        this.host.GetDocument().InsertLineBelow();
    }

    public void Redo()
    {
      if (!((SyntaxEditor)this.host).x())
        this.host.GetDocument().InsertLineAfterCaret();
    }

    public void ClearSelectionMode() { this.SetSelectionType(SelectionType.None); }

    /// <summary>
    /// The clamp keeps X at least 1, so a character precedes it, and at most Length - 1, so
    /// lineText[X] exists; a caret at the end of "abc" uses X = 2. Lines shorter than two
    /// characters are left alone. The removal, the SetTopLine call and the reinsertion form one
    /// edit.
    /// </summary>
    public void SwapCharacters()
    {
      Point pos = this.host.GetCaretPosition();
      string lineText = this.host.GetBuffer().GetLineText(pos.Y);
      if (lineText.Length < 2)
        return;

      pos.X = Math.Max(Math.Min(pos.X, lineText.Length - 1), 1);
      bi document = this.host.GetDocument();
      document.BeginEdit(EditAction.b);
      try
      {
        char ch = lineText[pos.X];
        document.MoveCaretToColumn(pos.X);
        document.DeleteCharsRight(1);
        this.host.SetTopLine(pos.X - 1);
        document.InsertText(ch.ToString());
        document.MoveCaretToColumn(pos.X + 1);
      }
      finally
      {
        document.EndEdit();
      }
    }

    /// <summary>
    /// Swaps the word after the caret with the word that follows it, all in one edit.
    /// MoveToNextWord selects the first word, whose rectangle, type and text are saved, and
    /// MoveToPreviousWord then selects the second. The second is replaced first; because the first
    /// word lies before it, the saved rectangle still fits when reselected through
    /// host.ao7().SetSelection. If no first word is found, the caret goes back to where it was.
    /// </summary>
    public void MoveLineDown()
    {
      this.host.GetDocument().BeginEdit(EditAction.b);
      try
      {
        Point point = this.host.GetCaretPosition();

        if (this.MoveToNextWord() && !this.IsSelectionNone())
        {
          Rectangle rectangle = this.GetSelectionRectangle();
          SelectionType type = this.GetSelectionType();
          string str = this.GetSelectedTextWithNewlines();

          this.MoveToPreviousWord();

          if (!this.IsSelectionNone())
          {
            this.host.GetCaretPosition();
            string str2 = this.GetSelectedTextWithNewlines();

            this.DeleteSelectedText();
            this.ReplaceSelectionWith(str);
            this.host.ScrollToPoint(rectangle.Location);
            this.host.ao7().SetSelection(type, rectangle);
            this.DeleteSelectedText();
            this.ReplaceSelectionWith(str2);
            return;
          }
        }

        this.host.SetCaretPosition(point);
      }
      finally
      {
        this.host.GetDocument().EndEdit();
      }
    }

    /// <summary>
    /// Acts only when the caret is not on the last line, and all steps form one edit. The caret
    /// line's text is captured first, because the line is then emptied and joined with the next.
    /// The captured text is inserted at the start of a line split off after MoveToDocumentEnd.
    /// </summary>
    public void DuplicateLine()
    {
      if (this.host.GetCaretPosition().Y < this.host.GetBuffer().Count - 1)
      {
        bi document = this.host.GetDocument();
        document.BeginEdit(EditAction.b);
        try
        {
          ITextBuffer buffer = this.host.GetBuffer();
          Point pos = this.host.GetCaretPosition();
          string lineText = buffer.GetLineText(pos.Y);

          this.host.MoveToLineStart();
          document.DeleteCharsRight(int.MaxValue);
          document.JoinWithNextLine();

          this.host.MoveToDocumentEnd();
          document.SplitLine();

          document.MoveCaretTo(0, document.GetCaretPosition().Y + 1);
          document.InsertText(lineText);
        }
        finally
        {
          document.EndEdit();
        }
      }
    }

    /// <summary>
    /// Like DeleteSelectionOrNext, but through CutLine, so the text also goes to the clipboard and
    /// CanPasteSelection must allow it.
    /// </summary>
    public void DeleteCurrentLine()
    {
      if (this.IsSelectionNone())
        this.SelectCurrentLine();

      this.CutLine();
    }

    public void DeleteSelectionOrNext()
    {
      if (this.IsSelectionNone())
        this.SelectCurrentLine();

      this.DeleteSelectedText();
    }

    /// <summary>
    /// Returns when the host's b returns true for the caret. With no selection or a one-line one,
    /// it inserts a tab, or in indent mode rd of the caret column (as converted by rg) minus that
    /// column in spaces, and nothing if that count is not positive. A multi-line selection is
    /// indented line by line unless the document or a selected line is locked.
    /// </summary>
    public void TabOrIndent()
    {
      if (((SyntaxEditor)this.host).b(this.host.GetCaretPosition()))
        return;

      if (this.IsSelectionNone() || this.GetSelectedLineCount() == 1)
      {
        if (this.host.GetBuffer().GetIndentMode())
        {
          ITextBuffer buffer = this.host.GetBuffer();
          Point pos = this.host.GetCaretPosition();
          pos.X = buffer.rg(buffer.GetLineText(pos.Y), pos.X);
          int count = buffer.rd(pos.X) - pos.X;
          if (count <= 0)
            return;
          this.ReplaceSelectionWith(new string(' ', count));
          return;
        }

        this.ReplaceSelectionWith('\t'.ToString());
        return;
      }

      if (!this.host.GetDocument().GetLockedMode() && !this.HasLockedLines())
        this.ApplyAddIndent();
    }

    /// <summary>
    /// Returns when the host's c returns true for the caret. Without a selection, re() of the caret
    /// column is passed to host.SetTopLine; with one, one indent unit is removed from each selected
    /// line.
    /// </summary>
    public void BackTabOrOutdent()
    {
      if (((SyntaxEditor)this.host).c(this.host.GetCaretPosition()))
        return;

      if (this.IsSelectionNone())
      {
        this.host.SetTopLine(this.host.GetBuffer().re(this.host.GetCaretPosition().X));
        return;
      }

      this.ApplyIndentLine();
    }

    /// <summary>
    /// Flips the document's read-only mode flag.
    /// </summary>
    public void ToggleOverwriteMode() { this.host.GetDocument().SetReadOnlyMode(!this.host.GetDocument().GetReadOnlyMode()); }

    /// <summary>
    /// Inserts text at the caret in one edit, deleting the selection first only when
    /// IsAutoCopyEnabled. A selection that could not be deleted is cleared afterwards.
    /// </summary>
    public void ReplaceSelectionWith(string text)
    {
      bool deleted = true;
      this.host.GetDocument().BeginEdit(EditAction.b);
      try
      {
        if (this.IsAutoCopyEnabled())
          deleted = this.DeleteSelectedText();

        this.host.GetDocument().InsertText(text);
      }
      finally
      {
        this.host.GetDocument().EndEdit();
      }

      if (!deleted && !this.IsSelectionNone())
        this.ClearSelection();
    }

    /// <summary>
    /// Each Reset method passes a Defaults value to the setter of the field that starts with that
    /// value. Those setters repaint only on change, while SetIndentMode revalidates the selection
    /// instead.
    /// </summary>
    public virtual void ResetBackColor() { this.SetForeColor(Defaults.SelectionColor); }
    public virtual void ResetGutterColor() { this.SetBackColor(Defaults.SelectedTextColor); }
    public virtual void ResetLineColor() { this.SetLineColor(Defaults.InactiveTitleColor); }
    public virtual void ResetCaretColor() { this.SetCaretColor(Defaults.InactiveTitleTextColor); }
    public virtual void ResetForeColor() { this.SetGutterColor(Defaults.InactiveTitleFillColor); }
    public virtual void ResetEditOptions() { this.SetEditOptions(Defaults.DefaultPrintFlags); }
    public virtual void ResetIndentMode() { this.SetIndentMode(Defaults.DefaultCaretFlags); }

    /// <summary>
    /// Each Has method reports whether its field differs from the Defaults value it starts with.
    /// </summary>
    public bool HasCustomForeColor() { return this.foreColor != Defaults.SelectionColor; }

    public bool HasCustomBackColor() { return this.backColor != Defaults.SelectedTextColor; }

    public bool HasCustomLineColor() { return this.lineColor != Defaults.InactiveTitleColor; }

    public bool HasCustomCaretColor() { return this.caretColor != Defaults.InactiveTitleTextColor; }

    public bool HasCustomGutterColor() { return this.gutterColor != Defaults.InactiveTitleFillColor; }

    public bool HasEditOptions() { return this.options != Defaults.DefaultPrintFlags; }

    public bool HasIndentMode() { return this.GetIndentMode() != Defaults.DefaultCaretFlags; }

    public bool IsSelectionNone() { return this.selectionType == SelectionType.None; }

    public UndoBatch GetDragMode() { return this.dragMode; }

    public void SetDragMode(UndoBatch value) { this.dragMode = value; }

    /// <summary>
    /// Converts the selection start, or the caret when nothing is selected, to a document offset.
    /// </summary>
    public int GetCaretIndex() { return this.host.GetDocument().PointToOffset(this.GetSelectionStart()); }

    /// <summary>
    /// Assigns None directly rather than through SetSelection, so this call invalidates no region
    /// and raises no event; the caret then moves to the offset.
    /// </summary>
    public void SetCaretIndex(int value)
    {
      this.selectionType = SelectionType.None;
      this.host.GetDocument().MoveCaretToPoint(this.host.GetDocument().OffsetToPoint(value));
    }

    public int GetTextLength() { return this.GetSelectedTextWithNewlines().Length; }

    /// <summary>
    /// Selects a stream from the selection start to length characters further by offset; a start at
    /// offset 100 with length 5 ends at offset 105.
    /// </summary>
    public void SelectToCaretOffset(int length) { this.SetSelectionRange(SelectionType.Stream, this.GetSelectionStart(), this.host.GetDocument().OffsetToPoint(this.GetCaretIndex() + length)); }

    /// <summary>
    /// Joins the raw lines from GetSelectedLineRawText, with a run of '\0' as long as al8() between
    /// them. Null lines are skipped and add no separator. CopyToClipboard hands this to the RTF
    /// exporter when abz() is true.
    /// </summary>
    public string GetSelectedText()
    {
      if (this.IsSelectionNone())
        return string.Empty;

      StringBuilder builder = new StringBuilder();

      bool first = true;
      for (int i = 0; i < this.GetSelectedLineCount(); i++)
      {
        string text = this.GetSelectedLineRawText(i);

        if (text != null)
        {
          if (!first)
            builder.Append(new string('\0', this.host.al8().Length));

          builder.Append(text);
          first = false;
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// Joins the selected lines with al8() in between; clipboard copies, TrySelectAt, MoveLineDown
    /// and GetTextLength use it.
    /// </summary>
    public string GetSelectedTextWithNewlines()
    {
      if (this.IsSelectionNone())
        return string.Empty;

      StringBuilder builder = new StringBuilder();
      bool first = true;

      for (int i = 0; i < this.GetSelectedLineCount(); i++)
      {
        string text = this.GetSelectedLineText(i);

        if (text != null)
        {
          if (!first)
            builder.Append(this.host.al8());

          builder.Append(text);
          first = false;
        }
      }

      return builder.ToString();
    }

    public void SetSelectedText(string value) { this.InsertText(value, SelectionType.Stream); }

    public Rectangle GetSelectionRectangle() { return this.selectionRect; }

    /// <summary>
    /// SetSelectionRectangle keeps the type and SetSelectionType keeps the rectangle; both go
    /// through SetSelection.
    /// </summary>
    public void SetSelectionRectangle(Rectangle value) { this.SetSelection(this.selectionType, value); }

    public SelectionType GetSelectionType() { return this.selectionType; }

    public void SetSelectionType(SelectionType value) { this.SetSelection(value, this.selectionRect); }

    public DisplayKind GetEditOptions() { return this.options; }

    /// <summary>
    /// Option bit 1 clears the selection at once, matching UpdateSelectionState, which keeps
    /// forcing None while the bit is set. The host check covers controllers built without one.
    /// </summary>
    public void SetEditOptions(DisplayKind value)
    {
      if (this.options != value)
      {
        this.options = value;
        if ((1 & (int)value) != 0)
          this.ClearSelection();

        if (this.host != null)
          ((SyntaxEditor)this.host).UpdateResizeRedraw();

        this.InvalidateSelection();
      }
    }

    public cb GetIndentMode() { return this.indentMode; }

    /// <summary>
    /// Re-applies the current selection so that ValidateSelectionType converts a type the new flags
    /// no longer allow.
    /// </summary>
    public void SetIndentMode(cb value)
    {
      if (this.indentMode != value)
      {
        this.indentMode = value;
        this.SetSelection(this.selectionType, this.selectionRect);
      }
    }

    /// <summary>
    /// Current BeginUpdate nesting depth.
    /// </summary>
    public int GetLockDepth() { return this.updateCount; }

    public Color GetBackColor() { return this.backColor; }

    public void SetBackColor(Color value)
    {
      if (this.backColor != value)
      {
        this.backColor = value;
        this.InvalidateSelection();
      }
    }

    public Color GetForeColor() { return this.foreColor; }

    public void SetForeColor(Color value)
    {
      if (this.foreColor != value)
      {
        this.foreColor = value;
        this.InvalidateSelection();
      }
    }

    public Color GetCaretColor() { return this.caretColor; }

    public void SetCaretColor(Color value)
    {
      if (this.caretColor != value)
      {
        this.caretColor = value;
        this.InvalidateSelection();
      }
    }

    public Color GetLineColor() { return this.lineColor; }

    public void SetLineColor(Color value)
    {
      if (this.lineColor != value)
      {
        this.lineColor = value;
        this.InvalidateSelection();
      }
    }

    public Color GetGutterColor() { return this.gutterColor; }

    public void SetGutterColor(Color value)
    {
      if (this.gutterColor != value)
      {
        this.gutterColor = value;
        this.InvalidateSelection();
      }
    }

    /// <summary>
    /// Snapshot object built from this controller; RestoreSnapshot hands it back through
    /// ElementBinding.PushToHost.
    /// </summary>
    public object CreateSnapshot()
    {
      return new ElementBinding(this);
    }

    public void RestoreSnapshot(object snapshot)
    {
      ((ElementBinding)snapshot).PushToHost(this);
    }

    /// <summary>
    /// Adds or removes handlers of the event that RaiseSelectionChanged raises.
    /// </summary>
    public void AddSelectionChangedHandler(EventHandler value) { this.selectionChanged += value; }

    public void RemoveSelectionChangedHandler(EventHandler value) { this.selectionChanged -= value; }
  }
}
