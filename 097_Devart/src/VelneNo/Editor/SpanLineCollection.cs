/*
 * Shows a document's stored lines as display rows by stacking two layers over a LineCollection.
 * The first layer swaps each tracked span's range for its replacement text. The second cuts lines
 * at break columns kept in WrapBreakList. A row read goes from display row to logical line
 * (UnwrapPoint), then through the span mapping, then to ReadLineWithSpans for the full text, and
 * finally to ExtractSegment to cut out the wrapped piece; MapPointPlain maps positions the other
 * way. Wrapping is lazy: lastWrappedLine, lastLogicalLine and lastDisplayRow record how far breaks
 * have been computed, and EnsureWrappedUpTo extends them on demand whenever a mapping needs a row
 * further on. The same object also selects spans, loads and saves the text, and keeps a cached
 * widest-row width that edits update incrementally through TrackChange.
 */
namespace VelneNo.Editor
{
    using VelneNo.Common;
    using VelneNo.Syntax;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// Besides mapping rows, the class is its own IEnumerator, so enumeration state lives in
    /// enumIndex rather than in a separate enumerator object.
    /// </summary>
    [DefaultMember("Item")]
    internal class SpanLineCollection : d1, IEnumerator, VelneNo.Syntax.f, ICollection, IEnumerable, e, bs, c, g, ao, d, IDocumentMarkup, bu, IDocumentStyle
    {
        /// <summary>
        /// Cursor for the built-in enumerator; -1 means before the first row, which is where Reset
        /// and GetEnumerator put it.
        /// </summary>
        private int enumIndex;
        /// <summary>
        /// When false, every span lookup returns null, zero or an empty list, and rows are read
        /// straight from lines with no span replacement.
        /// </summary>
        private bool spansEnabled;
        private an spans;
        /// <summary>
        /// Break points stored as Point(column, logical line), filled by WrapLine and read by the
        /// mapping methods; its count adds to TotalLineCount, one extra row per break.
        /// </summary>
        private WrapBreakList wrapBreaks;
        private bool wordWrap;
        private bool fixedWidth;
        /// <summary>
        /// Pixel width used for the latest wrapping pass; in page view it is replaced by the
        /// current page's width unless fixedWidth is set.
        /// </summary>
        private int wrapWidth;
        /// <summary>
        /// Cached width of the widest display row, valid only while maxLengthDirty is false.
        /// </summary>
        private int maxLength;
        private LineCollection lines;
        private Document owner;
        private bool keepColumn;
        private int columnHint;
        /// <summary>
        /// Scratch list reused by ReadLineWithSpans to gather the spans on one line, so a row read
        /// does not allocate a new list.
        /// </summary>
        private ArrayList spanBuffer;
        private cj style;
        private int lastWrappedLine;
        private int lastLogicalLine;
        /// <summary>
        /// Display row reached by the last wrapping pass; EnsureWrappedUpTo compares display-row
        /// requests against it.
        /// </summary>
        private int lastDisplayRow;
        /// <summary>
        /// Row that holds maxLength, kept in step by UpdateMaxLength as rows are inserted or
        /// removed above it.
        /// </summary>
        private int maxLengthRow;
        private bool maxLengthDirty;

        public SpanLineCollection(Document parent, LineCollection innerText)
        {
            // The -1 values below mark "nothing computed yet", and maxLengthDirty starts true so
            // the first GetMaxLength does a full scan.
            this.style = EditorConstants.f;
            this.lastWrappedLine = -1;
            this.lastLogicalLine = -1;
            this.lastDisplayRow = -1;
            this.maxLengthRow = -1;
            this.maxLengthDirty = true;
            this.enumIndex = -1;
            this.owner = parent;
            this.spans = new an(this);
            this.wrapBreaks = new WrapBreakList(this);
            this.spanBuffer = new ArrayList();
            // Must come last: lines is still null here, so SetTextSource always takes its change
            // branch and calls ResetLayout, which needs spans and wrapBreaks to exist already.
            this.SetTextSource(innerText);
        }

        public void CopyTo(Array array, int index)
        {
            this.lines.CopyTo(array, index);
        }

        /// <summary>
        /// Hands back this object after resetting the cursor, so every enumeration shares one
        /// cursor and starting a new one restarts any that is in progress.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            this.Reset();
            return this;
        }

        public object Current
        {
            get
            {
                // Returns null before the first MoveNext and after the last row, instead of
                // throwing.
                if ((this.enumIndex >= 0) && (this.enumIndex < this.TotalLineCount()))
                {
                    return this.GetLine(this.enumIndex);
                }
                return null;
            }
        }

        public bool MoveNext()
        {
            this.enumIndex++;
            return (this.enumIndex < this.TotalLineCount());
        }

        public void Reset()
        {
            this.enumIndex = -1;
        }

        /// <summary>
        /// Display rows equal stored lines plus one per wrap break, minus spans.c(); for example 10
        /// lines with 3 breaks and spans.c() of 2 give 11 rows. It counts only breaks computed so
        /// far, so it can be short while wrapping is incomplete.
        /// </summary>
        public int TotalLineCount()
        {
            return ((this.lines.Count + this.wrapBreaks.Count) - this.spans.c());
        }

        public int Count
        {
            get
            {
                // Wraps every line first so the count includes all breaks, unlike TotalLineCount,
                // which reflects only the wrapped part.
                this.ScrollToLast(false);
                return this.TotalLineCount();
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return this.lines.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this.lines.SyncRoot;
            }
        }

        /// <summary>
        /// Gives the index for a new span placed at a point: one more than the a3h() of the span
        /// already found there, or 0 when there is none or tracking is off.
        /// </summary>
        public int GetSpanEndIndex(Point position)
        {
            SyntaxNode span = this.FindSpanAtPoint(position);
            if (span == null)
            {
                return 0;
            }
            return (span.a3h() + 1);
        }

        public SyntaxNode AddSpanInRows(int first, int last, int index)
        {
            // A row range becomes a point range from column 0 of the first row to column
            // int.MaxValue of the last row, so both rows are covered to their ends.
            // EditorConstants.bo is the replacement text used when none is given.
            return this.AddSpan(new Point(0, first), new Point(int.MaxValue, last), index, EditorConstants.bo);
        }

        public SyntaxNode AddSpanFromRow(int first, int last)
        {
            return this.AddSpan(new Point(0, first), new Point(int.MaxValue, last), this.GetSpanEndIndex(new Point(0, first)), EditorConstants.bo);
        }

        public SyntaxNode AddSpanAtPoints(Point start, Point end, int index)
        {
            return this.AddSpan(start, end, index, EditorConstants.bo);
        }

        public SyntaxNode AddSpanBetweenPoints(Point start, Point end)
        {
            return this.AddSpan(start, end, this.GetSpanEndIndex(start), EditorConstants.bo);
        }

        public SyntaxNode AddNamedSpanInRows(int first, int last, string text)
        {
            return this.AddSpan(new Point(0, first), new Point(int.MaxValue, last), this.GetSpanEndIndex(new Point(0, first)), text);
        }

        public SyntaxNode AddNamedSpanWithColumn(int first, int last, int index, string text)
        {
            return this.AddSpan(new Point(0, first), new Point(int.MaxValue, last), index, text);
        }

        public SyntaxNode AddNamedSpanAtPoints(Point start, Point end, string text)
        {
            return this.AddSpan(start, end, this.GetSpanEndIndex(start), text);
        }

        /// <summary>
        /// Every AddSpan overload ends here. The span is built against the span set and added to it
        /// only while tracking is on; otherwise nothing is stored and null is returned, so callers
        /// must allow for a null result.
        /// </summary>
        public SyntaxNode AddSpan(Point start, Point end, int index, string text)
        {
            if (this.spansEnabled)
            {
                SyntaxNode span = new ak(this.spans, start, end, index, text);
                this.spans.Add(span);
                return span;
            }
            return null;
        }

        public void RemoveSpanAtPoint(Point position)
        {
            this.spans.e(position);
        }

        public void RemoveSpanAtIndex(int index)
        {
            this.spans.h(index);
        }

        public void ClearSpans()
        {
            this.spans.Clear();
        }

        public SyntaxNode FindSpanAtPoint(Point position)
        {
            if (this.spansEnabled)
            {
                return (((VelneNo.Common.d) this.spans).c(position) as SyntaxNode);
            }
            return null;
        }

        public SyntaxNode FindSpanAtIndex(int index)
        {
            if (this.spansEnabled)
            {
                return (this.spans.f(index) as SyntaxNode);
            }
            return null;
        }

        /// <summary>
        /// Fills the caller's list and returns how many entries it holds; with tracking off the
        /// list is emptied, so a stale list is never returned with a nonzero count.
        /// </summary>
        public int CollectSpansInRow(IList list, int row)
        {
            if (this.spansEnabled)
            {
                this.spans.b(list, row);
            }
            else
            {
                list.Clear();
            }
            return list.Count;
        }

        public int CollectSpansAtPoint(IList list, Point position)
        {
            if (this.spansEnabled)
            {
                ((VelneNo.Common.d) this.spans).a(list, position);
            }
            else
            {
                list.Clear();
            }
            return list.Count;
        }

        public int CollectSpansInRange(IList list, Point start, Point end)
        {
            if (this.spansEnabled)
            {
                this.spans.a(list, start, end);
            }
            else
            {
                list.Clear();
            }
            return list.Count;
        }

        public int CollectAllSpans(IList list)
        {
            if (this.spansEnabled)
            {
                this.spans.b(list);
            }
            else
            {
                list.Clear();
            }
            return list.Count;
        }

        /// <summary>
        /// True only when a span is found at this index and its yh() flag is set; a missing span
        /// gives false.
        /// </summary>
        public bool IsSpanSelectedAtRow(int row)
        {
            SyntaxNode span = this.FindSpanAtIndex(row);
            return ((span != null) && span.yh());
        }

        /// <summary>
        /// True when the span found here starts on this very row (its bb().Y) and its yh() flag is
        /// clear.
        /// </summary>
        public bool IsSpanStartUnselected(int row)
        {
            SyntaxNode span = this.FindSpanAtIndex(row);
            return (((span != null) && (span.bb().Y == row)) && !span.yh());
        }

        public bool ContainsSpanAtPoint(Point position)
        {
            return this.spans.a(position);
        }

        public bool HasSpanAtIndex(int index)
        {
            return this.spans.a(index);
        }

        public void DeselectRowSpans(int row)
        {
            // Spans are gathered before the spans.f() call and changed only after it; the
            // try/finally makes sure spans.g() runs even if setting a flag throws. The same
            // pairing wraps every bulk change in this class.
            ArrayList list = new ArrayList();
            this.CollectSpansInRow(list, row);
            this.spans.f();
            try
            {
                foreach (SyntaxNode span in list)
                {
                    // Only spans that start on this row and have yh() set are changed; spans that
                    // merely pass through the row keep their state.
                    if ((span.bb().Y == row) && span.yh())
                    {
                        span.yi(false);
                    }
                }
            }
            finally
            {
                this.spans.g();
            }
        }

        public void SelectRowSpans(int row)
        {
            ArrayList list = new ArrayList();
            this.CollectSpansInRow(list, row);
            this.spans.f();
            try
            {
                foreach (SyntaxNode span in list)
                {
                    if ((span.bb().Y == row) && !span.yh())
                    {
                        span.yi(true);
                    }
                }
            }
            finally
            {
                this.spans.g();
            }
        }

        public void SelectUnselectedRowSpans(int row)
        {
            if (this.spansEnabled)
            {
                ArrayList list = new ArrayList();
                this.CollectSpansInRow(list, row);
                // A first pass looks for any span with yh() clear. If none exists, the f()/g()
                // pair is skipped entirely, and when one does exist every span on the row is set
                // to true.
                bool flag = false;
                foreach (SyntaxNode span in list)
                {
                    if (!span.yh())
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    this.spans.f();
                    try
                    {
                        foreach (SyntaxNode span2 in list)
                        {
                            span2.yi(true);
                        }
                    }
                    finally
                    {
                        this.spans.g();
                    }
                }
            }
        }

        public void DeselectOtherSpansAtPoint(Point position)
        {
            if (this.spansEnabled)
            {
                ArrayList list = new ArrayList();
                this.CollectSpansAtPoint(list, position);
                bool flag = false;
                // Looks only at spans whose yh() is clear and whose start differs from the point;
                // a span that starts exactly at the point is left alone. The same test decides
                // both whether to open the f()/g() bracket and which spans get yi(true).
                foreach (SyntaxNode span in list)
                {
                    if (!span.yh() && !span.bb().Equals(position))
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    this.spans.f();
                    try
                    {
                        foreach (SyntaxNode span2 in list)
                        {
                            if (!span2.yh() && !span2.bb().Equals(position))
                            {
                                span2.yi(true);
                            }
                        }
                    }
                    finally
                    {
                        this.spans.g();
                    }
                }
            }
        }

        public void RefreshSelectionAtCaret()
        {
            // Passes the full span list together with the span under the caret, so the caret
            // span's current state decides whether all spans are turned on or off.
            this.ApplySpanSelection(this.spans.e(), this.FindSpanAtPoint(this.owner.CaretPosition()));
        }

        /// <summary>
        /// Toggles all spans together based on one reference span: if the reference has yh() set,
        /// every span is cleared, otherwise every span is set. With no span at the caret, the first
        /// list entry is the reference, and an empty list does nothing.
        /// </summary>
        public void ApplySpanSelection(IList list, SyntaxNode span)
        {
            if (list.Count != 0)
            {
                if (span == null)
                {
                    span = (SyntaxNode) list[0];
                }
                if (span.yh())
                {
                    this.DeselectSpans(list);
                }
                else
                {
                    this.SelectSpans(list);
                }
            }
        }

        /// <summary>
        /// Runs only when the owning CodeEditor's aw() is true. Each span's flag is recomputed from
        /// the syntax document: true when a region exists at the span's start and bav accepts it,
        /// false otherwise.
        /// </summary>
        public void SelectMatchingSpans()
        {
            if (((CodeEditor) this.owner.ark()).aw())
            {
                ISyntaxDocument document = this.owner.xc() as ISyntaxDocument;
                this.spans.f();
                try
                {
                    foreach (SyntaxNode span in ((IEnumerable) this.spans))
                    {
                        SyntaxRegion region = document.baw(span.bb());
                        span.yi((region != null) && document.bav(region));
                    }
                }
                finally
                {
                    this.spans.g();
                }
            }
        }

        public void SelectSpans(IList list)
        {
            // An empty list returns without calling f()/g(); DeselectSpans makes that call pair
            // even for an empty list.
            if (list.Count > 0)
            {
                this.spans.f();
                try
                {
                    foreach (SyntaxNode span in list)
                    {
                        span.yi(true);
                    }
                }
                finally
                {
                    this.spans.g();
                }
            }
        }

        public void DeselectSpans(IList list)
        {
            this.spans.f();
            try
            {
                foreach (SyntaxNode span in list)
                {
                    span.yi(false);
                }
            }
            finally
            {
                this.spans.g();
            }
        }

        public void SelectAllSpans()
        {
            this.SelectSpans(this.spans.e());
        }

        public void DeselectAllSpans()
        {
            this.DeselectSpans(this.spans.e());
        }

        public void CopySpans(IList list)
        {
            this.CopySpansWithState(list, false);
        }

        /// <summary>
        /// Rebuilds the span set from a list of spans, copying position, index and text of each.
        /// With keepState off, each copy keeps the source's own yh() flag. With keepState on, a
        /// selected source stays selected only when spans.b() finds nothing at its start, and an
        /// unselected source takes the flag of the span egr() finds at that start.
        /// </summary>
        public void CopySpansWithState(IList list, bool keepState)
        {
            this.spans.f();
            try
            {
                // Copies are built before Clear because the keepState lookups query the current
                // span set, which would be empty afterward.
                ArrayList copies = new ArrayList();
                foreach (SyntaxNode span in list)
                {
                    bool selected = span.yh();
                    if (!(!keepState || !selected))
                    {
                        selected = this.spans.b(span.bb()) == null;
                    }
                    else if (!(!keepState || selected))
                    {
                        SyntaxNode existing = (SyntaxNode) this.spans.egr(span.bb());
                        selected = (existing != null) && existing.yh();
                    }
                    copies.Add(new ak(this.spans, span.bb(), span.bd(), span.a3h(), span.yj(), selected));
                }
                this.spans.Clear();
                foreach (SyntaxNode copy in copies)
                {
                    this.spans.Add(copy);
                }
            }
            finally
            {
                this.spans.g();
            }
        }

        /// <summary>
        /// Builds the text a span covers from the stored lines, at most EditorConstants.cs lines,
        /// joined with CRLF. The shared leading indent is removed from every line, and
        /// EditorConstants.ci is appended when the line limit cuts the text short.
        /// </summary>
        public string GetSpanText(SyntaxNode span)
        {
            string str = string.Empty;
            int lastIndex = this.lines.Count - 1;
            Point point = span.bd();
            // Clamps the end row to the last stored line, so a span ending past the text still
            // reads only lines that exist.
            int lastRow = Math.Min(lastIndex, point.Y);
            int count = 0;
            int indent = -1;
            ArrayList list = new ArrayList();
            for (int i = span.bb().Y; i <= lastRow; i++)
            {
                string x = this.lines.sm(i);
                if (i == span.bd().Y)
                {
                    // The end row is cut at the span's end column; Math.Min keeps the cut inside a
                    // row that is shorter than that column.
                    x = x.Substring(0, Math.Min(x.Length, span.bd().X));
                }
                if (i == span.bb().Y)
                {
                    Point point2 = span.bb();
                    // If the span starts at or after the last non-blank character of its first
                    // row, that row adds nothing and the loop moves on.
                    if (point2.X >= x.TrimEnd(new char[0]).Length)
                    {
                        continue;
                    }
                    Point point3 = span.bb();
                    int start = point3.X;
                    // A start column inside the leading whitespace is moved back to 0, so the
                    // first row keeps its indent and the common-indent pass below treats it like
                    // the other rows.
                    if (start <= (x.Length - x.TrimStart(new char[0]).Length))
                    {
                        start = 0;
                    }
                    x = x.Substring(Math.Min(start, x.TrimEnd(new char[0]).Length));
                }
                x = this.lines.tx(x);
                // Blank rows are left out of the indent calculation; otherwise they would force
                // the shared indent to 0.
                if (x.Trim() != string.Empty)
                {
                    if (indent == -1)
                    {
                        indent = x.Length - x.TrimStart(new char[0]).Length;
                    }
                    else
                    {
                        indent = Math.Min(indent, x.Length - x.TrimStart(new char[0]).Length);
                    }
                }
                list.Add(x);
                if (i == lastRow)
                {
                    break;
                }
                // Counts rows added after the first. Reaching EditorConstants.cs stops the loop
                // and later triggers the ellipsis suffix, but stopping at lastRow exits before the
                // increment, so a span that fits adds no suffix.
                count++;
                if (count >= EditorConstants.cs)
                {
                    break;
                }
            }
            foreach (string str2 in list)
            {
                if (str == string.Empty)
                {
                    // Removes the smallest indent from each row that is longer than it; for
                    // example, rows indented 4 and 6 come out indented 0 and 2. Rows no longer
                    // than the indent are kept whole.
                    str = ((indent > 0) && (indent < str2.Length)) ? str2.Substring(indent) : str2;
                }
                else
                {
                    str = str + "\r\n" + (((indent > 0) && (indent < str2.Length)) ? str2.Substring(indent) : str2);
                }
            }
            if (count >= EditorConstants.cs)
            {
                str = str + EditorConstants.ci;
            }
            return str;
        }

        public int BeginBatch()
        {
            return this.spans.f();
        }

        public int EndBatch()
        {
            return this.spans.g();
        }

        public virtual void ResetView()
        {
            this.SetTrackingEnabled(false);
        }

        public void ClearStyle()
        {
            this.SetStyle(EditorConstants.f);
        }

        public int GetSpanCount()
        {
            if (!this.spansEnabled)
            {
                return 0;
            }
            return this.spans.b().Count;
        }

        public int GetSpanIndexCount()
        {
            return this.spans.i();
        }

        public bool IsTrackingEnabled()
        {
            return this.spansEnabled;
        }

        /// <summary>
        /// Turning tracking off discards every span, and turning it on calls the owner's
        /// asb().zj(). The owner is repainted on every call, even when the value does not change.
        /// </summary>
        public void SetTrackingEnabled(bool value)
        {
            if (this.spansEnabled != value)
            {
                this.spansEnabled = value;
                if (!value)
                {
                    this.ClearSpans();
                }
                else
                {
                    this.owner.asb().zj();
                }
            }
            if (this.owner != null)
            {
                ((ViewControl) this.owner).Invalidate();
            }
        }

        public cj GetStyle()
        {
            return this.style;
        }

        public void SetStyle(cj value)
        {
            if (this.style != value)
            {
                // Even assigning the style is wrapped in the span set's f()/g() pair, so the call
                // to g() follows every style change.
                this.spans.f();
                try
                {
                    this.style = value;
                }
                finally
                {
                    this.spans.g();
                }
            }
        }

        private void ResetComputedPositions()
        {
            this.lastWrappedLine = -1;
            this.lastDisplayRow = -1;
            this.lastLogicalLine = -1;
        }

        /// <summary>
        /// Wrapping only runs when the requested line or display row lies beyond what earlier
        /// passes reached. It then wraps from the line after lastWrappedLine to the request plus
        /// EditorConstants.dp lines of extra margin. The margin is not added to int.MaxValue
        /// because that would overflow.
        /// </summary>
        private void EnsureWrappedUpTo(int line, bool byDisplayRow)
        {
            if ((byDisplayRow && (line > this.lastDisplayRow)) || (!byDisplayRow && (line > this.lastLogicalLine)))
            {
                if (line != int.MaxValue)
                {
                    line += EditorConstants.dp;
                }
                int row;
                // Starts at row 0 when nothing is wrapped yet. Otherwise it starts on the row
                // after the last wrapped line's final row, found by mapping column int.MaxValue on
                // that line.
                if ((this.lastWrappedLine + 1) <= 0)
                {
                    row = 0;
                }
                else
                {
                    row = this.MapToPoint(int.MaxValue, this.lastWrappedLine).Y + 1;
                }
                this.WrapLines(this.lastWrappedLine + 1, line, row);
            }
        }

        /// <summary>
        /// Computes break points for lines first..last, starting at display row row. When last is
        /// int.MaxValue it stops once enough rows exist to fill the view, so an open-ended request
        /// wraps only what can be seen and leaves the rest to a later EnsureWrappedUpTo.
        /// </summary>
        private void WrapLines(int first, int last, int row)
        {
            this.wrapWidth = this.GetWrapWidth();
            // Attributes are used only when the editor has a document and arv().q() is false;
            // their lines are computed up to last before any measuring.
            bool withAttributes = (this.owner.ark().Document() != null) && !this.owner.arv().q();
            if (withAttributes)
            {
                this.owner.ark().EnsureLineComputed(last);
            }
            int line = Math.Max(first, 0);
            int lastLine = Math.Min(last, this.lines.Count - 1);
            int logicalLine = line;
            if (this.spansEnabled)
            {
                // With spans on, the start line and its logical index are first passed through the
                // span set's mapping, so logicalLine can differ from line.
                this.spans.a(ref line);
                logicalLine = this.spans.c(line);
            }
            int maxRows = 0;
            Rectangle clientRect = this.owner.asp();
            int height = clientRect.Height;
            int page = -1;
            dx pages = this.owner.ar1();
            if (pages.GetViewMode() != PageType.Normal)
            {
                if (line > 0)
                {
                    page = pages.GetPageByRange(0, row).ay6();
                }
                else
                {
                    page = 0;
                }
                if (!this.fixedWidth)
                {
                    this.wrapWidth = ((Page) pages.a0t(page)).m();
                }
            }
            else
            {
                int lineHeight = this.owner.arv().s();
                maxRows = (this.owner.asf().a2w() + ((lineHeight != 0) ? (this.owner.Height / lineHeight) : 0)) + EditorConstants.dp;
            }
            for (int i = line; i <= lastLine; i++)
            {
                // A false result from WrapLine means the line produced no row, so neither the
                // logical counter nor the progress markers move on.
                if (this.WrapLine(i, pages, ref page, logicalLine, ref row, ref this.wrapWidth, withAttributes))
                {
                    logicalLine++;
                    this.lastWrappedLine = i;
                    this.lastLogicalLine = logicalLine;
                    if (last == int.MaxValue)
                    {
                        if (pages.GetViewMode() != PageType.Normal)
                        {
                            // In page view an open-ended pass keeps going while the current page's
                            // top is still within the client height, and stops after the first
                            // line placed on a page below it.
                            if (pages.a0t(page).azo().Top <= height)
                            {
                                continue;
                            }
                            break;
                        }
                        if (logicalLine >= maxRows)
                        {
                            break;
                        }
                    }
                }
            }
            // Converts the last logical line reached into a display row, so that later display-row
            // requests can be compared with it.
            this.lastDisplayRow = this.wrapBreaks.GetDisplayRow(this.lastLogicalLine);
        }

        private void AdvancePage(dx pages, ref int page, int row, ref int width)
        {
            // Moves to the next page once the current page's ay5() falls below the row being
            // placed. That page is laid out and its width used for the rows that follow.
            if (pages.a0t(page).ay5() < row)
            {
                page++;
                ((PageCollection) pages).LayoutPages(page, page, false);
                if (!this.fixedWidth)
                {
                    width = ((Page) pages.a0t(page)).m();
                }
            }
        }

        private void RaiseWrapChanged(bool changed, int first, int last)
        {
            this.owner.HandleDocumentEvent(this, new de(EditorState.p, first, last, changed));
        }

        private void ClearWrapRange(int first, int last)
        {
            this.ResetComputedPositions();
            // The full range 0..int.MaxValue clears every break. A partial range first maps its
            // bounds through spans.c() when tracking is on, then removes only breaks whose logical
            // line lies inside it.
            if ((first == 0) && (last == int.MaxValue))
            {
                this.wrapBreaks.Clear();
            }
            else
            {
                if (this.spansEnabled)
                {
                    first = this.spans.c(first);
                    last = this.spans.c(last);
                }
                this.wrapBreaks.RemoveRange(first, last);
            }
        }

        /// <summary>
        /// Splits one line into display rows and records a break at each split column. Lines that
        /// the span set reports as having no entry are skipped and return false. An empty line
        /// still takes one row.
        /// </summary>
        protected virtual bool WrapLine(int line, dx pages, ref int page, int logicalLine, ref int row, ref int width, bool withAttributes)
        {
            if (!this.spansEnabled || this.HasSpanAtIndex(line))
            {
                string text = string.Empty;
                short[] attrs = null;
                this.ReadLineWithSpans(line, ref text, ref attrs, withAttributes, true);
                int position = 0;
                int length = text.Length;
                if (length == 0)
                {
                    if (page >= 0)
                    {
                        this.AdvancePage(pages, ref page, row, ref width);
                    }
                    row++;
                }
                else
                {
                    while (position < length)
                    {
                        if (page >= 0)
                        {
                            this.AdvancePage(pages, ref page, row, ref width);
                        }
                        int count;
                        // count comes out of owner.w7 for the text from position at this width;
                        // the loop then advances by it.
                        this.owner.w7(text, attrs, position, -1, width, out count, true);
                        // When text remains after this row, the row end backs up to the last index
                        // i where ContainsCharAt is true for the character just before it. If
                        // there is no such place, count is kept.
                        if ((position + count) < length)
                        {
                            for (int i = count; i > 0; i--)
                            {
                                if (this.ContainsCharAt(text, (position + i) - 1))
                                {
                                    count = i;
                                    break;
                                }
                            }
                        }
                        // Forces at least one character per row so the loop always advances, even
                        // when the width fits nothing.
                        if (count <= 0)
                        {
                            count = 1;
                        }
                        position += count;
                        // A break is recorded only when text remains, so a 100-character line
                        // split 40/40/20 stores breaks at columns 40 and 80 and takes three rows.
                        if (position < length)
                        {
                            this.wrapBreaks.AddBreak(logicalLine, position);
                        }
                        row++;
                    }
                }
                return true;
            }
            return false;
        }

        public bool ReindexAll()
        {
            return this.ReindexRange(0, int.MaxValue);
        }

        /// <summary>
        /// With word wrap on, the range is unwrapped and wrapped again starting from the row right
        /// after line first-1. That row is taken from the break list before ClearWrapRange removes
        /// the range. With word wrap off, every break is removed. When anything changed, the event
        /// range extends to int.MaxValue because all later rows may have moved.
        /// </summary>
        public bool ReindexRange(int first, int last)
        {
            bool changed;
            if (this.wordWrap)
            {
                int count = this.wrapBreaks.Count;
                int row;
                if (first <= 0)
                {
                    row = 0;
                }
                else
                {
                    row = this.MapToPoint(int.MaxValue, first - 1).Y + 1;
                }
                this.ClearWrapRange(first, last);
                this.WrapLines(first, last, row);
                // A range of more than one line always counts as changed; a single line counts
                // only if its break count differs.
                changed = (first != last) || (this.wrapBreaks.Count != count);
            }
            else
            {
                changed = this.wrapBreaks.Count != 0;
                this.ClearWrapRange(0, int.MaxValue);
            }
            if (changed)
            {
                last = int.MaxValue;
            }
            this.RaiseWrapChanged(changed, first, last);
            return changed;
        }

        public int GetCachedHeight()
        {
            return this.wrapWidth;
        }

        /// <summary>
        /// Fixed width is u5() times arv().r(). Otherwise it is the client width minus the arr()
        /// margin's j().
        /// </summary>
        public int GetWrapWidth()
        {
            if (this.fixedWidth)
            {
                return (this.owner.art().u5() * this.owner.arv().r());
            }
            return (this.owner.asp().Width - ((a6) this.owner.arr()).j());
        }

        public virtual void DisableWordWrap()
        {
            this.SetWordWrap(false);
        }

        public virtual void DisableFixedWidth()
        {
            this.SetFixedWidth(false);
        }

        public bool IsWordWrap()
        {
            return this.wordWrap;
        }

        /// <summary>
        /// Changing wrap mode rebuilds all breaks right away.
        /// </summary>
        public void SetWordWrap(bool value)
        {
            if (this.wordWrap != value)
            {
                this.wordWrap = value;
                this.ReindexAll();
            }
        }

        public bool IsFixedWidth()
        {
            return this.fixedWidth;
        }

        /// <summary>
        /// The width mode matters only while wrapping, so the rebuild is skipped when word wrap is
        /// off.
        /// </summary>
        public void SetFixedWidth(bool value)
        {
            if (this.fixedWidth != value)
            {
                this.fixedWidth = value;
                if (this.wordWrap)
                {
                    this.ReindexAll();
                }
            }
        }

        public bool ContainsCharAt(string text, int index)
        {
            return this.lines.ue(text, index);
        }

        public bool ContainsCharAtRow(int row, int index)
        {
            return this.lines.ue(this.GetLine(row), index);
        }

        public bool ContainsChar(char value)
        {
            return this.lines.ug(value);
        }

        public bool FindWordBounds(string text, int position, out int start, out int end)
        {
            return this.lines.uh(text, position, out start, out end);
        }

        public bool FindWordBoundsInRow(int row, int position, out int start, out int end)
        {
            return this.FindWordBounds(this.GetLine(row), position, out start, out end);
        }

        /// <summary>
        /// The end index from FindWordBounds is inclusive, so start 4 and end 7 give a 4-character
        /// word; when no word is found the result is an empty string.
        /// </summary>
        public string GetWordAtRow(int row, int position)
        {
            string str = this.GetLine(row);
            int start;
            int end;
            if (this.FindWordBounds(str, position, out start, out end))
            {
                return str.Substring(start, (end - start) + 1);
            }
            return string.Empty;
        }

        public string GetWordAtPoint(Point position)
        {
            return this.GetWordAtRow(position.Y, position.X);
        }

        public virtual void ResetWordBreaks()
        {
            this.SetWordBreaks(EditorConstants.bq.ToCharArray());
        }

        public char[] GetWordBreaks()
        {
            return this.lines.um();
        }

        public void SetWordBreaks(char[] value)
        {
            this.lines.un(value);
        }

        public string GetSourceText()
        {
            return this.lines.uo();
        }

        public void SetSourceText(string value)
        {
            this.lines.up(value);
        }

        public Hashtable GetMarkers()
        {
            return this.lines.uq();
        }

        public virtual void ResetTabStops()
        {
            int[] tabStops = new int[] { EditorConstants.dc };
            this.SetTabStops(tabStops);
        }

        public virtual void ClearTabStops()
        {
            this.SetTabStopsEnabled(false);
        }

        public int[] GetTabStops()
        {
            return this.lines.t2();
        }

        public void SetTabStops(int[] value)
        {
            this.lines.t3(value);
        }

        public bool IsTabStopsEnabled()
        {
            return this.lines.t4();
        }

        public void SetTabStopsEnabled(bool value)
        {
            this.lines.t5(value);
        }

        public bool SaveToFile(string fileName)
        {
            return this.SaveToFileFull(fileName, cp.a, null);
        }

        public bool SaveToFileWithMode(string fileName, cp mode)
        {
            return this.SaveToFileFull(fileName, mode, null);
        }

        public bool SaveToFileWithEncoding(string fileName, Encoding encoding)
        {
            return this.SaveToFileFull(fileName, cp.a, encoding);
        }

        /// <summary>
        /// Creates or truncates the file and writes it with the document's newline sequence.
        /// lines.tg() runs only after the writer and stream are closed without error. Any exception
        /// goes to ErrorReporter and turns into a false result instead of propagating.
        /// </summary>
        public bool SaveToFileFull(string fileName, cp mode, Encoding encoding)
        {
            bool flag = true;
            try
            {
                using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (StreamWriter writer = (encoding != null) ? new StreamWriter(stream, encoding) : new StreamWriter(stream))
                    {
                        // The newline is set before WriteTo so every line break the exporter
                        // writes uses the document's own newline sequence instead of the platform
                        // default.
                        writer.NewLine = this.GetNewLine();
                        this.WriteTo(writer, mode);
                    }
                }
                this.lines.tg();
            }
            catch (Exception exception)
            {
                ErrorReporter.a(exception);
                flag = false;
            }
            return flag;
        }

        public bool SaveToWriter(TextWriter writer)
        {
            return this.WriteTo(writer, cp.a);
        }

        public bool WriteTo(TextWriter writer, cp mode)
        {
            u exporter = new u(this.owner, this.lines, mode);
            return exporter.a(writer);
        }

        public bool SaveToStream(Stream stream)
        {
            return this.SaveToStreamFull(stream, cp.a, null);
        }

        public bool SaveToStreamWithEncoding(Stream stream, Encoding encoding)
        {
            return this.SaveToStreamFull(stream, cp.a, encoding);
        }

        public bool SaveToStreamWithMode(Stream stream, cp mode)
        {
            return this.SaveToStreamFull(stream, mode, null);
        }

        /// <summary>
        /// Closing the StreamWriter in the finally block also closes the caller's stream, even when
        /// writing throws.
        /// </summary>
        public bool SaveToStreamFull(Stream stream, cp mode, Encoding encoding)
        {
            StreamWriter writer;
            if (encoding != null)
            {
                writer = new StreamWriter(stream, encoding);
            }
            else
            {
                writer = new StreamWriter(stream);
            }
            try
            {
                return this.WriteTo(writer, mode);
            }
            finally
            {
                writer.Close();
            }
        }

        public string GetNewLine()
        {
            return this.lines.tn();
        }

        public void SetNewLine(string value)
        {
            this.lines.to(value);
        }

        public bool LoadFromFile(string fileName)
        {
            return this.LoadFromFileFull(fileName, cp.a, null);
        }

        public bool LoadFromFileWithMode(string fileName, cp mode)
        {
            return this.LoadFromFileFull(fileName, mode, null);
        }

        public bool LoadFromFileWithEncoding(string fileName, Encoding encoding)
        {
            return this.LoadFromFileFull(fileName, cp.a, encoding);
        }

        /// <summary>
        /// Opens the file for reading and lets others keep it open for reading and writing. Any
        /// exception, including a missing file, is reported and returns false.
        /// </summary>
        public bool LoadFromFileFull(string fileName, cp mode, Encoding encoding)
        {
            bool flag = true;
            try
            {
                using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader reader = (encoding != null) ? new StreamReader(stream, encoding) : new StreamReader(stream))
                    {
                        this.ReadFrom(reader, mode);
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorReporter.a(exception);
                flag = false;
            }
            return flag;
        }

        public bool LoadFromReader(TextReader reader)
        {
            return this.ReadFrom(reader, cp.a);
        }

        public bool ReadFrom(TextReader reader, cp mode)
        {
            u importer = new u(this.owner, this.lines, mode);
            return importer.a(reader);
        }

        public bool LoadFromStream(Stream stream)
        {
            return this.LoadFromStreamFull(stream, cp.a, null);
        }

        public bool LoadFromStreamWithEncoding(Stream stream, Encoding encoding)
        {
            return this.LoadFromStreamFull(stream, cp.a, encoding);
        }

        public bool LoadFromStreamWithMode(Stream stream, cp mode)
        {
            return this.LoadFromStreamFull(stream, mode, null);
        }

        /// <summary>
        /// As with saving, closing the reader closes the caller's stream whether or not the read
        /// succeeds.
        /// </summary>
        public bool LoadFromStreamFull(Stream stream, cp mode, Encoding encoding)
        {
            StreamReader reader;
            if (encoding != null)
            {
                reader = new StreamReader(stream, encoding);
            }
            else
            {
                reader = new StreamReader(stream);
            }
            try
            {
                return this.ReadFrom(reader, mode);
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// A negative row has width 0. Other rows are measured from their displayed text and
        /// attributes, so span replacements and wrap segments count toward the width.
        /// </summary>
        private int GetLineWidth(int row)
        {
            if (row < 0)
            {
                return 0;
            }
            string text = string.Empty;
            short[] attrs = null;
            this.GetLineText(row, ref text, ref attrs, true);
            return this.owner.xa(text, attrs, 0, -1);
        }

        /// <summary>
        /// Reads a stored line with each span's range replaced by its yj() text. Spans with bh()
        /// set are skipped. Tabs are expanded only at the end, so span columns refer to the raw
        /// text.
        /// </summary>
        private void ReadLineWithSpans(int line, ref string text, ref short[] attrs, bool withAttributes, bool expandTabs)
        {
            if (this.spansEnabled)
            {
                this.spans.a(ref line);
                if (this.TryGetLine(line, ref text, ref attrs, withAttributes, false))
                {
                    int length = text.Length;
                    this.spans.a(line, (IList) this.spanBuffer);
                    // Walks the buffer from the end. If the buffer is in ascending order, each
                    // replacement changes only text to the right of the spans still to be
                    // processed, so their start columns stay valid.
                    for (int i = this.spanBuffer.Count - 1; i >= 0; i--)
                    {
                        SyntaxNode span = (SyntaxNode) this.spanBuffer[i];
                        if (!span.bh())
                        {
                            string replacement = span.yj();
                            int startIndex = 0;
                            int removeLength = 0;
                            // limit is the original line length, or the current text length if
                            // that is shorter. Clamping the start to it keeps Remove and Substring
                            // within the text.
                            int limit = Math.Min(text.Length, length);
                            Point point = span.bb();
                            startIndex = Math.Min(point.X, limit);
                            Point point2 = span.bd();
                            // Span on one line: the covered characters are replaced in place; for
                            // example, "abcdefgh" with a span over columns 2 to 5 and text "..."
                            // becomes "ab...fgh". The attribute array is rebuilt with the same
                            // shift so it still lines up with the characters.
                            if (point2.Y == line)
                            {
                                removeLength = Math.Min(limit - startIndex, span.bd().X - span.bb().X);
                                text = text.Remove(startIndex, removeLength).Insert(startIndex, replacement);
                                if (withAttributes)
                                {
                                    short[] newAttrs = new short[(attrs.Length - removeLength) + replacement.Length];
                                    Array.Copy(attrs, 0, newAttrs, 0, startIndex);
                                    Array.Copy(attrs, startIndex + removeLength, newAttrs, startIndex + replacement.Length, (attrs.Length - removeLength) - startIndex);
                                    attrs = newAttrs;
                                    LineSplitter.a(ref attrs, startIndex, replacement.Length, CharFlags.d, true);
                                }
                            }
                            else
                            {
                                // Span over several lines: the text becomes this line up to the
                                // start column, then the replacement, then whatever follows the
                                // end column on the span's last line. If the end column is past
                                // that line's length, nothing follows.
                                string endText = string.Empty;
                                short[] endAttrs = null;
                                if (this.TryGetLine(span.bd().Y, ref endText, ref endAttrs, withAttributes, false))
                                {
                                    Point point3 = span.bd();
                                    if (point3.X < endText.Length)
                                    {
                                        text = text.Substring(0, Math.Min(startIndex, text.Length)) + replacement + endText.Substring(span.bd().X);
                                    }
                                    else
                                    {
                                        text = text.Substring(0, Math.Min(startIndex, text.Length)) + replacement;
                                    }
                                    if (withAttributes)
                                    {
                                        int endLength = endAttrs.Length;
                                        Point point4 = span.bd();
                                        // Attributes for the tail come from the end line, and the
                                        // tail is empty when the end column is at or past that
                                        // line's length.
                                        int tailLength = Math.Max(endLength - point4.X, 0);
                                        short[] newAttrs = new short[(startIndex + replacement.Length) + tailLength];
                                        Array.Copy(attrs, 0, newAttrs, 0, startIndex);
                                        if (tailLength > 0)
                                        {
                                            Array.Copy(endAttrs, span.bd().X, newAttrs, startIndex + replacement.Length, tailLength);
                                        }
                                        attrs = newAttrs;
                                        LineSplitter.a(ref attrs, startIndex, replacement.Length, CharFlags.d, true);
                                    }
                                }
                            }
                        }
                    }
                }
                if (expandTabs)
                {
                    ((TextBuffer) this.lines).a(ref text, ref attrs, withAttributes && (attrs != null));
                }
            }
            else
            {
                this.TryGetLine(line, ref text, ref attrs, withAttributes, expandTabs);
            }
        }

        /// <summary>
        /// Clamps the segment to the text; for example, text of length 10 with start 8 and length 5
        /// yields the last 2 characters. The attributes are cut the same way only when requested.
        /// </summary>
        private void ExtractSegment(int start, int length, ref string text, ref short[] attrs, bool withAttributes)
        {
            int textLength = text.Length;
            start = Math.Min(start, textLength);
            length = Math.Min(length, textLength - start);
            text = text.Substring(start, length);
            if (withAttributes)
            {
                short[] destinationArray = new short[length];
                Array.Copy(attrs, start, destinationArray, 0, length);
                attrs = destinationArray;
            }
        }

        private void GetWrapSegment(int row, ref int start, ref int length)
        {
            if (this.wordWrap)
            {
                this.wrapBreaks.GetSegment(row, ref start, ref length);
            }
        }

        /// <summary>
        /// Keeps the widest-row cache current after an edit without a full rescan. A case that may
        /// have removed or shortened the widest row sets maxLengthDirty, and other cases widen the
        /// cache or shift maxLengthRow. It does nothing when the cache is already dirty, since a
        /// full rescan is pending anyway, or when horizontal scrolling is unavailable.
        /// </summary>
        private void UpdateMaxLength(BufferOperation operation, int column, int line, int columnDelta, int lineDelta)
        {
            if (this.maxLengthDirty || !this.CanScrollHorizontally())
            {
                return;
            }
            Point point = this.MapToPoint(column, line);
            int row = point.Y;
            switch (operation)
            {
                case BufferOperation.b:
                {
                    int width = this.GetLineWidth(row);
                    if (this.maxLength < width)
                    {
                        this.maxLength = width;
                        this.maxLengthRow = row;
                    }
                    break;
                }
                case BufferOperation.g:
                {
                    // This case measures every row from the edit start through the row reached by
                    // adding the deltas.
                    Point endPoint = this.MapToPoint(column + columnDelta, line + lineDelta);
                    int endRow = endPoint.Y;
                    for (int i = row; i <= endRow; i++)
                    {
                        int width = this.GetLineWidth(i);
                        if (this.maxLength < width)
                        {
                            this.maxLength = width;
                            this.maxLengthRow = i;
                        }
                    }
                    break;
                }
                case BufferOperation.c:
                    if (row == this.maxLengthRow)
                    {
                        this.maxLengthDirty = true;
                    }
                    break;

                case BufferOperation.f:
                {
                    // This case maps the range backward by the deltas; if the widest row lay
                    // inside it, the cache is marked dirty.
                    Point endPoint = this.MapToPoint(column - columnDelta, line - lineDelta);
                    int endRow = endPoint.Y;
                    if ((this.maxLengthRow >= row) && (this.maxLengthRow <= endRow))
                    {
                        this.maxLengthDirty = true;
                    }
                    break;
                }
                case BufferOperation.e:
                {
                    int width = this.GetLineWidth(row);
                    if (this.maxLength < width)
                    {
                        this.maxLength = width;
                        this.maxLengthRow = row;
                    }
                    else if (row < this.maxLengthRow)
                    {
                        // A row added above the widest row moves that row down by one in this
                        // case's bookkeeping, and a negative result forces a rescan.
                        this.maxLengthRow--;
                        if (this.maxLengthRow < 0)
                        {
                            this.maxLengthDirty = true;
                        }
                    }
                    break;
                }
                case BufferOperation.d:
                    if (row == this.maxLengthRow)
                    {
                        this.maxLengthDirty = true;
                    }
                    else if (row < this.maxLengthRow)
                    {
                        // Here the widest row is pushed down one when the change is above it; a
                        // change on the widest row itself forces a rescan.
                        this.maxLengthRow++;
                    }
                    break;

                default:
                    // Any other operation is not tracked incrementally and forces a full rescan.
                    this.maxLengthDirty = true;
                    break;
            }
        }

        /// <summary>
        /// Wraps the whole document first, so every display row exists, then measures each row;
        /// this costs time in proportion to the document size.
        /// </summary>
        private void RecalculateMaxLength()
        {
            int width = 0;
            this.maxLength = 0;
            this.ScrollToLast(false);
            for (int i = 0; i < this.TotalLineCount(); i++)
            {
                width = this.GetLineWidth(i);
                if (this.maxLength < width)
                {
                    this.maxLength = width;
                    this.maxLengthRow = i;
                }
            }
            this.maxLengthDirty = false;
        }

        protected void MarkSpaces(string text, ref short[] attrs)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ')
                {
                    LineSplitter.a(ref attrs, i, 1, CharFlags.b, true);
                }
            }
        }

        /// <summary>
        /// With word wrap on, breaks are rebuilt from the span's first row to the end, or for the
        /// whole document when no span is given. The change event covers first..int.MaxValue unless
        /// the span sits on one row, in which case it covers just that row.
        /// </summary>
        protected internal void NotifySpanChange(SyntaxNode span)
        {
            int first = 0;
            int last = int.MaxValue;
            if (this.wordWrap)
            {
                if (span != null)
                {
                    first = span.bb().Y;
                    if (span.bb().Y == span.bd().Y)
                    {
                        last = span.bd().Y;
                    }
                    this.ReindexRange(span.bb().Y, int.MaxValue);
                }
                else
                {
                    this.ReindexRange(0, int.MaxValue);
                }
            }
            this.MarkDirty();
            this.owner.HandleDocumentEvent(this, new de(EditorState.o, first, last, true));
        }

        protected void ResetLayout()
        {
            this.ReindexAll();
            this.MarkDirty();
        }

        protected internal bool CanScrollHorizontally()
        {
            // True unless aoj() is set. Both and Horizontal scroll bars always allow horizontal
            // scrolling. The forced modes allow it only while a2u() is not positive.
            return !this.owner.aoj()
                && ((this.owner.asf().a2s() == RichTextBoxScrollBars.Both)
                    || (this.owner.asf().a2s() == RichTextBoxScrollBars.Horizontal)
                    || (((this.owner.asf().a2s() == RichTextBoxScrollBars.ForcedBoth) || (this.owner.asf().a2s() == RichTextBoxScrollBars.ForcedHorizontal))
                        && !(this.owner.asf().a2u() > 0)));
        }

        /// <summary>
        /// Returns false and leaves text and attrs untouched for a line outside 0..Count-1, so
        /// callers keep their defaults (an empty string, null attributes).
        /// </summary>
        protected internal bool TryGetLine(int line, ref string text, ref short[] attrs, bool withAttributes, bool expandTabs)
        {
            if ((line >= 0) && (line < this.lines.Count))
            {
                Line item = this.lines.su(line);
                text = item.sc();
                if (withAttributes)
                {
                    attrs = item.se();
                    this.MarkSpaces(text, ref attrs);
                }
                if (expandTabs)
                {
                    ((TextBuffer) this.lines).a(ref text, ref attrs, withAttributes);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the stored-line index behind a display row and fills text with that row's
        /// displayed content. The full line is read with span replacement and tab expansion, then
        /// cut down to the row's wrap segment. The cheaper direct read is used when there are no
        /// breaks and tracking is off.
        /// </summary>
        protected internal int GetLineText(int row, ref string text, ref short[] attrs, bool withAttributes)
        {
            int line = row;
            if ((this.wordWrap && (this.wrapBreaks.Count > 0)) || this.spansEnabled)
            {
                Point point = new Point(0, row);
                if (this.wordWrap)
                {
                    bool beyondEnd = false;
                    this.wrapBreaks.UnwrapPoint(ref point, false, ref beyondEnd);
                }
                if (this.spansEnabled)
                {
                    this.spans.a(ref point, false);
                }
                this.ReadLineWithSpans(point.Y, ref text, ref attrs, withAttributes, true);
                line = point.Y;
                if (this.wordWrap)
                {
                    int start = 0;
                    int length = int.MaxValue;
                    this.GetWrapSegment(row, ref start, ref length);
                    // start 0 and length int.MaxValue mean the row is a whole unbroken line, so no
                    // cut is needed.
                    if ((start != 0) || (length != int.MaxValue))
                    {
                        this.ExtractSegment(start, length, ref text, ref attrs, withAttributes && (attrs != null));
                    }
                }
            }
            else
            {
                this.TryGetLine(row, ref text, ref attrs, withAttributes, true);
            }
            return line;
        }

        protected internal Point MapPoint(int column, int row, bool clampToSegment, bool spanEdge, bool beyondText)
        {
            bool beyondEnd = false;
            return this.MapPointWithFlag(column, row, clampToSegment, spanEdge, beyondText, ref beyondEnd);
        }

        /// <summary>
        /// Maps a display position to a stored position. Rows past the end are either clamped to
        /// the last row or, when CursorFlags.c is set, returned beyond the stored line count: with
        /// 10 rows, row 12 is 3 past the last row, so it becomes row 9 or stays 3 past the line
        /// count. beyondEnd reports whether the column went past its wrap segment.
        /// </summary>
        protected internal Point MapPointWithFlag(int column, int row, bool clampToSegment, bool spanEdge, bool beyondText, ref bool beyondEnd)
        {
            Point point = new Point(column, row);
            int overflow = point.Y - Math.Max(this.TotalLineCount() - 1, 0);
            if (overflow > 0)
            {
                if ((this.owner.CursorFlags() & CursorFlags.c) != 0)
                {
                    return new Point(column, Math.Max(this.owner.arm().Count - 1, 0) + overflow);
                }
                point.Y -= overflow;
            }
            beyondEnd = false;
            if (this.wordWrap)
            {
                this.wrapBreaks.UnwrapPoint(ref point, clampToSegment, ref beyondEnd);
            }
            // int.MaxValue columns mean "end of line" and are passed through without conversion.
            // Other columns are converted against the line as read without tab expansion.
            if (point.X != int.MaxValue)
            {
                string text = string.Empty;
                short[] attrs = null;
                this.ReadLineWithSpans(this.spansEnabled ? this.spans.d(point.Y) : point.Y, ref text, ref attrs, false, false);
                point.X = ((TextBuffer) this.lines).a(text, point.X, beyondText);
            }
            if (this.spansEnabled)
            {
                this.spans.a(ref point, spanEdge);
            }
            return point;
        }

        /// <summary>
        /// The reverse of MapPointWithFlag: a stored position is passed through the span mapping,
        /// its column is converted against the line text, and then it is wrapped into a display
        /// row. atBreakStart decides which row a position exactly on a break belongs to.
        /// </summary>
        protected internal Point MapPointPlain(int column, int line, bool atBreakStart)
        {
            Point point = new Point(column, line);
            if (this.spansEnabled)
            {
                this.spans.a(ref point);
            }
            if (point.X != int.MaxValue)
            {
                string text = string.Empty;
                short[] attrs = null;
                this.ReadLineWithSpans(line, ref text, ref attrs, false, false);
                point.X = this.lines.ty(text, point.X);
            }
            if (this.wordWrap)
            {
                this.wrapBreaks.WrapPoint(ref point, atBreakStart);
            }
            return point;
        }

        protected internal Point MapPointFrom(Point position, bool atBreakStart)
        {
            return this.MapPointPlain(position.X, position.Y, atBreakStart);
        }

        protected internal bool IsAtEnd()
        {
            // With word wrap off this is always true. With it on, it is true once the wrapped
            // lines reach the last line, after subtracting spans.c() from the count.
            return !this.IsWordWrap() || !(this.lastWrappedLine < ((this.lines.Count - this.spans.c()) - 1));
        }

        protected internal void ScrollToLast(bool computeEditor)
        {
            if (this.wordWrap)
            {
                this.EnsureWrappedUpTo(this.lines.Count - 1, false);
            }
            if (computeEditor)
            {
                this.owner.ark().EnsureLineComputed(this.owner.arm().Count - 1);
            }
        }

        protected internal void UpdateClip(Rectangle rect)
        {
            if (this.spansEnabled)
            {
                this.spans.yl(rect);
            }
        }

        /// <summary>
        /// Spans are shifted by the edit first, so the widest-row update below maps positions
        /// against the spans as they are after the edit.
        /// </summary>
        protected internal void TrackChange(BufferOperation operation, int column, int line, int columnDelta, int lineDelta)
        {
            if (this.spansEnabled)
            {
                this.spans.ym(column, line, columnDelta, lineDelta);
            }
            this.UpdateMaxLength(operation, column, line, columnDelta, lineDelta);
        }

        protected internal void MarkDirty()
        {
            this.maxLengthDirty = true;
        }

        public Point MapPointNoWrap(int column, int row)
        {
            bool beyondEnd = false;
            return this.MapPointWithFlag(column, row, false, false, false, ref beyondEnd);
        }

        public Point MapToPoint(int column, int line)
        {
            return this.MapPointPlain(column, line, this.keepColumn);
        }

        public Point MapFromPoint(Point position)
        {
            return this.MapPointPlain(position.X, position.Y, this.keepColumn);
        }

        public Point MapPointExact(Point position)
        {
            return this.MapPoint(position.X, position.Y, false, false, false);
        }

        public short[] GetRowAttributes(int row)
        {
            string text = string.Empty;
            short[] attrs = null;
            this.GetLineText(row, ref text, ref attrs, true);
            return attrs;
        }

        public int GetAttributeAt(Point position)
        {
            short[] attrs = this.GetRowAttributes(position.Y);
            // -1 means the position is outside the row or the row has no attributes. Otherwise the
            // stored value less one is returned.
            if ((attrs == null) || (position.X < 0) || (position.X >= attrs.Length))
            {
                return -1;
            }
            return attrs[position.X] - 1;
        }

        protected internal bool GetKeepColumn()
        {
            return this.keepColumn;
        }

        protected internal void SetKeepColumn(bool value)
        {
            this.keepColumn = value;
        }

        protected internal int GetColumnHint()
        {
            return this.columnHint;
        }

        protected internal void SetColumnHint(int value)
        {
            this.columnHint = value;
        }

        /// <summary>
        /// Rescans lazily, only when horizontal scrolling is possible and an edit has marked the
        /// cache dirty; otherwise the cached value is returned as is.
        /// </summary>
        public int GetMaxLength()
        {
            if (this.CanScrollHorizontally() && this.maxLengthDirty)
            {
                this.RecalculateMaxLength();
            }
            return this.maxLength;
        }

        public LineCollection GetTextSource()
        {
            return this.lines;
        }

        /// <summary>
        /// Assigning a different line source rebuilds all wrap breaks and marks the width cache
        /// dirty; assigning the same one does nothing.
        /// </summary>
        public void SetTextSource(LineCollection value)
        {
            if (this.lines != value)
            {
                this.lines = value;
                this.ResetLayout();
            }
        }

        public string GetLine(int row)
        {
            string text = string.Empty;
            short[] attrs = null;
            this.GetLineText(row, ref text, ref attrs, false);
            return text;
        }

        /// <summary>
        /// Joins every display row with the stored newline and removes the final one, so each
        /// wrapped row ends up on a line of its own. For example, rows "a" and "b" with CRLF give
        /// "a\r\nb".
        /// </summary>
        public string GetAllText()
        {
            StringBuilder builder = new StringBuilder();
            string newLine = this.lines.tn();
            for (int i = 0; i < this.TotalLineCount(); i++)
            {
                builder.Append(this.GetLine(i) + newLine);
            }
            if ((builder.Length > 0) && (builder.Length >= newLine.Length))
            {
                builder.Remove(builder.Length - newLine.Length, newLine.Length);
            }
            return builder.ToString();
        }

        public void ReserveText(string value)
        {
        }

        public bool FindMatch(string text, DisplayStyle options, Regex expression, ref Point position, out int length, out Match match)
        {
            return TextBuffer.a((VelneNo.Syntax.f) this, this.lines.uq(), text, options, expression, ref position, out length, out match);
        }

        public object CreateSnapshot()
        {
            return new ec(this);
        }

        public void RestoreSnapshot(object state)
        {
            ((ec) state).a(this);
        }

        /// <summary>
        /// Orders break points by line, then by column.
        /// </summary>
        private class PointComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                Point first = (Point) x;
                Point second = (Point) y;
                int result = first.Y - second.Y;
                if (result == 0)
                {
                    result = first.X - second.X;
                }
                return result;
            }
        }

        /// <summary>
        /// Compares a stored break point's line with a plain row number, for lookups by logical
        /// line alone.
        /// </summary>
        private class RowComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                return ((Point) x).Y - (int) y;
            }
        }

        /// <summary>
        /// Like PointComparer but never returns a negative value: a point on the same line and at
        /// or before the other counts as equal, and so does any point on an earlier line.
        /// </summary>
        private class PointUpperBoundComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                Point first = (Point) x;
                Point second = (Point) y;
                int result = first.Y - second.Y;
                if (result == 0)
                {
                    result = Math.Max(first.X - second.X, 0);
                }
                else
                {
                    result = Math.Max(result, 0);
                }
                return result;
            }
        }

        /// <summary>
        /// Compares a break point with a display row using the point's line plus egh plus one;
        /// results below zero are raised to zero.
        /// </summary>
        private class DisplayRowComparer : IComparer
        {
            private RangeHelper list;

            public DisplayRowComparer(RangeHelper list)
            {
                this.list = list;
            }

            public int Compare(object x, object y)
            {
                return Math.Max(((((Point) x).Y + this.list.egh) + 1) - (int) y, 0);
            }
        }

        /// <summary>
        /// Sorted list of wrap breaks stored as Point(column, logical line). The number of breaks
        /// before a given line is how many extra display rows come before it, so display row =
        /// logical line + breaks before it.
        /// </summary>
        private class WrapBreakList : RangeHelper
        {
            private IComparer pointComparer;
            private IComparer rowComparer;
            private IComparer upperBoundComparer;
            private IComparer displayRowComparer;
            private SpanLineCollection owner;

            public WrapBreakList(SpanLineCollection owner)
            {
                this.owner = owner;
                this.pointComparer = new PointComparer();
                this.rowComparer = new RowComparer();
                this.upperBoundComparer = new PointUpperBoundComparer();
                this.displayRowComparer = new DisplayRowComparer(this);
            }

            /// <summary>
            /// Finds the column range of a display row. start is taken from the break at index when
            /// that break lies on the row's logical line (row - index - 1). length runs to the next
            /// break on the same line. Values left as passed mean the row begins at column 0 or
            /// runs to the end of the line.
            /// </summary>
            private void GetSegmentBounds(int row, int index, ref int start, ref int length)
            {
                if (index >= 0)
                {
                    Point current = (Point) this[index];
                    if (current.Y == ((row - index) - 1))
                    {
                        start = current.X;
                    }
                }
                if ((index + 1) < this.Count)
                {
                    Point next = (Point) this[index + 1];
                    if (next.Y == ((row - index) - 1))
                    {
                        length = next.X - start;
                    }
                }
            }

            public void GetSegment(int row, ref int start, ref int length)
            {
                if (this.Count > 0)
                {
                    int index;
                    if (!this.egi(row, out index, this.displayRowComparer))
                    {
                        index = -1;
                    }
                    this.GetSegmentBounds(row, index, ref start, ref length);
                }
            }

            public void UnwrapPoint(ref Point point, bool clampToSegment, ref bool beyondEnd)
            {
                // Wrapping is first extended far enough to cover this display row, so the lookup
                // below finds every break before it.
                this.owner.EnsureWrappedUpTo(point.Y, true);
                int row = point.Y;
                int index;
                if (this.egi(point.Y, out index, this.displayRowComparer))
                {
                    Point current = (Point) this[index];
                    point.Y -= index + 1;
                    if ((current.Y == point.Y) && (point.X != int.MaxValue))
                    {
                        point.X += current.X;
                    }
                }
                else
                {
                    index = -1;
                }
                beyondEnd = false;
                int start = 0;
                int length = int.MaxValue;
                this.GetSegmentBounds(row, index, ref start, ref length);
                if (length != int.MaxValue)
                {
                    // beyondEnd is set only when the row has a next break; with clamping, X is
                    // then pulled back to that break column.
                    beyondEnd = point.X >= (start + length);
                    if (clampToSegment && beyondEnd)
                    {
                        point.X = start + length;
                    }
                }
            }

            /// <summary>
            /// Turns a logical position into a display position: the column of the last break
            /// before it is subtracted and index + 1 rows are added.
            /// </summary>
            public void WrapPoint(ref Point point, bool atBreakStart)
            {
                this.owner.EnsureWrappedUpTo(point.Y, false);
                int index;
                if (this.egi(point, out index, this.upperBoundComparer))
                {
                    Point current = (Point) this[index];
                    // A position sitting exactly on a break, with atBreakStart set, stays at the
                    // end of the row before it. The previous break's column is subtracted and only
                    // index rows are added.
                    if (atBreakStart && (current.X == point.X) && (current.Y == point.Y))
                    {
                        if (index > 0)
                        {
                            current = (Point) this[index - 1];
                            if (current.Y == point.Y)
                            {
                                point.X -= current.X;
                            }
                        }
                        point.Y += index;
                        return;
                    }
                    if ((current.Y == point.Y) && (point.X != int.MaxValue))
                    {
                        point.X -= current.X;
                    }
                    point.Y += index + 1;
                }
            }

            /// <summary>
            /// The display row of a line's final segment: the line plus one row for each break
            /// found through column int.MaxValue. If no break is found, the line number is returned
            /// unchanged.
            /// </summary>
            public int GetDisplayRow(int line)
            {
                Point point = new Point(int.MaxValue, line);
                int index;
                if (this.egi(point, out index, this.upperBoundComparer))
                {
                    return (line + index) + 1;
                }
                return line;
            }

            public int GetLogicalRow(int row)
            {
                int index;
                if (this.egi(row, out index, this.displayRowComparer))
                {
                    return row - (index + 1);
                }
                return row;
            }

            /// <summary>
            /// When the lookup reports a match, the point replaces the entry at index; otherwise it
            /// is inserted at index. Either way the same break is never stored twice.
            /// </summary>
            public Point AddBreak(int line, int column)
            {
                Point point = new Point(column, line);
                int index;
                if (this.a(point, out index, this.pointComparer))
                {
                    this[index] = point;
                }
                else
                {
                    this.Insert(index, point);
                }
                return point;
            }

            /// <summary>
            /// Walks backward from the position found for last and removes breaks whose line is in
            /// first..last. It stops at the first break below first, which assumes the list is
            /// sorted by line.
            /// </summary>
            public void RemoveRange(int first, int last)
            {
                int index;
                this.egi(last, out index, this.rowComparer);
                for (int i = Math.Min(index, this.Count - 1); i >= 0; i--)
                {
                    Point point = (Point) this[i];
                    int line = point.Y;
                    if ((line >= first) && (line <= last))
                    {
                        this.RemoveAt(i);
                    }
                    else if (line < first)
                    {
                        return;
                    }
                }
            }
        }
    }
}
