/*
 * Event data for a double click in a tree table. It carries the click point, the row and column
 * that were hit, and their indexes, each set once in the constructor and exposed read-only.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	internal class TreeTableDoubleClickArgs : EventArgs
	{
		private Point position;
		private TreeTableRow row;
		private TreeTableColumn column;
		private int rowIndex;
		private int columnIndex;

		public TreeTableDoubleClickArgs(Point position, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex)
		{
			this.position = position;
			this.row = row;
			this.column = column;
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}

		public Point Position
		{
			get
			{
				return this.position;
			}
		}

		public TreeTableRow Row
		{
			get
			{
				return this.row;
			}
		}

		public TreeTableColumn Column
		{
			get
			{
				return this.column;
			}
		}

		/// <summary>
		/// Private, so the row index can be read only inside this class.
		/// </summary>
		private int InternalRowIndex
		{
			get
			{
				return this.rowIndex;
			}
		}

		public int ColumnIndex
		{
			get
			{
				return this.columnIndex;
			}
		}
	}
}
