/*
 * Where a caret point lies relative to one token, as SyntaxContextDetector computes it.
 */
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public enum RelativePosition
	{
		BeforeToken,
		OnTokenStart,
		OnToken,
		OnTokenEnd,
		AfterToken
	}
}
