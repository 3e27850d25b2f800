/*
 * A tooltip container that sizes itself from a given size, or from its own computed view size, and
 * then widens every item to the width of the widest one so the rows line up. Its default maximum
 * width is 400.
 */
using System.Drawing;
using DevExpress.Utils;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class SuperToolTipDiagram : SuperToolTip
	{
		protected override int DefaultMaxWidth
		{
			get { return 400; }
		}

		protected override void AdjustSize(Size customSize)
		{
			Rectangle rect = base.Bounds;
			base.SetBounds(new Rectangle(rect.Location, customSize != Size.Empty ? customSize : base.ViewInfo.CalcSize()));
			
			base.ViewInfo.CalcViewInfo();
			int iMaxWidth = 0;
			// Each item must implement IToolTipDiagramItem, or the cast in this foreach throws.
			foreach (IToolTipDiagramItem item in Items)
			{
                rect = item.Bounds;
				if (rect.Width > iMaxWidth)
				{
				    rect = item.Bounds;
					iMaxWidth = rect.Width;
				}
			}

			foreach (IToolTipDiagramItem item in Items)
			{
				item.Bounds = new Rectangle(item.Bounds.X, item.Bounds.Y, iMaxWidth, item.Bounds.Height);
			}
		}

		public override object Clone()
		{
			SuperToolTipDiagram retval = new SuperToolTipDiagram();
			retval.Assign(this);
			return retval;
		}
	}
}
