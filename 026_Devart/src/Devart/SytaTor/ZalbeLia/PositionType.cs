namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Determines context menu positioning.
	/// </summary>
	public enum PositionType
	{
		/// <summary>
		/// Indicates that menu follows cursor position ("floating").
		/// </summary>
		TextRelative = 0,

		/// <summary>
		/// Indicates that menu position is independent from cursor position.
		/// </summary>
		ScreenRelative = 1
	}
}
