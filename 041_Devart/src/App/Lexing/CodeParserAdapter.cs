/*
 * Adapts a language service to the compare engine. Each CreateLexicalParser call builds a new
 * WrappedCodeParser for the given top-level context, using the service passed to the constructor.
 */
using OJV9HyvKeDrh0yS0pei;
using Devart.Shell.TextCompare;
using Devart.Shell.LanguageService;

namespace App.Lexing
{
	internal class CodeParserAdapter : CodeLexicalParser
	{
		private ILanguageService languageService;
		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>
		public CodeParserAdapter(ILanguageService svr)
		{
			languageService = svr;
		}

		#endregion

		/// <summary>
		/// creates lexical parser
		/// </summary>
		/// <param name="topLevelContext"></param>
		/// <returns></returns>
		public override Devart.Shell.TextCompare.IWrappedParser CreateLexicalParser(string topLevelContext)
		{
			return new WrappedCodeParser(topLevelContext, languageService);
		}
	}
}
