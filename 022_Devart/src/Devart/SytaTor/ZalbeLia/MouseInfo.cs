/*
 * Holds snapshots of where the pointer is over a tree table: the point, the row and column under
 * it, and their indexes. Both types copy these five values once in the constructor and expose them
 * read-only, without checking that the indexes match the row and column objects.
 */
using System;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia {
	/// <summary>
	/// Derives from EventArgs so a hit-test result can be passed as event data.
	/// </summary>
	internal class MouseInfo : EventArgs {
		private Point point;
		private TreeTableRow row;
		private TreeTableColumn column;
		private int rowIndex;
		private int columnIndex;

		internal MouseInfo(Point point, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex) {
			this.point = point;
			this.row = row;
			this.column = column;
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}

		internal Point Point {
			get { return point; }
		}

		internal TreeTableRow Row {
			get { return row; }
		}

		internal TreeTableColumn Column {
			get { return column; }
		}

		internal int ColumnIndex {
			get { return columnIndex; }
		}

		internal int RowIndex {
			get { return rowIndex; }
		}
	}

	/// <summary>
	/// Carries the same data without EventArgs and serves as the base for drag state such as
	/// ResizeTableInfo.
	/// </summary>
	internal class TreeTableDragInfo {
		private Point point;
		private TreeTableRow row;
		private TreeTableColumn column;
		private int rowIndex;
		private int columnIndex;

		internal TreeTableDragInfo(Point point, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex) {
			this.point = point;
			this.row = row;
			this.column = column;
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}

		internal Point Point {
			get { return point; }
		}

		internal TreeTableRow Row {
			get { return row; }
		}

		internal TreeTableColumn Column {
			get { return column; }
		}

		internal int ColumnIndex {
			get { return columnIndex; }
		}

		internal int RowIndex {
			get { return rowIndex; }
		}
	}
}
