using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Indicates the current state of an item.
	/// </summary>
	public enum ItemState
	{
		/// <summary>
		/// Item is in its normal state
		/// </summary>
		Normal = 0,
		/// <summary>
		/// Mouse is over the item
		/// </summary>
		HotTrack = 1,
		/// <summary>
		/// Item has been pressed
		/// </summary>
		Pressed = 2,
		/// <summary>
		/// Item is open
		/// </summary>
		Open = 3
	}
}
