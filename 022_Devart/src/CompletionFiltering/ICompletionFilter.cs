/*
 * Declares what a completion filter provides: setup before filtering, a result after, and a filter
 * action for each object.
 */
using Devart.SytaTor.ZalbeLia;

namespace CompletionFiltering
{
    internal interface ICompletionFilter
    {
        void BeforeFiltration(string token);

        bool AfterFiltration();

        bool CanFilterPrevious(string tokenPrev, string tokenCurrent);

        FilterAction GetFilterAction(object obj, out bool filteredNonRecursive);
    }
}
