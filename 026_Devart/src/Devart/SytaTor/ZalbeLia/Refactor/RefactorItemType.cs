namespace Devart.SytaTor.ZalbeLia.Refactor
{
	/// <summary>
	/// Represents a type of a refactor object.
	/// </summary>
	public enum RefactorItemType
	{
		/// <summary>
		/// Represents a Declaration.
		/// </summary>
		Declaration,

		/// <summary>
		/// Represents a Reference.
		/// </summary>
		Reference,

		/// <summary>
		/// Represents a Comment.
		/// </summary>
		Comment,

		/// <summary>
		/// Represents a String constant.
		/// </summary>
		String
	}
}
