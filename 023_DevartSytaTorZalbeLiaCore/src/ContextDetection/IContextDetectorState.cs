/*
 * Per-item scanner state fed token by token; Update returns whether the item wants more tokens.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public interface IContextDetectorState
	{
		bool Update(IToken currentToken, RelativePosition currentPlace, Point position);

		void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace);
	}
}
