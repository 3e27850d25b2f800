/*
 * Base node behaviour for expandable tree rows. The Right key expands a collapsed row and Left
 * collapses an expanded one. A left mouse click toggles the row either way. Any other key or
 * button goes to the base handler.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using App.TreeModel;
using XKwF8ldfxe3ZQLZv4eg;
using zaHJB6pXhqUEtaW8JZ;

namespace App.TreeInput
{
    internal abstract class ExpandableTreeBehavior : TreeNodeBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool HandleKey(Keys key, TreeNodeContext context)
        {
            if (((key == Keys.Right) && (!context.row.IsExpanded)))
            {
                context.GetTree().ExpandRow(context.rowIndex, false);
                // Returning true reports the key as handled. A Right press on a row that is
                // already expanded falls through to the base handler.
                return true;
            }
            if (((key == Keys.Left) && (context.row.IsExpanded)))
            {
                context.GetTree().CollapseRow(context.rowIndex);
                return true;
            }
            return base.HandleKey(key, context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool HandleMouseDown(TreeMouseArgs args)
        {
            if (args.GetButton() == MouseButtons.Left)
            {
                if (args.row.IsExpanded)
                {
                    args.GetTree().CollapseRow(args.rowIndex);
                    return true;
                }
                args.GetTree().ExpandRow(args.rowIndex, false);
                return true;
            }
            return base.HandleMouseDown(args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanActivate(TreeMouseArgs args)
        {
            // Rows using this behaviour can always be activated by the mouse, whatever the
            // arguments.
            return true;
        }
    }
}
