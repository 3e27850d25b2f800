/*
 * Supplies lexical parsers for text comparison, backed by the language service of the database
 * provider whose Guid is given at construction.
 */
using System;

using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;

namespace Devart.SytaTor
{
	public class SytaTorCodeLexicalParser : CodeLexicalParser
	{
		public SytaTorCodeLexicalParser(Guid provider)
			: base()
		{
			_provider = provider;
		}

		public override IWrappedParser CreateLexicalParser(string text)
		{
			// The language service is resolved anew on every call by indexing the provider service
			// with the stored Guid.
			ILanguageService languageService = (ILanguageService)ServiceManager.GetService<IDatabaseProviderService>()[_provider].CreateObject("LanguageService");
			return new SytaTorLexicalParser(text, languageService);
		}

		private Guid _provider;
	}
}
