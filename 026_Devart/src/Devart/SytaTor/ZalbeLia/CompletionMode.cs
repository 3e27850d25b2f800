namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Specifies possible completion control modes.
	/// </summary>
	public enum CompletionMode
	{
		/// <summary>
		/// Represents default completion mode.
		/// </summary>
		Default,

		/// <summary>
		/// Default mode for Snippet code editing.
		/// </summary>
		SnippetEditing,

		/// <summary>
		/// Renaming mode.
		/// </summary>
		Renaming,
	}
}
