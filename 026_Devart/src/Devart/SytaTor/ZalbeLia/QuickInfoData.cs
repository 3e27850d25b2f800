/*
 * Contents of one tooltip: caption, engine and description text, image and overlay indexes, and
 * table rows.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;

namespace Devart.SytaTor.ZalbeLia
{
	public class QuickInfoData
	{
		public string Caption;
		public string Engine;
		public string Description;
		public int ImageIndex;
		public int OverlayIndex;
		public List<Row> DataTable;
	}
}
