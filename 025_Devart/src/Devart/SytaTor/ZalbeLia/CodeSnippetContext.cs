/*
 * Supports code-snippet completion. CodeSnippetContext is a syntax context with one criterion, the
 * snippet name with no member modifier. CodeSnippetIdentifierState watches the token walk and
 * remembers a word token that ends exactly at the caret.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using System.Drawing;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
  internal class CodeSnippetContext : SyntaxContext
  {
    public CodeSnippetContext(string name, Point start, Point end)
      :base(new List<CriteriaInfo>{new CriteriaInfo(name, MemberModifier.None)}, end)
    {
      Start = start;
    }
  }

  internal class CodeSnippetIdentifierState : IContextDetectorState
  {
    private const int IdentifierTokenType = 13;
    private const int QNameTokenType = 16;

    private IToken snippetToken;
    
    public IToken SnippetToken
    {
      get
      {
        return snippetToken;
      }
    }

    #region IContextDetectorState Members
    
    public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
    {
      // Only a token whose end touches the caret is kept; the allowed types are the two token-type
      // constants above or any schema keyword.
      if (currentPlace == RelativePosition.OnTokenEnd && IsTokenAllowed(currentToken, schema))
      {
        snippetToken = currentToken;
      }

      // The walk goes on only while the caret lies past the token, so it stops at the first token
      // the caret touches.
      return currentPlace == RelativePosition.AfterToken;
    }

    private bool IsTokenAllowed(IToken token, SqlSyntaxSchema schema)
    {
      return token.Type == IdentifierTokenType || token.Type == QNameTokenType || schema.IsKeyword(token.Type);
    }

    public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
    { }
    #endregion
  }
}
