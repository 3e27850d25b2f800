namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Specifies possible grid freeze modes.
	/// </summary>
	public enum FreezeMode
	{
		/// <summary>
		/// Disables freezing of any grid view.
		/// </summary>
		None = 0,

		/// <summary>
		/// Enables freezing of grid view columns.
		/// </summary>
		FreezeX = 1,

		/// <summary>
		/// Enables freezing of grid view rows.
		/// </summary>
		FreezeY = 2,

		/// <summary>
		/// Enables freezing of views of any grid type.
		/// </summary>
		FreezeAll = 3
	}
}
