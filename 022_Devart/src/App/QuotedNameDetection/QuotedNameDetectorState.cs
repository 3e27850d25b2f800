/*
 * Captures the name token at the cursor. At the Before, Spot and Current positions, a token whose
 * TokenInfo is in the IsNameToken set is stored with its text, as is a TokenInfo 7 token that the
 * schema does not report as reserved. A TokenInfo 6 token is stored with its last character
 * removed. Update returns false after such a match or at the Previous position, and true
 * otherwise.
 */
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
namespace App.QuotedNameDetection
{
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.LanguageService;
    using System;

    internal class QuotedNameDetectorState : IContextDetectorState
    {
        private SqlSyntaxSchema syntaxSchema;
        private IToken currentToken;
        private string text;
        private bool isQuoted;

        public QuotedNameDetectorState(ISyntaxSchema schema)
        {
            // The cast throws unless the schema is a SqlSyntaxSchema.
            this.syntaxSchema = (SqlSyntaxSchema) schema;
        }

        public IToken GetCurrentToken() => 
            this.currentToken;

        public string Text =>
            this.text;

        public bool IsQuoted =>
            this.isQuoted;

        public bool Update(IToken token, Devart.SytaTor.LanguageService.Lexer.RelativePosition position)
        {
            if (this.IsNearCursor(position))
            {
                // IsNameToken runs first on every near-cursor token, so isQuoted is reset to false
                // each time. It becomes true only for TokenInfo 14, because the `||` stops before
                // the assignment when TokenInfo is 1.
                if (this.IsNameToken(token.TokenInfo, out this.isQuoted) || this.IsNonReservedKeyword(token, this.syntaxSchema))
                {
                    this.currentToken = token;
                    this.text = token.Text;
                    return false;
                }
                if (token.TokenInfo == 6)
                {
                    this.currentToken = token;
                    // For example, a five-character text keeps its first four characters.
                    this.text = token.Text.Substring(0, token.Text.Length - 1);
                    return false;
                }
            }
            else if (position == Devart.SytaTor.LanguageService.Lexer.RelativePosition.Previous)
            {
                return false;
            }
            return true;
        }

        public void UpdateOnWhitespace(IToken token, Devart.SytaTor.LanguageService.Lexer.RelativePosition position)
        {
        }

        private bool IsNearCursor(Devart.SytaTor.LanguageService.Lexer.RelativePosition position) => 
            ((position == Devart.SytaTor.LanguageService.Lexer.RelativePosition.Before) || (position == Devart.SytaTor.LanguageService.Lexer.RelativePosition.Spot) || (position == Devart.SytaTor.LanguageService.Lexer.RelativePosition.Current));

        private bool IsNameToken(int tokenInfo, out bool quoted)
        {
            quoted = false;
            return ((((tokenInfo == 1) || ((quoted = tokenInfo == 14) || ((tokenInfo == 0x24) || ((tokenInfo == 20) || ((tokenInfo == 12) || (tokenInfo == 0x23)))))) || (tokenInfo == 0x17)));
        }

        /// <summary>
        /// The token's Type, not its TokenInfo, is what gets checked for reservation.
        /// </summary>
        private bool IsNonReservedKeyword(IToken token, ISyntaxSchema schema) => 
            ((token.TokenInfo == 7) && !((SqlSyntaxSchema) schema).IsReserved(token.Type));
    }
}
