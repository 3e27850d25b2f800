using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// Specifies the border of My Groups
	/// </summary>
	public enum GroupBorderStyle
	{
		/// <summary>
		/// No Border
		/// </summary>
		None,
		/// <summary>
		/// Draw border on all edges
		/// </summary>
		AllEdges,
		/// <summary>
		/// Draw borders on left and right edges
		/// </summary>
		VerticalEdges,
		/// <summary>
		/// Draw border on bottom edge
		/// </summary>
		BottomEdge
	};
}
