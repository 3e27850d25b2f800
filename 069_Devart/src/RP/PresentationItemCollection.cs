/*
 * Keeps presentation items sorted by Position in the order they are added, using a linear
 * insertion in Add. The indexer returns null instead of throwing for an out-of-range index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RP {
    /// <summary>
    /// Holds presentation items ordered by their position.
    /// </summary>
    internal class PresentationItemCollection : IEnumerable<IPresentationItem> {
        public int Count {
            get { return items.Count; }
        }

        public IPresentationItem this[int index] {
            get {
                if (index < 0 || index >= items.Count)
                    return null;
                return items[index];
            }
        }

        public void Clear() {
            items.Clear();
        }

        public void Add(IPresentationItem item) {
            int index = 0;
            // Skips every item whose position is less than or equal to the new one, so equal
            // positions keep insertion order. For example, adding position 2 to [1, 2, 5] gives
            // [1, 2, new 2, 5]. A later change to Position does not move an item.
            while (index < items.Count && item.Position >= this[index].Position)
                index++;

            items.Insert(index, item);
        }

        public void Remove(IPresentationItem item) {
            items.Remove(item);
        }

        public int IndexOf(IPresentationItem item) {
            return items.IndexOf(item);
        }

        public IEnumerator<IPresentationItem> GetEnumerator() {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return items.GetEnumerator();
        }

        private List<IPresentationItem> items = new List<IPresentationItem>();
    }
}
