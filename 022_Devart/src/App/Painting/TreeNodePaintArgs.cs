/*
 * Extends the per-node tree context with what a paint call needs: the Graphics to draw on, the
 * cell bounds, and the selection and active flags.
 */
using System.Drawing;
using System.Runtime.CompilerServices;

using App.TreeModel;
using opJVG4d4GWHHRBhgmGX;

namespace App.Painting
{
    internal class TreeNodePaintArgs : TreeNodeContext
    {
        public Graphics graphics;
        public Rectangle bounds;
        public bool isSelected;
        public bool isActive;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TreeNodePaintArgs(TreeViewControl tree) : base(tree)
        {
        }
    }
}
