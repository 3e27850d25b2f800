using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Indicates the style of drag feedback used when moving a floating window.
	/// </summary>
	public enum DragFeedbackStyle
	{
		/// <summary>
		/// Use an outline drawn around the floating window
		/// </summary>
		Outline,
		/// <summary>
		/// Render a solid block of colour over the floating window
		/// </summary>
		Solid,
		/// <summary>
		/// Draw highlight shapes at target areas
		/// </summary>
		Diamonds,
		/// <summary>
		/// Draw highlight shapes at target areas
		/// </summary>
		Squares
	}
}
