/*
 * Creates an IWrappedParser for a text by asking the language service for a token source provider,
 * resolved with null server information, and wrapping the tokens it returns in a SqlWrappedParser.
 */
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.TextComparer;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
internal class SqlCodeLexicalParser : CodeLexicalParser
{
	public override IWrappedParser CreateLexicalParser(string text)
	{
		return new SqlWrappedParser(this.GetTokens(text));
	}

	private ISqlTokenSource GetTokens(string text)
	{
		return ServiceManager.GetService<ILanguageService>().Resolve<ITokenSourceProvider>((IServerInformation)null).GetTokens(text, false);
	}
}
}
