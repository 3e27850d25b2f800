namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Provides options for <see cref="ILexicalParser"/>.
	/// </summary>
	public interface ILexicalParserOptions
	{
		/// <summary>
		/// Determines whether lexical parser ignores case during compare.
		/// </summary>
		bool IgnoreCase { get; set; }
    }
}
