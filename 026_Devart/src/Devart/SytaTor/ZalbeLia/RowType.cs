namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Enumerates possible grid row types.
	/// </summary>
	public enum RowType
	{
		/// <summary>
		/// Denotes default row.
		/// </summary>
		Default = 0,

		/// <summary>
		/// Denotes separator.
		/// </summary>
		Separator = 1
	}
}
