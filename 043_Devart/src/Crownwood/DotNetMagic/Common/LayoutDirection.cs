using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Layout direction of child controls.
	/// </summary>
	public enum LayoutDirection
	{
		/// <summary>
		/// Child controls are layed out vertically.
		/// </summary>
		Vertical = 0, 
		/// <summary>
		/// Child controls are layed out horizontally.
		/// </summary>
		Horizontal = 1 
	};
}
