namespace Devart.SytaTor.TextComparer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Contains hash code related utility methods.
    /// </summary>
    public static class HashUtils
    {
        #region constants

        private static readonly int spaceHashCode = ' '.GetHashCode();

        #endregion constants

        #region methods

        #region public

        /// <summary>
        /// Returns hash code computed for the specified list limiting it to the first and last item accepted by the checker.
        /// </summary>
        /// <typeparam name="T">The type of the list (collection) items.</typeparam>
        /// <param name="collection">The list (collection) to compute hash code for.</param>
        /// <param name="ignoreChecker">The <see cref="System.Func&lt;T, System.Boolean&gt;"/> delegate that is used to check the list items; runs of items it rejects are trimmed at both ends and hashed as a single space.</param>
        /// <returns>Hash code of the specified list.</returns>
        public static int GetHashCode<T>(IList<T> collection, Func<T, bool> ignoreChecker)
        {
            if (ignoreChecker == null)
            {
                throw new ArgumentNullException("ignoreChecker");
            }

            int count = collection != null ? collection.Count : 0;
            return GetHashCode(collection, ignoreChecker, 0, count);
        }

        /// <summary>
        /// Returns hash code computed for the specified list in the specified range limiting it to the first and last item accepted by the checker.
        /// </summary>
        /// <typeparam name="T">The type of the list (collection) items.</typeparam>
        /// <param name="collection">The list (collection) to compute hash code for.</param>
        /// <param name="ignoreChecker">The <see cref="System.Func&lt;T, System.Boolean&gt;"/> delegate that is used to check the list items; runs of items it rejects are trimmed at both ends and hashed as a single space.</param>
        /// <param name="startIndex">The index of the element to begin with computing hash from.</param>
        /// <param name="endIndex">The index after the last element to compute hash from.</param>
        /// <returns>Hash code of the specified range of the specified list.</returns>
        public static int GetHashCode<T>(IList<T> collection, Func<T, bool> ignoreChecker, int startIndex, int endIndex)
        {
            if (ignoreChecker == null)
            {
                throw new ArgumentNullException("ignoreChecker");
            }

            // The hash is meant to wrap around on overflow, so overflow checks are turned off.
            unchecked
            {
                int isEven = 352654597;
                int isOdd = isEven;

                // Leading items the checker rejects are skipped; trailing ones are trimmed below.
                while (startIndex < endIndex && !ignoreChecker(collection[startIndex]))
                {
                    ++startIndex;
                }

                if (startIndex < endIndex)
                {
                    int endIndex1 = endIndex - 1;
                    while (endIndex1 > startIndex && !ignoreChecker(collection[endIndex1]))
                    {
                        --endIndex1;
                    }

                    bool prevIsNotIgnored = true;
                    bool isOddIteration = false;
                    for (int i = startIndex; i <= endIndex1; ++i)
                    {
                        T item = collection[i];
                        int hashCode = item.GetHashCode();
                        bool isIgnored = ignoreChecker(item);
                        // An accepted item is hashed as itself. A run of rejected items adds only
                        // one space hash, and its remaining items are skipped. Example: for "a  b"
                        // with spaces rejected, the hashed values are a, space, b.
                        if (isIgnored || prevIsNotIgnored)
                        {
                            if (!isIgnored)
                            {
                                hashCode = spaceHashCode;
                            }
                            prevIsNotIgnored = isIgnored;

                            // Hash values are sent alternately into two accumulators, and the two
                            // are combined at the end.
                            if (isOddIteration)
                            {
                                isEven = Combine(isEven, hashCode);
                            }
                            else
                            {
                                isOdd = Combine(isOdd, hashCode);
                            }

                            isOddIteration = !isOddIteration;
                        }
                    }
                }

                return isEven + (isOdd * 1566083941);
            }
        }

        #endregion public

        private static int Combine(int h1, int h2)
        {
            unchecked
            {
                return ((h1 << 5) + h1 + (h1 >> 27)) ^ h2;
            }
        }

        #endregion methods
    }
}
