/*
 * Cell painter that expands and collapses tree rows. The Right key expands a collapsed node, and
 * the Left key collapses an expanded one. A left mouse click toggles the node. Returning true
 * marks the input as handled, and any other input falls back to the base painter.
 */
using System.Windows.Forms;

using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using PeOXKZe91EiSbcgOM0;
using nXi93QcubBp6Z3S5326;
using y4sLqmcalHENWi6F8YU;
using gp;

namespace TreeInteraction
{
  internal abstract class ExpandCollapseBehavior : CellPainter
  {
    public override bool ProcessKey(Keys key, CellMeasureArgs args)
    {
      if (key == Keys.Right && !args.Node.IsExpanded)
      {
        args.GetTreeControl().Expand(args.Row, false);
        return true;
      }
      if (key == Keys.Left && args.Node.IsExpanded)
      {
        args.GetTreeControl().Collapse(args.Row);
        return true;
      }
      return base.ProcessKey(key, args);
    }

    public override bool ProcessMouseDown(TreeNodeMouseArgs args)
    {
      if (args.GetButton() == MouseButtons.Left)
      {
        if (args.Node.IsExpanded)
        {
          args.GetTreeControl().Collapse(args.Row);
        }
        else
        {
          args.GetTreeControl().Expand(args.Row, false);
        }
        return true;
      }
      return base.ProcessMouseDown(args);
    }

    public override bool CanEdit(TreeNodeMouseArgs args)
    {
      // Returns true so the tree hands mouse input to this painter.
      return true;
    }
  }
}
