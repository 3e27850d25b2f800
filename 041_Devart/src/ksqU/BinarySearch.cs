/*
 * Runs a binary search over a list that is sorted ascending by the key getValue projects, using
 * Comparer<TValue>.Default. It returns the first index whose key equals the value. When no key
 * equals the value, it returns the last index whose key is below it, or -1 when every key is
 * greater or the list is empty. The count overload searches the indexes 0 to count-1 through
 * IndexList, so getValue maps an index directly to its key.
 */
namespace ksqU
{
    using System;
    using System.Collections.Generic;

    #region class BinarySearch

    /// <summary>
    /// The BinarySearch class.
    /// </summary>
    internal static class BinarySearch
    {
        #region methods

        #region public

        /// <summary>
        /// getValue receives plain indexes here, because IndexList returns each index as its own
        /// item.
        /// </summary>
        public static int Search<T>(int count, T value, Converter<int, T> getValue)
        {
            return Search(new IndexList(count), value, getValue);
        }

        public static int Search<TIndex, TValue>(IList<TIndex> list, TValue value, Converter<TIndex, TValue> getValue)
        {
            if (list.Count == 0)
            {
                return -1;
            }

            Comparer<TValue> comparer = Comparer<TValue>.Default;
            int i1 = list.Count - 1;
            int i0 = 0;

            // The loop moves i1 only to keys at or above the value, and i0 only to keys below it.
            // For example, with keys [1,3,3,5] and value 4, i0 ends at 2 and i1 at 3.
            while (i1 - i0 > 1)
            {
                int im = (i0 + i1) / 2;
                if (comparer.Compare(getValue(list[im]), value) >= 0)
                {
                    i1 = im;
                }
                else
                {
                    i0 = im;
                }
            }

            int compare = comparer.Compare(getValue(list[i1]), value);
            // The key at i1 is still below the value only when every key is below it, so the last
            // index is returned. For example, keys [1,3,3,5] with value 6 return 3.
            if (compare < 0)
            {
                return i1;
            }

            int index;

            if (compare == 0)
            {
                index = i1;
            }
            else
            {
                // Both bracketing keys are above the value, so nothing is at or below it. For
                // example, keys [1,3,3,5] with value 0 return -1.
                if (comparer.Compare(getValue(list[i0]), value) > 0)
                {
                    return -1;
                }

                index = i0;
            }

            // This steps back linearly over equal keys so that the first duplicate wins. For
            // example, keys [1,3,3,5] with value 3 return 1.
            while (index > 0)
            {
                if (comparer.Compare(getValue(list[index - 1]), value) != 0)
                {
                    break;
                }

                --index;
            }
            return index;
        }

        public static int Search<T>(IList<T> list, T value)
        {
            return Search(list, value, (T x) => x);
        }

        /// <summary>
        /// The result can be the element just below the value rather than an equal one.
        /// default(TIndex) is returned only when Search gives -1.
        /// </summary>
        public static TIndex SearchOrDefault<TIndex, TValue>(IList<TIndex> list, TValue value, Converter<TIndex, TValue> getValue)
        {
            int i = Search(list, value, getValue);
            return i >= 0 ? list[i] : default(TIndex);
        }

        public static T SearchOrDefault<T>(IList<T> list, T value)
        {
            return SearchOrDefault(list, value, (T x) => x);
        }

        #endregion public

        #endregion methods

        /// <summary>
        /// A read-only virtual list whose items are their own indexes, with no bounds check on
        /// reads. Every mutating member throws NotSupportedException.
        /// </summary>
        private class IndexList : IList<int>
        {
            #region fields

            private readonly int count;

            #endregion fields

            public IndexList(int count)
            {
                this.count = count;
            }

            #region IList<int> Members

            public int this[int index]
            {
                get { return index; }
                set { throw new NotSupportedException(); }
            }

            /// <summary>
            /// Returns the value unchanged, even when it is outside 0 to count-1.
            /// </summary>
            public int IndexOf(int value)
            {
                return value;
            }

            public void Insert(int index, int item)
            {
                throw new NotSupportedException();
            }

            public void RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            #endregion IList<int> Members

            #region ICollection<int> Members

            public int Count
            {
                get { return this.count; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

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
                return item >= 0 && item < Count;
            }

            public void CopyTo(int[] array, int arrayIndex)
            {
                throw new NotSupportedException();
            }

            public bool Remove(int item)
            {
                throw new NotSupportedException();
            }

            #endregion ICollection<int> Members

            #region IEnumerable<int> Members

            public IEnumerator<int> GetEnumerator()
            {
                for (int i = 0; i < this.Count; ++i)
                {
                    yield return i;
                }
            }

            #endregion IEnumerable<int> Members

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            #endregion IEnumerable Members
        }
    }

    #endregion class BinarySearch
}
