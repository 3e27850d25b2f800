/*
 * Event data for editing a tree node's label. It carries the node, fixed at construction, and a
 * label that handlers can read or replace. It also has a CancelEdit flag that starts false and
 * that handlers can set.
 */
using System;
using System.Windows.Forms;

using EnvDTE;

namespace Devart.SytaTor
{
    public class NodeLabelEditEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves Label null when no text is supplied.
        /// </summary>
        public NodeLabelEditEventArgs(TreeNode node)
        {
            this.cancelEdit = false;
            this.node = node;
            this.label = null;
        }

        public NodeLabelEditEventArgs(TreeNode node, string label)
        {
            this.cancelEdit = false;
            this.node = node;
            this.label = label;
        }

        public bool CancelEdit
        {
            get { return this.cancelEdit; }
            set { this.cancelEdit = value; }
        }

        public string Label
        {
            get { return this.label; }
            set { this.label = value; }
        }

        public TreeNode Node
        {
            get { return this.node; }
        }

        private bool cancelEdit;

        private string label;

        private readonly TreeNode node;
    }
}
