/*
 * Declares a completion filter with hooks around a filtering pass, a reuse check between
 * successive search strings, and a per-element action with an auto-commit flag.
 */
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;
namespace FoDi
{
    internal interface ICompletionFilter
    {
        void BeforeFiltration(string strSearchString);

        bool AfterFiltration();

        bool CanFilterPrevious(string strPreviousSearchString, string strCurrentSearchString);

        FilterAction GetFilterAction(object element, CodeContexts codeContext, out bool autoCommit);
    }
}
