/*
 * One row of a quick-info table with a row type, image and overlay indexes and its cells. New rows
 * start as RowType.Default with both indexes -1, and Cells stays null until assigned.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
	public class Row
	{
		private RowType rowType;

		private int imageIndex;

		private int overlayIndex;

		public List<Cell> Cells;

		public Row()
		{
			RowType = RowType.Default;
			ImageIndex = -1;
			OverlayIndex = -1;
		}

		public RowType RowType
		{
			get { return rowType; }
			set { rowType = value; }
		}

		public int ImageIndex
		{
			get { return imageIndex; }
			set { imageIndex = value; }
		}

		public int OverlayIndex
		{
			get { return overlayIndex; }
			set { overlayIndex = value; }
		}

	}
}
