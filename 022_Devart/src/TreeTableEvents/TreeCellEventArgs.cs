/*
 * Carries the details of a tree-table cell event: a point, a row, a column, a page index and a
 * column index, all set once by the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.SytaTor.ZalbeLia;

namespace TreeTableEvents
{
	internal class TreeCellEventArgs : System.EventArgs
	{
		private Point p;
		private TreeTableRow row;
		private TreeTableColumn column;
		private int pageindex;
		private int columnIndex;

		public TreeCellEventArgs(Point p, TreeTableRow row, TreeTableColumn column, int pageindex, int columnIndex)
		{
			this.p = p;
			this.row = row;
			this.column = column;
			this.pageindex = pageindex;
			this.columnIndex = columnIndex;
		}

		public Point GetLocation()
		{
			return this.p;
		}

		public TreeTableRow GetRow()
		{
			return this.row;
		}

		/// <summary>
		/// The column is read through a property, while the location, row and column index are read
		/// through getter methods.
		/// </summary>
		public TreeTableColumn Column
		{
			get { return this.column; }
		}

		public int GetColumnIndex()
		{
			return this.columnIndex;
		}
	}
}
