/*
 * Int-keyed tree node holding highlight items, with children kept in a SortedList ordered by key
 * and created on the first AddChild. Until then GetChildren and FindChild return null, so callers
 * must check for null rather than expect an empty sequence.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

namespace FoDi
{
	internal class HighlightNode
	{
		private SortedList<int, HighlightNode> children;
		public int GetKey() => key;

		private void SetKey(int value) => key = value;

        private int
            key;

        public List<HighlightItem> GetItems() => items;

        private readonly List<HighlightItem> items = new List<HighlightItem>();

		public HighlightNode(int key) => SetKey(key);

        public HighlightNode GetParent() => parent;
        internal void SetParent(HighlightNode value) => parent = value;

        private HighlightNode parent;

        public IEnumerable<HighlightNode> GetChildren()
        {
            if (children == null)
            {
                return null;
            }
            return this.children.Values;
        }

        public HighlightNode FindChild(int childKey)
        {
            if (children == null)
            {
                return null;
            }
            HighlightNode child;
            bool flag = !this.children.TryGetValue(childKey, out child);
            HighlightNode result;
            if (flag)
            {
                result = null;
            }
            else
            {
                result = child;
            }
            return result;
        }

        /// <summary>
        /// Makes this node the child's parent; SortedList.Add throws ArgumentException when a child
        /// with the same key already exists.
        /// </summary>
        public void AddChild(HighlightNode child)
        {
            child.SetParent(this);
            if (children == null)
            {
                this.children = new SortedList<int, HighlightNode>();
            }
            this.children.Add(child.GetKey(), child);
        }
	}
}
