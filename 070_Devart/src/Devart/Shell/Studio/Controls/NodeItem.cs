/*
 * Holds one node of a tree used by studio controls. Each node has a display name, a description, a
 * position, a NodeItemType and its own child list. Typed nodes get a category, type and
 * interaction types. The second constructor builds an untyped node whose type is
 * NodeItemType.Empty. All values are fixed at construction. The child list is created once and
 * never replaced, so children are added through Children.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Devart.Shell.Studio.Controls
{
    /// <summary>
    /// The debugger shows a node by its display name.
    /// </summary>
    [DebuggerDisplay("{DisplayName}")]
    sealed class NodeItem
    {
        NodeItemType itemType_;
        private string displayName_;
        private string description_;
        private int position_;
        private readonly List<NodeItem> children_;

        public NodeItem(
            string type,
            string category,
            string[] interactionTypes,
            string displayName,
            string description,
            int position
            )
        {
            this.ItemType = new NodeItemType(category, type, interactionTypes);
            this.DisplayName = displayName;
            this.Description = description;
            this.Position = position;
            this.children_ = new List<NodeItem>();
        }

        /// <summary>
        /// Builds an untyped node; NodeItemType.IsEmpty returns true for its ItemType because
        /// Category is null.
        /// </summary>
        public NodeItem(string displayName, string description, int position)
        {
            this.ItemType = NodeItemType.Empty;
            this.DisplayName = displayName;
            this.Description = description;
            this.Position = position;
            this.children_ = new List<NodeItem>();
        }

        public NodeItemType ItemType
        {
            get { return this.itemType_; }
            private set { this.itemType_ = value; }
        }

        public string DisplayName
        {
            get { return this.displayName_; }
            private set { this.displayName_ = value; }
        }

        public string Description
        {
            get { return this.description_; }
            private set { this.description_ = value; }
        }

        public int Position
        {
            get { return this.position_; }
            private set { this.position_ = value; }
        }

        /// <summary>
        /// Returns the node's own list rather than a copy, so callers add and remove children
        /// directly.
        /// </summary>
        public List<NodeItem> Children
        {
            get { return this.children_; }
        }
    }
}
