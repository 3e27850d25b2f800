/*
 * Supplies a lexical parser factory that passes each requested source path, along with the
 * container received at construction, to a new ChainedWrappedParser.
 */
namespace Devart.SytaTor.TextComparer
{
    #region ChainedLexicalParser class

    internal class ChainedLexicalParser : Devart.SytaTor.TextComparer.CodeLexicalParser
    {
        private Devart.Shell.IIocContainer container;

        public ChainedLexicalParser(Devart.Shell.IIocContainer composer)
        {
            container = composer;
        }

        public override Devart.SytaTor.TextComparer.IWrappedParser CreateLexicalParser(string sourcePath)
        {
            // A new wrapper is built on every call, so nothing is cached between paths.
            return new ChainedWrappedParser(container, sourcePath);
        }
    }

    #endregion
}
