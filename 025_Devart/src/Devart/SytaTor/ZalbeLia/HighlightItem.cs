/*
 * HighlightItem holds a group id, a location and a sequence of tokens. HighlightItemNode builds a
 * tree keyed by token: each node keeps its children sorted by token and links back to its parent,
 * and a node can carry an item.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
	public class HighlightItem
	{
		public HighlightItem(int groupId, ItemLocation location, params int[] tokens)
		{
			GroupId = groupId;
			Location = location;
			Tokens = tokens;
		}

		public int GroupId { get; private set; }

		public ItemLocation Location { get; private set; }

		public int[] Tokens { get; private set; }
	}

	class HighlightItemNode
	{
		SortedList<int, HighlightItemNode> children;

		public HighlightItemNode(int token)
		{
			Token = token;
		}

		public int Token { get; private set; }

		public HighlightItem Item { get; internal set; }

		public HighlightItemNode Parent { get; internal set; }

		/// <summary>
		/// Null rather than empty when no child was ever added.
		/// </summary>
		public IEnumerable<HighlightItemNode> Children
		{
			get
			{
				if (children == null)
					return null;
				return children.Values;
			}
		}

		public HighlightItemNode FindNode(int token)
		{
			HighlightItemNode child;
			if (children == null || !children.TryGetValue(token, out child))
				return null;
			return child;
		}

		public void AddNode(HighlightItemNode child)
		{
			// SortedList.Add throws ArgumentException if a child with the same token already
			// exists, so each token appears at most once under one parent.
			child.Parent = this;
			if (children == null)
				children = new SortedList<int, HighlightItemNode>();
			children.Add(child.Token, child);
		}
	}
}
