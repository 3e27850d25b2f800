/*
 * Declares the contract for a completion filter: hooks before and after filtering, a check
 * comparing new and old filters, and a per-object action.
 */
using CompletionFiltering;

namespace CompletionFiltering
{
    internal interface ICompletionFilter
    {

        void BeforeFiltration(string filter);

        bool AfterFiltration();

        bool CanFilterPrevious(string newFilter, string oldFilter);

        Devart.SytaTor.ZalbeLia.FilterAction GetFilterAction(object newObj, out bool shouldThrow);

    }
}
