using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Indicates the edge of a control that should not be drawn.
	/// </summary>
	public enum OmitEdge
	{
		/// <summary>
		/// Do not draw the top edge
		/// </summary>
		Top = 0,
		/// <summary>
		/// Do not draw the left edge
		/// </summary>
		Left = 1,
		/// <summary>
		/// Do not draw the bottom edge
		/// </summary>
		Bottom = 2,
		/// <summary>
		/// Do not draw the right edge
		/// </summary>
		Right = 3,
		/// <summary>
		/// Do not draw any edges
		/// </summary>
		None = 4
	}
}
