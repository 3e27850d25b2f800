/*
 * Splits an int array into a longest strictly increasing subsequence and the remaining elements,
 * both in their original order. tmpFin walks the array backwards, links each item to a later,
 * larger one to build chains, and returns the longest chain's indexes. FindLongestSequence then
 * uses them to split the array. Values must be distinct, because SortedList.Add throws on a
 * repeated key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor
{
    public class Order
    {
        private class OrderItem
        {
            public int Value;
            public int Index;
            /// <summary>
            /// Counts the items that follow this one in its chain, so a lone item has 0.
            /// </summary>
            public int SequenceLength;
            public OrderItem NextItem;
        }

        private class OrderItemComparer : IComparer<OrderItem>
        {
            /// <summary>
            /// Longer chains sort first, and for equal lengths the earlier index wins, which makes
            /// the result deterministic.
            /// </summary>
            public int Compare(OrderItem left, OrderItem right)
            {
                int result = right.SequenceLength - left.SequenceLength;
                if (result == 0)
                    result = left.Index - right.Index;
                return result;
            }
        }

        public static void FindLongestSequence(int[] sourceArray, out int[] sequence, out int[] remain)
        {
            List<int> indexes = tmpFin(sourceArray);
            sequence = new int[indexes.Count];
            remain = new int[sourceArray.Length - indexes.Count];

            int seqIndex = 0;
            int remIndex = 0;
            for (int i = 0; i < sourceArray.Length; i++)
            {
                // The indexes are ascending, so a single cursor into them is enough to split the
                // array in one forward pass.
                if (seqIndex < indexes.Count && i == indexes[seqIndex])
                    sequence[seqIndex++] = sourceArray[i];
                else
                    remain[remIndex++] = sourceArray[i];
            }
        }

        private static List<int> tmpFin(int[] sourceArray)
        {
            SortedList<int, OrderItem> sortedList = new SortedList<int, OrderItem>();
            List<OrderItem> OrderItems = new List<OrderItem>();
            for (int index = sourceArray.Length - 1; index >= 0; index--)
            {
                OrderItem orderItem = new OrderItem { Value = sourceArray[index], Index = index };
                addOrderItemToSortedList(sortedList, orderItem);
                OrderItems.Add(orderItem);
            }

            var indexes = new List<int>();
            // For [3,1,2]: 2 gets length 0, 1 links to 2 with length 1, and 3 finds no larger
            // value; sorting puts 1 first, and its chain gives indexes [1,2].
            if (OrderItems.Count == 0)
                return indexes;
            OrderItems.Sort(new OrderItemComparer());
            OrderItem current = OrderItems.First();
            do
            {
                indexes.Add(current.Index);
                current = current.NextItem;

            } while (current != null);

            return indexes;
        }

        private static void addOrderItemToSortedList(SortedList<int, OrderItem> sortedList, OrderItem item)
        {
            sortedList.Add(item.Value, item);
            int index = sortedList.IndexOfKey(item.Value) + 1;
            for (int i = index; i < sortedList.Keys.Count; i++)
            {
                OrderItem existItem = sortedList[sortedList.Keys[i]];
                // Only keys after the new item are larger, and they were taken from later in the
                // array. A link is replaced only by a strictly longer chain, so among ties the
                // smallest larger value is kept.
                if (existItem.SequenceLength >= item.SequenceLength)
                {
                    item.SequenceLength = existItem.SequenceLength + 1;
                    item.NextItem = existItem;
                }
                if (item.SequenceLength >= sortedList.Keys.Count - i)
                    break;
            }
        }
    }
}
