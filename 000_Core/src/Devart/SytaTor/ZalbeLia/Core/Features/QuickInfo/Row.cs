using System.Collections.Generic;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
	/// <summary>
	/// One row of a quick info table: its kind, its image and overlay (null for none), and its cells.
	/// </summary>
	public class Row
	{
		public List<Cell> Cells = new List<Cell>();

		public RowType RowType { get; set; }

		public ImageResource Image { get; set; }

		public ImageResource Overlay { get; set; }
	}
}
