using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Indicates the position of text or image relative to a control.
	/// </summary>
	public enum TextEdge
	{
		/// <summary>
		/// Position at the top edge
		/// </summary>
		Top = 0,
		/// <summary>
		/// Position at the left edge
		/// </summary>
		Left = 1,
		/// <summary>
		/// Position at the bottom edge
		/// </summary>
		Bottom = 2,
		/// <summary>
		/// Position at the right edge
		/// </summary>
		Right = 3
	}
}
