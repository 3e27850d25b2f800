using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// Specifies the direction of Gradient colors
	/// </summary>
	public enum GradientDirection
	{
		/// <summary>
		/// No Gradient
		/// </summary>
		None = -1,	
		/// <summary>
		/// Colors shift from left to right horizontally
		/// </summary>
		LeftToRight = 0,
		/// <summary>
		/// Colors shift Top Left to Bottom right diagonly
		/// </summary>
		TopLeftToBottomRight = 45,  
		/// <summary>
		/// Colors shift Top to Bottom vertically
		/// </summary>
		TopToBottom = 90,	
		/// <summary>
		/// Colors shift Top Right to Bottom left diagonly
		/// </summary>
		TopRightToBottomLeft = 135, 
		/// <summary>
		/// Colors shift right to left horizontally
		/// </summary>
		RightToLeft = 180,
		/// <summary>
		/// Colors shift Bottom Right to Top Left diagonly
		/// </summary>
		BottomRightToTopLeft = 225,
		/// <summary>
		/// Colors shift Bottom to Top vertically
		/// </summary>
		BottomToTop = 270,	
		/// <summary>
		/// Colors shift Bottom Left to Top Right diagonly
		/// </summary>
		BottomLeftToTopRight = 315	
	};
}
