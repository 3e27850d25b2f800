/// <summary>
/// Supplies a tree table control with its data: a root table, a child table and item list per
/// object, row and column counts, each cell's kind, priority, icon and text, and whether an object
/// has children or is selectable.
/// </summary>
internal interface ITreeTableProvider
{
    Devart.SytaTor.ZalbeLia.TreeTable GetRoot();

    Devart.SytaTor.ZalbeLia.TreeTable GetChildTable(object obj);

    System.Collections.IList GetTreeItemsList(object obj);

    int GetRowCount();

    int GetColumnCount();

    TreeTableControl.CellKind GetCellKind(object obj, Devart.SytaTor.ZalbeLia.TreeTableColumn tableColumn);

    int GetCellPriority(object obj, Devart.SytaTor.ZalbeLia.TreeTableColumn tableColumn);

    bool HasChildren(object obj);

    bool IsSelectable(object obj);

    System.Drawing.Image GetCellIcon(object obj, Devart.SytaTor.ZalbeLia.TreeTableColumn tableColumn);

    string GetCellText(object obj, Devart.SytaTor.ZalbeLia.TreeTableColumn tableColumn);
}
