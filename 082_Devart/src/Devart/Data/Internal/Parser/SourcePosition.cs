/*
 * Mutable value type pairing an offset with a line number, with positions compared on both fields
 * through AreEqual, NotEqual or Equals. Being a struct, it is copied on assignment, when passed as
 * an argument and when returned, so SetOffset, SetLine, Assign and Advance change only the copy
 * they are called on.
 */
namespace Devart.Data.Internal.Parser
{
    /// <summary>
    /// Offset and line of a place in the parsed source.
    /// </summary>
    internal struct SourcePosition
    {
        private int offset;
        private int line;
        public static readonly SourcePosition Zero;

        static SourcePosition()
        {
            Zero = new SourcePosition(0, 0);
        }

        public SourcePosition(int offset, int line)
        {
            this.offset = offset;
            this.line = line;
        }

        public int GetOffset()
        {
            return this.offset;
        }

        public void SetOffset(int value)
        {
            this.offset = value;
        }

        public int GetLine()
        {
            return this.line;
        }

        public void SetLine(int value)
        {
            this.line = value;
        }

        /// <summary>
        /// Copies other's offset and line to this position; the result equals
        /// other.
        /// </summary>
        public void Assign(SourcePosition other)
        {
            this.SetOffset(other.GetOffset());
            this.SetLine(other.GetLine());
        }

        public void Advance(int offsetDelta, int lineDelta)
        {
            // Deltas are added, not assigned: (10, 2) advanced by (5, 1) becomes (15, 3), and
            // negative deltas move backwards.
            this.SetOffset(this.GetOffset() + offsetDelta);
            this.SetLine(this.GetLine() + lineDelta);
        }

        public static bool AreEqual(SourcePosition item1, SourcePosition item2)
        {
            return item1.GetOffset() == item2.GetOffset() && item1.GetLine() == item2.GetLine();
        }

        public static bool NotEqual(SourcePosition item1, SourcePosition item2)
        {
            return !AreEqual(item1, item2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SourcePosition)) return false;
            SourcePosition other = (SourcePosition)obj;
            return other.GetOffset() == GetOffset() && other.GetLine() == GetLine();
        }

        public override int GetHashCode()
        {
            // Equal positions always hash alike, but distinct ones may collide; for example, (3,
            // 3) and (0, 0) both give 0.
            return offset ^ line;
        }

    }
}
