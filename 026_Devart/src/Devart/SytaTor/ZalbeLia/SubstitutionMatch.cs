namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Specifies a mathcing substring.
	/// </summary>
	public struct SubstitutionMatch
	{
		/// <summary>
		/// A position of the substring.
		/// </summary>
		public int Position;

		/// <summary>
		/// A length of the substring.
		/// </summary>
		public int Length;
	}
}
