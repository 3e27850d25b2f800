/*
 * Context-detector state that captures a snippet name from the token stream. When a token ends and
 * is an identifier, a quoted identifier or a schema keyword, that token is kept in SnippetToken.
 * The state reports it is finished once the position moves past a token, and whitespace is
 * ignored.
 */
using System;

using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;


namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Responsible for parsing code snippet name.
    /// </summary>
    internal class CodeSnippetIdentifierState : IContextDetectorState
    {
        private const int IdentifierTokenType = 13;
        private const int QuotedIdentifierTokenType = 16;

        private IToken _snippetToken;
        public IToken SnippetToken
        {
            get { return _snippetToken; }
        }

        public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
        {
            // Tokens are checked only at their end, and a matching token replaces any name kept
            // earlier.
            if(currentPlace == RelativePosition.OnTokenEnd)
            {
                if(IsIdentifier(currentToken, schema))
                {
                    _snippetToken = currentToken;
                }
            }
            // Returning true signals the detector that this state is done.
            return currentPlace == RelativePosition.AfterToken;
        }

        public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
        {
        }

        private bool IsIdentifier(IToken token, SqlSyntaxSchema schema)
        {
            // Keywords are accepted as names as well; the cast assumes every token is an
            // ICodeToken and throws InvalidCastException otherwise.
            return (((ICodeToken)token).Type == IdentifierTokenType ||
                ((ICodeToken)token).Type == QuotedIdentifierTokenType ||
                schema.IsKeyword(((ICodeToken)token).Type));
        }

    }
}
