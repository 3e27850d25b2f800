/*
 * Node of a tree of highlight items keyed by integers. Each node has a key, an optional
 * HighlightItem, a parent link and children kept in a SortedList by key. AddChild links the child
 * back to this node, FindChild looks a child up by key, and GetChildren enumerates children in
 * ascending key order.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

namespace HighlightTree
{
    internal class HighlightTreeNode
    {
        private int key;
        private HighlightItem highlight;
        private HighlightTreeNode parent;
        private SortedList<int, HighlightTreeNode> children;

        public HighlightTreeNode(int tag)
        {
            SetKey(tag);
        }

        public int GetKey()
        {
            return key;
        }

        private void SetKey(int value)
        {
            key = value;
        }

        public HighlightItem GetHighlight()
        {
            return highlight;
        }

        internal void SetHighlight(HighlightItem value)
        {
            highlight = value;
        }

        public HighlightTreeNode GetParent()
        {
            return parent;
        }

        internal void SetParent(HighlightTreeNode value)
        {
            parent = value;
        }

        public IEnumerable<HighlightTreeNode> GetChildren()
        {
            // Returns null, not an empty sequence, for a node that never had a child added, so
            // callers must check for null before iterating.
            return children == null ? null : children.Values;
        }

        public HighlightTreeNode FindChild(int index)
        {
            HighlightTreeNode item;
            return children == null || !children.TryGetValue(index, out item) ? null : item;
        }

        public void AddChild(HighlightTreeNode bucket)
        {
            bucket.SetParent(this);
            if (children == null)
                children = new SortedList<int, HighlightTreeNode>();
            // SortedList.Add throws ArgumentException on a duplicate key. By then SetParent has
            // already pointed the rejected child at this node.
            children.Add(bucket.GetKey(), bucket);
        }
    }
}
