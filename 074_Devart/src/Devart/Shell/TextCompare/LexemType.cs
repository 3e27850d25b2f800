/*
 * Kinds of lexemes a lexical parser reports, stored as bytes.
 */
namespace Devart.Shell.TextCompare
{
	public enum LexemType : byte
	{
		Keyword,
		Number,
		Identifier,
		String,
		Chars,
		Comment,
		Directive,
		Region,
		Ignore,
		WhiteSpace
	}
}
