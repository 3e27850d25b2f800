/*
 * Completion filter: GetFilterAction returns a FilterAction for an item and sets an out
 * star-filter flag.
 */
namespace CompletionFiltration
{
	internal interface ICompletionFilter
	{
		void BeforeFiltration(string word);
		bool AfterFiltration();
		bool CanFilterPrevious(string pattern, string wordEntered);
		Devart.SytaTor.ZalbeLia.FilterAction GetFilterAction(object item, out bool useStarFilter);
	}
}
