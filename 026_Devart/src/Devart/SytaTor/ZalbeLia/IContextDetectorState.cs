using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;


namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Describes context detector state during code context detection.
	/// </summary>
	public interface IContextDetectorState
	{
		/// <summary>
		/// Updates syntax context.
		/// </summary>
		/// <param name="currentToken"><see cref="IToken"/> to the current position.</param>
		/// <returns>If true, than need to update.</returns>
		bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema);

		/// <summary>
		/// Checks Whitespace.
		/// </summary>
		/// <param name="whitespace">An <see cref="IToken"/> to be checked.</param>
		/// <param name="currentPlace">The current position pointer</param>
		void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace);
	}
}
