/*
 * Tells context detection when and how to build a named syntax context for snippet completion.
 * When the always-allow flag is set, PreUpdateCheck and NeedDetectSyntaxContext both return true.
 * Otherwise PreUpdateCheck accepts only a caret that follows a letter, digit or the converter's
 * IdentQuoteEnd character and is not followed by a letter or digit. Custom contexts come from the
 * token just before the point when its type is one of three listed values. Detected contexts come
 * from the last keyword token recorded by the keyword state. Code-context detection is switched
 * off, and every context is reported as changed.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService.Lexer;

namespace Snippets.Completion
{
    internal class SnippetContextHelper : ContextHelperBase
    {
        IZalbeLiaWindowHost host;

        /// <summary>
        /// Starts false and is changed only through SetAlwaysAllow.
        /// </summary>
        bool alwaysAllow;

        public SnippetContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter, IZalbeLiaWindowHost host)
            : base(controller, nameConverter)
        {
            this.host = host;
        }

        public bool GetAlwaysAllow()
        {
            return this.alwaysAllow;
        }

        public void SetAlwaysAllow(bool value)
        {
            this.alwaysAllow = value;
        }

        /// <summary>
        /// Example with the line "abc d": X=3 gives previous 'c' and current ' ', so the result is
        /// true. X=5 gives previous 'd' with the current index past the end, so true. X=0 gives
        /// previous index -1, so false. An empty or null line is also rejected.
        /// </summary>
        public override bool PreUpdateCheck(Point point)
        {
            if (this.GetAlwaysAllow())
                return true;
            string line = host.GetLine(point.Y);
            int prevCharIndex = point.X - 1;
            int currCharIndex = point.X;
            if (!string.IsNullOrEmpty(line) && prevCharIndex >= 0 && prevCharIndex < line.Length)
            {
                if (Char.IsLetterOrDigit(line[prevCharIndex]) || nameConverter.IdentQuoteEnd == line[prevCharIndex])
                {
                    if (currCharIndex >= line.Length) return true; // curent position is the last position of the line;
                    return !Char.IsLetterOrDigit(line[currCharIndex]);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Only the three listed token type codes qualify; every other type returns false.
        /// </summary>
        static bool NeedDetectSyntaxContextSymbol(int symbol)
        {
            switch (symbol)
            {
                case 13:
                case 16:
                case 41:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns null when there is no previous token or its type does not qualify, so callers
        /// must handle null. The cast requires the host's code source to be a LanguageService
        /// Source.
        /// </summary>
        public override EntireContext CreateCustomContext(Point point, IZalbeLiaEnvironmentDescriptor environment)
        {
            EntireContext entireContext = null;
            Devart.Shell.LanguageService.ICodeToken prevToken = ((Devart.SytaTor.LanguageService.Source)host.CodeSource).GetReverseTokens(point).CurrentToken;
            if (prevToken != null && NeedDetectSyntaxContextSymbol(prevToken.Type))
            {
                entireContext = new EntireContext();
                entireContext.Position = point;
                entireContext.Environment = environment;
                entireContext.Host = host;
                entireContext.SyntaxContext =
                    new SyntaxContexts.NamedSyntaxContext(prevToken.Text, prevToken.TextSpan.Start, prevToken.TextSpan.End);
            }
            return entireContext;
        }

        public override bool NeedDetectSyntaxContext(Devart.Shell.TextSpan textSpan, Point point)
        {
            if (this.GetAlwaysAllow())
                return true;

            return base.NeedDetectSyntaxContext(textSpan, point);
        }

        public override IContextDetectorState CreateState(Devart.SytaTor.LanguageService.ISyntaxSchema schema)
        {
            return new KeywordDetection.KeywordContextState();
        }

        /// <summary>
        /// The cast assumes the state was made by CreateState. If no keyword token was recorded,
        /// the context has null text and a zero-length span at the point. shiftPoint is always set
        /// to the point itself.
        /// </summary>
        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point point, Devart.SytaTor.LanguageService.Lexer.IToken prevToken, IDbLanguageService languageService, out Point shiftPoint, bool forceCreation)
        {
            Devart.SytaTor.LanguageService.Lexer.IToken customCurrentToken = ((KeywordDetection.KeywordContextState)state).GetLastKeywordToken();
            string currentToken = null;
            Point start = point;
            Point end = point;
            if(customCurrentToken != null)
            {
                currentToken = ((Devart.Shell.LanguageService.ICodeToken)customCurrentToken).Text;
                start = customCurrentToken.Start;
                end = customCurrentToken.End;
            }
            shiftPoint = point;
            return new SyntaxContexts.NamedSyntaxContext(currentToken, start, end);
        }

        public override bool NeedDetectCodeContext(ISyntaxContext syntaxContext)
        {
            return false;
        }

        public override bool IsContextChanged(ISyntaxContext syntaxContext, ICodeContext codeContext, ContextStatus status)
        {
            return true;
        }
    }
}
