/*
 * Keeps a column's width from the start of a drag so a resize can measure against it.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia {
	internal class ResizeTableInfo : TreeTableDragInfo {
		int widthBeforeResize;

		internal ResizeTableInfo(Point point, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex)
			: base(point, row, column, rowIndex, columnIndex) {
			// Column must be non-null here.
			widthBeforeResize = column.ActualWidth;
		}

		public int WidthBeforeResize {
			get { return widthBeforeResize; }
		}
	}
}
