/*
 * Describes one side of a comparison as lines, whole text and conflict blocks, plus a lexical
 * parser that turns text into LexemsString lists under a case option.
 */
using System.Collections.Generic;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	public interface ICompareTextInfo
	{
		string[] Lines { get; }
		string Text { get; }
		ILexicalParser LexicalParser { get; }
		IList<ConflictBlock> ConflictBlocks { get; }

		string GetText(int startLine, int endLine);
	}

	public interface ILexicalParser
	{
		ILexicalParserOptions Options { get; }
		List<LexemsString> Parse(string text);
	}

	public interface ILexicalParserOptions
	{
		bool IgnoreCase { get; set; }
	}
}
