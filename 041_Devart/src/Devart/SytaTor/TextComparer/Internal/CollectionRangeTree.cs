/*
 * Keeps non-overlapping half-open ranges [Start, End), each with a value, in an unbalanced binary
 * search tree ordered by position. Add and GetNeighbours both walk the tree through FindNode,
 * which finds the range holding a key or the nearest ranges on either side of it.
 */
using System;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class CollectionRangeTree<TKey, TValue> where TKey : IComparable<TKey>
{
	public void Remove(TKey start, TKey end)
	{
	}

	public void Add(TKey start, TKey end, TValue value)
	{
		if (root == null)
		{
			root = new CollectionRangeTreeNode<TKey, TValue>
			{
				Value = value,
				Start = start,
				End = end
			};
			count++;
			return;
		}
		// FindNode needs a non-null root, which the branch above ensures; parent is the last node
		// it visited and next is the closest range starting after start.
		FindNode(start, out _, out var next, out var parent);
		CollectionRangeTreeNode<TKey, TValue> node = new CollectionRangeTreeNode<TKey, TValue>
		{
			Value = value,
			Start = start,
			End = end
		};
		if (end.CompareTo(parent.Start) <= 0)
		{
			parent.Left = node;
		}
		else
		{
			// A range placed on the right must start at or after the parent's end and end no later
			// than the next range's start.
			if (start.CompareTo(parent.End) < 0 || (next != null && end.CompareTo(next.Start) > 0))
			{
				throw new ArgumentException("Node intersection is not allowed.");
			}
			parent.Right = node;
		}
		count++;
	}

	/// <summary>
	/// Example: with ranges [0,5) and [10,15), key 7 gives the values of [0,5) and [10,15), and key
	/// 3 gives the value of [0,5) for both.
	/// </summary>
	public void GetNeighbours(TKey key, out TValue previous, out TValue next)
	{
		previous = default(TValue);
		next = default(TValue);
		if (count == 0)
		{
			return;
		}
		FindNode(key, out var previousNode, out var nextNode, out var _);
		if (previousNode != null)
		{
			previous = previousNode.Value;
		}
		if (nextNode != null)
		{
			next = nextNode.Value;
		}
	}

	private void FindNode(TKey key, out CollectionRangeTreeNode<TKey, TValue> previous, out CollectionRangeTreeNode<TKey, TValue> next, out CollectionRangeTreeNode<TKey, TValue> last)
	{
		previous = null;
		next = null;
		CollectionRangeTreeNode<TKey, TValue> node = root;
		while (true)
		{
			last = node;
			if (key.CompareTo(node.Start) >= 0 && key.CompareTo(node.End) < 0)
			{
				previous = (next = last);
				break;
			}
			if (key.CompareTo(node.Start) < 0)
			{
				next = node;
				if (node.Left == null)
				{
					break;
				}
				node = node.Left;
			}
			else
			{
				previous = node;
				if (node.Right == null)
				{
					break;
				}
				node = node.Right;
			}
		}
	}

	private CollectionRangeTreeNode<TKey, TValue> root;

	private int count;
}
