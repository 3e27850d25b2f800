/*
 * Declares what a member-list popup control answers for each completion item: whether it expands,
 * starts expanded or filters its children, which table and embedded control it uses, row metrics,
 * and typed values.
 */
namespace gp;

using DevExpress.XtraTreeList.Nodes;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using System.Windows.Forms;

internal interface IMemberListPopupControl : IWaitable
{
    bool CanExpand(Devart.SytaTor.ICompletionItem item);
    Oau GetMainTable();
    Oau GetTableForItem(Devart.SytaTor.ICompletionItem item);
    int GetRowHeight();
    int GetTablesIndent();
    Gab GetControl(Devart.SytaTor.ICompletionItem item, anN table);
    bool IsExpandedByDefault(Devart.SytaTor.ICompletionItem item);
    bool NeedFilterChildren(Devart.SytaTor.ICompletionItem item);
    T GetValue<T>(Devart.SytaTor.ICompletionItem item, anN table);

    event System.EventHandler Invalidated;
}
