/*
 * Base for cells that expand and collapse their row. Right expands a collapsed row, Left collapses
 * an expanded one, a left click toggles, and a double click is consumed.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using MouseEvents;
using Renderers;
using TreeRendering;

namespace TreeTable.ExpandableCells
{
	internal abstract class ExpandableCellBase : CellRendererBase
	{
		public override bool HandleKey(Keys key, RenderContext args)
		{
			// Right on a row that is already expanded, or Left on a collapsed one, falls through
			// to the base handler.
			if (key == Keys.Right && !args.Row.IsExpanded)
			{
				args.GetTreeView().ExpandRow(args.Index, false);
				return true;
			}
			else if (key == Keys.Left && args.Row.IsExpanded)
			{
				args.GetTreeView().CollapseRow(args.Index);
				return true;
			}
			return base.HandleKey(key, args);
		}

		public override bool OnMouseClick(MouseArgs args)
		{
			if (args.GetButtons() == MouseButtons.Left)
			{
				// If the row is expanded, collapse it
				if (args.Row.IsExpanded)
				{
					args.GetTreeView().CollapseRow(args.Index);
				}
				// If the row is collapsed, expand it
				else
				{
					args.GetTreeView().ExpandRow(args.Index, false);
				}
				return true;
			}

			return base.OnMouseClick(args);
		}

		public override bool OnMouseDoubleClick(MouseArgs args)
		{
			return true;
		}
	}
}
