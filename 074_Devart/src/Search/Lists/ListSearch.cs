/*
 * Binary searches a list sorted ascending by a key that a converter takes from each item. It
 * returns the index of the first item whose key equals the value, otherwise the last item whose
 * key is below it, otherwise -1. LowerBound does the work. The other methods wrap it for identity
 * keys, for returning the item itself, or for a bare range of indices via SequenceList.
 */
using System.Collections.Generic;

namespace Search.Lists
{
    internal static class ListSearch
    {
        /// <summary>
        /// Searches the indices 0 to count-1 themselves, so converter maps an index to its key and
        /// the result is an index. A count of 0 gives -1.
        /// </summary>
        public static int LowerBoundByCount<T>(int count, T value, System.Converter<int, T> converter)
        {
            return LowerBound(new SequenceList(count), value, converter);
        }

        public static int LowerBound<TItem, TValue>(IList<TItem> items, TValue value, System.Converter<TItem, TValue> converter)
        {
            if (items.Count == 0)
            {
                return -1;
            }

            var lo = 0;
            var hi = items.Count - 1;
            var mid = 0;

            var comp = Comparer<TValue>.Default;

            // Narrows until lo and hi are adjacent or equal. Once hi has moved it always sits on a
            // key at or above value, and once lo has moved it always sits on a key below value.
            while (hi - lo > 1)
            {
                mid = (lo + hi) / 2;

                if (comp.Compare(converter(items[mid]), value) >= 0)
                {
                    hi = mid;
                }
                else
                {
                    lo = mid;
                }
            }

            // If the key at hi is below value, hi never moved, so every key is below value and the
            // last index is returned. For keys [1,3,3,7], value 9 gives 3, value 5 gives 2 and
            // value 0 gives -1.
            var cr = comp.Compare(converter(items[hi]), value);
            if (cr < 0)
            {
                return hi;
            }

            if (cr == 0)
            {
                mid = hi;
            }
            else
            {
                if (comp.Compare(converter(items[lo]), value) > 0)
                {
                    return -1;
                }

                mid = lo;
            }

            // Steps back over equal keys so that the first of a run is returned; value 3 in
            // [1,3,3,7] gives 1. This costs time linear in the length of the run.
            while (mid > 0 && comp.Compare(converter(items[mid - 1]), value) == 0)
            {
                mid--;
            }

            return mid;
        }

        public static int LowerBoundOfItems<T>(IList<T> items, T value)
        {
            return LowerBound(items, value, x => x);
        }

        /// <summary>
        /// Returns default(TItem) when no key is at or below value.
        /// </summary>
        public static TItem FindLowerBoundItem<TItem, TValue>(IList<TItem> items, TValue value, System.Converter<TItem, TValue> converter)
        {
            var idx = LowerBound(items, value, converter);

            if (idx < 0)
            {
                return default(TItem);
            }

            return items[idx];
        }

        public static T FindLowerBoundValue<T>(IList<T> items, T value)
        {
            return FindLowerBoundItem(items, value, x => x);
        }

        /// <summary>
        /// Read-only view of the numbers 0 to count-1, where each index is its own value.
        /// LowerBound reads only Count and the indexer getter.
        /// </summary>
        private class SequenceList : IList<int>
        {
            private readonly int count;

            public SequenceList(int count)
            {
                this.count = count;
            }

            public int this[int index]
            {
                get { return index; }
                set { throw new System.NotImplementedException(); }
            }

            public int IndexOf(int item)
            {
                return item;
            }

            public void Insert(int index, int item)
            {
                throw new System.NotImplementedException();
            }

            public void RemoveAt(int index)
            {
                throw new System.NotImplementedException();
            }

            public int Count { get { return count; } }
            public bool IsReadOnly { get { return true; } }

            public void Add(int item)
            {
                throw new System.NotImplementedException();
            }

            public void Clear()
            {
                throw new System.NotImplementedException();
            }

            public bool Contains(int item)
            {
                return item >= 0 && item < count;
            }

            public void CopyTo(int[] array, int arrayIndex)
            {
                throw new System.NotImplementedException();
            }

            public bool Remove(int item)
            {
                throw new System.NotImplementedException();
            }

            public IEnumerator<int> GetEnumerator()
            {
                for (int idx = 0; idx < count; idx++)
                {
                    yield return idx;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
