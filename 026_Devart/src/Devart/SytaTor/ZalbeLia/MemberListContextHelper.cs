/*
 * Decides whether a member-list completion context is built at the caret and, if so, creates it
 * from the identifier stack parsed so far. CreateState supplies the parser state;
 * CheckContextSuppressed inspects the tokens around the caret and records a flag; the next
 * CreateSyntaxContext call reads that flag and either returns null or builds a MemberListContext.
 * The flag is cleared after every CreateSyntaxContext call, so a suppression check must come right
 * before the context request it applies to.
 */
using System;
using MemberListSupport;

namespace Devart.SytaTor.ZalbeLia
{
    public class MemberListContextHelper : ContextHelperBase
    {
        /// <summary>
        /// Set by CheckContextSuppressed and consumed by one CreateSyntaxContext call, which resets
        /// it to false.
        /// </summary>
        private bool contextSuppressed;

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MemberListContextHelper(IZalbeLiaController controller, Devart.SytaTor.ISchemaObjectNameConverter nameConverter)
            : base(controller, nameConverter)
        {
        }

        /// <summary>
        /// Casts the controller to MemberListController, so any other controller type throws
        /// InvalidCastException here.
        /// </summary>
        public override bool NeedCutTextToPosition
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ((MemberListController)controller).IsSelectionExists; }
        }

        public override bool GetTokenAfterEnd
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return true; }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override IContextDetectorState CreateState(Devart.SytaTor.LanguageService.ISyntaxSchema syntaxSchema)
        {
            // The schema must be a SqlSyntaxSchema; the delegate lets the stack state make a fresh
            // ComplexIdentifierState on the same schema whenever it invokes it.
            Devart.SytaTor.LanguageService.SqlSyntaxSchema sqlSchema = (Devart.SytaTor.LanguageService.SqlSyntaxSchema)syntaxSchema;
            return new IdentifiersStackState(sqlSchema,
                          delegate
                          {
                                return new ComplexIdentifierState(sqlSchema);
                          });
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, System.Drawing.Point relativePoint,
            Devart.SytaTor.LanguageService.Lexer.IToken afterEnd, Devart.SytaTor.IDbLanguageService languageService, out System.Drawing.Point cutOffset, bool cutToOffset)
        {
            try
            {
                // Assigned before the suppression check so the out parameter is set even when null
                // is returned.
                cutOffset = System.Drawing.Point.Empty;
                if (contextSuppressed)
                    return null;

                // The state must be the IdentifiersStackState produced by CreateState, or the cast
                // throws.
                ComplexIdentifierStateBase lastState = ((IdentifiersStackState)state).LastState;
                cutOffset = GetCutOffset(lastState, relativePoint);
                return new MemberListContext(lastState, relativePoint, afterEnd, nameConverter, cutToOffset);
            }
            finally
            {
                // Runs on every exit path, including exceptions, so a stale suppression never
                // leaks into the next request.
                contextSuppressed = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CheckContextSuppressed(Devart.SytaTor.LanguageService.Lexer.IToken token, Devart.SytaTor.LanguageService.Lexer.IToken previous, RelativePosition caretPosition)
        {
            contextSuppressed = ShouldSuppressContext(token, previous, caretPosition);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ShouldSuppressContext(Devart.SytaTor.LanguageService.Lexer.IToken token, Devart.SytaTor.LanguageService.Lexer.IToken previous, RelativePosition caretPosition)
        {
            // A caret inside a comment or string-like token gets no member list.
            if (caretPosition == RelativePosition.OnToken)
            {
                if (Devart.SytaTor.LanguageService.TokenInfo.IsComment(token.Type) || IsStringLikeToken(token))
                    return true;
            }

            // At end of input the caret may still sit inside the last real token, so the previous
            // token is examined instead.
            if (token.Type == Antlr.Runtime.Token.EOF && previous != null)
            {
                // An incomplete comment or string, such as an unclosed quote, still contains the
                // caret.
                if (!previous.IsComplete)
                {
                    if (Devart.SytaTor.LanguageService.TokenInfo.IsComment(previous.Type) || IsStringLikeToken(previous))
                        return true;
                }

                if (previous.Type == 9 && caretPosition == RelativePosition.OnTokenEnd)
                    return true;
                // Returning here keeps the end-of-input token away from the checks below.
                return false;
            }

            if (token.Type == 9 && caretPosition == RelativePosition.OnTokenEnd)
                return true;

            if (caretPosition == RelativePosition.OnToken)
            {
                if (IsStringLikeToken(token) || Devart.SytaTor.LanguageService.TokenInfo.IsComment(token.Type))
                    return true;
            }
            // Token type 40 is suppressed only when the caret is on it, not at its end.
            return (IsStringLikeToken(token) || token.Type == 40) && caretPosition == RelativePosition.OnToken;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsStringLikeToken(Devart.SytaTor.LanguageService.Lexer.IToken token)
        {
            // String-like means any type TokenInfo counts as a string, plus type 16.
            return Devart.SytaTor.LanguageService.TokenInfo.IsString(token.Type) || token.Type == 16;
        }
    }
}
