/*
 * Carries the row, column and row index for one node operation, along with the tree control. The
 * tree is fixed at construction and read through GetTree.
 */
using System.Runtime.CompilerServices;

using Devart.SytaTor.ZalbeLia;
using opJVG4d4GWHHRBhgmGX;

namespace App.TreeModel
{
    internal class TreeNodeContext
    {
        private TreeViewControl tree;

        public TreeTableRow row;
        public TreeTableColumn column;
        public int rowIndex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TreeNodeContext(TreeViewControl tree)
        {
            this.tree = tree;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TreeViewControl GetTree()
        {
            return tree;
        }
    }
}
