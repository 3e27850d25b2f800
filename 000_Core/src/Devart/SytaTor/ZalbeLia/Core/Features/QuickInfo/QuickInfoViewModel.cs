using System.Collections.Generic;
using System.Drawing;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
	/// <summary>
	/// What a quick info tooltip shows: caption, engine, description, a table of rows, and where
	/// it is displayed.
	/// </summary>
	public class QuickInfoViewModel
	{
		/// <summary>
		/// The shared model shown when the search could not complete its information.
		/// </summary>
		public static readonly QuickInfoViewModel Incomplete = new QuickInfoViewModel { IsIncomplete = true };

		public ImageResource Image { get; set; }

		public ImageResource Overlay { get; set; }

		public string Caption { get; set; }

		public string Engine { get; set; }

		public string Description { get; set; }

		public string HtmlDescription { get; set; }

		public List<Row> DataTable { get; set; }

		public bool IsComposite { get; set; }

		public long RowCount { get; set; } = -1L;

		public bool IsIncomplete { get; private set; }

		public Point DispayStart { get; set; }

		/// <summary>The text the tooltip tells of; the pointer leaving it hides the tooltip.</summary>
		public Devart.Shell.TextSpan Span { get; set; }

		/// <summary>Shows the loading animation in the caption even when no update is required.</summary>
		public bool ForceLoading { get; set; }

		/// <summary>How to build the model again when it was made from incomplete results (null when complete).</summary>
		public QuickInfoUpdateInfo UpdateInfo { get; set; }

		public bool IsEmpty
		{
			get { return !IsIncomplete && string.IsNullOrEmpty(Caption) && string.IsNullOrEmpty(Description) && (DataTable == null || DataTable.Count == 0); }
		}
	}
}
