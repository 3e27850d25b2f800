/*
 * Extends the cell record from TableCellInfo with the column's CurrentWidth, captured once when
 * the object is built, so later width changes do not alter it.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using oG1w;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
	internal class ResizeTableInfo : TableCellInfo
	{
		public ResizeTableInfo(Point point, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex) : base(point, row, column, rowIndex, columnIndex)
		{
			WidthBeforeResize = column.CurrentWidth;
		}
		public int WidthBeforeResize { get; }
	}
}
