/*
 * Carries the point, row, column and both indexes for a tree-table cell event, all fixed at
 * construction.
 */
using System;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
namespace TreeTableEvents
{
	/// <summary>
	/// Values are read through accessor methods rather than properties, except Column.
	/// </summary>
	internal class TreeTableCellEventArgs : EventArgs
	{
		private Point location;
		private TreeTableRow row;
		private TreeTableColumn column;
		private int rowIndex;
		private int columnIndex;
		public TreeTableCellEventArgs(Point location, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex)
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
		public int ColumnIndex()
		{
			return columnIndex;
		}
	}
}
