/*
 * Manages an editor's selection as a SelectionType plus a rectangle whose Location is the start
 * point and whose Location plus Size is the end point, held in selectionType and selectionRect.
 * Keyboard commands, timer-driven mouse drags and text operations (clipboard, deletion, text
 * filters, indenting, comment prefixes, reformatting) mostly go through ExtendSelection,
 * SetSelection or ReplaceSelection, which repaint only the affected regions and raise
 * SelectionChanged. BeginBatchUpdate and EndBatchUpdate must be paired: while the depth is above
 * zero SetSelection raises no event, and the outermost EndBatchUpdate raises one if the selection
 * differs from the snapshot taken at the first Begin. Most members dereference the owner Document
 * and cast it, or what it returns, to SyntaxEditor, CodeEditor or SpanLineCollection.
 */
namespace VelneNo.Editor
{
    using VelneNo.Common;
    using VelneNo.Syntax;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    internal class SelectionController : SelectionBase
    {
        /// <summary>
        /// Owning editor, set only by the second constructor. Most members dereference it and cast
        /// it or its parts to concrete editor types, so those members need a non-null owner of the
        /// expected types.
        /// </summary>
        private Document owner;
        private SelectionOptions options = EditorConstants.DefaultOptions;
        /// <summary>
        /// None means no selection. IsSelectionEmpty tests only this field, so selectionRect can
        /// hold old values while the type is None, as after SetCaretIndex.
        /// </summary>
        private SelectionType selectionType;
        /// <summary>
        /// Flags for the allowed Stream and Block selections. ValidateSelectionType reads them on
        /// every SetSelection, and they are exposed as GetIndentMode and SetIndentMode.
        /// </summary>
        private SelectionModes selectionModes = EditorConstants.DefaultSelectionModes;
        private Color selectionBackColor = EditorConstants.DefaultSelectionBackColor;
        private Color selectionForeColor = EditorConstants.DefaultSelectionForeColor;
        private Color matchBackColor = EditorConstants.DefaultMatchBackColor;
        private Color matchForeColor = EditorConstants.DefaultMatchForeColor;
        private Color caretColor = EditorConstants.DefaultCaretColor;
        /// <summary>
        /// Start point is Location and end point is (Right, Bottom). For Stream, Right is the end
        /// column on line Bottom, not a width that spans lines: start (3,2) and end (5,4) are
        /// stored as X 3, Y 2, Width 2, Height 2.
        /// </summary>
        private Rectangle selectionRect;
        /// <summary>
        /// Batch depth kept by BeginBatchUpdate and EndBatchUpdate. While it is non-zero,
        /// SetSelection raises no SelectionChanged and ClipSelectionToRegion does nothing.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// Keep-column flags for the start and end corners. ExtendSelection copies them from the
        /// line collection when the caret sits on that corner, mapping and painting calls receive
        /// them, and UpdateSelectionState clears both when the selection becomes None.
        /// </summary>
        private bool startKeepColumn;
        private bool endKeepColumn;
        /// <summary>
        /// Snapshot of rectangle and type, taken by the outermost BeginBatchUpdate and compared by
        /// the matching EndBatchUpdate.
        /// </summary>
        private Rectangle savedRect = Rectangle.Empty;
        private SelectionType savedType;
        /// <summary>
        /// Current mouse-drag mode. OnDragTick returns at once while it is None, and StopDragTimer
        /// sets it back to None.
        /// </summary>
        private DragMode dragState;
        /// <summary>
        /// True when the last word drag went forward, meaning the drag point was at or after the
        /// anchor. MoveCaretToDragPoint passes it to SnapPointToWord, so the caret snaps to one
        /// past the word end instead of the word start.
        /// </summary>
        private bool dragForward;
        /// <summary>
        /// Calls OnDragTick every EditorConstants.DragTimerInterval, so the selection keeps
        /// updating and the view keeps scrolling while the mouse button is held.
        /// </summary>
        private Timer dragTimer;
        /// <summary>
        /// Passed to ExtendSelection as its action during drags. It moves the caret to the
        /// word-snapped drag point before the new rectangle is read from the caret.
        /// </summary>
        private BindTarget dragCaretUpdater;
        /// <summary>
        /// Text transforms, each wrapping one private string method and handed to ApplyTextFilter
        /// or ApplyFilterToSelection, which apply them line by line.
        /// </summary>
        private TextFilter spaceRunsFilter;
        private TextFilter expandTabsFilter;
        private TextFilter indentFilter;
        private TextFilter unindentFilter;
        private TextFilter lowerCaseFilter;
        private TextFilter upperCaseFilter;
        private TextFilter titleCaseFilter;
        private TextFilter stripWhitespaceFilter;
        private TextFilter addCommentFilter;
        private TextFilter removeCommentFilter;
        /// <summary>
        /// Handlers added through AddSelectionChanged. OnSelectionChanged raises them after
        /// notifying the owning editor.
        /// </summary>
        private EventHandler selectionChanged;
        /// <summary>
        /// Fixed end of a keyboard or mouse selection, which spans from here to the caret.
        /// SetAnchor, SelectWordAtCaret, SelectAll, ReplaceSelection and PasteFromClipboard reset
        /// it.
        /// </summary>
        private Point anchor = new Point(0, 0);
        /// <summary>
        /// Last text position taken from the mouse by OnDragTick, or the end corner after
        /// ReplaceSelection. MoveCaretToDragPoint moves the caret here.
        /// </summary>
        private Point dragPoint = new Point(0, 0);

        /// <summary>
        /// Creates each filter delegate once so the same instances are reused. The timer is created
        /// disabled and ticks only after StartDragTimer.
        /// </summary>
        public SelectionController()
        {
            this.dragCaretUpdater = new BindTarget(this.MoveCaretToDragPoint);
            this.spaceRunsFilter = new TextFilter(this.CompressSpaces);
            this.expandTabsFilter = new TextFilter(this.ExpandTabs);
            this.indentFilter = new TextFilter(this.IndentText);
            this.unindentFilter = new TextFilter(this.UnindentText);
            this.lowerCaseFilter = new TextFilter(this.ToLowerText);
            this.upperCaseFilter = new TextFilter(this.ToUpperText);
            this.titleCaseFilter = new TextFilter(this.ToTitleText);
            this.stripWhitespaceFilter = new TextFilter(this.RemoveWhitespace);
            this.addCommentFilter = new TextFilter(this.AddCommentPrefix);
            this.removeCommentFilter = new TextFilter(this.RemoveCommentPrefix);
            this.dragTimer = new Timer();
            this.dragTimer.Enabled = false;
            this.dragTimer.Interval = EditorConstants.DragTimerInterval;
            this.dragTimer.Tick += new EventHandler(this.OnDragTick);
        }

        /// <summary>
        /// The parameterless constructor leaves owner null, so this is the constructor that yields
        /// a working controller.
        /// </summary>
        public SelectionController(Document owner) : this()
        {
            this.owner = owner;
        }

        /// <summary>
        /// Finalizer that disposes the drag timer.
        /// </summary>
        ~SelectionController()
        {
            this.dragTimer.Dispose();
        }

        /// <summary>
        /// Swaps the values when they are descending: start 7 and end 3 become 3 and 7. Equal or
        /// ascending values are left unchanged.
        /// </summary>
        private void OrderRange(ref int start, ref int end)
        {
            if (end < start)
            {
                int temp = start;
                start = end;
                end = temp;
            }
        }

        /// <summary>
        /// Swaps the rectangle's start and end, so the old end becomes Location and the old start
        /// becomes the far corner; the bool parameter is not read. Example: Location (5,2) with
        /// size (-3,0) has end (2,2), which gives Location (2,2), Width 3, Height 0.
        /// </summary>
        private void NormalizeRect(ref Rectangle rect, bool unused)
        {
            Point start = rect.Location;
            Point end = rect.Location + rect.Size;
            rect.Location = end;
            rect.Width = start.X - rect.X;
            rect.Height = start.Y - rect.Y;
        }

        /// <summary>
        /// Fits the requested type to the allowed modes. With no mode bits at all, any type becomes
        /// None. Stream becomes Block when stream is not allowed, and Block becomes Stream when
        /// block is not allowed. Other values pass through. Only one substitution is made, and its
        /// result is not checked again.
        /// </summary>
        private void ValidateSelectionType(ref SelectionType type)
        {
            if (this.selectionModes == 0)
            {
                type = SelectionType.None;
                return;
            }
            switch (type)
            {
                case SelectionType.Stream:
                    if ((this.selectionModes & SelectionModes.AllowStream) == 0)
                    {
                        type = SelectionType.Block;
                    }
                    break;

                case SelectionType.Block:
                    if ((this.selectionModes & SelectionModes.AllowBlock) == 0)
                    {
                        type = SelectionType.Stream;
                    }
                    break;
            }
        }

        /// <summary>
        /// SetAnchorFromCaret(true) keeps the anchor when a selection exists and the caret is on
        /// one of its corners, so repeated extending moves keep the first anchor. It then grows the
        /// selection from the anchor with the given caret action.
        /// </summary>
        private void ExtendSelectionBy(SelectionType type, BindTarget action)
        {
            this.SetAnchorFromCaret(true);
            this.ExtendSelection(this.selectionType, type, this.anchor, action);
        }

        /// <summary>
        /// Runs the caret action, rebuilds the rectangle from start to the caret's new position and
        /// applies it through SetSelection. Everything happens inside one batch, so at most one
        /// SelectionChanged is raised.
        /// </summary>
        private void ExtendSelection(SelectionType oldType, SelectionType newType, Point start, BindTarget action)
        {
            Rectangle rectangle = this.GetSelectionRect();
            int startX = start.X;
            int startY = start.Y;
            int endX = startX;
            int endY = startY;
            // A Block request becomes Stream when the metrics report no block support. This
            // happens before the allowed modes are checked.
            if ((newType == SelectionType.Block) && !this.owner.GetMetrics().SupportsBlockSelection())
            {
                newType = SelectionType.Stream;
            }
            this.ValidateSelectionType(ref newType);
            this.BeginBatchUpdate();
            try
            {
                SpanLineCollection lines = (SpanLineCollection) this.owner.GetBuffer();
                if ((oldType == SelectionType.None) || !this.IsPointOnSelectionCorner(start))
                {
                    rectangle.X = start.X;
                    rectangle.Y = start.Y;
                    rectangle.Width = 0;
                    rectangle.Height = 0;
                }
                // The start corner is mapped before the action runs; the end corner is mapped only
                // after the action has moved the caret.
                Point from = lines.MapToPoint(startX, startY);
                if (action != null)
                {
                    // A Block extension runs the action with BeyondEol added when
                    // owner.IsModified() is false, so the caret can land past the end of short
                    // lines. The saved flags are put back in finally even if the action throws.
                    if ((newType != SelectionType.Block) || this.owner.IsModified())
                    {
                        action();
                    }
                    else
                    {
                        CodeEditor editor = this.owner.GetDocument() as CodeEditor;
                        CursorFlags flags = editor.CursorFlags();
                        try
                        {
                            editor.SetCursorFlags(flags | CursorFlags.BeyondEol);
                            action();
                        }
                        finally
                        {
                            editor.SetCursorFlags(flags);
                        }
                    }
                }
                Point caret = this.owner.GetCursorPosition();
                endX = caret.X;
                endY = this.owner.GetCursorPosition().Y;
                // A caret on or past the last line index is pinned to column 0 of line Count, one
                // line past the last.
                if (endY >= this.owner.GetLines().Count)
                {
                    endX = 0;
                    endY = this.owner.GetLines().Count;
                }
                // Block orders each axis on its own in mapped coordinates, then maps both corners
                // back. Dragging from (10,5) up and left to (4,2) gives corners (4,2) and (10,5).
                if (newType == SelectionType.Block)
                {
                    Point to = lines.MapToPoint(endX, endY);
                    if (to.X < from.X)
                    {
                        int x = from.X;
                        from.X = to.X;
                        to.X = x;
                    }
                    if (to.Y < from.Y)
                    {
                        int y = from.Y;
                        from.Y = to.Y;
                        to.Y = y;
                    }
                    from = lines.MapPoint(from.X, from.Y, true, false, false);
                    to = lines.MapPoint(to.X, to.Y, true, false, false);
                    rectangle = new Rectangle(from.X, from.Y, to.X - from.X, to.Y - from.Y);
                }
                else
                {
                    // Stream runs from start to caret. An upward selection, or a leftward one on
                    // the same line, is flipped: start (6,4) with caret (1,2) gives Width -5 and
                    // Height -2, normalised to Location (1,2) and size (5,2), so Right 6 and
                    // Bottom 4 hold the old start.
                    rectangle = new Rectangle(startX, startY, endX - startX, endY - startY);
                    if (rectangle.Height < 0)
                    {
                        this.NormalizeRect(ref rectangle, false);
                    }
                    else if ((rectangle.Width < 0) && (rectangle.Height == 0))
                    {
                        this.NormalizeRect(ref rectangle, false);
                    }
                }
                // Repaints the area of the old selection before it is replaced, unless the
                // document is inside its own update.
                if ((this.owner.GetDocument().GetUpdateCount() == 0) && !this.IsSelectionEmpty())
                {
                    Region clipping = this.GetSelectionRegion(this.GetSelectionType(), this.GetSelectionRect());
                    if (clipping != null)
                    {
                        ((SyntaxEditor) this.owner).Invalidate(clipping);
                        clipping.Dispose();
                    }
                }
                // Records the keep-column state for whichever corner the caret now sits on. The
                // other flag keeps its previous value.
                if (newType != SelectionType.None)
                {
                    if (rectangle.Location == this.owner.GetCursorPosition())
                    {
                        this.startKeepColumn = lines.GetKeepColumn();
                    }
                    if (this.owner.GetCursorPosition() == new Point(rectangle.Right, rectangle.Bottom))
                    {
                        this.endKeepColumn = lines.GetKeepColumn();
                    }
                }
                // SetSelection validates the type again and turns an empty or inverted rectangle
                // into None.
                this.SetSelection(newType, rectangle);
            }
            finally
            {
                this.EndBatchUpdate();
            }
        }

        /// <summary>
        /// Start corner of the selection, or the caret when nothing is selected. GetCaretIndex and
        /// SetSelectionLength use it.
        /// </summary>
        private Point GetSelectionStart()
        {
            if (!this.IsSelectionEmpty())
            {
                return this.selectionRect.Location;
            }
            return this.owner.GetCursorPosition();
        }

        /// <summary>
        /// With the WordSelect option and a word at point, moves point to the word boundary that
        /// lies away from the anchor, unless the anchor is inside that same word on the same row.
        /// Anchor (2,5) and point (10,5) in a word spanning 8..12 give (13,5). With the anchor at
        /// (20,5), the same point gives (8,5).
        /// </summary>
        private Point SnapToWord(Point point)
        {
            Point result = point;
            int start = 0;
            int end = 0;
            if (((this.GetOptions() & SelectionOptions.WordSelect) != 0) && this.owner.GetLines().FindWordBoundsInRow(point.Y, point.X, out start, out end))
            {
                if ((point.Y != this.anchor.Y) || (this.anchor.X < start) || (this.anchor.X > end))
                {
                    bool forward = (point.Y > this.anchor.Y) || ((point.Y == this.anchor.Y) && (point.X >= this.anchor.X));
                    result.X = forward ? (end + 1) : start;
                }
            }
            return result;
        }

        /// <summary>
        /// Acts only during SelectWords drags. It clamps point to the document, allowing positions
        /// past line end for Block selections, then snaps it to the word start, or to one past the
        /// word end when toEnd is true.
        /// </summary>
        private void SnapPointToWord(ref Point point, bool toEnd)
        {
            int start;
            int end;
            if (this.dragState == DragMode.SelectWords)
            {
                if (this.selectionType == SelectionType.Block)
                {
                    CodeEditor editor = this.owner.GetDocument() as CodeEditor;
                    CursorFlags flags = editor.CursorFlags();
                    try
                    {
                        editor.SetCursorFlags(flags | CursorFlags.BeyondEol);
                        editor.ClampCaret(ref point);
                    }
                    finally
                    {
                        editor.SetCursorFlags(flags);
                    }
                }
                else
                {
                    this.owner.GetDocument().ClampCaret(ref point);
                }
                if (this.owner.GetLines().FindWordBoundsInRow(point.Y, point.X, out start, out end))
                {
                    point.X = toEnd ? (end + 1) : start;
                }
            }
        }

        /// <summary>
        /// Drag action run by ExtendSelection. It applies both snapping steps to dragPoint and
        /// moves the caret there, with BeyondEol on for Block selections so the caret can stay past
        /// the end of short lines.
        /// </summary>
        private void MoveCaretToDragPoint()
        {
            Point point = this.SnapToWord(this.dragPoint);
            this.SnapPointToWord(ref point, this.dragForward);
            if (this.selectionType == SelectionType.Block)
            {
                CodeEditor editor = this.owner.GetDocument() as CodeEditor;
                CursorFlags flags = editor.CursorFlags();
                try
                {
                    editor.SetCursorFlags(flags | CursorFlags.BeyondEol);
                    this.owner.SetCursorPosition(point);
                }
                finally
                {
                    editor.SetCursorFlags(flags);
                }
            }
            else
            {
                this.owner.SetCursorPosition(point);
            }
        }

        /// <summary>
        /// Replaces each run of spaces with the string BuildWhitespace returns for the run's length
        /// and display column, and copies all other characters. In "a   b" the run at index 1 is
        /// passed as length 3 with the display column of index 1.
        /// </summary>
        private string CompressSpaces(string text)
        {
            string result = string.Empty;
            int index = 0;
            while (index < text.Length)
            {
                if (text[index] == ' ')
                {
                    int last = index;
                    while ((last + 1 < text.Length) && (text[last + 1] == ' '))
                    {
                        last++;
                    }
                    result += ((TextBuffer) this.owner.GetLines()).BuildWhitespace((last - index) + 1, this.owner.GetLines().GetDisplayColumn(text, index), false);
                    index = last + 1;
                }
                else
                {
                    result = result + text[index];
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Tab expansion is done by the line collection.
        /// </summary>
        private string ExpandTabs(string text)
        {
            return this.owner.GetLines().ExpandTabs(text);
        }

        /// <summary>
        /// Adds one indent unit in front: spaces up to the first tab stop when tab stops are
        /// enabled, otherwise a single tab character.
        /// </summary>
        private string IndentText(string text)
        {
            LineCollection lines = this.owner.GetLines();
            return (lines.IsTabStopsEnabled() ? new string(' ', lines.GetNextTabStop(0)) : "\t") + text;
        }

        /// <summary>
        /// Removes at most one indent unit of leading whitespace. If the first tab stop is 4, "  x"
        /// gives a 3-character head with 2 leading whitespace characters, so the result is "x".
        /// With tab stops off only 1 character is examined, so "\tfoo" becomes "foo" and "foo"
        /// stays the same. An empty string is returned unchanged.
        /// </summary>
        private string UnindentText(string text)
        {
            if (text != string.Empty)
            {
                LineCollection lines = this.owner.GetLines();
                int count = lines.IsTabStopsEnabled() ? lines.GetNextTabStop(0) : 1;
                string head = text.Substring(0, Math.Min(count, text.Length));
                count = head.Length;
                // TrimStart with a null array trims whitespace, so count ends up as the number of
                // leading whitespace characters in the head.
                count -= head.TrimStart((char[]) null).Length;
                if (count > 0)
                {
                    text = text.Remove(0, count);
                }
            }
            return text;
        }

        private string ToLowerText(string text)
        {
            return text.ToLower();
        }

        private string ToUpperText(string text)
        {
            return text.ToUpper();
        }

        /// <summary>
        /// Lower-cases the whole string, then upper-cases a character when ContainsChar is false
        /// for it and, except at index 0, true for the character before it.
        /// </summary>
        private string ToTitleText(string text)
        {
            char[] chars = text.ToLower().ToCharArray();
            LineCollection lines = this.owner.GetLines();
            for (int i = 0; i < chars.Length; i++)
            {
                bool upper = !lines.ContainsChar(chars[i]);
                if (i != 0)
                {
                    upper = upper && lines.ContainsChar(chars[i - 1]);
                }
                if (upper)
                {
                    chars[i] = char.ToUpper(chars[i]);
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// True when any line from Top to Bottom inclusive of a non-empty selection is locked.
        /// CanCut, CanPaste and InsertTab use it to refuse the operation.
        /// </summary>
        private bool HasLockedLines()
        {
            if (this.IsSelectionEmpty())
            {
                return false;
            }
            Rectangle rectangle = this.GetSelectionRect();
            int top = rectangle.Top;
            while (top <= this.GetSelectionRect().Bottom)
            {
                if (this.owner.GetDocument().IsLineLocked(top))
                {
                    return true;
                }
                top++;
            }
            return false;
        }

        /// <summary>
        /// Adds the syntax provider's line comment prefix. The text is returned unchanged when the
        /// provider is not an ISyntaxDocument or the prefix is empty.
        /// </summary>
        private string AddCommentPrefix(string text)
        {
            if (this.owner.GetSyntaxProvider() is ISyntaxDocument)
            {
                string prefix = ((ISyntaxDocument) this.owner.GetSyntaxProvider()).GetLineCommentPrefix();
                if (prefix != string.Empty)
                {
                    return prefix + text;
                }
            }
            return text;
        }

        /// <summary>
        /// Removes the first occurrence of the prefix only when nothing but leading whitespace
        /// comes before it. With prefix "//", "  // x" has the prefix at index 2 after 2 whitespace
        /// characters and becomes "   x"; "a // x" is left unchanged.
        /// </summary>
        private string RemoveCommentPrefix(string text)
        {
            if (this.owner.GetSyntaxProvider() is ISyntaxDocument)
            {
                string prefix = ((ISyntaxDocument) this.owner.GetSyntaxProvider()).GetLineCommentPrefix();
                if (prefix != string.Empty)
                {
                    int index = text.IndexOf(prefix);
                    if ((index >= 0) && (index <= (text.Length - text.TrimStart(new char[0]).Length)))
                    {
                        return text.Remove(index, prefix.Length);
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Screen region for the given type and rectangle, built with the current keep-column
        /// flags. It can be null, so callers check before invalidating and disposing it.
        /// </summary>
        private Region GetSelectionRegion(SelectionType type, Rectangle rect)
        {
            return ((SyntaxEditor) this.owner).GetSelectionRegion(type, rect, this.startKeepColumn, this.endKeepColumn);
        }

        /// <summary>
        /// Substring from start up to end that tolerates out-of-range bounds. A start at or past
        /// the length gives an empty string, and an end at or past it, such as int.MaxValue for a
        /// whole-line range, gives the rest. "abcdef" with 2 and int.MaxValue gives "cdef".
        /// </summary>
        private string SafeSubstring(string text, int start, int end)
        {
            if (start >= text.Length)
            {
                return string.Empty;
            }
            if (end >= text.Length)
            {
                return text.Substring(start);
            }
            return text.Substring(start, end - start);
        }

        /// <summary>
        /// Same bounds rule for a line's style array. Each short becomes the char at the same
        /// position, so the result has one entry per selected character.
        /// </summary>
        private string SafeSubstring(short[] data, int start, int end)
        {
            if (start >= data.Length)
            {
                return string.Empty;
            }
            char[] chars = new char[Math.Min(end, data.Length) - start];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char) data[i + start];
            }
            return new string(chars);
        }

        /// <summary>
        /// Adds the column ranges the selection covers on one line to ranges and returns the list's
        /// total count, which includes items added by earlier calls on the same list. An end of
        /// int.MaxValue means to the end of the line, and DeleteSelection then also joins the next
        /// line.
        /// </summary>
        private int CollectLineRanges(int line, ArrayList ranges)
        {
            Point first;
            Point last;
            int start;
            int end;
            int row;
            switch (this.selectionType)
            {
                // Block walks every row that line maps to. For each row it asks TryGetLineRange
                // for the range, maps both ends back to line coordinates and keeps the part on
                // this line, using 0 or int.MaxValue where the range begins or ends on another
                // line.
                case SelectionType.Block:
                {
                    SpanLineCollection lines = (SpanLineCollection) this.owner.GetBuffer();
                    first = lines.MapToPoint(0, line);
                    row = first.Y;
                    while (row <= lines.MapToPoint(this.owner.GetLines().GetLineLength(line), line).Y)
                    {
                        if (this.TryGetLineRange(row, out start, out end, false))
                        {
                            first = lines.MapPointNoWrap(start, row);
                            last = lines.MapPoint(end, row, false, false, true);
                            if ((line >= first.Y) && (line <= last.Y))
                            {
                                if (line == first.Y)
                                {
                                    if (line == last.Y)
                                    {
                                        start = first.X;
                                        end = last.X;
                                    }
                                    else
                                    {
                                        start = first.X;
                                        end = int.MaxValue;
                                    }
                                }
                                else if (line == last.Y)
                                {
                                    start = 0;
                                    end = last.X;
                                }
                                else
                                {
                                    start = 0;
                                    end = int.MaxValue;
                                }
                                ranges.Add(new LineRange(start, line, end, line));
                            }
                        }
                        row++;
                    }
                    break;
                }
                case SelectionType.Stream:
                    if ((line > this.selectionRect.Bottom) || (line < this.selectionRect.Top))
                    {
                        break;
                    }
                    if (line == this.selectionRect.Top)
                    {
                        if (line == this.selectionRect.Bottom)
                        {
                            start = this.selectionRect.Left;
                            end = this.GetSelectionRect().Right;
                        }
                        else
                        {
                            start = this.selectionRect.Left;
                            end = int.MaxValue;
                        }
                    }
                    else if (line == this.selectionRect.Bottom)
                    {
                        start = 0;
                        end = this.selectionRect.Right;
                    }
                    else
                    {
                        start = 0;
                        end = int.MaxValue;
                    }
                    ranges.Add(new LineRange(start, line, end, line));
                    break;

                default:
                    break;
            }
            return ranges.Count;
        }

        /// <summary>
        /// Inserts one line of a multi-line text. For lines after the first, Block moves down with
        /// MoveDownVisual, while other types insert a line break and go to column 0 of the next
        /// line. Returns the inserted length so ReplaceSelection can step the caret back by that
        /// amount.
        /// </summary>
        private int InsertSelectionLine(SelectionType type, string text, bool newLine)
        {
            if (newLine)
            {
                if (type == SelectionType.Block)
                {
                    this.owner.MoveDownVisual();
                }
                else
                {
                    this.owner.GetDocument().InsertNewLine();
                    this.owner.MoveCaretTo(0, this.owner.GetCursorPosition().Y + 1);
                }
            }
            this.owner.GetDocument().InsertText(text);
            return text.Length;
        }

        /// <summary>
        /// Command table of the owner's key map. Its fields are passed as the caret actions that
        /// ExtendSelection runs.
        /// </summary>
        private BinaryConverter GetCommands()
        {
            return ((CommandProvider) this.owner.GetKeyMap()).GetCommandTable();
        }

        /// <summary>
        /// Display width of level tabs: the display column reached after a string of level tab
        /// characters.
        /// </summary>
        private int GetIndentWidth(int level)
        {
            return this.owner.GetLines().GetDisplayColumn(new string('\t', level), level);
        }

        /// <summary>
        /// Notifies the owning editor first, then the SelectionChanged handlers.
        /// </summary>
        protected internal void OnSelectionChanged()
        {
            ((SyntaxEditor) this.owner).NotifySelectionChanged();
            if (this.selectionChanged != null)
            {
                this.selectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Puts the selected text on the clipboard as plain text and, with the RtfClipboard option,
        /// also as RTF rendered through a temporary TextBuffer copied from the owner. The selection
        /// type is stored under DataFormats.Serializable, so PasteFromClipboard can paste a block
        /// back as a block.
        /// </summary>
        protected void CopySelectionToClipboard()
        {
            DataObject data = new DataObject();
            string text = this.GetSelectedText();
            if (text != string.Empty)
            {
                data.SetText(text);
                if ((this.options & SelectionOptions.RtfClipboard) != 0)
                {
                    TextBuffer buffer = new TextBuffer((CodeEditor) null);
                    buffer.AssignFrom(this.owner);
                    // Padded style data is passed only when the document reports HasPendingWork;
                    // otherwise null is passed.
                    buffer.SetText(text, this.owner.GetDocument().HasPendingWork() ? this.GetSelectedTextPadded() : null);
                    StringWriter writer = new StringWriter();
                    try
                    {
                        buffer.WriteTo(writer, IObjectValue.Rtf);
                        text = writer.ToString();
                        if (text != string.Empty)
                        {
                            data.SetText(text, TextDataFormat.Rtf);
                        }
                    }
                    finally
                    {
                        writer.Close();
                    }
                }
            }
            else
            {
                data.SetData(text);
            }
            if (this.GetSelectionType() != SelectionType.None)
            {
                data.SetData(DataFormats.Serializable, this.GetSelectionType());
            }
            // The true argument makes Windows Forms keep the data on the clipboard after the
            // application exits.
            Clipboard.SetDataObject(data, true);
        }

        protected bool IsAltKeyDown()
        {
            return ((Control.ModifierKeys & Keys.Alt) != 0);
        }

        /// <summary>
        /// Writes a new type and rectangle into the referenced fields. Options that disable
        /// selections, or an inverted rectangle, produce None with an empty rectangle and cleared
        /// keep-column flags. When the document is not updating, the union of the old and new
        /// regions is invalidated once. changed is true whenever the inputs differed, even if the
        /// result is None again.
        /// </summary>
        protected void UpdateSelectionState(ref SelectionType oldType, SelectionType newType, ref Rectangle oldRect, Rectangle newRect, ref bool changed)
        {
            changed = false;
            if ((oldType != newType) || (oldRect != newRect))
            {
                bool canPaint = this.owner.GetDocument().GetUpdateCount() == 0;
                Region region = canPaint ? this.GetSelectionRegion(oldType, oldRect) : null;
                if ((this.options & SelectionOptions.DisableSelections) != 0)
                {
                    newType = SelectionType.None;
                }
                else if (this.IsRectangleInverted(newType, newRect))
                {
                    newType = SelectionType.None;
                }
                if (newType == SelectionType.None)
                {
                    newRect = Rectangle.Empty;
                    this.startKeepColumn = false;
                    this.endKeepColumn = false;
                }
                changed = true;
                oldRect = newRect;
                oldType = newType;
                if (canPaint)
                {
                    Region newRegion = this.GetSelectionRegion(newType, newRect);
                    if (region == null)
                    {
                        region = newRegion;
                    }
                    else if (newRegion != null)
                    {
                        region.Union(newRegion);
                        newRegion.Dispose();
                    }
                    if (region != null)
                    {
                        ((SyntaxEditor) this.owner).Invalidate(region, false);
                        region.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Hit test for a band one character wide and one line high just inside the text bounds.
        /// Bounds (0,0,400,300) with char width 8 and line height 16 give inner (8,16,384,268), so
        /// (4,100) and (200,10) are on the border. When owner.IsModified() is true, only the top
        /// and bottom bands count, except that with IsSaved also true a point left of the margin
        /// column falls back to the full test.
        /// </summary>
        protected internal bool IsPointInSelectionBorder(Point point)
        {
            Rectangle bounds = this.owner.GetTextBounds();
            Rectangle inner = bounds;
            inner.Inflate(-this.owner.GetMetrics().GetCharWidth(), -this.owner.GetMetrics().GetLineHeight());
            if (this.owner.IsModified())
            {
                if (this.owner.IsSaved())
                {
                    if (point.X >= this.owner.ColumnToScreen(this.owner.GetOutlining().GetMarginColumn(), 0).X)
                    {
                        return (((point.Y >= bounds.Top) && (point.Y <= bounds.Bottom)) && ((point.Y < inner.Top) || (point.Y > inner.Bottom)));
                    }
                }
                else
                {
                    return (((point.Y >= bounds.Top) && (point.Y <= bounds.Bottom)) && ((point.Y < inner.Top) || (point.Y > inner.Bottom)));
                }
            }
            return (bounds.Contains(point) && !inner.Contains(point));
        }

        /// <summary>
        /// Scrolls one step when the point is within one line or one character of a text bounds
        /// edge. Top, bottom, left and right are checked in that order, so at most one offset moves
        /// per call. Smooth mode steps by the line height or char width in pixels, otherwise by 1.
        /// Returns whether either offset changed.
        /// </summary>
        protected internal bool AutoScrollToPoint(Point point)
        {
            Rectangle rect = this.owner.GetTextBounds();
            int horizontal = this.owner.GetScrollPosition().GetHorizontalOffset();
            int vertical = this.owner.GetScrollPosition().GetVerticalOffset();
            bool smooth = this.owner.GetDisplayMode().GetScrollMode() == ColorScheme.Smooth;
            int height = this.owner.GetMetrics().GetLineHeight();
            int width = this.owner.GetMetrics().GetCharWidth();
            if ((point.Y - height) < rect.Top)
            {
                this.owner.GetScrollPosition().SetVerticalOffset(this.owner.GetScrollPosition().GetVerticalOffset() - (smooth ? height : 1));
            }
            else if ((point.Y + height) > rect.Bottom)
            {
                this.owner.GetScrollPosition().SetVerticalOffset(this.owner.GetScrollPosition().GetVerticalOffset() + (smooth ? height : 1));
            }
            else if ((point.X - width) < rect.Left)
            {
                this.owner.GetScrollPosition().SetHorizontalOffset(this.owner.GetScrollPosition().GetHorizontalOffset() - (smooth ? width : 1));
            }
            else if ((point.X + width) > rect.Right)
            {
                this.owner.GetScrollPosition().SetHorizontalOffset(this.owner.GetScrollPosition().GetHorizontalOffset() + (smooth ? width : 1));
            }
            return ((horizontal != this.owner.GetScrollPosition().GetHorizontalOffset()) || (vertical != this.owner.GetScrollPosition().GetVerticalOffset()));
        }

        /// <summary>
        /// Screen rectangle from the start corner to the end corner, one line taller so the last
        /// line is covered. It is empty when nothing is selected.
        /// </summary>
        protected internal Rectangle GetSelectionBounds()
        {
            if (!this.IsSelectionEmpty())
            {
                Point start = ((SyntaxEditor) this.owner).TextToScreen(this.selectionRect.Location, this.startKeepColumn);
                Point end = ((SyntaxEditor) this.owner).TextToScreen(this.selectionRect.Location + this.selectionRect.Size, this.endKeepColumn);
                return new Rectangle(start.X, start.Y, end.X - start.X, (end.Y - start.Y) + this.owner.GetMetrics().GetLineHeight());
            }
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Drag timer handler. It converts the mouse position to text coordinates with BeyondEol
        /// switched off, then updates the caret or selection for the current drag mode. It returns
        /// early when no drag is active or the document is updating.
        /// </summary>
        protected internal void OnDragTick(object sender, EventArgs e)
        {
            if ((this.dragState == DragMode.None) || (this.owner.GetDocument().GetUpdateCount() > 0))
            {
                return;
            }
            Point client = this.owner.PointToClient(Cursor.Position);
            bool keepColumn = false;
            Point position = Point.Empty;
            CodeEditor editor = this.owner.GetDocument() as CodeEditor;
            CursorFlags flags = editor.CursorFlags();
            try
            {
                editor.SetCursorFlags(flags & ~CursorFlags.BeyondEol);
                position = ((SyntaxEditor) this.owner).ScreenToText(client.X, client.Y, ref keepColumn);
            }
            finally
            {
                editor.SetCursorFlags(flags);
            }
            // Work is done only when the mouse reached another text position. SelectLines is the
            // exception and proceeds on every tick.
            if (!position.Equals(this.dragPoint) || (this.dragState == DragMode.SelectLines))
            {
                SpanLineCollection lines = this.owner.GetBuffer() as SpanLineCollection;
                SelectionType oldType = (e != null) ? SelectionType.None : this.selectionType;
                switch (this.dragState)
                {
                    // Move only repositions the caret, and only while the mouse is inside the text
                    // bounds and off the border band.
                    case DragMode.Move:
                        if (this.owner.GetTextBounds().Contains(client) && !this.IsPointInSelectionBorder(client))
                        {
                            this.BeginBatchUpdate();
                            // The column hint is raised for the change and lowered in finally, so
                            // it returns to its previous value even if an exception is thrown.
                            lines.SetColumnHint(lines.GetColumnHint() + 1);
                            try
                            {
                                lines.SetKeepColumn(keepColumn);
                                this.owner.SetCursorPosition(position);
                            }
                            finally
                            {
                                lines.SetColumnHint(lines.GetColumnHint() - 1);
                                this.EndBatchUpdate();
                            }
                        }
                        break;

                    // Select makes a Block selection while Alt is held, otherwise a Stream.
                    // dragCaretUpdater moves the caret to the new drag point.
                    case DragMode.Select:
                        this.BeginBatchUpdate();
                        lines.SetColumnHint(lines.GetColumnHint() + 1);
                        try
                        {
                            this.dragPoint = position;
                            lines.SetKeepColumn(keepColumn);
                            this.ExtendSelection(oldType, this.IsAltKeyDown() ? SelectionType.Block : SelectionType.Stream, this.anchor, this.dragCaretUpdater);
                        }
                        finally
                        {
                            lines.SetColumnHint(lines.GetColumnHint() - 1);
                            this.EndBatchUpdate();
                        }
                        break;

                    case DragMode.SelectLines:
                        this.BeginBatchUpdate();
                        lines.SetColumnHint(lines.GetColumnHint() + 1);
                        try
                        {
                            lines.SetKeepColumn(keepColumn);
                            Point start = this.anchor;
                            if (position.Y < this.anchor.Y)
                            {
                                start = new Point(0, this.anchor.Y + 1);
                            }
                            else
                            {
                                start.X = 0;
                            }
                            if (position.X != 0)
                            {
                                start.X = 0;
                                this.dragState = DragMode.Select;
                            }
                            else if (position.Y >= this.anchor.Y)
                            {
                                position.Y++;
                            }
                            // Because this mode proceeds on every tick, ExtendSelection is called
                            // only when the target or the start actually changed.
                            if (!this.dragPoint.Equals(position) || !this.anchor.Equals(start))
                            {
                                this.dragPoint = position;
                                this.ExtendSelection(oldType, this.IsAltKeyDown() ? SelectionType.Block : SelectionType.Stream, start, this.dragCaretUpdater);
                            }
                        }
                        finally
                        {
                            lines.SetColumnHint(lines.GetColumnHint() - 1);
                            this.EndBatchUpdate();
                        }
                        break;

                    // SelectWords takes the direction from the previous drag point. When dragging
                    // forward the anchor is snapped to its word start, and when dragging backward
                    // to one past its word end; MoveCaretToDragPoint snaps the caret side the
                    // opposite way.
                    case DragMode.SelectWords:
                        this.BeginBatchUpdate();
                        lines.SetColumnHint(lines.GetColumnHint() + 1);
                        try
                        {
                            lines.SetKeepColumn(keepColumn);
                            this.dragForward = (this.dragPoint.Y > this.anchor.Y) || ((this.dragPoint.Y == this.anchor.Y) && (this.dragPoint.X >= this.anchor.X));
                            Point start = this.anchor;
                            this.SnapPointToWord(ref start, !this.dragForward);
                            this.dragPoint = position;
                            this.ExtendSelection(oldType, this.IsAltKeyDown() ? SelectionType.Block : SelectionType.Stream, start, this.dragCaretUpdater);
                        }
                        finally
                        {
                            lines.SetColumnHint(lines.GetColumnHint() - 1);
                            this.EndBatchUpdate();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Drops every space and tab and keeps all other characters, including line breaks.
        /// </summary>
        private string RemoveWhitespace(string text)
        {
            string result = string.Empty;
            string source = text;
            for (int i = 0; i < source.Length; i++)
            {
                char ch = source[i];
                if ((ch != ' ') && (ch != '\t'))
                {
                    result = result + ch;
                }
            }
            return result;
        }

        /// <summary>
        /// Column range the selection covers on line, using corners mapped with the keep-column
        /// flags; an end of int.MaxValue means to line end. Returns false for lines outside the
        /// selection, and also when nonEmpty is set and end does not exceed start.
        /// </summary>
        protected internal bool TryGetLineRange(int line, out int start, out int end, bool nonEmpty)
        {
            bool found = false;
            start = 0;
            end = 0;
            if (!this.IsSelectionEmpty())
            {
                SpanLineCollection lines = (SpanLineCollection) this.owner.GetBuffer();
                Point location = lines.MapPointPlain(this.selectionRect.Left, this.selectionRect.Top, this.startKeepColumn);
                Point last = lines.MapPointPlain(this.selectionRect.Right, this.selectionRect.Bottom, this.endKeepColumn);
                found = (line >= location.Y) && (line <= last.Y);
                if (found)
                {
                    // Block, or a Stream on a single line, uses the same columns on every covered
                    // line.
                    if ((this.selectionType == SelectionType.Block) || (location.Y == last.Y))
                    {
                        start = location.X;
                        end = last.X;
                        // A Block whose corners share a column across several lines is widened to
                        // whole lines. The exception is a last line at column 0, which stays 0..0
                        // and so counts as empty when nonEmpty is set.
                        if (((this.selectionType == SelectionType.Block) && (start == end)) && (location.Y != last.Y))
                        {
                            if ((start != 0) || (line != last.Y))
                            {
                                end = int.MaxValue;
                            }
                            start = 0;
                        }
                    }
                    else if (line == location.Y)
                    {
                        // A Stream spanning several lines covers the first line from the start
                        // column, the last line up to the end column and the lines between
                        // entirely.
                        start = location.X;
                        end = int.MaxValue;
                    }
                    else if (line == last.Y)
                    {
                        start = 0;
                        end = last.X;
                    }
                    else
                    {
                        start = 0;
                        end = int.MaxValue;
                    }
                    // Puts start before end, whatever order the mapped corners came in.
                    this.OrderRange(ref start, ref end);
                }
            }
            return (found && (!nonEmpty || (end > start)));
        }

        /// <summary>
        /// For Stream, true when point equals the start or end corner. For Block, true when point's
        /// mapped row matches either corner row and its column matches either corner column. With
        /// any other type it returns true.
        /// </summary>
        protected internal bool IsPointOnSelectionCorner(Point point)
        {
            switch (this.selectionType)
            {
                case SelectionType.Stream:
                    return ((((this.selectionRect.Top == point.Y) && (this.selectionRect.Left == point.X)) || ((this.selectionRect.Bottom == point.Y) && (this.selectionRect.Right == point.X))));

                case SelectionType.Block:
                {
                    SpanLineCollection lines = (SpanLineCollection) this.owner.GetBuffer();
                    Point location = lines.MapPointPlain(this.selectionRect.Left, this.selectionRect.Top, this.startKeepColumn);
                    Point last = lines.MapPointPlain(this.selectionRect.Right, this.selectionRect.Bottom, this.endKeepColumn);
                    Point mapped = lines.MapFromPoint(point);
                    return ((((location.Y == mapped.Y) || (last.Y == mapped.Y)) && ((location.X == mapped.X) || (last.X == mapped.X))));
                }
            }
            return true;
        }

        protected internal bool IsRectangleInSelection(Rectangle rect)
        {
            return this.IsRectangleInverted(this.selectionType, rect);
        }

        /// <summary>
        /// True when the rectangle cannot form a selection: a Stream with negative height, or with
        /// zero height and width of 0 or less, so (5,3,0,0) is empty; a Block with negative height,
        /// or whose mapped left corner lies right of its mapped right corner; any other type.
        /// </summary>
        protected internal bool IsRectangleInverted(SelectionType type, Rectangle rect)
        {
            switch (type)
            {
                case SelectionType.Stream:
                    return ((rect.Height < 0) || ((rect.Height == 0) && (rect.Width <= 0)));

                case SelectionType.Block:
                {
                    SpanLineCollection lines = (SpanLineCollection) this.owner.GetBuffer();
                    if (rect.Height >= 0)
                    {
                        Point location = lines.MapPointPlain(rect.Left, rect.Top, this.startKeepColumn);
                        Point last = lines.MapPointPlain(rect.Right, rect.Bottom, this.endKeepColumn);
                        return (location.X > last.X);
                    }
                    return true;
                }
            }
            return true;
        }

        protected internal bool IsRectangleSelected()
        {
            return this.IsRectangleInSelection(this.selectionRect);
        }

        /// <summary>
        /// Invalidates the current selection's region, unless the document is updating.
        /// </summary>
        protected internal void InvalidateSelection()
        {
            if (this.owner.GetDocument().GetUpdateCount() == 0)
            {
                Region clipping = this.GetSelectionRegion(this.selectionType, this.selectionRect);
                if (clipping != null)
                {
                    ((SyntaxEditor) this.owner).Invalidate(clipping, false);
                    clipping.Dispose();
                }
            }
        }

        /// <summary>
        /// Repaints a non-empty selection only when HideSelection is set or the selection colours
        /// differ from the match colours.
        /// </summary>
        protected internal void InvalidateIfChanged()
        {
            if (!this.IsSelectionEmpty())
            {
                if (((this.options & SelectionOptions.HideSelection) != 0) || (this.GetSelectionBackColor() != this.GetMatchBackColor()) || (this.GetSelectionForeColor() != this.GetMatchForeColor()))
                {
                    this.InvalidateSelection();
                }
            }
        }

        protected internal void SetAnchorFromCaret(bool keep)
        {
            this.SetAnchor(this.owner.GetCursorPosition(), keep);
        }

        /// <summary>
        /// With keep true, an existing anchor stays in place when point is on a selection corner;
        /// otherwise point becomes the anchor.
        /// </summary>
        protected internal void SetAnchor(Point point, bool keep)
        {
            if (!keep || (this.selectionType == SelectionType.None) || !this.IsPointOnSelectionCorner(point))
            {
                this.anchor = point;
            }
        }

        /// <summary>
        /// Reformats and re-indents every selected line, or only line when nothing is selected, as
        /// one Indent edit. Selection and caret are saved as character positions before the edits
        /// and restored in finally, so an exception still ends the edit and the batch.
        /// </summary>
        protected void ReformatLines(bool refreshCaret, bool includeEmpty, int line)
        {
            if (((CodeEditor) this.owner.GetDocument()).AllowsFormatting())
            {
                if (this.IsSelectionEmpty())
                {
                    this.SetSelection(SelectionType.Stream, new Rectangle(0, line, this.owner.GetLines().GetLine(line).Length, 0));
                }
                if (!this.IsSelectionEmpty())
                {
                    CodeEditor editor = (CodeEditor) this.owner.GetDocument();
                    this.BeginBatchUpdate();
                    editor.BeginEdit(BufferOperation.Indent);
                    editor.SetState(editor.State() | EditorState.Formatting);
                    SelectionType savedSelectionType;
                    int start;
                    int end;
                    int caret;
                    this.SaveSelectionState((IEditorView) editor, out savedSelectionType, out start, out end, out caret);
                    try
                    {
                        if (refreshCaret)
                        {
                            editor.RefreshCaret();
                        }
                        ISyntaxDocument document = (ISyntaxDocument) this.owner.GetDocument().Document();
                        TextBuffer buffer = (TextBuffer) this.owner.GetLines();
                        // For each line, blank lines are skipped unless includeEmpty is set.
                        // FormatLine gives the new text and GetIndentLevel the wanted level; a
                        // negative level means an empty indent string.
                        for (int i = this.selectionRect.Top; i <= this.selectionRect.Bottom; i++)
                        {
                            Line item = buffer.GetLineItem(i);
                            if (item != null)
                            {
                                string text = item.GetText();
                                string trimmed = text.TrimStart(new char[0]);
                                if ((trimmed != string.Empty) || includeEmpty)
                                {
                                    string formatted = document.FormatLine(i, text, item.GetStyleData());
                                    int indent = text.Length - trimmed.Length;
                                    int level = document.GetIndentLevel(i, false);
                                    if ((level >= 0) || (formatted != text))
                                    {
                                        string indentText = (level >= 0) ? buffer.GetIndentString(this.GetIndentWidth(level), 0) : string.Empty;
                                        // A line whose text changed is replaced entirely by the
                                        // indent string plus the formatted text without its own
                                        // leading whitespace. continue skips the indent-only step,
                                        // and the finally still closes a notify block opened for a
                                        // same-length replacement.
                                        if (formatted != text)
                                        {
                                            bool sameLength = formatted.Length == text.Length;
                                            if (sameLength)
                                            {
                                                editor.BeginNotifyBlock();
                                            }
                                            try
                                            {
                                                editor.MoveCaretTo(0, i);
                                                editor.DeleteForward(int.MaxValue);
                                                editor.InsertText(indentText + formatted.TrimStart(new char[0]));
                                                continue;
                                            }
                                            finally
                                            {
                                                if (sameLength)
                                                {
                                                    editor.EndNotifyBlock();
                                                }
                                            }
                                        }
                                        // A line with unchanged text gets new leading whitespace
                                        // only when its current whitespace differs from the wanted
                                        // indent string, for example two spaces where the indent
                                        // string is a tab.
                                        if (indentText != text.Substring(0, indent))
                                        {
                                            if (indent >= 0)
                                            {
                                                editor.MoveCaretTo(0, i);
                                                editor.DeleteForward(indent);
                                            }
                                            editor.InsertText(indentText);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        this.RestoreSelectionState((IEditorView) editor, savedSelectionType, start, end, caret);
                        editor.EndEdit();
                        this.EndBatchUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Delete key. Without persistent blocks, a selection is removed. At or past line end, the
        /// next line is joined. withIndent runs ExecuteEseCommand to build a selection and deletes
        /// it within one Delete edit. Otherwise one character is deleted.
        /// </summary>
        protected internal void DeleteForward(bool withIndent)
        {
            if (this.IsWriteAllowed())
            {
                this.DeleteSelection();
            }
            else
            {
                Point caret = this.owner.GetCursorPosition();
                if (caret.X >= this.owner.GetLines().GetLineLength(this.owner.GetCursorPosition().Y))
                {
                    this.owner.GetDocument().JoinWithNextLine();
                }
                else if (withIndent)
                {
                    bool deleted = true;
                    this.owner.GetDocument().BeginEdit(BufferOperation.Delete);
                    this.BeginBatchUpdate();
                    try
                    {
                        this.ExecuteEseCommand();
                        deleted = this.DeleteSelection();
                    }
                    finally
                    {
                        this.EndBatchUpdate();
                        this.owner.GetDocument().EndEdit();
                    }
                    // If the deletion did not happen but a selection was made, the selection is
                    // cleared rather than left in place.
                    if (!deleted && !this.IsSelectionEmpty())
                    {
                        this.ClearSelection();
                    }
                }
                else
                {
                    this.owner.GetDocument().DeleteForward(1);
                }
            }
        }

        protected internal void DeleteBackward(bool withIndent)
        {
            if (this.IsWriteAllowed())
            {
                this.DeleteSelection();
            }
            else
            {
                Point caret = this.owner.GetCursorPosition();
                if (caret.X == 0)
                {
                    Point current = this.owner.GetCursorPosition();
                    if (current.Y > 0)
                    {
                        this.owner.GetDocument().BeginEdit(BufferOperation.JoinLines);
                        try
                        {
                            this.owner.MoveCaretTo(this.owner.GetLines().GetLineLength(this.owner.GetCursorPosition().Y - 1), this.owner.GetCursorPosition().Y - 1);
                            this.owner.GetDocument().JoinWithNextLine();
                        }
                        finally
                        {
                            this.owner.GetDocument().EndEdit();
                        }
                    }
                }
                else if (withIndent)
                {
                    bool deleted = true;
                    this.BeginBatchUpdate();
                    this.owner.GetDocument().BeginEdit(BufferOperation.Delete);
                    try
                    {
                        this.ExecuteEsdCommand();
                        deleted = this.DeleteSelection();
                    }
                    finally
                    {
                        this.owner.GetDocument().EndEdit();
                        this.EndBatchUpdate();
                    }
                    if (!deleted && !this.IsSelectionEmpty())
                    {
                        this.ClearSelection();
                    }
                }
                else
                {
                    this.owner.GetDocument().DeleteBackward(1);
                }
            }
        }

        /// <summary>
        /// Converts both selection corners and the caret into linear positions through view, so
        /// PositionToPoint can turn them back after edits. -1 marks that there was no selection.
        /// </summary>
        protected internal void SaveSelectionState(IEditorView view, out SelectionType type, out int start, out int end, out int caret)
        {
            type = this.GetSelectionType();
            if (!this.IsSelectionEmpty())
            {
                start = view.PointToPosition(this.selectionRect.Location);
                end = view.PointToPosition(new Point(this.selectionRect.Right, this.selectionRect.Bottom));
            }
            else
            {
                start = -1;
                end = -1;
            }
            caret = view.PointToPosition(view.CaretPosition());
        }

        /// <summary>
        /// Restores the caret first and the selection second, so the selection is the last thing
        /// set. Positions of -1 clear the selection instead.
        /// </summary>
        protected internal void RestoreSelectionState(IEditorView view, SelectionType type, int start, int end, int caret)
        {
            view.SetCaretPosition(view.PositionToPoint(caret));
            if ((start >= 0) && (end >= 0))
            {
                Point last = view.PositionToPoint(end);
                Point first = view.PositionToPoint(start);
                this.SetSelectionBetween(type, first, last);
            }
            else
            {
                this.ClearSelection();
            }
        }

        /// <summary>
        /// Passes both corners to RangeHelper.UpdatePosition with the given region, using different
        /// final flags for start and end, and reapplies the selection only if either corner
        /// changed. Nothing happens during a batch or with no selection.
        /// </summary>
        protected internal void ClipSelectionToRegion(int left, int top, int right, int bottom)
        {
            if ((this.updateCount == 0) && !this.IsSelectionEmpty())
            {
                Point start = this.selectionRect.Location;
                Point end = new Point(this.selectionRect.Right, this.selectionRect.Bottom);
                bool startChanged = RangeHelper.UpdatePosition(left, top, right, bottom, ref start, false);
                bool endChanged = RangeHelper.UpdatePosition(left, top, right, bottom, ref end, true);
                if (startChanged || endChanged)
                {
                    this.SetSelection(this.selectionType, new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y));
                }
            }
        }

        protected internal void StartDragTimer()
        {
            this.dragTimer.Start();
        }

        /// <summary>
        /// Stops the timer and resets the drag only while a drag mode is set. SetDragState sets the
        /// mode; StartDragTimer does not.
        /// </summary>
        protected internal void StopDragTimer()
        {
            if (this.dragState != DragMode.None)
            {
                this.dragTimer.Stop();
                this.dragState = DragMode.None;
                this.dragForward = false;
            }
        }

        /// <summary>
        /// Typing replaces the selection only with TypeOverwrite on, PersistentBlocks off and a
        /// selection present.
        /// </summary>
        protected internal bool CanEditText()
        {
            return ((((this.options & SelectionOptions.TypeOverwrite) != 0) && ((this.options & SelectionOptions.PersistentBlocks) == 0)) && !this.IsSelectionEmpty());
        }

        /// <summary>
        /// Deletion keys act on the selection unless PersistentBlocks is set.
        /// </summary>
        protected internal bool IsWriteAllowed()
        {
            return (((this.options & SelectionOptions.PersistentBlocks) == 0) && !this.IsSelectionEmpty());
        }

        /// <summary>
        /// Reading the clipboard can throw, for example while another process holds it, so any
        /// exception gives null and callers check for null.
        /// </summary>
        protected internal IDataObject GetClipboardData()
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
        /// Maps x and y through the buffer, then tests the column against that line's non-empty
        /// range: the start is included, the end only when includeEnd is set. With range 3..7,
        /// columns 3 to 6 are selected, and column 7 only with includeEnd.
        /// </summary>
        protected internal bool IsPointSelected(int x, int y, bool includeEnd)
        {
            if (this.IsSelectionEmpty())
            {
                return false;
            }
            Point point = this.owner.GetBuffer().MapToPoint(x, y);
            int start = 0;
            int end = 0;
            if (!this.TryGetLineSelectionRange(point.Y, out start, out end))
            {
                return false;
            }
            if (point.X < start)
            {
                return false;
            }
            if ((point.X >= end) && (!includeEnd || (point.X != end)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies options, colours and selection from another instance. Options are set first, so a
        /// DisableSelections flag clears this selection and also turns the copied one into None.
        /// Selection modes are not copied.
        /// </summary>
        public void CopySettingsFrom(SelectionBase source)
        {
            this.SetOptions(source.GetOptions());
            this.SetSelectionForeColor(source.GetSelectionForeColor());
            this.SetSelectionBackColor(source.GetSelectionBackColor());
            this.SetMatchForeColor(source.GetMatchForeColor());
            this.SetMatchBackColor(source.GetMatchBackColor());
            this.SetCaretColor(source.GetCaretColor());
            this.SetSelection(source.GetSelectionType(), source.GetSelectionRect());
        }

        public void ApplyTextFilter(TextFilter filter)
        {
            this.ApplyFilterToSelection(filter, false, false);
        }

        /// <summary>
        /// Applies filter to the selection one line at a time and joins the results. allowEmpty
        /// lets it act on the caret line when nothing is selected. wholeLines filters from column 0
        /// and then puts the selection start at the matching spot in the changed text.
        /// </summary>
        public void ApplyFilterToSelection(TextFilter filter, bool allowEmpty, bool wholeLines)
        {
            if (allowEmpty || !this.IsSelectionEmpty())
            {
                int offset = 0;
                IEditorView view = this.owner.GetDocument();
                if (this.IsSelectionEmpty())
                {
                    LineCollection lines = view.Lines();
                    Point caret = view.CaretPosition();
                    string s = lines.GetLine(caret.Y);
                    // Without a selection, the whole line is filtered when wholeLines is set,
                    // otherwise only the character under the caret. Nothing happens at or past
                    // line end unless wholeLines is set.
                    if (wholeLines || (view.CaretPosition().X < s.Length))
                    {
                        view.BeginEdit(BufferOperation.Replace);
                        try
                        {
                            if (wholeLines)
                            {
                                Point point = view.CaretPosition();
                                // The caret keeps its distance from line end. Line "abc" with the
                                // caret at 2, filtered by a tab indent to 4 characters, gives
                                // offset 2 - 3 + 4 = 3.
                                offset = point.X - s.Length;
                                view.MoveCaretToColumn(0);
                                view.DeleteForward(int.MaxValue);
                                s = filter(s);
                                offset += s.Length;
                                view.InsertText(s);
                                view.MoveCaretToColumn(offset);
                            }
                            else
                            {
                                string text = s;
                                Point point = view.CaretPosition();
                                char ch = text[point.X];
                                view.DeleteForward(1);
                                view.InsertText(filter(ch.ToString()));
                            }
                        }
                        finally
                        {
                            view.EndEdit();
                        }
                    }
                }
                else
                {
                    offset = 0;
                    // Widens the selection to column 0 of its first line while keeping Right and
                    // Bottom; the old Left is kept to rebuild the start.
                    if (wholeLines)
                    {
                        Rectangle rect = this.GetSelectionRect();
                        offset = rect.Left;
                        this.SetSelectionRect(new Rectangle(0, rect.Top, rect.Right, rect.Height));
                    }
                    StringBuilder builder = new StringBuilder();
                    int count = this.GetSelectedLineCount();
                    for (int i = 0; i < count; i++)
                    {
                        string original = this.GetSelectedLineText(i);
                        // A Stream ending at column 0 has an empty last piece. It is passed
                        // through unfiltered, so indent or comment filters do not touch the line
                        // after the selection.
                        string filtered = ((i == (count - 1)) && ((this.selectionType == SelectionType.Stream) && (this.selectionRect.Right == 0))) ? original : filter(original);
                        if (wholeLines && (i == 0))
                        {
                            // Tracks how much the first line grew or shrank: a start at column 4
                            // with a one-tab indent gives offset 5.
                            offset += filtered.Length - original.Length;
                        }
                        builder.Append(filtered);
                        if (i < (count - 1))
                        {
                            // The filtered lines are joined with the string returned by
                            // view.Content().
                            builder.Append(view.Content());
                        }
                    }
                    // The joined text replaces the selection in one step, keeping a Block type and
                    // using Stream otherwise.
                    this.ReplaceSelection(builder.ToString(), (this.GetSelectionType() != SelectionType.None) ? this.GetSelectionType() : SelectionType.Stream);
                    if (wholeLines)
                    {
                        Rectangle rect = this.GetSelectionRect();
                        // The new start column is clamped at 0, for an unindent that removes more
                        // characters than lay before the start.
                        this.SetSelectionBetween(this.GetSelectionType(), new Point(Math.Max(rect.Left + offset, 0), rect.Top), new Point(rect.Right, rect.Bottom));
                    }
                }
            }
        }

        /// <summary>
        /// Variant of TryGetLineRange that also fails for an empty range.
        /// </summary>
        public bool TryGetLineSelectionRange(int line, out int start, out int end)
        {
            return this.TryGetLineRange(line, out start, out end, true);
        }

        public bool IsPointInSelection(Point point)
        {
            return this.IsPointSelected(point.X, point.Y, false);
        }

        public bool IsCellSelected(int x, int y)
        {
            return this.IsPointSelected(x, y, false);
        }

        /// <summary>
        /// Goes through SetSelection, so the change is painted and SelectionChanged is raised.
        /// </summary>
        public void ClearSelection()
        {
            this.SetSelectionType(SelectionType.None);
        }

        /// <summary>
        /// Inserts the selected text at point. A move deletes the original first; a copy leaves it.
        /// Returns false when point is inside the selection, the document is read-only or nothing
        /// is selected; otherwise returns true, even if the deletion failed.
        /// </summary>
        public bool PlaceCaretAt(Point point, bool move)
        {
            if (this.IsPointInSelection(point) || this.owner.GetDocument().ReadOnly())
            {
                return false;
            }
            if (this.IsSelectionEmpty())
            {
                return false;
            }
            bool deleted = true;
            SelectionType type = this.GetSelectionType();
            IEditorView view = this.owner.GetDocument();
            this.BeginBatchUpdate();
            view.BeginEdit(BufferOperation.Replace);
            try
            {
                // Works in linear positions. When moving text to a point after the selection, the
                // target is shifted back by how far the document's end position moved. Selection
                // 10..15 with target 40: the end drops by 5, so the text goes in at 35.
                int position = view.PointToPosition(point);
                int selectionEnd = view.PointToPosition(new Point(this.selectionRect.Right, this.selectionRect.Bottom));
                LineCollection lines = this.owner.GetLines();
                int textEnd = view.PointToPosition(new Point(lines.GetLineLength(lines.Count - 1), lines.Count - 1));
                string text = this.GetSelectedText();
                if (move)
                {
                    deleted = this.DeleteSelection();
                    if (deleted && (position >= selectionEnd))
                    {
                        lines = this.owner.GetLines();
                        position -= textEnd - view.PointToPosition(new Point(lines.GetLineLength(lines.Count - 1), lines.Count - 1));
                    }
                }
                view.SetCaretPosition(view.PositionToPoint(position));
                // Text is inserted only if the deletion succeeded; a copy, with move false, always
                // inserts. The old selection is cleared first so ReplaceSelection inserts at the
                // caret instead of replacing it.
                if (deleted)
                {
                    this.ClearSelection();
                    this.ReplaceSelection(text, type);
                }
            }
            finally
            {
                view.EndEdit();
                this.EndBatchUpdate();
            }
            if (!(deleted || this.IsSelectionEmpty()))
            {
                this.ClearSelection();
            }
            return true;
        }

        public void SetSelection(SelectionType type, Rectangle rect)
        {
            // The requested type is checked against the allowed modes before the update. A
            // mode change made by SetIndentMode then demotes an existing Stream or Block selection
            // even when the caller passes the same rectangle.
            this.ValidateSelectionType(ref type);
            // changed comes back true whenever the type or rectangle differed. During a batch the
            // event is held back, and EndBatchUpdate reports the change.
            bool changed = false;
            this.UpdateSelectionState(ref this.selectionType, type, ref this.selectionRect, rect, ref changed);
            if (changed && (this.updateCount == 0))
            {
                this.OnSelectionChanged();
            }
            if (this.IsSelectionEmpty())
            {
                this.selectionType = SelectionType.None;
            }
        }

        /// <summary>
        /// Builds the rectangle from start and end without ordering them. For Stream, an end before
        /// the start makes the rectangle inverted, and SetSelection turns it into None.
        /// </summary>
        public void SetSelectionBetween(SelectionType type, Point start, Point end)
        {
            this.SetSelection(type, new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y));
        }

        /// <summary>
        /// Each Execute...Command method calls the matching Run...Command method with Stream.
        /// </summary>
        public void ExecuteErzCommand()
        {
            this.RunErzCommand(SelectionType.Stream);
        }

        public void ExecuteEsaCommand()
        {
            this.RunEsaCommand(SelectionType.Stream);
        }

        public void ExecuteEsdCommand()
        {
            this.RunEsdCommand(SelectionType.Stream);
        }

        public void ExecuteEseCommand()
        {
            this.RunEseCommand(SelectionType.Stream);
        }

        public void ExecuteEsbCommand()
        {
            this.RunEsbCommand(SelectionType.Stream);
        }

        public void ExecuteEscCommand()
        {
            this.RunEscCommand(SelectionType.Stream);
        }

        public void ExecuteEsfCommand()
        {
            this.RunEsfCommand(SelectionType.Stream);
        }

        public void ExecuteEsgCommand()
        {
            this.RunEsgCommand(SelectionType.Stream);
        }

        public void ExecuteEshCommand()
        {
            this.RunEshCommand(SelectionType.Stream);
        }

        public void ExecuteEsiCommand()
        {
            this.RunEsiCommand(SelectionType.Stream);
        }

        public void ExecuteEsjCommand()
        {
            this.RunEsjCommand(SelectionType.Stream);
        }

        public void ExecuteEskCommand()
        {
            this.RunEskCommand(SelectionType.Stream);
        }

        public void ExecuteEslCommand()
        {
            this.RunEslCommand(SelectionType.Stream);
        }

        public void ExecuteEsmCommand()
        {
            this.RunEsmCommand(SelectionType.Stream);
        }

        /// <summary>
        /// Selects from column 0 of the caret's mapped row to column 0 of the next row. VisualLines
        /// is switched on during the mapping and the old flags are restored afterwards.
        /// </summary>
        public void SelectCurrentLine()
        {
            CodeEditor editor = this.owner.GetDocument() as CodeEditor;
            CursorFlags flags = editor.CursorFlags();
            try
            {
                editor.SetCursorFlags(flags | CursorFlags.VisualLines);
                Point location = this.owner.GetBuffer().MapFromPoint(this.owner.GetCursorPosition());
                location.X = 0;
                Point start = this.owner.GetBuffer().MapPointExact(location);
                location.Y++;
                Point end = this.owner.GetBuffer().MapPointExact(location);
                this.SetSelectionBetween(SelectionType.Stream, start, end);
            }
            finally
            {
                editor.SetCursorFlags(flags);
            }
        }

        /// <summary>
        /// Selects the word at the caret. If ContainsCharAt is true at the caret and false just
        /// before it, the caret steps back one column first. Word bounds are inclusive, so a word
        /// at 4..7 gives width 4, anchor (4,Y) and caret (8,Y).
        /// </summary>
        public void SelectWordAtCaret()
        {
            LineCollection lines = this.owner.GetLines();
            Point location = this.owner.GetCursorPosition();
            string s = this.owner.GetLines().GetLine(location.Y);
            if (((location.X > 0) && (location.X < s.Length)) && (this.owner.GetLines().ContainsCharAt(s, location.X) && !this.owner.GetLines().ContainsCharAt(s, location.X - 1)))
            {
                location.X--;
            }
            int start;
            int end;
            if (lines.FindWordBoundsInRow(location.Y, location.X, out start, out end))
            {
                this.owner.MoveCaretTo(end + 1, location.Y);
                this.anchor = new Point(start, location.Y);
                this.SetSelection(SelectionType.Stream, new Rectangle(start, location.Y, (end - start) + 1, 0));
            }
        }

        /// <summary>
        /// Moves past characters for which ContainsCharAt is true, continuing onto later lines, and
        /// selects the word at the first other character. Returns false and leaves the caret in
        /// place when the document ends first.
        /// </summary>
        public bool MoveToNextWord()
        {
            LineCollection lines = this.owner.GetLines();
            Point caret = this.owner.GetCursorPosition();
            while (caret.Y < lines.Count)
            {
                string s = lines.GetLine(caret.Y);
                int length = s.Length;
                while ((caret.X < length) && lines.ContainsCharAt(s, caret.X))
                {
                    caret.X++;
                }
                if (caret.X < length)
                {
                    break;
                }
                caret.Y++;
                caret.X = 0;
            }
            if (caret.Y < lines.Count)
            {
                this.owner.SetCursorPosition(caret);
                this.SelectWordAtCaret();
            }
            return (caret.Y < lines.Count);
        }

        /// <summary>
        /// Moves past characters for which ContainsCharAt is false on the caret line, places the
        /// caret there, then calls MoveToNextWord.
        /// </summary>
        public bool MoveToNextWordBoundary()
        {
            LineCollection lines = this.owner.GetLines();
            Point caret = this.owner.GetCursorPosition();
            string s = lines.GetLine(caret.Y);
            while ((caret.X < s.Length) && !lines.ContainsCharAt(s, caret.X))
            {
                caret.X++;
            }
            this.owner.SetCursorPosition(caret);
            return this.MoveToNextWord();
        }

        /// <summary>
        /// Selects as a Stream from (0,0) to the end of the last line: Right is that line's length
        /// and Bottom its index. The anchor is set to the caret, and nothing happens when there are
        /// no lines.
        /// </summary>
        public void SelectAll()
        {
            if (this.owner.GetLines().Count > 0)
            {
                this.anchor = this.owner.GetCursorPosition();
                this.SetSelection(SelectionType.Stream, new Rectangle(0, 0, this.owner.GetLines().GetLineLength(this.owner.GetLines().Count - 1), this.owner.GetLines().Count - 1));
            }
        }

        /// <summary>
        /// Each Run...Command method passes one command table entry to ExtendSelectionBy as the
        /// caret action, so the selection spans from the anchor to wherever that action leaves the
        /// caret.
        /// </summary>
        public void RunErzCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().erz);
        }

        public void RunEsaCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esa);
        }

        public void RunEsdCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esd);
        }

        public void RunEseCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().ese);
        }

        public void RunEsbCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esb);
        }

        public void RunEscCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esc);
        }

        public void RunEsfCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esf);
        }

        public void RunEsgCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esg);
        }

        public void RunEshCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esh);
        }

        public void RunEsiCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esi);
        }

        public void RunEsjCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esj);
        }

        public void RunEskCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esk);
        }

        public void RunEslCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esl);
        }

        public void RunEsmCommand(SelectionType type)
        {
            this.ExtendSelectionBy(type, this.GetCommands().esm);
        }

        /// <summary>
        /// Keeps the current selection type, or uses Stream when nothing is selected.
        /// </summary>
        public void ExecuteDefaultCommand()
        {
            this.ExtendSelectionBy((this.GetSelectionType() != SelectionType.None) ? this.GetSelectionType() : SelectionType.Stream, this.GetCommands().b0);
        }

        public void ExecuteAlternateCommand()
        {
            this.ExtendSelectionBy((this.GetSelectionType() != SelectionType.None) ? this.GetSelectionType() : SelectionType.Stream, this.GetCommands().b2);
        }

        /// <summary>
        /// Extends from the caret with the table's b4 entry, then widens by the bracket context. An
        /// open or close bracket under the caret widens one column to the right. An open bracket
        /// just before the caret widens both ways, the left side only when X is above 0. A close
        /// bracket just before the caret widens nothing.
        /// </summary>
        public void SelectWordUnderCaret()
        {
            Point caret = this.owner.GetCursorPosition();
            bool extendLeft = false;
            bool extendRight = false;
            if (Array.IndexOf<char>(this.owner.GetBracketPairs().OpenBrackets(), this.owner.GetLines().GetCharAt(caret)) >= 0)
            {
                extendLeft = false;
                extendRight = true;
            }
            else if (Array.IndexOf<char>(this.owner.GetBracketPairs().CloseBrackets(), this.owner.GetLines().GetCharAt(caret)) >= 0)
            {
                extendLeft = false;
                extendRight = true;
            }
            else if ((caret.X > 0) && (Array.IndexOf<char>(this.owner.GetBracketPairs().OpenBrackets(), this.owner.GetLines().GetCharAt(new Point(caret.X - 1, caret.Y))) >= 0))
            {
                extendLeft = true;
                extendRight = true;
            }
            else if ((caret.X > 0) && (Array.IndexOf<char>(this.owner.GetBracketPairs().CloseBrackets(), this.owner.GetLines().GetCharAt(new Point(caret.X - 1, caret.Y))) >= 0))
            {
                extendLeft = false;
                extendRight = false;
            }
            this.ExtendSelection(this.selectionType, (this.GetSelectionType() != SelectionType.None) ? this.GetSelectionType() : SelectionType.Stream, caret, this.GetCommands().b4);
            // Widening applies only when the caret moved and a selection resulted.
            if ((extendLeft || extendRight) && (!this.owner.GetCursorPosition().Equals(caret) && !this.IsSelectionEmpty()))
            {
                Rectangle rect = this.GetSelectionRect();
                if (extendLeft && (rect.X > 0))
                {
                    rect.X--;
                    rect.Width++;
                }
                if (extendRight)
                {
                    rect.Width++;
                }
                this.SetSelection(this.selectionType, rect);
            }
        }

        /// <summary>
        /// Adds the comment prefix to each selected line with the whole-lines filter, selecting the
        /// caret line first when nothing is selected. The selection is forced to Stream, and
        /// nothing happens without an ISyntaxDocument provider.
        /// </summary>
        public void AddCommentPrefixToSelection()
        {
            if (this.owner.GetSyntaxProvider() is ISyntaxDocument)
            {
                if (this.IsSelectionEmpty())
                {
                    this.SelectCurrentLine();
                }
                this.SetSelectionType(SelectionType.Stream);
                this.ApplyFilterToSelection(this.addCommentFilter, false, true);
            }
        }

        /// <summary>
        /// Same flow as AddCommentPrefixToSelection, using the remove filter.
        /// </summary>
        public void RemoveCommentPrefixFromSelection()
        {
            if (this.owner.GetSyntaxProvider() is ISyntaxDocument)
            {
                if (this.IsSelectionEmpty())
                {
                    this.SelectCurrentLine();
                }
                this.SetSelectionType(SelectionType.Stream);
                this.ApplyFilterToSelection(this.removeCommentFilter, false, true);
            }
        }

        /// <summary>
        /// With SmartFormat on and formatting allowed, toggles the syntax region found at the caret
        /// using its end point, reformats the caret line with blank lines included, restores the
        /// caret from its linear position and sets the Outlining state, all within one Insert edit.
        /// </summary>
        public void CollapseRegionAtCaret()
        {
            if (((this.GetOptions() & SelectionOptions.SmartFormat) != 0) && ((CodeEditor) this.owner.GetDocument()).AllowsFormatting())
            {
                CodeEditor editor = (CodeEditor) this.owner.GetDocument();
                ISyntaxDocument document = (ISyntaxDocument) editor.Document();
                Point regionEnd;
                SyntaxRegion region = document.FindRegionAt(editor.CaretPosition(), out regionEnd);
                if (region != null)
                {
                    region.GetRange();
                    document.ToggleRegion(regionEnd);
                    editor.BeginEdit(BufferOperation.Insert);
                    try
                    {
                        int position = editor.PointToPosition(editor.CaretPosition());
                        this.ClearSelection();
                        this.ReformatLines(false, true, this.owner.GetCursorPosition().Y);
                        this.ClearSelection();
                        editor.SetState(editor.State() | EditorState.Outlining);
                        editor.SetCaretPosition(editor.PositionToPoint(position));
                    }
                    finally
                    {
                        editor.EndEdit();
                    }
                }
            }
        }

        /// <summary>
        /// With SmartFormat on and formatting allowed, selects the region at the caret and
        /// reformats its non-blank lines. It can set a highlight rectangle, then restores the
        /// caret, tries to match a bracket and clears the selection.
        /// </summary>
        public void SelectRegionAtCaret()
        {
            if (((this.GetOptions() & SelectionOptions.SmartFormat) != 0) && ((CodeEditor) this.owner.GetDocument()).AllowsFormatting())
            {
                CodeEditor editor = (CodeEditor) this.owner.GetDocument();
                ISyntaxDocument document = (ISyntaxDocument) editor.Document();
                Point caret = editor.CaretPosition();
                editor.RefreshCaret();
                Point regionEnd;
                SyntaxRegion region = document.FindRegionAt(caret, out regionEnd);
                if (region != null)
                {
                    TextRange range = region.GetRange();
                    range.GetStart();
                    this.SetSelectionBetween(SelectionType.Stream, range.GetStart(), range.GetEnd());
                    int position = editor.PointToPosition(editor.CaretPosition());
                    this.ReformatLines(false, false, this.owner.GetCursorPosition().Y);
                    if ((this.owner.GetBracketPairs().HighlightMode() != 0) && !this.owner.GetBracketPairs().IsHighlightLocked())
                    {
                        CodeEditor target = editor;
                        Rectangle[] rects = new Rectangle[1];
                        // The highlight rectangle runs from the selection start to regionEnd, in
                        // the same start and end form the selection uses.
                        rects[0] = new Rectangle(this.selectionRect.Left, this.selectionRect.Top, regionEnd.X - this.selectionRect.Left, regionEnd.Y - this.selectionRect.Top);
                        target.SetHighlightRects(rects);
                    }
                    editor.SetCaretPosition(editor.PositionToPoint(position));
                    editor.TryMatchBracket();
                    this.ClearSelection();
                }
            }
        }

        /// <summary>
        /// The caret is refreshed first; the caret line is used only when nothing is selected.
        /// </summary>
        public void IndentSelectedLines()
        {
            this.ReformatLines(true, false, this.owner.GetCursorPosition().Y);
        }

        public void ReformatLine(int line)
        {
            this.ReformatLines(false, false, line);
        }

        /// <summary>
        /// Saves the selection as positions, selects everything, indents and restores the
        /// selection, all within one Replace edit, so the user's selection survives the reformat.
        /// </summary>
        public void IndentWholeDocument()
        {
            CodeEditor editor = this.owner.GetDocument() as CodeEditor;
            if (editor.AllowsFormatting())
            {
                editor.BeginEdit(BufferOperation.Replace);
                try
                {
                    SelectionType type;
                    int start;
                    int end;
                    int caret;
                    this.SaveSelectionState((IEditorView) editor, out type, out start, out end, out caret);
                    this.SelectAll();
                    this.IndentSelectedLines();
                    this.RestoreSelectionState((IEditorView) editor, type, start, end, caret);
                }
                finally
                {
                    editor.EndEdit();
                }
            }
        }

        public void ApplySpaceRunsFilter()
        {
            this.ApplyTextFilter(this.spaceRunsFilter);
        }

        public void ApplyExpandTabsFilter()
        {
            this.ApplyTextFilter(this.expandTabsFilter);
        }

        /// <summary>
        /// allowEmpty lets the indent act on the caret line. Block selections are filtered piece by
        /// piece without widening to whole lines.
        /// </summary>
        public void IndentSelection()
        {
            this.ApplyFilterToSelection(this.indentFilter, true, this.GetSelectionType() != SelectionType.Block);
        }

        public void UnindentSelection()
        {
            this.ApplyFilterToSelection(this.unindentFilter, true, this.GetSelectionType() != SelectionType.Block);
        }

        /// <summary>
        /// The case filters also act on the character under the caret when nothing is selected.
        /// </summary>
        public void ToLowerCaseSelection()
        {
            this.ApplyFilterToSelection(this.lowerCaseFilter, true, false);
        }

        public void ToUpperCaseSelection()
        {
            this.ApplyFilterToSelection(this.upperCaseFilter, true, false);
        }

        public void ToTitleCaseSelection()
        {
            this.ApplyFilterToSelection(this.titleCaseFilter, true, false);
        }

        /// <summary>
        /// With no selection, acts only when the caret is before line end and inside the leading
        /// whitespace. It runs ExecuteEsjCommand to make a selection, removes spaces and tabs from
        /// it and clears it.
        /// </summary>
        public void StripWhitespaceSelection()
        {
            if (this.IsSelectionEmpty())
            {
                LineCollection lines = this.owner.GetLines();
                Point caret = this.owner.GetCursorPosition();
                string s = lines.GetLine(caret.Y);
                Point current = this.owner.GetCursorPosition();
                if ((current.X < s.Length) && (this.owner.GetCursorPosition().X <= (s.Length - s.TrimStart(new char[0]).Length)))
                {
                    this.ExecuteEsjCommand();
                    this.ApplyTextFilter(this.stripWhitespaceFilter);
                    this.ClearSelection();
                }
            }
            else
            {
                this.ApplyTextFilter(this.stripWhitespaceFilter);
            }
        }

        /// <summary>
        /// Collects the syntax spans within the selection, or else the span at the caret, and
        /// passes them to ApplySpanSelection. Nothing happens when none are found.
        /// </summary>
        public void ProcessSyntaxNodes()
        {
            SpanLineCollection lines = (SpanLineCollection) this.owner.GetBuffer();
            ArrayList nodes = new ArrayList();
            if (!this.IsSelectionEmpty())
            {
                lines.CollectSpansInRange(nodes, this.selectionRect.Location, this.selectionRect.Location + this.selectionRect.Size);
            }
            if (nodes.Count == 0)
            {
                SyntaxNode item = lines.FindSpanAtPoint(this.owner.GetCursorPosition());
                if (item != null)
                {
                    nodes.Add(item);
                }
            }
            if (nodes.Count != 0)
            {
                lines.ApplySpanSelection(nodes, null);
            }
        }

        public void FormatDocument()
        {
            this.owner.GetBuffer().SelectMatchingSpans();
        }

        /// <summary>
        /// Moves the caret to the other end of the selection, inside a batch so the move raises at
        /// most one SelectionChanged.
        /// </summary>
        public void ToggleSelectionEnd()
        {
            if (!this.IsSelectionEmpty())
            {
                this.BeginBatchUpdate();
                try
                {
                    if (this.owner.GetCursorPosition() == (this.selectionRect.Location + this.selectionRect.Size))
                    {
                        this.owner.SetCursorPosition(this.selectionRect.Location);
                    }
                    else
                    {
                        this.owner.SetCursorPosition(this.selectionRect.Location + this.selectionRect.Size);
                    }
                }
                finally
                {
                    this.EndBatchUpdate();
                }
            }
        }

        /// <summary>
        /// CopyLineWhenEmpty lets copy and cut work on the caret line without a selection.
        /// </summary>
        public bool CanCopy()
        {
            return (!this.IsSelectionEmpty() || ((this.options & SelectionOptions.CopyLineWhenEmpty) != 0));
        }

        /// <summary>
        /// Cut also needs a writable document and no locked lines in the selection.
        /// </summary>
        public bool CanCut()
        {
            return ((!this.owner.GetDocument().ReadOnly() && (!this.IsSelectionEmpty() || ((this.options & SelectionOptions.CopyLineWhenEmpty) != 0))) && !this.HasLockedLines());
        }

        /// <summary>
        /// Paste needs no incremental search in progress, an unlocked caret line, text on the
        /// clipboard and no locked lines in the selection.
        /// </summary>
        public bool CanPaste()
        {
            if (!this.owner.IsIncrementalSearchState())
            {
                IEditorView view = this.owner.GetDocument();
                Point caret = this.owner.GetCursorPosition();
                if (!view.IsLineLocked(caret.Y))
                {
                    IDataObject data = this.GetClipboardData();
                    if ((data != null) && (data.GetDataPresent(DataFormats.UnicodeText) || data.GetDataPresent(DataFormats.Text)))
                    {
                        return !this.HasLockedLines();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copying with an empty selection selects the caret line and clears it again afterwards.
        /// ClearAfterCopy also clears a real selection.
        /// </summary>
        public void CopySelection()
        {
            if (this.CanCopy())
            {
                bool wasEmpty = this.IsSelectionEmpty();
                if (wasEmpty)
                {
                    this.SelectCurrentLine();
                }
                this.CopySelectionToClipboard();
                if (((this.options & SelectionOptions.ClearAfterCopy) != 0) || wasEmpty)
                {
                    this.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Cut selects the caret line when nothing is selected, copies, then deletes. CanCut has
        /// already rejected read-only documents and locked lines.
        /// </summary>
        public void CutSelection()
        {
            if (this.CanCut())
            {
                if (this.IsSelectionEmpty())
                {
                    this.SelectCurrentLine();
                }
                this.CopySelectionToClipboard();
                this.DeleteSelection();
            }
        }

        /// <summary>
        /// Reads Unicode text, falling back to plain text, and pastes it with the type stored by
        /// CopySelectionToClipboard, or Stream. It then can expand tabs, re-indents multi-line
        /// pastes under SmartFormat, clears the pasted selection unless PersistentBlocks is set,
        /// and anchors at the caret.
        /// </summary>
        public void PasteFromClipboard()
        {
            IDataObject dataObject = this.GetClipboardData();
            object data = (dataObject != null) ? dataObject.GetData(DataFormats.UnicodeText) : null;
            if ((data == null) && (dataObject != null))
            {
                data = dataObject.GetData(DataFormats.Text);
            }
            if ((data != null) && (dataObject != null))
            {
                object type = dataObject.GetData(DataFormats.Serializable);
                this.ReplaceSelection((string) data, (type is SelectionType) && (((SelectionType) type) != SelectionType.None) ? ((SelectionType) type) : SelectionType.Stream);
                if (((this.options & SelectionOptions.ConvertTabsOnPaste) != 0) && this.owner.GetLines().IsTabStopsEnabled())
                {
                    this.ApplyExpandTabsFilter();
                }
                // The pasted text is still selected here, so IndentSelectedLines covers exactly
                // the pasted lines; Height above 0 means the paste spans more than one line.
                if (((this.options & SelectionOptions.SmartFormat) != 0) && (!this.IsSelectionEmpty() && (this.selectionRect.Height > 0)))
                {
                    this.IndentSelectedLines();
                }
                if ((this.options & SelectionOptions.PersistentBlocks) == 0)
                {
                    this.ClearSelection();
                }
                this.SetAnchorFromCaret(false);
            }
        }

        /// <summary>
        /// Deletes the selection as one Delete edit and clears it on success. Returns false during
        /// incremental search or when the view refuses the Stream deletion, and true when nothing
        /// was selected.
        /// </summary>
        public bool DeleteSelection()
        {
            if (this.owner.IsIncrementalSearchState())
            {
                return false;
            }
            bool deleted = true;
            if (!this.IsSelectionEmpty())
            {
                IEditorView view = this.owner.GetDocument();
                view.BeginEdit(BufferOperation.Delete);
                try
                {
                    this.BeginBatchUpdate();
                    try
                    {
                        if (this.selectionType == SelectionType.Stream)
                        {
                            deleted = view.DeleteRectangle(this.GetSelectionRect());
                        }
                        else
                        {
                            // For Block and other types, ranges are collected for every line
                            // first, then deleted from last to first so the earlier ranges keep
                            // their coordinates. An int.MaxValue end deletes to line end and joins
                            // the next line.
                            ArrayList ranges = new ArrayList();
                            for (int i = this.selectionRect.Top; i <= this.selectionRect.Bottom; i++)
                            {
                                this.CollectLineRanges(i, ranges);
                            }
                            for (int j = ranges.Count - 1; j >= 0; j--)
                            {
                                TextRange range = (TextRange) ranges[j];
                                view.MoveCaretTo(range.GetStart().X, range.GetStart().Y);
                                view.DeleteForward((range.GetEnd().X == int.MaxValue) ? range.GetEnd().X : (range.GetEnd().X - range.GetStart().X));
                                if (range.GetEnd().X == int.MaxValue)
                                {
                                    view.JoinWithNextLine();
                                }
                            }
                        }
                    }
                    finally
                    {
                        view.EndEdit();
                    }
                    if (deleted)
                    {
                        this.ClearSelection();
                    }
                }
                finally
                {
                    this.EndBatchUpdate();
                }
            }
            return deleted;
        }

        /// <summary>
        /// Increments the batch depth and returns the new value; the first call takes the snapshot.
        /// </summary>
        public int BeginBatchUpdate()
        {
            if (this.updateCount == 0)
            {
                this.savedRect = this.selectionRect;
                this.savedType = this.selectionType;
            }
            this.updateCount++;
            return this.updateCount;
        }

        /// <summary>
        /// Each Begin needs exactly one End. The outermost End raises SelectionChanged once if the
        /// type or rectangle differs from the snapshot, however many changes happened inside.
        /// </summary>
        public int EndBatchUpdate()
        {
            this.updateCount--;
            if (this.updateCount == 0)
            {
                if (!(this.savedRect.Equals(this.selectionRect) && (this.savedType == this.selectionType)))
                {
                    this.OnSelectionChanged();
                }
            }
            return this.updateCount;
        }

        /// <summary>
        /// A drag can start only in a writable document with dragging enabled and from a point
        /// outside the selection.
        /// </summary>
        public bool CanStartDrag(Point point)
        {
            return ((!this.owner.GetDocument().ReadOnly() && ((this.options & SelectionOptions.DisableDragging) == 0)) && !this.IsPointInSelection(point));
        }

        /// <summary>
        /// Delegates to PlaceCaretAt and ignores its result.
        /// </summary>
        public void StartDragAt(Point point, bool move)
        {
            this.PlaceCaretAt(point, move);
        }

        /// <summary>
        /// Converts a selection-relative point to document coordinates. Stream adds Left only on
        /// row 0: with a start at (4,10), (2,0) gives (6,10) and (2,1) gives (2,11). Block adds
        /// both offsets; other types return the point unchanged.
        /// </summary>
        public Point ToAbsolutePoint(Point point)
        {
            switch (this.selectionType)
            {
                case SelectionType.Stream:
                    if (point.Y == 0)
                    {
                        return new Point(point.X + this.selectionRect.Left, this.selectionRect.Top);
                    }
                    return new Point(point.X, this.selectionRect.Top + point.Y);

                case SelectionType.Block:
                    return new Point(point.X + this.selectionRect.Left, point.Y + this.selectionRect.Top);
            }
            return point;
        }

        /// <summary>
        /// Inverse of ToAbsolutePoint: for the same selection, (6,10) gives (2,0) and (2,11) gives
        /// (2,1).
        /// </summary>
        public Point ToRelativePoint(Point point)
        {
            switch (this.selectionType)
            {
                case SelectionType.Stream:
                    if (point.Y == this.selectionRect.Top)
                    {
                        return new Point(point.X - this.selectionRect.Left, 0);
                    }
                    return new Point(point.X, point.Y - this.selectionRect.Top);

                case SelectionType.Block:
                    return new Point(point.X - this.selectionRect.Left, point.Y - this.selectionRect.Top);
            }
            return point;
        }

        /// <summary>
        /// Deletes the selection and inserts text at its start, or at the caret when nothing is
        /// selected, then selects the inserted text. Runs in one batch and one Replace edit with
        /// BeyondEol on; flags, edit and batch are closed in finally. If the deletion fails,
        /// nothing is inserted.
        /// </summary>
        public void ReplaceSelection(string text, SelectionType type)
        {
            this.BeginBatchUpdate();
            CodeEditor editor = this.owner.GetDocument() as CodeEditor;
            editor.BeginEdit(BufferOperation.Replace);
            CursorFlags flags = editor.CursorFlags();
            try
            {
                editor.SetCursorFlags(flags | CursorFlags.BeyondEol);
                ((SyntaxEditor) this.owner).CancelPendingInput();
                Point location;
                if (!this.IsSelectionEmpty())
                {
                    Rectangle rectangle = this.GetSelectionRect();
                    location = rectangle.Location;
                }
                else
                {
                    location = editor.CaretPosition();
                }
                Point start = location;
                // If the caret was at the selection start, it is put back there after the insert
                // instead of staying at the end.
                bool restoreCaret = !this.IsSelectionEmpty() ? editor.CaretPosition().Equals(start) : false;
                string s = editor.Lines().GetLine(start.Y);
                int length = s.Length;
                // With tab stops off, a start past line end gets start.X = line length + the
                // length of GetIndentString for the gap. A line of length 10 with start 14 asks
                // for the indent string of 4 columns, measured from the display column at 10.
                if ((start.X > length) && !editor.Lines().IsTabStopsEnabled())
                {
                    start.X = length + editor.Lines().GetIndentString(start.X - length, editor.Lines().GetDisplayColumn(s, length)).Length;
                }
                if (this.DeleteSelection())
                {
                    if ((text != string.Empty) && (text != null))
                    {
                        if (type == SelectionType.Stream)
                        {
                            editor.PasteText(text);
                            this.SetSelectionBetween(SelectionType.Stream, start, this.owner.GetCursorPosition());
                            if (restoreCaret)
                            {
                                this.owner.SetCursorPosition(start);
                            }
                        }
                        else
                        {
                            // Text for other types is split into lines. After the first line, a
                            // Block steps the caret back by the previous line's length, returning
                            // to the starting column, before InsertSelectionLine moves it down.
                            editor.SetCaretPosition(start);
                            editor.BeginEdit(BufferOperation.Insert);
                            try
                            {
                                string[] lines = LineSplitter.Split(text);
                                length = 0;
                                for (int i = 0; i < lines.Length; i++)
                                {
                                    if ((i > 0) && (type == SelectionType.Block))
                                    {
                                        editor.MoveCaret(-length, 0);
                                    }
                                    length = this.InsertSelectionLine(type, lines[i], i != 0);
                                }
                                this.SetSelectionBetween(type, start, this.owner.GetCursorPosition());
                                if (restoreCaret)
                                {
                                    this.owner.SetCursorPosition(start);
                                }
                            }
                            finally
                            {
                                this.owner.GetDocument().EndEdit();
                            }
                        }
                    }
                    // Anchor and drag point are set to the new selection's corners, so later
                    // extension starts from it.
                    this.anchor = new Point(this.selectionRect.Left, this.selectionRect.Top);
                    this.dragPoint = new Point(this.selectionRect.Right, this.selectionRect.Bottom);
                }
            }
            finally
            {
                editor.SetCursorFlags(flags);
                editor.EndEdit();
                this.EndBatchUpdate();
            }
        }

        /// <summary>
        /// Number of rows spanned, Bottom - Top + 1, or 0 with no selection. For a Stream this
        /// includes a last line where the selection ends at column 0.
        /// </summary>
        public int GetSelectedLineCount()
        {
            if (this.selectionType == SelectionType.None)
            {
                return 0;
            }
            Rectangle rectangle = this.GetSelectionRect();
            return ((rectangle.Bottom - this.GetSelectionRect().Top) + 1);
        }

        /// <summary>
        /// Text of the index-th selected line, counted from Top. Returns null with no selection or
        /// no range on that line. Block pieces from several mapped rows are joined with
        /// GetDocumentText().
        /// </summary>
        public string GetSelectedLineText(int index)
        {
            if (this.IsSelectionEmpty())
            {
                return null;
            }
            int top = this.selectionRect.Top;
            ArrayList ranges = new ArrayList();
            this.CollectLineRanges(index + top, ranges);
            if (ranges.Count == 0)
            {
                return null;
            }
            switch (this.GetSelectionType())
            {
                case SelectionType.Block:
                {
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < ranges.Count; i++)
                    {
                        TextRange range = (TextRange) ranges[i];
                        builder.Append(this.SafeSubstring(this.owner.GetLines().GetLine(range.GetStart().Y), range.GetStart().X, range.GetEnd().X));
                        if (i != (ranges.Count - 1))
                        {
                            builder.Append(this.owner.GetDocumentText());
                        }
                    }
                    return builder.ToString();
                }
                case SelectionType.Stream:
                {
                    TextRange range = (TextRange) ranges[0];
                    return this.SafeSubstring(this.owner.GetLines().GetLine(range.GetStart().Y), range.GetStart().X, range.GetEnd().X);
                }
            }
            return null;
        }

        /// <summary>
        /// Same structure as GetSelectedLineText but reads each line's style data. Separators are
        /// NUL characters of the same length as GetDocumentText(), so the pieces keep the same
        /// lengths as in the selected text.
        /// </summary>
        public string GetLineTextPadded(int index)
        {
            if (this.IsSelectionEmpty())
            {
                return null;
            }
            int top = this.selectionRect.Top;
            ArrayList ranges = new ArrayList();
            this.CollectLineRanges(index + top, ranges);
            if (ranges.Count == 0)
            {
                return null;
            }
            switch (this.GetSelectionType())
            {
                case SelectionType.Block:
                {
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < ranges.Count; i++)
                    {
                        TextRange range = (TextRange) ranges[i];
                        Point point = range.GetStart();
                        Line line = this.owner.GetLines().GetLineItem(point.Y);
                        if (line != null)
                        {
                            builder.Append(this.SafeSubstring(line.GetStyleData(), range.GetStart().X, range.GetEnd().X));
                        }
                        if (i != (ranges.Count - 1))
                        {
                            builder.Append(new string('\0', this.owner.GetDocumentText().Length));
                        }
                    }
                    return builder.ToString();
                }
                case SelectionType.Stream:
                {
                    TextRange range = (TextRange) ranges[0];
                    Point point = range.GetStart();
                    Line line = this.owner.GetLines().GetLineItem(point.Y);
                    if (line != null)
                    {
                        return this.SafeSubstring(line.GetStyleData(), range.GetStart().X, range.GetEnd().X);
                    }
                    return string.Empty;
                }
            }
            return null;
        }

        public void BackspaceChar()
        {
            this.DeleteBackward(false);
        }

        public void BackspaceWithIndent()
        {
            this.DeleteBackward(true);
        }

        public void DeleteChar()
        {
            this.DeleteForward(false);
        }

        public void DeleteWithIndent()
        {
            this.DeleteForward(true);
        }

        /// <summary>
        /// Enter key; does nothing under word wrap. When not read-only it deletes a selection under
        /// type-overwrite and inserts a line. With SmartIndent it either applies computed indent
        /// text through IndentSelectedLines or passes '\r' to the editor's character handling.
        /// </summary>
        public void InsertNewLine()
        {
            if (!this.owner.IsWordWrap())
            {
                bool deleted = true;
                CodeEditor editor = this.owner.GetDocument() as CodeEditor;
                editor.BeginEdit(BufferOperation.NewLine);
                try
                {
                    if (!((SyntaxEditor) this.owner).IsReadOnly())
                    {
                        if (this.CanEditText())
                        {
                            deleted = this.DeleteSelection();
                        }
                        if (editor.InsertLineBelow() && ((editor.IndentFlags() & IndentFlags.SmartIndent) != 0))
                        {
                            string indent = string.Empty;
                            if ((editor.IsSmartIndentEnabled() && (editor.Lines().GetLine(editor.CaretPosition().Y).Trim() == string.Empty)) && editor.TryGetIndentText(out indent))
                            {
                                Point caret = editor.CaretPosition();
                                editor.PasteText(indent);
                                this.SetSelectionBetween(SelectionType.Stream, caret, this.owner.GetCursorPosition());
                                this.IndentSelectedLines();
                                editor.SetCaretPosition(caret);
                                this.ClearSelection();
                                // If the new line is still blank after re-indenting, its
                                // whitespace is deleted back to column 0 and UpdateIndentation is
                                // called.
                                if (editor.Lines().GetLine(editor.CaretPosition().Y).Trim() == string.Empty)
                                {
                                    editor.DeleteBackward(editor.CaretPosition().X);
                                    editor.UpdateIndentation();
                                }
                            }
                            else
                            {
                                ((SyntaxEditor) this.owner).ProcessChar('\r');
                            }
                        }
                    }
                }
                finally
                {
                    editor.EndEdit();
                }
                if (!(deleted || this.IsSelectionEmpty()))
                {
                    this.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Inserts a line above the caret, unless the editor is read-only.
        /// </summary>
        public void ScrollLineUp()
        {
            if (!((SyntaxEditor) this.owner).IsReadOnly())
            {
                this.owner.GetDocument().InsertLineAbove();
            }
        }

        /// <summary>
        /// Splits the line at the caret, unless the editor is read-only.
        /// </summary>
        public void ScrollLineDown()
        {
            if (!((SyntaxEditor) this.owner).IsReadOnly())
            {
                this.owner.GetDocument().SplitLineAtCaret();
            }
        }

        public void ResetSelectionMode()
        {
            this.SetSelectionType(SelectionType.None);
        }

        /// <summary>
        /// Moves the character at the clamped column one place left, swapping it with the one
        /// before. The column is clamped to 1..length-1: "abcd" with the caret at 4 uses column 3,
        /// giving "abdc" with the caret at 4; caret 0 uses column 1, giving "bacd" with the caret
        /// at 2. Lines shorter than two characters are left alone.
        /// </summary>
        public void TransposeCharacters()
        {
            Point location = this.owner.GetCursorPosition();
            string s = this.owner.GetLines().GetLine(location.Y);
            if (s.Length >= 2)
            {
                location.X = Math.Max(Math.Min(location.X, s.Length - 1), 1);
                IEditorView view = this.owner.GetDocument();
                view.BeginEdit(BufferOperation.Insert);
                try
                {
                    char ch = s[location.X];
                    view.MoveCaretToColumn(location.X);
                    view.DeleteForward(1);
                    this.owner.MoveCaretToColumn(location.X - 1);
                    view.InsertText(ch.ToString());
                    view.MoveCaretToColumn(location.X + 1);
                }
                finally
                {
                    view.EndEdit();
                }
            }
        }

        /// <summary>
        /// Swaps the next word with the word after it, within one Insert edit. The second word is
        /// replaced first, so the first word's saved rectangle still holds when that word is
        /// replaced next. If two words are not found, the caret goes back where it was.
        /// </summary>
        public void SwapSelectionWithNext()
        {
            this.owner.GetDocument().BeginEdit(BufferOperation.Insert);
            try
            {
                Point caret = this.owner.GetCursorPosition();
                if (this.MoveToNextWord() && !this.IsSelectionEmpty())
                {
                    Rectangle selectedArea = this.GetSelectionRect();
                    SelectionType type = this.GetSelectionType();
                    string cutText = this.GetSelectedText();
                    this.MoveToNextWordBoundary();
                    if (!this.IsSelectionEmpty())
                    {
                        string reverseCutText = this.GetSelectedText();
                        this.DeleteSelection();
                        this.InsertText(cutText);
                        this.owner.MoveCaretToPoint(selectedArea.Location);
                        this.owner.GetSelectionManager().SetSelection(type, selectedArea);
                        this.DeleteSelection();
                        this.InsertText(reverseCutText);
                        return;
                    }
                }
                this.owner.SetCursorPosition(caret);
            }
            finally
            {
                this.owner.GetDocument().EndEdit();
            }
        }

        /// <summary>
        /// Moves the caret line below the next one. It empties the line, joins so the next line
        /// takes its place, then adds a new line after it holding the saved text. Lines "A","B"
        /// with the caret on A become "B","A". Nothing happens on the last line.
        /// </summary>
        public void MoveLineDown()
        {
            Point location = this.owner.GetCursorPosition();
            if (location.Y < (this.owner.GetLines().Count - 1))
            {
                IEditorView view = this.owner.GetDocument();
                view.BeginEdit(BufferOperation.Insert);
                try
                {
                    LineCollection lines = this.owner.GetLines();
                    Point caret = this.owner.GetCursorPosition();
                    string s = lines.GetLine(caret.Y);
                    this.owner.MoveToLineStart();
                    view.DeleteForward(int.MaxValue);
                    view.JoinWithNextLine();
                    this.owner.MoveToLastColumn();
                    view.InsertNewLine();
                    view.MoveCaretTo(0, view.CaretPosition().Y + 1);
                    view.InsertText(s);
                }
                finally
                {
                    view.EndEdit();
                }
            }
        }

        /// <summary>
        /// With no selection, the whole caret line, up to the start of the next row, is selected
        /// before cutting.
        /// </summary>
        public void CutLine()
        {
            if (this.IsSelectionEmpty())
            {
                this.SelectCurrentLine();
            }
            this.CutSelection();
        }

        /// <summary>
        /// With no selection, the whole caret line is selected before deleting.
        /// </summary>
        public void DeleteLine()
        {
            if (this.IsSelectionEmpty())
            {
                this.SelectCurrentLine();
            }
            this.DeleteSelection();
        }

        /// <summary>
        /// Tab key, unless the editor handles it. A caret or single-line selection gets spaces up
        /// to the next tab stop (display column 5, next stop 8: three spaces) or a tab character. A
        /// multi-line selection is indented if the document is writable and no selected line is
        /// locked.
        /// </summary>
        public void InsertTab()
        {
            if (!((SyntaxEditor) this.owner).HandleTab(this.owner.GetCursorPosition()))
            {
                if (this.IsSelectionEmpty() || (this.GetSelectedLineCount() == 1))
                {
                    if (this.owner.GetLines().IsTabStopsEnabled())
                    {
                        LineCollection lines = this.owner.GetLines();
                        Point location = this.owner.GetCursorPosition();
                        location.X = lines.GetDisplayColumn(lines.GetLine(location.Y), location.X);
                        int count = lines.GetNextTabStop(location.X) - location.X;
                        if (count > 0)
                        {
                            this.InsertText(new string(' ', count));
                        }
                    }
                    else
                    {
                        this.InsertText('\t'.ToString());
                    }
                }
                else if (!this.owner.GetDocument().ReadOnly() && !this.HasLockedLines())
                {
                    this.IndentSelection();
                }
            }
        }

        /// <summary>
        /// Shift+Tab, unless the editor handles it. Without a selection, moves the caret to the tab
        /// stop before its column; otherwise unindents the selection.
        /// </summary>
        public void OutdentTab()
        {
            if (!((SyntaxEditor) this.owner).HandleShiftTab(this.owner.GetCursorPosition()))
            {
                if (this.IsSelectionEmpty())
                {
                    this.owner.MoveCaretToColumn(this.owner.GetLines().GetPreviousTabStop(this.owner.GetCursorPosition().X));
                }
                else
                {
                    this.UnindentSelection();
                }
            }
        }

        /// <summary>
        /// Flips the document's ShowWhitespace setting.
        /// </summary>
        public void ToggleOverwriteMode()
        {
            this.owner.GetDocument().SetShowWhitespace(!this.owner.GetDocument().ShowWhitespace());
        }

        /// <summary>
        /// Inserts text as one Insert edit. A selection is deleted first only under type-overwrite;
        /// if that deletion fails, the leftover selection is cleared after the edit.
        /// </summary>
        public void InsertText(string text)
        {
            bool deleted = true;
            this.owner.GetDocument().BeginEdit(BufferOperation.Insert);
            try
            {
                if (this.CanEditText())
                {
                    deleted = this.DeleteSelection();
                }
                this.owner.GetDocument().InsertText(text);
            }
            finally
            {
                this.owner.GetDocument().EndEdit();
            }
            if (!(deleted || this.IsSelectionEmpty()))
            {
                this.ClearSelection();
            }
        }

        /// <summary>
        /// Each Reset method sets one setting back to its EditorConstants default through its
        /// setter, which repaints only when the value changes.
        /// </summary>
        public virtual void ResetSelectionForeColor()
        {
            this.SetSelectionForeColor(EditorConstants.DefaultSelectionForeColor);
        }

        public virtual void ResetSelectionBackColor()
        {
            this.SetSelectionBackColor(EditorConstants.DefaultSelectionBackColor);
        }

        public virtual void ResetMatchForeColor()
        {
            this.SetMatchForeColor(EditorConstants.DefaultMatchForeColor);
        }

        public virtual void ResetMatchBackColor()
        {
            this.SetMatchBackColor(EditorConstants.DefaultMatchBackColor);
        }

        public virtual void ResetCaretColor()
        {
            this.SetCaretColor(EditorConstants.DefaultCaretColor);
        }

        public virtual void ResetOptions()
        {
            this.SetOptions(EditorConstants.DefaultOptions);
        }

        public virtual void ResetIndentMode()
        {
            this.SetIndentMode(EditorConstants.DefaultSelectionModes);
        }

        /// <summary>
        /// Each Has method reports whether its setting differs from the default.
        /// </summary>
        public bool HasSelectionForeColor()
        {
            return (this.selectionForeColor != EditorConstants.DefaultSelectionForeColor);
        }

        public bool HasSelectionBackColor()
        {
            return (this.selectionBackColor != EditorConstants.DefaultSelectionBackColor);
        }

        public bool HasMatchForeColor()
        {
            return (this.matchForeColor != EditorConstants.DefaultMatchForeColor);
        }

        public bool HasMatchBackColor()
        {
            return (this.matchBackColor != EditorConstants.DefaultMatchBackColor);
        }

        public bool HasCaretColor()
        {
            return (this.caretColor != EditorConstants.DefaultCaretColor);
        }

        public bool HasOptions()
        {
            return (this.options != EditorConstants.DefaultOptions);
        }

        public bool HasIndentMode()
        {
            return (this.GetIndentMode() != EditorConstants.DefaultSelectionModes);
        }

        public bool IsSelectionEmpty()
        {
            return (this.selectionType == SelectionType.None);
        }

        public DragMode GetDragState()
        {
            return this.dragState;
        }

        public void SetDragState(DragMode state)
        {
            this.dragState = state;
        }

        /// <summary>
        /// Linear index of the selection start, or of the caret when nothing is selected.
        /// </summary>
        public int GetCaretIndex()
        {
            return this.owner.GetDocument().LineIndexAt(this.GetSelectionStart());
        }

        /// <summary>
        /// Assigns None to the type field directly, so no SelectionChanged is raised and nothing is
        /// repainted here; the caret then moves to the point for index.
        /// </summary>
        public void SetCaretIndex(int index)
        {
            this.selectionType = SelectionType.None;
            this.owner.GetDocument().MoveCaretToPoint(this.owner.GetDocument().PointAtLine(index));
        }

        public int GetSelectedTextLength()
        {
            return this.GetSelectedText().Length;
        }

        /// <summary>
        /// Makes a Stream selection from the current start to the point length positions further
        /// on, using the document's index mapping.
        /// </summary>
        public void SetSelectionLength(int length)
        {
            this.SetSelectionBetween(SelectionType.Stream, this.GetSelectionStart(), this.owner.GetDocument().PointAtLine(this.GetCaretIndex() + length));
        }

        /// <summary>
        /// Padded counterpart of GetSelectedText, joined with NUL separators as long as
        /// GetDocumentText().
        /// </summary>
        public string GetSelectedTextPadded()
        {
            if (this.IsSelectionEmpty())
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            bool first = true;
            for (int i = 0; i < this.GetSelectedLineCount(); i++)
            {
                string text = this.GetLineTextPadded(i);
                if (text != null)
                {
                    if (!first)
                    {
                        builder.Append(new string('\0', this.owner.GetDocumentText().Length));
                    }
                    builder.Append(text);
                    first = false;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Joins the text of every selected line with GetDocumentText(). Lines that return null are
        /// skipped, with no separator added for them.
        /// </summary>
        public string GetSelectedText()
        {
            if (this.IsSelectionEmpty())
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            bool first = true;
            for (int i = 0; i < this.GetSelectedLineCount(); i++)
            {
                string text = this.GetSelectedLineText(i);
                if (text != null)
                {
                    if (!first)
                    {
                        builder.Append(this.owner.GetDocumentText());
                    }
                    builder.Append(text);
                    first = false;
                }
            }
            return builder.ToString();
        }

        public void SetSelectedText(string text)
        {
            this.ReplaceSelection(text, SelectionType.Stream);
        }

        public Rectangle GetSelectionRect()
        {
            return this.selectionRect;
        }

        /// <summary>
        /// Keeps the current type; SetSelection still validates it.
        /// </summary>
        public void SetSelectionRect(Rectangle rect)
        {
            this.SetSelection(this.selectionType, rect);
        }

        public SelectionType GetSelectionType()
        {
            return this.selectionType;
        }

        public void SetSelectionType(SelectionType type)
        {
            this.SetSelection(type, this.selectionRect);
        }

        public SelectionOptions GetOptions()
        {
            return this.options;
        }

        /// <summary>
        /// On a change, DisableSelections clears the selection, the owner, when set, updates its
        /// redraw behaviour, and the selection is repainted.
        /// </summary>
        public void SetOptions(SelectionOptions value)
        {
            if (this.options != value)
            {
                this.options = value;
                if ((value & SelectionOptions.DisableSelections) != 0)
                {
                    this.ClearSelection();
                }
                if (this.owner != null)
                {
                    ((SyntaxEditor) this.owner).UpdateResizeRedraw();
                }
                this.InvalidateSelection();
            }
        }

        public SelectionModes GetIndentMode()
        {
            return this.selectionModes;
        }

        /// <summary>
        /// Reapplies the current selection so it is checked against the new modes.
        /// </summary>
        public void SetIndentMode(SelectionModes value)
        {
            if (this.selectionModes != value)
            {
                this.selectionModes = value;
                this.SetSelection(this.selectionType, this.selectionRect);
            }
        }

        public int GetUpdateDepth()
        {
            return this.updateCount;
        }

        public Color GetSelectionBackColor()
        {
            return this.selectionBackColor;
        }

        /// <summary>
        /// Each colour setter repaints the selection only when the value actually changes.
        /// </summary>
        public void SetSelectionBackColor(Color value)
        {
            if (this.selectionBackColor != value)
            {
                this.selectionBackColor = value;
                this.InvalidateSelection();
            }
        }

        public Color GetSelectionForeColor()
        {
            return this.selectionForeColor;
        }

        public void SetSelectionForeColor(Color value)
        {
            if (this.selectionForeColor != value)
            {
                this.selectionForeColor = value;
                this.InvalidateSelection();
            }
        }

        public Color GetMatchBackColor()
        {
            return this.matchBackColor;
        }

        public void SetMatchBackColor(Color value)
        {
            if (this.matchBackColor != value)
            {
                this.matchBackColor = value;
                this.InvalidateSelection();
            }
        }

        public Color GetMatchForeColor()
        {
            return this.matchForeColor;
        }

        public void SetMatchForeColor(Color value)
        {
            if (this.matchForeColor != value)
            {
                this.matchForeColor = value;
                this.InvalidateSelection();
            }
        }

        public Color GetCaretColor()
        {
            return this.caretColor;
        }

        public void SetCaretColor(Color value)
        {
            if (this.caretColor != value)
            {
                this.caretColor = value;
                this.InvalidateSelection();
            }
        }

        /// <summary>
        /// Returns a snapshot object of this controller's state. RestoreState casts its argument to
        /// SelectionSnapshot, so anything else throws InvalidCastException.
        /// </summary>
        public object CreateState()
        {
            return new SelectionSnapshot(this);
        }

        public void RestoreState(object state)
        {
            ((SelectionSnapshot) state).Restore(this);
        }

        public void AddSelectionChanged(EventHandler handler)
        {
            this.selectionChanged += handler;
        }

        public void RemoveSelectionChanged(EventHandler handler)
        {
            this.selectionChanged -= handler;
        }
    }
}
