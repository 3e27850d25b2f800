/*
 * Supplies text-compare code with lexical parsers: for each requested language name it builds a
 * WrappedLexicalParser, handing over the IoC container given at construction.
 */
namespace DevartTextCompareIntegration
{
    using Devart.Shell;
    using Devart.Shell.TextCompare;
    using RpXkNu5ZVJFM25Tb7O;
    using System.Runtime.CompilerServices;

    internal class LexicalParserFactory : CodeLexicalParser
    {
        private IIocContainer container;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LexicalParserFactory(IIocContainer container)
        {
            this.container = container;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IWrappedParser CreateLexicalParser(string language)
        {
            // Nothing is cached, so each call returns a new parser.
            return new WrappedLexicalParser(this.container, language);
        }
    }
}
