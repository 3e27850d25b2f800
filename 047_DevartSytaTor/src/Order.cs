/*
 * Splits an integer array into a longest strictly increasing subsequence, kept in source order,
 * and the remaining elements. Elements are visited from last to first. Each one links to the
 * longest chain already built from a larger value to its right; these chains are recorded in a
 * list keyed by value. The longest chain, with the earliest start on ties, is then followed to
 * collect indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor
{
    public class Order
    {
        private class PathItem
        {
            public int Lesser;
            public int Index;
            /// <summary>
            /// Number of links after this item in its chain; a lone item has 0.
            /// </summary>
            public int Span;
            public PathItem Next;
        }

        private class SpanComparer : IComparer<PathItem>
        {
            public int Compare(PathItem x, PathItem y)
            {
                int span = (y.Span - x.Span);
                if (span == 0)
                    span = x.Index - y.Index;
                return span;
            }
        }

        public static void FindLongestSequence(int[] sourceArray, out int[] sequence, out int[] remain)
        {
            List<int> path = FindLongestSequence(sourceArray);

            sequence = new int[path.Count];
            // The path indices ascend, so one pass sends each element to sequence or remain. For
            // [3,1,2] the path is [1,2], giving sequence [1,2] and remain [3].
            remain = new int[sourceArray.Length - path.Count];

            int seqIndex = 0;
            int remainIndex = 0;
            for (int i = 0; i < sourceArray.Length; i++)
            {
                if (seqIndex < path.Count && (i == path[seqIndex]))
                    sequence[seqIndex++] = sourceArray[i];
                else
                    remain[remainIndex++] = sourceArray[i];
            }
        }

        private static List<int> FindLongestSequence(int[] array)
        {
            SortedList<int, PathItem> bookmarks = new SortedList<int, PathItem>();
            List<PathItem> path = new List<PathItem>();

            for (int i = array.Length - 1; i >= 0; i--)
            {
                PathItem item = new PathItem { Lesser = array[i], Index = i, Span = 0 };
                BacktrackPath(bookmarks, item);
                path.Add(item);
            }

            List<int> result = new List<int>();
            path.Sort(new SpanComparer());

            // An empty array has no path[0] here, so it yields an empty result.
            if (path.Count == 0)
                return result;
            PathItem indexer = path[0];
            do
            {
                result.Add(indexer.Index);
                indexer = indexer.Next;
            } while (indexer != null);

            return result;
        }

        private static void BacktrackPath(SortedList<int, PathItem> bookmarks, PathItem step)
        {
            // SortedList.Add throws when the key is already present, so a repeated value in the
            // input raises an exception.
            bookmarks.Add(step.Lesser, step);
            int index = bookmarks.IndexOfKey(step.Lesser) + 1;
            for (int i = index; i < bookmarks.Keys.Count; i++)
            {
                var key = bookmarks.Keys[i];
                var item = bookmarks[key];

                // Only keys larger than step.Lesser are scanned, and they all belong to items
                // further right. On equal spans the larger key wins because of >=.
                if (item.Span >= step.Span)
                {
                    step.Span = item.Span + 1;
                    step.Next = item;
                }
                // Stops once the span reaches the count of keys from i onward, which bounds how
                // long any remaining chain can be.
                if (step.Span >= bookmarks.Keys.Count - i)
                    break;
            }
        }
    }
}
