/*
 * Detection state advanced per token: Update takes a token, its relative position and the syntax
 * schema and returns a flag, while whitespace goes to UpdateOnWhitespace.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
  public interface IContextDetectorState
  {
    bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema);

    void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace);
  }
}
