using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The member list window's tree table (MemberListWindow's lbSuggestionBox): 022's TreeTableControl
  /// under the names the window calls. Enter raises AcceptItem, a double click on a row ItemInserting,
  /// a new list or filter AfterTreeTableChanged.
  /// </summary>
  internal class SuggestionBox : TreeTableControl
  {
    public event EventHandler<TreeViewHandlerEventArgs> ItemInserting;
    public event EventHandler AcceptItem;
    public event EventHandler AfterTreeTableChanged;
    public event EventHandler SelectionChanged;
    public new event XtraScrollEventHandler Scroll;

    public SuggestionBox()
    {
      EnterPressed += (s, e) => AcceptItem?.Invoke(this, e);
      DoubleClickOnItem += (s, e) => { if (e.Row != null) ItemInserting?.Invoke(this, new TreeViewHandlerEventArgs(e.Row)); };
      SelectedIndexChanged += (s, e) => SelectionChanged?.Invoke(this, e);
      FiltrationFinished += (s, e) => { itemsPending = false; AfterTreeTableChanged?.Invoke(this, EventArgs.Empty); };
    }

    public event EventHandler<FilterEventArgs> Filtering { add { FiltrationFinished += value; } remove { FiltrationFinished -= value; } }
    public event EventHandler<TreeCancelEventArgs> NodeExpanding { add { BeforeExpand += value; } remove { BeforeExpand -= value; } }
    public event EventHandler<TreeCancelEventArgs> NodeCollapsing { add { BeforeCollapse += value; } remove { BeforeCollapse -= value; } }

    // Items set between BeginUpdate and EndUpdate become rows (filtered) only at EndUpdate; till then they count as rows.
    private bool itemsPending;

    public IList Items
    {
      get { return DataSource; }
      set { itemsPending = true; DataSource = value; AfterTreeTableChanged?.Invoke(this, EventArgs.Empty); }
    }

    public int Count { get { return VisibleItemsCount; } }
    public int SelectedIndex { get { return InternalSelectedIndex; } }
    public bool CanUseSelection { get { return SelectionActive; } }
    public bool AllowCircularList { get { return AllowCircularNavigation; } set { AllowCircularNavigation = value; } }
    public Color SelectionColor { get { return SelectionSolidColor; } set { SelectionSolidColor = value; } }
    // An inactive selection is drawn by its border only.
    public Color InactiveSelectionColor { get { return SelectionBorderColor; } set { SelectionBorderColor = value; } }
    // Rows are always whole rows and top-level items have no root row above them: both as the window sets them.
    public bool ShowRoot { get; set; }
    public bool FullRowSelect { get; set; }

    public bool HasRows() { return VisibleItemsCount > 0 || (itemsPending && IsDataSourceValid); }
    public int GetSelectedCount() { return SelectedItem == null ? 0 : 1; }
    public int GetRowHeight() { return GetFullRowHeight(); }
    public void SetFilterText(string text) { DoFiltering(text); }
    public void SelectPath(TreePath path, bool activate) { SelectedPath = path; if (activate) SelectionActive = true; }
    // Selecting a row scrolls it into view.
    public void EnsureVisible(int index, bool select) { if (select || !IsItemVisible(index)) InternalSelectedIndex = index; }
    public TreeTableRow GetRow(int index) { return GetTreeTableRow(index); }
    public Rectangle GetNodeBounds(int index) { return GetRowBounds(index); }
    public void ForEachChild(int index, Predicate<int> action) { ProcessVisibleChildren(index, action); }

    public bool NodeHasCheckedChildren(int index)
    {
      TreeTableRow row = GetTreeTableRow(index);
      if (row == null || row.FilteredChildren == null)
        return false;
      return row.FilteredChildren.Exists(child => GetProperty(child, "TreeCheckBoxProperty", CheckState.Unchecked) != CheckState.Unchecked);
    }

    protected override void OnScroll(object sender, XtraScrollEventArgs e)
    {
      base.OnScroll(sender, e);
      Scroll?.Invoke(this, e);
    }
  }
}
