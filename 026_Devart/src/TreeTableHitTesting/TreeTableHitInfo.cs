/*
 * Records where a point fell in a tree table: the point, row, column and both indexes, fixed at
 * construction.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
namespace TreeTableHitTesting
{
	/// <summary>
	/// ResizeTableInfo extends this with a value captured from the column.
	/// </summary>
	internal class TreeTableHitInfo
	{
		private Point location;
		private TreeTableRow row;
		private TreeTableColumn column;
		private int rowIndex;
		private int columnIndex;
		public TreeTableHitInfo(Point location, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex)
		{
			this.location = location;
			this.row = row;
			this.column = column;
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}
		public Point Location()
		{
			return location;
		}
		public TreeTableRow Row()
		{
			return row;
		}
		public TreeTableColumn Column
		{
			get { return column; }
		}
		public int RowIndex()
		{
			return rowIndex;
		}
		public int ColumnIndex()
		{
			return columnIndex;
		}
	}
}
