namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Enumerates possible selection kinds in grid.
	/// </summary>
	public enum SelectionKind
	{
		/// <summary>
		/// Gradient mode.
		/// </summary>
		Gradient = 0,

		/// <summary>
		/// Solid mode.
		/// </summary>
		Solid = 1
	}
}
