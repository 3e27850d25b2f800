using System.Drawing;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
	/// <summary>
	/// Represents the item a hint for which can be shown.
	/// </summary>
	public interface IToolTipDiagramItem
	{
		/// <summary>
		/// Area of the item used for hover hit testing.
		/// </summary>
		Rectangle Bounds { get; set; }
	}
}
