namespace Devart.Shell
{
	/// <summary>
	/// How the texts of two changed lines are compared: not at all (None), symbol by symbol, word by word,
	/// line by line, or by length. The callers name each kind under several names.
	/// </summary>
	public enum SymbolComparisonType
	{
		None,
		Symbols, Symbol = Symbols, OnlySymbolComparison = Symbols,
		Words, Word = Words, WordComparison = Words, WordBreaks = Words,
		ByLine,
		Length
	}
}
