/*
 * Decides when snippet completion applies at the caret and builds the syntax contexts the snippet
 * list works with. PreUpdateCheck accepts the caret only at the end of a word or a quoted
 * identifier, unless IsCheckDisabled is set; that flag also forces NeedDetectSyntaxContext to
 * true. CreateState supplies a SnippetContextDetectorState. CreateSyntaxContext reads that state's
 * last token into a SnippetSyntaxContext covering the token, or an empty context at the caret.
 * CreateCustomContext takes the token at a position from the host's code source and wraps it in a
 * full context only for the token types IsKeyword accepts. Code-context detection is never
 * requested, and every new syntax context is reported as changed.
 */
namespace FoDi
{
    #region Using Directives
    using Devart.SytaTor;
    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.SytaTor.ZalbeLia;
    #endregion

    /// <summary>
    /// Creates and detects current code and syntax contexts. Defines syntax and code contexts controller.
    /// </summary>
    internal sealed class CodeSnippetContextHelper : ContextHelperBase
    {
        #region Fields

        /// <summary>
        /// Editor window whose lines and code source are read when checking the caret and building
        /// contexts.
        /// </summary>
        private readonly IZalbeLiaWindowHost windowHost;
        /// <summary>
        /// When set, PreUpdateCheck and NeedDetectSyntaxContext both answer true without looking at
        /// the text.
        /// </summary>
        private bool isCheckDisabled;

        #endregion

        #region Constructors

        public CodeSnippetContextHelper(Devart.Shell.IIocContainer serviceProvider, IZalbeLiaController sqlController,
                     IZalbeLiaWindowHost windowHost)
            : base(serviceProvider, sqlController)
        {
            this.windowHost = windowHost;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether to disable checks of environment while updating contexts.
        /// </summary>
        /// <value><c>true</c> if disable ; otherwise, <c>false</c>.</value>
        public bool IsCheckDisabled { get { return isCheckDisabled; } set { this.isCheckDisabled = value; } }

        #endregion

        #region Public methods

        public override bool PreUpdateCheck(System.Drawing.Point caretPosition)
        {
            // With checks disabled, every caret position qualifies.
            if (IsCheckDisabled)
                return true;

            string line = this.windowHost.GetLine(caretPosition.Y);
            // leftChar is the character just before the caret and rightChar the one at it; for
            // "select" with the caret at X = 6, leftChar 5 is 't' and rightChar 6 lies past the
            // end of the line.
            int leftChar = caretPosition.X - 1;
            int rightChar = caretPosition.X;
            // The character before the caret must be a letter, a digit or the closing identifier
            // quote from nameConverter; an empty line or a caret at column 0 fails here and
            // returns false.
            if (!string.IsNullOrEmpty(line) && leftChar >= 0 && leftChar < line.Length &&
                (char.IsLetterOrDigit(line[leftChar]) || this.nameConverter.IdentQuoteEnd == line[leftChar]))
            {
                // Accept only if the word ends at the caret, meaning nothing follows on the line
                // or the next character is not a letter or digit; a caret inside "sel|ect" gives
                // false.
                return rightChar >= line.Length || !char.IsLetterOrDigit(line[rightChar]);
            }
            return false;
        }

        /// <summary>
        /// Returns true only for the three numeric token types listed; for any other type
        /// CreateCustomContext builds no context.
        /// </summary>
        private bool IsKeyword(int type)
        {
            switch (type)
            {
                case 15:
                case 18:
                    return true;
                case 47:
                    return true;
                default:
                    return false;
            }
        }

        public override EntireContext CreateCustomContext(System.Drawing.Point position, IZalbeLiaEnvironmentDescriptor environment)
        {
            // Stays null, so the caller gets no custom context, when there is no token at the
            // position or its type is not one IsKeyword accepts.
            EntireContext result = null;
            // The current token of a reverse token walk over the window's code source, starting at
            // position; the cast requires the code source to be a Source.
            Devart.Shell.LanguageService.ICodeToken token =
                ((Devart.SytaTor.LanguageService.Source)this.windowHost.CodeSource).GetReverseTokens(position).CurrentToken;

            if (token != null && IsKeyword(token.Type))
            {
                result = new EntireContext();
                result.Position = position;
                result.Environment = environment;
                result.Host = this.windowHost;
                // The syntax context records the token text together with the start and end of the
                // token's span.
                result.SyntaxContext = new SnippetSyntaxContext(token.Text, token.TextSpan.Start, token.TextSpan.End);
            }
            return result;
        }

        /// <summary>
        /// Checks if we need to detect syntax context.
        /// </summary>
        /// <param name="contextSpan">Context text span.</param>
        /// <param name="position">Position.</param>
        /// <returns>true - if we need to detect syntax context; otherwise - false.</returns>
        public override bool NeedDetectSyntaxContext(Devart.Shell.TextSpan contextSpan, System.Drawing.Point position)
        {
            // Disabled checks force detection; otherwise the base class decides.
            if (IsCheckDisabled)
                return true;

            return base.NeedDetectSyntaxContext(contextSpan, position);
        }

        public override IContextDetectorState CreateState(Devart.SytaTor.LanguageService.ISyntaxSchema schema)
        {
            return new SnippetContextDetectorState();
        }

        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state,
            System.Drawing.Point caretPos, IToken tok, out System.Drawing.Point startPos, bool isGrammar)
        {
            // The state must be the SnippetContextDetectorState from CreateState; the cast throws
            // for any other state type.
            IToken token = ((SnippetContextDetectorState)state).GetLastToken();
            string text = null;
            System.Drawing.Point start = caretPos;
            System.Drawing.Point end = caretPos;
            // Without a last token, the context has null text and a zero-width span at the caret.
            if (token != null)
            {
                text = token.Text;
                start = token.Start;
                end = token.End;
            }
            // startPos is always the caret, whatever span the token has.
            startPos = caretPos;
            return new SnippetSyntaxContext(text, start, end);
        }

        public override bool NeedDetectCodeContext(ISyntaxContext syntaxContext)
        {
            // Code-context detection is never requested for snippets, whatever the syntax context.
            return false;
        }

        public override bool IsContextChanged(ISyntaxContext newSyntaxContext,
            ICodeContext codeContext, ContextStatus status)
        {
            // Always reports a change, regardless of the new context, the code context or the
            // status.
            return true;
        }

        #endregion
    }
}
