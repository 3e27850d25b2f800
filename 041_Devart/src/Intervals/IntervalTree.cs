/*
 * Stores non-overlapping half-open ranges [start, end) in an unbalanced binary search tree ordered
 * by start. Insert uses FindNode to walk from the root to the node where the new range hangs as a
 * left or right leaf, and rejects any range that overlaps. GetNeighbors uses the same walk to
 * report the values of the ranges around a point.
 */
#pragma warning disable 108,162,219,429,437,464,649,693
using System;
using System.Runtime.CompilerServices;

namespace Intervals
{
	/// <summary>
	/// 	Interval tree
	/// </summary>
	internal sealed class IntervalTree<TKey, TValue> where TKey : System.IComparable<TKey>
	{
		/// <summary>
		/// Null until the first Insert; count is tested only for zero, before FindNode dereferences
		/// the root.
		/// </summary>
		private IntervalNode<TKey, TValue> root;
		
		private int count;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssertRange(TKey start, TKey end)
		{
			
		}
		
		
		/// <summary>
		/// 	Insert a new node [start, end) = value. Overlapping nodes are not allowed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Insert(TKey start, TKey end, TValue value)
		{
			if (root == null)
			{
				root = new IntervalNode<TKey, TValue>();
				root.yMk8KXIw0h = value;
				root.gK48s6cHwb = start;
				root.IEP8jMNfLx = end;
				count++;
				return;
			}
			
			IntervalNode<TKey, TValue> parent;
			IntervalNode<TKey, TValue> lower;
			IntervalNode<TKey, TValue> upper;
			FindNode(start, out lower, out upper, out parent);
			
			var node = new IntervalNode<TKey, TValue>();
			node.yMk8KXIw0h = value;
			node.gK48s6cHwb = start;
			node.IEP8jMNfLx = end;
			// With root [10,20): Insert(5,10) stops at the root with 5 < 10, and 10 <= 10 makes it
			// the left child. Insert(20,30) stops at the root, 30 > 10, and 20 >= 20 makes it the
			// right child.
			if (end.CompareTo(parent.gK48s6cHwb) <= 0)
			{
				parent.npj8Jh19Mw = node;
			}
			else
			{
				// The new range must start at or after the parent's end, and it must not run past
				// the start of the nearest higher range. Insert(15,25) into [10,20) finds 15
				// inside the root, fails the first test and throws.
				if (!(start.CompareTo(parent.IEP8jMNfLx) >= 0) || (upper != null && end.CompareTo(upper.gK48s6cHwb) > 0))
				{
					throw new ArgumentException("Node intersection is not allowed.");
				}
				parent.uMb8vgHJPf = node;
			}
			count++;
		}
		
		
		/// <summary>
		/// 	Search for a single point
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetNeighbors(TKey point, out TValue lowerValue, out TValue upperValue)
		{
            lowerValue = default(TValue);
            upperValue = default(TValue);

			// Without this check FindNode would dereference a null root.
			if (count == 0)
			{
				return;
			}

            IntervalNode<TKey, TValue> last;
            IntervalNode<TKey, TValue> lower;
            IntervalNode<TKey, TValue> upper;
            FindNode(point, out lower, out upper, out last);
            if (lower != null)
            {
				lowerValue = lower.yMk8KXIw0h;
			}
			if (upper != null)
			{
				upperValue = upper.yMk8KXIw0h;
			}
		}
				
		
		/// <summary>
		/// 	Finds the nodes below and above the key (both are the containing node
		/// 	if there is one) and the last node visited.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FindNode(TKey key, out IntervalNode<TKey, TValue> lower, out IntervalNode<TKey, TValue> upper, out IntervalNode<TKey, TValue> last)
		{
			
			lower = null;
			upper = null;
			
			IntervalNode<TKey, TValue> node = root;
			while (true)
			{
				last = node;
				if (key.CompareTo(node.gK48s6cHwb) >= 0 && key.CompareTo(node.IEP8jMNfLx) < 0)
				{
					// A point inside a range makes that node both neighbours. Otherwise lower and
					// upper end up as the nearest ranges on each side, and either may stay null.
					lower = (upper = last);
					break;
				}
				if (key.CompareTo(node.gK48s6cHwb) < 0)
				{
					upper = node;
					if (node.npj8Jh19Mw == null)
					{
						break;
					}
					node = node.npj8Jh19Mw;
				}
				else
				{
					lower = node;
					if (node.uMb8vgHJPf == null)
					{
						break;
					}
					node = node.uMb8vgHJPf;
				}
			}
		}
		
		
		/// <summary>
		/// 	Constructs an empty tree
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IntervalTree()
		{
		}
	}
}
