/*
 * A token that keeps its own origin offset and column number, passed separately from the origin
 * and column given to the base constructor. The OriginOffset and ColumnNumber overrides return
 * these stored values.
 */
using Devart.Common;

namespace Devart.Common {
    internal class BufferSegment : Token {
        private readonly int columnNumber;
        private readonly int originOffset;

        public BufferSegment(SqlTokenKind kind, object value, int start, int end, int bound, int origin, int column, int originOffset, int columnNumber)
            : base(kind, value, start, end, bound, origin, column) {
            this.originOffset = originOffset;
            this.columnNumber = columnNumber;
        }

        public override int OriginOffset {
            get {
                return this.originOffset;
            }
        }

        public override int ColumnNumber {
            get {
                return this.columnNumber;
            }
        }

        /// <summary>
        /// Measured from the stored origin offset to the base Bound. For example, Bound 50 and
        /// offset 30 give 20, and the result is negative when the offset exceeds Bound.
        /// </summary>
        public override int Extent {
            get {
                return this.Bound - this.originOffset;
            }
        }
    }
}
