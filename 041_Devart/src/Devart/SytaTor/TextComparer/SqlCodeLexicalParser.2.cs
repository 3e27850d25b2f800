/*
 * Supplies the text comparer with SQL-aware tokenizing: each CreateLexicalParser call wraps the
 * given text in a new WrappedCodeLexicalParser built from the stored container.
 */
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.TextCompare;

namespace Devart.SytaTor.TextComparer
{
	internal class SqlCodeLexicalParser : CodeLexicalParser
	{
		private IIocContainer container;

		public SqlCodeLexicalParser(IIocContainer container)
		{
			this.container = container;
		}

		public override IWrappedParser CreateLexicalParser(string text)
		{
			return new WrappedCodeLexicalParser(container, text);
		}
	}
}
