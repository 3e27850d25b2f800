/*
 * Holds a start and an end SourcePosition and reports where a position lies relative to them,
 * ordering positions by line first and offset second. ContainsPosition treats the end as
 * exclusive, while CompareTo and Overlaps treat it as inclusive. ExtendEnd, Shift and SpanWith
 * return new ranges and leave this one unchanged.
 */
using System;

namespace Devart.Data.Internal.Parser
{
    internal class SourceRange
    {
        private SourcePosition startpoint;

        private SourcePosition endpoint;

        public int ContainsPosition(SourcePosition position)
        {
            int result = Compare(position, GetStart());
            if (result <= 0) return result;

            result = Compare(position, GetEnd());
            if (result >= 0) return 1;

            return 0;
        }

        public SourceRange(SourcePosition startpoint, SourcePosition endpoint)
        {
            this.startpoint = startpoint;
            this.endpoint = endpoint;
        }

        public SourceRange(int startOffset, int startLine, int endOffset, int endLine)
            : this(new SourcePosition(startOffset, startLine), new SourcePosition(endOffset, endLine))
        {
        }

        public SourceRange()
        {
        }

        public int GetEndLine()
        {
            return endpoint.GetLine();
        }

        /// <summary>
        /// Calling SetLine on the field changes the stored struct; calling it on the value GetEnd
        /// returns would change only a copy.
        /// </summary>
        public void SetEndLine(int value)
        {
            endpoint.SetLine(value);
        }

        public bool IsEmpty()
        {
            return SourcePosition.AreEqual(startpoint, endpoint);
        }

        public SourcePosition GetEnd()
        {
            return endpoint;
        }

        public void SetEnd(SourcePosition value)
        {
            endpoint = value;
        }

        public int GetStartOffset()
        {
            return startpoint.GetOffset();
        }

        public void SetStartOffset(int value)
        {
            startpoint.SetOffset(value);
        }

        public int GetEndOffset()
        {
            return endpoint.GetOffset();
        }

        public void SetEndOffset(int value)
        {
            endpoint.SetOffset(value);
        }

        public SourcePosition GetStart()
        {
            return startpoint;
        }

        public void SetStart(SourcePosition value)
        {
            startpoint = value;
        }

        public int GetStartLine()
        {
            return startpoint.GetLine();
        }

        public void SetStartLine(int value)
        {
            startpoint.SetLine(value);
        }

        /// <summary>
        /// Like ContainsPosition but with an inclusive end. It returns the negative difference
        /// before the start, the positive difference after the end, and 0 otherwise. The line
        /// difference is used when the lines differ; otherwise the offset difference is used.
        /// </summary>
        public int CompareTo(SourcePosition position)
        {
            int startDiff = position.GetLine() - startpoint.GetLine();
            if (startDiff < 0) return startDiff;
            if (startDiff == 0) startDiff = position.GetOffset() - startpoint.GetOffset();
            if (startDiff < 0) return startDiff;

            int endDiff = position.GetLine() - endpoint.GetLine();
            if (endDiff > 0) return endDiff;
            if (endDiff == 0) endDiff = position.GetOffset() - endpoint.GetOffset();
            if (endDiff > 0) return endDiff;

            return 0;
        }

        public SourceRange ExtendEnd(int offsetDelta, int lineDelta)
        {
            SourceRange range = new SourceRange(startpoint, endpoint);
            // The new range holds copies of both positions, so advancing its field leaves this
            // range's end as it was.
            range.endpoint.Advance(offsetDelta, lineDelta);
            return range;
        }

        public SourceRange SpanWith(SourceRange other)
        {
            // Takes this range's start and other's end without checking their order.
            return new SourceRange(startpoint, other.endpoint);
        }

        public SourceRange Shift(int offsetDelta, int lineDelta)
        {
            SourceRange range = new SourceRange(startpoint, endpoint);
            range.startpoint.Advance(offsetDelta, lineDelta);
            range.endpoint.Advance(offsetDelta, lineDelta);
            return range;
        }

        public bool Overlaps(SourceRange other)
        {
            // True when any endpoint of one range lies within the other according to CompareTo.
            // Because the end is inclusive, ranges that only touch count as overlapping; for
            // example, offsets 0 to 5 and 5 to 9 on the same line overlap.
            if (this.CompareTo(other.GetStart()) != 0 && this.CompareTo(other.GetEnd()) != 0 && other.CompareTo(this.GetStart()) != 0)
                return other.CompareTo(this.GetEnd()) == 0;
            return true;
        }

        private static int Compare(SourcePosition left, SourcePosition right)
        {
            return left.GetLine() != right.GetLine() ? left.GetLine() - right.GetLine() : left.GetOffset() - right.GetOffset();
        }

    }
}
