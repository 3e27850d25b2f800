using Microsoft.VisualStudio.TextManager.Interop;

namespace Microsoft.VisualStudio.Package {
    /// <summary>
    /// Represents a pair of matching braces or parens
    /// </summary>
    internal class BraceMatch {
        /// <summary>
        /// The two spans of the pair; priority is stored as given.
        /// </summary>
        internal TextSpan a;
        internal TextSpan b;
        internal int priority;
        public BraceMatch(TextSpan a, TextSpan b, int priority) {
            this.a = a;
            this.b = b;
            this.priority = priority;
        }
    }

    /// <summary>
    /// Represents a triple, such as between "? : ;" or "for (;;)" constructs.
    /// </summary>
    internal class TripleMatch : BraceMatch {
        /// <summary>
        /// The third span of the triple.
        /// </summary>
        internal TextSpan c;
        public TripleMatch(TextSpan a, TextSpan b, TextSpan c, int priority)
            : base(a, b, priority) {
            this.c = c;
        }
    }

}
