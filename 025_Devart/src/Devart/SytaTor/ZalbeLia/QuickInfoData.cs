/*
 * Plain data for one quick-info popup: a caption, engine and description with image indexes,
 * followed by a table of Rows made of Cells. Cell values are fixed at construction; a new Row has
 * type Default and both image indexes set to -1.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System.Collections.Generic;

	public class QuickInfoData
	{
		public string Caption;

		public string Engine;

		public string Description;

		public int ImageIndex;

		public int OverlayIndex;

		public List<Row> DataTable;
	}

	public class Cell
	{
		private string text;
		private int imageIndex;
		private System.Drawing.Color foreColor;

		/// <summary>
		/// Uses Color.Empty as the fore color when none is given.
		/// </summary>
		public Cell(string text, int imageIndex)
			: this(text, imageIndex, System.Drawing.Color.Empty)
		{
			
		}

		public Cell(string text, int imageIndex, System.Drawing.Color foreColor)
		{
			this.text = text;
		    this.imageIndex = imageIndex;
		    this.foreColor = foreColor;
		}

		public string Text
		{
			get { return this.text; }
		}

		public int ImageIndex
		{
			get { return this.imageIndex; }
		}

		public System.Drawing.Color ForeColor
		{
			get { return foreColor; }
		}
	}

	public class Row
	{
		public RowType RowType { get; set; }
		
		public List<Cell> Cells;

	    public int ImageIndex { get; set; }

	    public int OverlayIndex { get; set; }

	    public Row()
		{
			this.RowType = RowType.Default;
            ImageIndex = -1;
            OverlayIndex = -1;
		}
	}
}
