/*
 * Filtering hooks: text before a run, a previous-versus-current text check, and a filter action
 * for an item list.
 */
namespace FilterReuse
{
    internal interface IFilterByPrevious
    {
        void BeforeFiltration(string text);
        bool AfterFiltration();
        bool CanFilterPrevious(string prevText, string curText);
        Devart.SytaTor.ZalbeLia.FilterAction GetFilterAction(object itemList, out bool firstCasue);
    }
}
