/*
 * Contract for a symbol entry with title, caption, visibility and summary text.
 */
namespace VelneNo.Syntax.Parsers
{
	internal interface ISymbolEntry
	{
		string Summarize();

		string Title { get; set; }

		string Caption { get; set; }

		bool IsVisible { get; set; }
	}
}
