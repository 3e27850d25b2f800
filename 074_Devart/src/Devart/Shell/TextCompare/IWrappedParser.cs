using System;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Seeks the text for lexical compare.
	/// </summary>
	public interface IWrappedParser : IDisposable
	{
		/// <summary>
		/// Returns current Token type.
		/// </summary>
		/// <value>The type of the token.</value>
		LexemType TokenType { get; }
		/// <summary>
		/// Returns current Token text.
		/// </summary>
		/// <value>The token.</value>
		string Token { get; }
		/// <summary>
		/// Returns current line.
		/// </summary>
		/// <value>The line.</value>
		int Line { get; }
		/// <summary>
		/// Determines whether lexeme is a compound token.
		/// </summary>
		/// <value><c>true</c> if is compound token; otherwise, <c>false</c>.</value>
		bool IsCompoundToken { get;}

		/// <summary>
		/// Gets or sets compare and parse options.
		/// </summary>
		/// <value>The options.</value>
		ILexicalParserOptions Options { get; set; }

		/// <summary>
		/// Move to next lexeme.
		/// </summary>
		bool NextToken();
	}
}
