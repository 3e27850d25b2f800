/*
 * Records one table cell position: a point plus the row, the column and their indexes. All of
 * these are set once in the constructor and exposed through read-only properties, and
 * ResizeTableInfo builds on this class.
 */
using System.Drawing;
using oG1w;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	internal class TableCellInfo
	{
		private Point location;
		private readonly TreeTableRow row;
		private readonly Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.TreeTableColumn column;
		/// <summary>
		/// Indexes are stored as given, and no range check ties them to Row or Column.
		/// </summary>
		private readonly int rowIndex;
		private readonly int columnIndex;
		public TableCellInfo(Point location, TreeTableRow row, Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.TreeTableColumn column, int rowIndex, int columnIndex)
		{
			this.location = location;
			this.row = row;
			this.column = column;
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}

		public Point Location
		{
			get { return location; }
		}

		public TreeTableRow Row
		{
			get { return row; }
		}

		public Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.TreeTableColumn Column
		{
			get { return column; }
		}

		public int RowIndex
		{
			get { return rowIndex; }
		}

		public int ColumnIndex
		{
			get { return columnIndex; }
		}
	}
}
