/*
 * Collects the tokens of a dotted identifier up to and around the caret for look-ahead parsing. It
 * records which collected token is the word being typed (the filter) and whether the identifier
 * may be a function call. StartCheck decides for each token whether collection goes on, discards
 * tokens or ends the scan. UpdateFilter marks the filter index and sets wasEOFInternal. After that
 * flag is set, the next reset condition ends the scan instead of discarding what was collected.
 * CanAddToken decides which tokens join the list.
 */
using System;

using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;
using Antlr.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Statements;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
    public class LookAheadComplexIdentifierState : ComplexIdentifierStateBase
    {
        /// <summary>
        /// -1 means no filter token has been recorded; IsFilterExists is true once UpdateFilter
        /// stores an index of 0 or more.
        /// </summary>
        int filterIndex = -1;
        public int FilterIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return filterIndex; }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LookAheadComplexIdentifierState(SqlSyntaxSchema syntaxSchema)
            : base(syntaxSchema)
        {
            this.syntaxSchema = syntaxSchema;
        }

        public override bool IsFilterExists
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return filterIndex >= 0;
            }
        }

        bool possibleFunctionInternal;
        public bool PossibleFunction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return possibleFunctionInternal; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { possibleFunctionInternal = value; }
        }
        /// <summary>
        /// Set once the caret has been reached or a filter recorded; from then on a reset condition
        /// stops the scan and keeps the collected tokens.
        /// </summary>
        bool wasEOFInternal;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
        {
            // When the base reset condition holds, the scan either finishes (caret already passed)
            // or drops the tokens gathered so far and starts a new identifier.
            if (ResetTokensCondition(isMemberAccess, currentToken))
            {
                if (wasEOFInternal)
                {
                    // Example: after "dbo.fn" the current token is "(" and LastToken "fn" is an
                    // identifier or function, so PossibleFunction becomes true.
                    PossibleFunction = currentToken != null
                        && syntaxSchema.LeftParenthesisToken == currentToken.Type
                        && LastToken != null
                        && (syntaxSchema.IsIdentifier(LastToken.Type, true) || syntaxSchema.IsFunction(LastToken.Type, false));
                    return false;
                }
                Tokens.Clear();
            }

            // An undefined caret place or the start of a token both count as reaching the caret.
            if (currentPlace == RelativePosition.Undefined || currentPlace == RelativePosition.OnTokenStart)
                wasEOFInternal = true;

            if (currentToken.Type == Token.EOF)
                return false;

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool UpdateFilter(bool wordAdded, RelativePosition caretPosition)
        {
            // The filter is recorded only when a word was just added and either the base reports a
            // filter or the caret is at a token start; with 3 tokens collected, filterIndex
            // becomes 2. The method returns false in every case, so the base result only decides
            // whether the filter is recorded.
            if ((base.UpdateFilter(wordAdded, caretPosition) || caretPosition == RelativePosition.OnTokenStart) && wordAdded)
            {
                filterIndex = Tokens.Count - 1;
                wasEOFInternal = true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CanAddToken(IToken token, RelativePosition tokenPosition)
        {
            // Parsed as (not a number and base allows) or asterisk, so an asterisk is admitted
            // even when the base check would reject it.
            return !TokenInfo.IsNumber(token.Type) && base.CanAddToken(token, tokenPosition) || syntaxSchema.IsAsterisk(token);
        }
    }
}
