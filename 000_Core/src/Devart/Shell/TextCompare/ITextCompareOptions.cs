namespace Devart.Shell.TextCompare
{
	/// <summary>The options of a text compare: what differences are ignored and how changed lines are compared.</summary>
	public interface ITextCompareOptions
	{
		bool IgnoreCase { get; set; }

		bool IgnoreSpaces { get; set; }

		bool IgnoreNewLines { get; set; }

		SymbolComparisonType SymbolComparison { get; set; }

		bool IgnoreComments { get; set; }
	}
}
