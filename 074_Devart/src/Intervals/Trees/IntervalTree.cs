/*
 * Keeps intervals in a binary search tree ordered by position and answers which interval contains
 * a point or lies nearest on either side. Intervals are treated as half-open: Low inclusive, High
 * exclusive. AddInterval and QueryPoint both go through FindNode. FindNode walks down from the
 * root and reports the last node visited plus the nearest intervals below and above the value.
 */
using System;
using Intervals.Nodes;

namespace Intervals.Trees
{
    internal sealed class IntervalTree<TValue, TItem> where TValue : IComparable<TValue>
    {
        private IntervalNode<TValue, TItem> root;
        private int count;

        public void RemoveInterval(TValue loBound, TValue hiBound)
        {
        }

        public void AddInterval(TValue lo, TValue hi, TItem item)
        {
            if (root == null)
            {
                root = new IntervalNode<TValue, TItem>
                {
                    Item = item,
                    Low = lo,
                    High = hi,
                };

                count++;
                return;
            }

            IntervalNode<TValue, TItem> mid, left, right;
            // Unless lo falls inside an existing interval, mid comes back as the node that the new
            // interval would hang under.
            FindNode(lo, out left, out right, out mid);

            var node = new IntervalNode<TValue, TItem>
            {
                Item = item,
                Low = lo,
                High = hi,
            };

            // Attaching on the left needs no check against the predecessor, because descent
            // already left lo at or past its High. For example, with root [10,20), adding [5,12)
            // gets here with mid = root, fails 12 <= 10 and throws below.
            if (hi.CompareTo(mid.Low) <= 0)
            {
                mid.Left = node;
            }
            else if (lo.CompareTo(mid.High) >= 0 && (right == null || hi.CompareTo(right.Low) <= 0))
            {
                mid.Right = node;
            }
            else
            {
                throw new System.ArgumentException("Node intersection is not allowed.");
            }

            count++;
        }

        /// <summary>
        /// A value inside an interval returns that item in both outputs. Otherwise left is the
        /// nearest interval below and right the nearest above, or default where there is none. With
        /// [10,20) and [20,30), 25 gives [20,30) twice, and 35 gives [20,30) and default.
        /// </summary>
        public void QueryPoint(TValue value, out TItem left, out TItem right)
        {
            left = default(TItem);
            right = default(TItem);

            // FindNode dereferences root without a null check, so an empty tree has to return
            // here.
            if (count == 0)
            {
                return;
            }

            IntervalNode<TValue, TItem> mid, leftNode, rightNode;
            FindNode(value, out leftNode, out rightNode, out mid);

            if (leftNode != null)
            {
                left = leftNode.Item;
            }

            if (rightNode != null)
            {
                right = rightNode.Item;
            }
        }

        private void FindNode(TValue value, out IntervalNode<TValue, TItem> left, out IntervalNode<TValue, TItem> right, out IntervalNode<TValue, TItem> mid)
        {
            left = null;
            right = null;
            var current = root;

            while (true)
            {
                mid = current;

                if (value.CompareTo(current.Low) >= 0 && value.CompareTo(current.High) < 0)
                {
                    left = right = mid;
                    break;
                }

                if (value.CompareTo(current.Low) < 0)
                {
                    right = current;

                    if (current.Left == null)
                    {
                        break;
                    }

                    current = current.Left;
                }
                else
                {
                    left = current;

                    if (current.Right == null)
                    {
                        break;
                    }

                    current = current.Right;
                }
            }
        }
    }
}
