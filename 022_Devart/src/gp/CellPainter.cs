/*
 * Abstract base for cell painters: subclasses measure and draw cells and may override the default
 * key and mouse actions defined here.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia;

namespace gp
{
	internal abstract class CellPainter
	{
		public abstract int GetWidth(Graphics graphics, CellArgs args);

		public abstract void Paint(CellPaintArgs args);

		protected Point GetCenteredLocation(Rectangle bounds, int width, int height)
		{
			// Odd leftover pixels go to the right and bottom: bounds 20 wide with width 13 gives
			// an offset of (20-13+1)/2 = 4.
			int num = (bounds.Width - width + 1) / 2;
			int num2 = (bounds.Height - height + 1) / 2;
			return new Point(bounds.X + num, bounds.Y + num2);
		}

		public virtual TreeCellAction GetKeyAction(Keys keyData, CellArgs args)
		{
			// GoDown is the fallback when the row has no Item or its Item returns no action.
			return args.GetRow().Item?.GetAction((int)keyData) ?? TreeCellAction.GoDown;
		}

		public virtual TreeCellAction GetMouseAction(ja2 args)
		{
			return TreeCellAction.GoDown;
		}

		public virtual bool HandlesMouse(ja2 args)
		{
			return false;
		}
	}
}
