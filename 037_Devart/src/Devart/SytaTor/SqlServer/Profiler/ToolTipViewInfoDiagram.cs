/*
 * Tooltip view info that, after the standard placement, moves the tooltip sideways off the cursor
 * when it would cover it. It goes to the left of the cursor when there is room, or else just to
 * the right.
 */
using DevExpress.Utils.ViewInfo;
using DevExpress.Utils;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class ToolTipViewInfoDiagram : ToolTipViewInfoSuperTip
	{
		public ToolTipViewInfoDiagram(SuperToolTip superTip) : base(superTip)
		{
		}

		protected override void CalcBounds(Size contentSize, Point cursorPosition, Rectangle objectBounds)
		{
			base.CalcBounds(contentSize, cursorPosition, objectBounds);

			RectangleF rect = new Rectangle(this.Bounds.Location, this.Bounds.Size);
			if (rect.Contains(cursorPosition))
			{
				// Example: a cursor at x 500 with a width of 300 gives x 199; a cursor at x 200
				// gives x 201.
				int x = (cursorPosition.X > this.Bounds.Width) ? cursorPosition.X - this.Bounds.Width - 1 : cursorPosition.X + 1;

				this.Bounds = new Rectangle(new Point(x, this.Bounds.Y), this.Bounds.Size);
			}
		}
	}
}
