/*
 * An unbalanced binary search tree of non-overlapping half-open ranges [Start, End), each carrying
 * a value. GetNodePosition walks down by Start to find, for a point, the range containing it or
 * its nearest neighbours on each side. Add uses that walk to place and overlap-check a new range,
 * and Search returns the neighbours' values.
 */
using System;
namespace Devart.Shell.Utils
{
	internal sealed class IntervalRangeComparer<T, TV> where T : IComparable<T>
	{
		public sealed class Node
		{
			public T Start;

			public T End;

			public Node Left;

			public Node Right;

			public TV Value;
		}

		private Node root;

		private int nodeCount;

		public void Check(T left, T right)
		{
		}

		/// <summary>
		/// The new node is attached below the node where the search for its start stopped. Its
		/// position there follows from the start alone, and it is checked for overlap against that
		/// node and the nearest range that begins after its start.
		/// </summary>
		public void Add(T start, T end, TV value)
		{
			if (root == null)
			{
				root = new Node();
				root.Value = value;
				root.Start = start;
				root.End = end;
				nodeCount++;
				return;
			}
			GetNodePosition(start, out var nodeToSearch, out var nodeToInsert, out var ranged);
			// With [10,20) stored, Add(5,12) throws here because 12 runs past 10, while Add(20,30)
			// passes and becomes the right child.
			if (nodeToInsert != null && end.CompareTo(nodeToInsert.Start) > 0)
			{
				throw new ArgumentException("Node intersection is not allowed.");
			}
			Node node = new Node();
			node.Value = value;
			node.Start = start;
			node.End = end;
			if (end.CompareTo(ranged.Start) <= 0)
			{
				ranged.Left = node;
			}
			else
			{
				if (start.CompareTo(ranged.End) < 0)
				{
					throw new ArgumentException("Node intersection is not allowed.");
				}
				ranged.Right = node;
			}
			nodeCount++;
		}

		/// <summary>
		/// With no ranges, both outputs stay default(TV); a point inside a range gets that range's
		/// value in both.
		/// </summary>
		public void Search(T index, out TV before, out TV after)
		{
			before = default(TV);
			after = default(TV);
			if (nodeCount != 0)
			{
				GetNodePosition(index, out var nodeToSearch, out var nodeToInsert, out var node);
				if (nodeToSearch != null)
				{
					before = nodeToSearch.Value;
				}
				if (nodeToInsert != null)
				{
					after = nodeToInsert.Value;
				}
			}
		}

		/// <summary>
		/// Requires a root. If index lies in a node's range, before and after are both that node.
		/// Otherwise, turning left records the nearest range starting above index as after, and
		/// turning right records the nearest range at or below it as before; parent ends as the
		/// last node visited. With [10,20) as root and [30,40) as its right child, index 25 gives
		/// before [10,20) and after [30,40).
		/// </summary>
		private void GetNodePosition(T index, out Node before, out Node after, out Node parent)
		{
			before = (after = null);
			Node node = root;
			while (true)
			{
				parent = node;
				if (index.CompareTo(node.Start) >= 0 && index.CompareTo(node.End) < 0)
				{
					after = (before = parent);
					break;
				}
				if (index.CompareTo(node.Start) < 0)
				{
					after = node;
					if (node.Left == null)
					{
						break;
					}
					node = node.Left;
					continue;
				}
				before = node;
				if (node.Right == null)
				{
					break;
				}
				node = node.Right;
			}
		}
	}
}
