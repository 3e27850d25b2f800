/*
 * Binary searches over lists sorted ascending by a selected key, compared with
 * Comparer<TKey>.Default. Every lookup ends in FindIndex, which yields the first index whose key
 * equals the search key, otherwise the last index whose key is smaller, or -1 when all keys are
 * larger or the list is empty. FindRangeIndex runs the same search over the positions 0..count-1
 * through a read-only IndexList, so the selector can map a position to a key without a list being
 * built.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.TextComparer
{
    internal static class BinarySearchHelper
    {
        public static int FindRangeIndex<TKey>(int count, TKey key, Converter<int, TKey> selector)
        {
            return FindIndex(new IndexList(count), key, selector);
        }

        public static int FindIndex<TItem, TKey>(IList<TItem> list, TKey key, Converter<TItem, TKey> selector)
        {
            if (list.Count == 0)
            {
                return -1;
            }

            IComparer<TKey> comparer = Comparer<TKey>.Default;
            int high = list.Count - 1;
            int low = 0;
            // The loop stops once low and high are adjacent or equal; high only moves onto keys at
            // or above the search key, and low only onto keys below it.
            while (high - low > 1)
            {
                int middle = (high + low) / 2;
                if (comparer.Compare(selector(list[middle]), key) >= 0)
                {
                    high = middle;
                }
                else
                {
                    low = middle;
                }
            }

            // Example with keys 2,4,4,7: key 5 ends with low 2 and high 3, and since 7 is larger
            // and 4 is not, 2 is returned; key 4 ends with high 1 and returns 1; key 1 returns -1;
            // key 9 returns 3.
            int comparison = comparer.Compare(selector(list[high]), key);
            // A smaller key at high means high never moved, so high is the last index and every
            // key is smaller.
            if (comparison < 0)
            {
                return high;
            }

            int index;
            if (comparison == 0)
            {
                index = high;
            }
            else
            {
                if (comparer.Compare(selector(list[low]), key) > 0)
                {
                    return -1;
                }

                index = low;
            }

            // Steps back over equal keys so that duplicates yield their first index.
            while (index > 0 && comparer.Compare(selector(list[index - 1]), key) == 0)
            {
                index--;
            }

            return index;
        }

        public static int FindIndex<T>(IList<T> list, T item)
        {
            return FindIndex(list, item, x => x);
        }

        /// <summary>
        /// Returns default(TItem) for index -1; otherwise the item may be the nearest smaller one
        /// rather than an equal one.
        /// </summary>
        public static TItem Find<TItem, TKey>(IList<TItem> list, TKey key, Converter<TItem, TKey> selector)
        {
            int index = FindIndex(list, key, selector);
            if (index >= 0)
            {
                return list[index];
            }

            return default(TItem);
        }

        public static T Find<T>(IList<T> list, T item)
        {
            return Find(list, item, x => x);
        }

        /// <summary>
        /// Virtual list whose element at each index is the index itself; every mutating member
        /// throws NotSupportedException.
        /// </summary>
        private class IndexList : IList<int>, ICollection<int>, IEnumerable<int>, System.Collections.IEnumerable
        {
            private readonly int count;

            public IndexList(int count)
            {
                this.count = count;
            }

            public int this[int index]
            {
                get
                {
                    return index;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public int IndexOf(int item)
            {
                return item;
            }

            public void Insert(int index, int item)
            {
                throw new NotSupportedException();
            }

            public void RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            public int Count => this.count;

            public bool IsReadOnly => true;

            public void Add(int item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(int item)
            {
                return item >= 0 && item < this.Count;
            }

            public void CopyTo(int[] array, int arrayIndex)
            {
                throw new NotSupportedException();
            }

            public bool Remove(int item)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<int> GetEnumerator()
            {
                for (int i = 0; i < this.Count; i++)
                {
                    yield return i;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }
    }
}
