using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Provides the interface for lexical file analysis.
	/// </summary>
	public interface ILexicalParser
    {
        ILexicalParserOptions Options { get; }

        /// <summary>
        /// Returns one LexemsString per parsed unit. Options, including IgnoreCase, affect how the
        /// result is compared.
        /// </summary>
        List<LexemsString> Parse(string text);
	}
}
