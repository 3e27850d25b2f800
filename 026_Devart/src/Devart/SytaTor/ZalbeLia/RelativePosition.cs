namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Specifies current pointer position.
	/// </summary>
	public enum RelativePosition
	{
		/// <summary>
		/// The position is earlier than the scanned one.
		/// </summary>
		BeforeToken = 0,
		
		/// <summary>
		/// The position is at the token starting.
		/// </summary>
		OnTokenStart = 1,

		/// <summary>
		/// The position is within the token.
		/// </summary>
		OnToken = 2,

		/// <summary>
		/// The position is at the token ending.
		/// </summary>
		OnTokenEnd = 3,

		/// <summary>
		/// The position is after the token.
		/// </summary>
		AfterToken = 4
	}
}
