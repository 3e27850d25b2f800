/*
 * A detector state that remembers the token seen at the Current relative position when its
 * TokenInfo is 1, 14 or 7. The value stays null until such a token is seen, and a later match
 * replaces an earlier one. Update returns true only for the Ahead position, and whitespace
 * callbacks are ignored.
 */
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
namespace App.ObjectNameDetection
{
    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.LanguageService;

    internal class IdentifierTokenDetectorState : IContextDetectorState
    {
        private IToken matchedToken;

        public IToken GetMatchedToken() => 
            this.matchedToken;

        public bool Update(IToken token, Devart.SytaTor.LanguageService.Lexer.RelativePosition position)
        {
            if ((position == Devart.SytaTor.LanguageService.Lexer.RelativePosition.Current) && this.IsIdentifierToken(token.TokenInfo))
            {
                this.matchedToken = token;
            }
            return (position == Devart.SytaTor.LanguageService.Lexer.RelativePosition.Ahead);
        }

        public void UpdateOnWhitespace(IToken token, Devart.SytaTor.LanguageService.Lexer.RelativePosition position)
        {
        }

        /// <summary>
        /// This accepts exactly the three TokenInfo values 1, 14 and 7.
        /// </summary>
        private bool IsIdentifierToken(int tokenInfo)
        {
            if ((tokenInfo != 1) && (tokenInfo != 14))
            {
                return (tokenInfo == 7);
            }
            return true;
        }
    }
}
