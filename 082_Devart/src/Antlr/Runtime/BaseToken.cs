using System;

namespace Antlr.Runtime
{
    /// <summary>
    /// A token has properties: text, type, line, character position in the line
    /// (so we can ignore tabs), token channel and index.
    /// </summary>
    [Serializable]
    internal abstract class BaseToken : IToken
    {
        /// <summary>
        /// Types 0 to 3 are reserved here; MinTokenType is the first value a grammar's own types
        /// may use.
        /// </summary>
        public const int InvalidTokenType = 0;

        public const int DownTokenType = 2;

        /** imaginary token type; has no channel/type info */
        public const int EorTokenType = 1;

        /** Anything on different channel than DefaultChannel is not parsed
         *  by parser.
         */
        public const int HiddenChannel = 99;

        /** All tokens go to the parser (unless skip() is called in that rule)
         *  on a particular "channel".  The parser tunes to a particular channel
         *  so that whitespace etc... can go to the parser on a "hidden" channel.
         */
        public const int DefaultChannel = 0;

        public const int UpTokenType = 3;

        public abstract int GetChannel();

        public abstract void SetChannel(int channel);

        public abstract int GetCharPositionInLine();

        public abstract void SetCharPositionInLine(int charPositionInLine);

        public abstract int GetLine();

        public abstract void SetLine(int line);

        public abstract int GetTokenIndex();

        public abstract void SetTokenIndex(int tokenIndex);

        public abstract int GetTokenType();

        public abstract void SetTokenType(int tokenType);

        protected BaseToken()
        {
        }

        /// <summary>
        /// The base keeps no text: GetText gives null and SetText ignores its argument.
        /// </summary>
        public virtual string GetText()
        {
            return null;
        }

        public virtual void SetText(string text)
        {
        }

        /// <summary>
        /// -1 lies outside the reserved 0..3 range and all grammar types.
        /// </summary>
        public static readonly int EofTokenType = -1;

        /// <summary>
        /// Shared instances: readonly fixes only the reference, so a setter called on one changes
        /// it for every user.
        /// </summary>
        public static readonly BaseToken EofToken = new CommonToken(EofTokenType);

        public static readonly BaseToken InvalidToken = new CommonToken(InvalidTokenType);

        public static readonly int MinTokenType = 4;

        /** In an action, a lexer rule can set token to this SkipToken and ANTLR
         *  will avoid creating a token for this symbol and try to fetch another.
         */
        public static readonly BaseToken SkipToken = new CommonToken(InvalidTokenType);
    }
}
