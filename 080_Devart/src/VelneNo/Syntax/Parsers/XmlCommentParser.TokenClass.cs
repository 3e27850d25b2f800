/*
 * Token codes for punctuation, operators and numeric literals; CloseBrace is fixed at 148, so
 * OpDecimal is 165.
 */
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;

namespace VelneNo.Syntax.Parsers
{
	internal enum JavaKeywordTokens
	{
		CloseBrace = 148,
		OpenParens,
		CloseParens,
		Dot,
		Comma,
		Semicolon,
		Colon,
		Pound,
		LineContinuation,
		Plus,
		Minus,
		Bang,
		Assign,
		OpLt,
		OpGt,
		OpInteger,
		OpLong,
		OpDecimal
	}
}
