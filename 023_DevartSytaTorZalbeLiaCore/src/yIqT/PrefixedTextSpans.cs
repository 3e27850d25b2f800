/*
 * Holds one prefix span followed by further spans, and GetSpansWithPrefix yields the prefix first
 * and then the rest in order.
 */
using Devart.Shell;
using System.Collections.Generic;
using System.Linq;

namespace yIqT {
    internal class PrefixedTextSpans {
        private readonly TextSpan _prefix;
        private readonly IEnumerable<TextSpan> _spans;

        public PrefixedTextSpans(TextSpan prefix, IEnumerable<TextSpan> spans) {
            _prefix = prefix;
            // ToArray evaluates a lazy query, such as the one built in InsertSpanCollector,
            // immediately and only once.
            _spans = spans.ToArray();
        }
        
        public IEnumerable<TextSpan> GetSpansWithPrefix() {
            yield return _prefix;
            foreach (var span in _spans)
                yield return span;
        }
    }
}
