namespace Devart.Shell
{
	/// <summary>
	/// How the texts of two changed lines are compared: as whole lines only (None; the lines are still
	/// read symbol by symbol to match them), symbol by symbol, or word by word. The callers name each
	/// kind under several names.
	/// </summary>
	public enum SymbolComparisonType
	{
		None, ByLine = None, Length = None, Default = None,
		Symbols, Symbol = Symbols, OnlySymbolComparison = Symbols,
		Words, Word = Words, WordComparison = Words, WordBreaks = Words, Separate = Words
	}
}
