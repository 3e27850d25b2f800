namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Enumerates width value zones for column.
	/// </summary>
	public enum WidthValueType
	{
		/// <summary>
		/// Width value type is Pixel.
		/// </summary>
		Pixel = 0,

		/// <summary>
		/// Width value type is Percent.
		/// </summary>
		Percent = 1
	}
}
