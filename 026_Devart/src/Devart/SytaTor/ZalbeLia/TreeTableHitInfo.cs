/*
 * Records what a point in a tree table hit: the point itself, the row and column objects, and
 * their indexes, all fixed at construction.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System.Drawing;

	internal class TreeTableHitInfo
	{
		private Point hitPoint;
		private TreeTableRow row;
		private TreeTableColumn column;
		private int rowIndex;
		private int columnIndex;

		public TreeTableHitInfo(Point point, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex)
		{
			this.hitPoint = point;
			this.row = row;
			this.column = column;
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}

		public Point HitPoint
		{
			get
			{
				return this.hitPoint;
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
		/// Returns the stored row index unchanged. The constructor does not range-check it or the
		/// column index.
		/// </summary>
		public int InternalRowIndex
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
