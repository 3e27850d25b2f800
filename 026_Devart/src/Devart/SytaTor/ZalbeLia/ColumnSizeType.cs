namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Enumerates column size types.
	/// </summary>
	/// <seealso cref="SpecialColumnConstants"/>
	public enum ColumnSizeType
	{
		/// <summary>
		/// Column width is fixed.
		/// </summary>
		Absolute = 0,

		/// <summary>
		/// Column width is calculated automatically.
		/// </summary>
		Auto = 1,

		/// <summary>
		/// Column width is calculated automatically as a fill fraction from the remaining space in grid.
		/// </summary>
		Sparse = 2
	}
}
