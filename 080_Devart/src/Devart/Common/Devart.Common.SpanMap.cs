/*
 * Records the text ranges freed when TextSpan entries leave a list it shares with its owner. It
 * also keeps a scratch span and a name. AddGap must run while the entry is still in the list,
 * before its removal, as IdentifierCollection.OnRemove calls it. Each call appends one span to
 * spans, in removal order.
 */
namespace Devart.Common {
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections;
    internal sealed class SpanMap {
        private string name;
        private readonly IList items;
        private readonly ArrayList spans = new ArrayList();
        private readonly TextSpan scratch = new TextSpan();
        public SpanMap(IList items, string name) {
            this.items = items;
            this.name = name;
        }
        [SpecialName]
        public IList GetItems() {
            return items;
        }
        [SpecialName]
        public TextSpan GetScratch() {
            return scratch;
        }
        [SpecialName]
        public IList GetSpans() {
            return spans;
        }
        [SpecialName]
        public string GetName() {
            return name;
        }
        public void ClearName() {
            name = String.Empty;
        }
        /// <summary>
        /// Entries without a start position add nothing. Ends are inclusive, so the gap end is
        /// exclusive. With entries 0-2, 5-7 and 9-11, removing index 1 gives 5..9 (up to the next
        /// start), and removing index 2 gives 8..12 (from after the previous end). Entries with no
        /// position are skipped when looking for neighbours, and a lone positioned entry gives
        /// start..end+1.
        /// </summary>
        public void AddGap(int index) {
            bool hasStart = ((TextSpan)items[index]).HasStart();
            if (!hasStart) return;
            TextSpan gap = new TextSpan();
            int next = -1;
            int previous = -1;
            for (int i = index + 1; i < items.Count; i++) {
                if (((TextSpan)items[i]).HasStart()) {
                    next = i;
                    break;
                }
            }
            for (int i = index - 1; i > -1; i--) {
                if (((TextSpan)items[i]).HasStart()) {
                    previous = i;
                    break;
                }
            }
            if (next != -1) {
                gap.Start = ((TextSpan)items[index]).Start;
                gap.End = ((TextSpan)items[next]).Start;
            }
            else if (previous != -1) {
                gap.Start = ((TextSpan)items[previous]).End + 1;
                gap.End = ((TextSpan)items[index]).End + 1;
            }
            else {
                gap.Start = ((TextSpan)items[index]).Start;
                gap.End = ((TextSpan)items[index]).End + 1;
            }
            spans.Add(gap);
        }
    }
}
