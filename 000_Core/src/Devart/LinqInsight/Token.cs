namespace Devart.LinqInsight
{
	public enum Token
	{
		WhiteSpace,
		Keyword,
		Identifier,
		NumberLiteral,
		StringLiteral,
		VerbatimStringLiteral,
		SingleLineComment,
		MultiLineComment,
		Comment,
		Other
	}
}
