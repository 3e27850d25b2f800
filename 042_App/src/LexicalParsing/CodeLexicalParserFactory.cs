/*
 * Holds one language service and builds a new WrappedCodeParser for each text handed to it.
 */
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;
using WrappedParsers;

namespace LexicalParsing
{
    internal class CodeLexicalParserFactory : CodeLexicalParser
    {
        private readonly ILanguageService mLanguageService;

        public CodeLexicalParserFactory(ILanguageService languageService)
        {
            mLanguageService = languageService;
        }

        public override IWrappedParser CreateLexicalParser(string text)
        {
            // Each call tokenizes the given text at once, and the caller owns the disposable
            // parser.
            return new WrappedCodeParser(text, mLanguageService);
        }
    }
}
