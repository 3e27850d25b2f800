namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents the quotation conditions of the identifier handling.
	/// </summary>
	public enum QuoteCondition
	{
		/// <summary>
		/// Only required quotes will be automatically inserted.
		/// </summary>
		WhenRequired = 0,

		/// <summary>
		/// Always place quotes around.
		/// </summary>
		Allways = 1,

		/// <summary>
		/// Automatically quote only keywords.
		/// </summary>
		WhenConcursWithKeyword = 2
	}
}
