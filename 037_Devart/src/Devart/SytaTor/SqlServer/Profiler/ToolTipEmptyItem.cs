/*
 * A blank placeholder item whose text is a single space and whose measured text height is forced
 * to zero, so it adds width but no text height. It also exposes Bounds for width alignment in the
 * diagram.
 */
using DevExpress.Utils;
using DevExpress.Utils.ViewInfo;
using System.Drawing;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class ToolTipEmptyItem : ToolTipItem, IToolTipDiagramItem
	{
		public ToolTipEmptyItem()
		{
			base.Text = " ";
		}

		public Rectangle Bounds
		{
			get { return base.ViewInfo.Bounds; }
			set { base.ViewInfo.Bounds = value; base.ViewInfo.TextBounds = value; }
		}

		protected override BaseToolTipItem Clone()
		{
			return new ToolTipEmptyItem();
		}

		protected override BaseToolTipItemViewInfo CreateViewInfo()
		{
			return new ToolTipEmptyItemViewInfo(this);
		}
	}

	internal class ToolTipEmptyItemViewInfo : ToolTipItemViewInfo
	{
		public ToolTipEmptyItemViewInfo(ToolTipItem item) : base(item)
		{}

		protected override Size CalcTextSize()
		{
			Size sz = base.CalcTextSize();
			sz.Height = 0;
			return sz;
		}
	}
}
