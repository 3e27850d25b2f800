/*
 * Identifier state used to read past the caret: it keeps taking tokens after the caret word and
 * records where that word sits in the part list. Once the caret has been passed and a new
 * identifier would start, it stops. It also records whether the next token is "(" after a name,
 * which marks a possible function call.
 */
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Antlr.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using System;
using IToken = Devart.SytaTor.LanguageService.Lexer.IToken;

namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
    public class LookAheadComplexIdentifierState : ComplexIdentifierStateBase
    {
        /// <summary>
        /// Index of the caret word in Tokens, or -1 when the caret is on no word; ClearTokens
        /// resets it.
        /// </summary>
        private int filterIndex = -1;
        private bool isClosed;
        private bool possibleFunction;

        #region Constructors

        public LookAheadComplexIdentifierState(SqlSyntaxSchema syntaxSchema)
            : base(syntaxSchema)
        {
            this.syntaxSchema = syntaxSchema;
        }

        #endregion


        #region Public Properties

        public int FilterIndex
        {
            get { return this.filterIndex; }
            private set { this.filterIndex = value; }
        }


        public override bool IsFilterExists
        {
            get { return FilterIndex >= 0; }
        }


        public bool PossibleFunction
        {
            get { return possibleFunction; }
            private set { possibleFunction = value; }
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// After the caret has been passed, the first token that would start a new identifier ends
        /// the scan. Before that, such a token clears the parts collected so far.
        /// </summary>
        protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
        {
            if (ResetTokensCondition(isMemberAccess, currentToken))
            {
                if (isClosed)
                {
                    // ANSI quote mode comes from the active editor's script state, or from the
                    // default script state when there is no such editor; it decides what counts as
                    // an identifier.
                    bool? editorAnsiQuotes = ((ServiceManager.TextEditors?.ActiveEditor as ICodeEditor)?.EditorSource as IDbEditorSource)?.ScriptState?.AnsiQuotes;
                    var currentAnsiQuotesMode = editorAnsiQuotes ?? SqlScriptState.Default.AnsiQuotes;
                    var lt = currentToken?.Type == syntaxSchema.LeftParenthesisToken;

                    PossibleFunction = lt
                    && LastToken != null && (syntaxSchema.IsIdentifier(LastToken.Type, true, currentAnsiQuotesMode) || syntaxSchema.IsFunction(LastToken.Type, false));


                    return false;
                }
                else
                    ClearTokens();
            }

            // Reaching the caret closes the identifier, so the next reset stops the scan instead
            // of clearing.
            if (currentPlace == RelativePosition.OnToken || currentPlace == RelativePosition.OnTokenStart)
                isClosed = true;

            // The end-of-file token stops the scan.
            return currentToken.Type != Token.EOF;
        }


        protected override void ClearTokens()
        {
            base.ClearTokens();
            FilterIndex = -1;
        }


        /// <summary>
        /// Records the caret word when the caret is on, at the end of, or at the start of it, and
        /// marks the identifier closed.
        /// </summary>
        protected override bool UpdateFilter(bool wordAdded, RelativePosition caretPosition)
        {
            if (wordAdded && (base.UpdateFilter(wordAdded, caretPosition) || caretPosition == RelativePosition.OnTokenStart))
            {
                FilterIndex = Tokens.Count - 1;
                isClosed = true;
            }

            // Always returns false, so Update keeps taking the tokens that follow the caret.
            return false;
        }

        protected override bool CanAddToken(IToken token, RelativePosition tokenPosition)
        {
            // Also accepts "*", so "t.*" keeps its last part.
            return base.CanAddToken(token, tokenPosition) || syntaxSchema.IsAsterisk(token);
        }

        #endregion
    }
}
