/*
 * Data and geometry helpers. The completion list is built from declarations, an optional
 * incomplete-item marker and snippets, and the view is chosen per view model. Row indexes are
 * mapped to tables, pixel tops, scroll positions and tree paths. Check states pass down from
 * top-level rows to their children and up from children to their parent. checkedItems is kept in
 * step with checked rows, and every toggle is reported through ItemsCheckedChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.MemberList;
using Devart.Shell;
using U3FA;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
    internal partial class TreeTableControl
    {
        /// <summary>
        /// With no active scope, declarations are skipped. Full mode can still add snippets when
        /// the CodeSnippets feature is available.
        /// </summary>
        private IEnumerable<ICompletionItem> GetCompletionItems(MemberListViewModel a, CompletionMode c)
        {
            List<ICompletionItem> list = string.IsNullOrEmpty(a.ActiveScope) ? new List<ICompletionItem>() : GetDeclarationItems(a);
            if (c == CompletionMode.Full && ServiceManager.Features.IsAvailable("CodeSnippets"))
            {
                IList<ICompletionItem> snippetList = new CodeSnippetDataProvider(a.ProviderId).GetSnippetList(a.Feature);
                if (snippetList != null)
                {
                    list.AddRange(snippetList);
                }
            }

            return list;
        }

        /// <summary>
        /// The repository snapshot for the scope is created before the list is built. An incomplete
        /// item is inserted at index 0, so it becomes the first row.
        /// </summary>
        private List<ICompletionItem> GetDeclarationItems(MemberListViewModel a)
        {
            ((IDeclarationRepositorySnapshot)ServiceManager.GetService<IDeclarationRepository>()).CreateSnapshot(a.ActiveScope);
            List<ICompletionItem> list = CompletionItemsUtil.GetList(a);
            if (a.IncompleteInfo.IsIncomplete)
            {
                list.Insert(0, new IncompleteItem(a.IncompleteInfo));
            }

            return list;
        }

        /// <summary>
        /// Scrolls only as far as needed and keeps the horizontal position. A row above the view
        /// goes to the top. For a row below it, example: height 18, view 100, scroll 0, row 6:
        /// bottom 126 &gt; 100, so the scroll becomes 0 + 26 + 1 = 27.
        /// </summary>
        private Point GetScrollPositionForRow(int a)
        {
            int value = base.HorizontalScroll.Value;
            int value2 = base.VerticalScroll.Value;
            int num = GetRowTop(a, relativeToScroll: false);
            int num2 = num + RowHeight;
            Rectangle rectangle = new Rectangle(value, value2, viewRectangle.Width, viewRectangle.Height);
            if (num < rectangle.Top)
            {
                value2 = num;
            }
            else if (num2 > rectangle.Bottom)
            {
                value2 = rectangle.Top + (num2 - rectangle.Bottom) + 1;
            }

            return new Point(value, value2);
        }

        /// <summary>
        /// A child row lives in its parent's Table. Top-level rows and null rows fall back to
        /// mainTable.
        /// </summary>
        private TreeTable GetTable(TreeTableRow a)
        {
            return a?.ParentRow?.Table ?? mainTable;
        }

        private TreeTable GetTableAt(int a)
        {
            return GetTable(dataController.GetRow(a));
        }

        /// <summary>
        /// Assumes uniform rows. Example: row 5, height 18, scroll 36 gives 54 relative to scroll
        /// or 90 absolute.
        /// </summary>
        private int GetRowTop(int a, bool relativeToScroll)
        {
            int num = a * RowHeight;
            if (relativeToScroll)
            {
                num -= base.VerticalScroll.Value;
            }

            return num;
        }

        /// <summary>
        /// Collects items from the row up through its parents and reverses them, so the path runs
        /// root first.
        /// </summary>
        private TreePath GetPath(int a)
        {
            List<object> list = new List<object>();
            TreeTableRow treeTableRow = dataController.GetRow(a);
            while (treeTableRow != null)
            {
                list.Add(treeTableRow.Item);
                treeTableRow = treeTableRow.ParentRow;
            }

            list.Reverse();
            return new TreePath(list);
        }

        /// <summary>
        /// Views are built on the first non-null view model. The kind defaults to List when the
        /// context info is missing.
        /// </summary>
        private ITreeTableView GetView(MemberListViewModel a)
        {
            if (a == null)
            {
                return null;
            }

            if (views == null)
            {
                CreateViews(a.ProviderId);
            }

            return views?[a?.ContextInfo?.ViewKind ?? ListViewKind.List];
        }

        private bool IsIncompleteItemRow(int a)
        {
            return dataController.GetRow(a)?.Item is IncompleteItem;
        }

        /// <summary>
        /// With allowPartial, only the window check applies. Otherwise the last window row must end
        /// inside viewRectangle, and the first window row must not start above the top.
        /// </summary>
        private bool IsRowVisible(int a, bool allowPartial)
        {
            bool flag = a >= firstVisibleRow && a < endVisibleRow;
            if (!flag || allowPartial)
            {
                return flag;
            }

            if (a == endVisibleRow - 1)
            {
                Rectangle rectangle = GetCellBounds(a, 0, null, true, CellBounds.Row);
                return rectangle.Bottom <= viewRectangle.Bottom;
            }

            if (a == firstVisibleRow)
            {
                Rectangle rectangle2 = GetCellBounds(a, 0, null, true, CellBounds.Row);
                return rectangle2.Top >= 0;
            }

            return flag;
        }

        private void OnDoubleClickOnItem(TreeTableHitInfo a)
        {
            DoubleClickOnItem?.Invoke(this, new TreeTableDoubleClickArgs(a.Row, SelectionActive));
        }

        private void OnEnterPressed()
        {
            EnterPressed?.Invoke(this, EventArgs.Empty);
        }

        private void OnFiltered(FilteredEventArgs a)
        {
            Filtered?.Invoke(this, a);
        }

        private void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only direct filtered children change, and only those whose state differs. Cascading
        /// never checks a system-column item, but it does uncheck one.
        /// </summary>
        private void SetChildrenCheckState(TreeTableRow a, CheckState c)
        {
            if (a.FilteredChildren == null)
            {
                return;
            }

            foreach (TreeTableRow filteredChild in a.FilteredChildren)
            {
                DeclarationCompletionItem declarationCompletionItem = filteredChild.Item as DeclarationCompletionItem;
                if ((declarationCompletionItem == null || !declarationCompletionItem.IsSystemColumn || c != CheckState.Checked) && filteredChild.CheckState != c)
                {
                    SetCheckState(filteredChild, c);
                }
            }
        }

        /// <summary>
        /// Only Checked rows stay in checkedItems; Unchecked and Indeterminate rows are removed.
        /// The cast requires the row item to be a DeclarationCompletionItem.
        /// </summary>
        private void SetCheckState(TreeTableRow a, CheckState c)
        {
            a.CheckState = c;
            if (c == CheckState.Checked)
            {
                checkedItems.Add((DeclarationCompletionItem)a.Item);
            }
            else
            {
                checkedItems.Remove((DeclarationCompletionItem)a.Item);
            }
        }

        /// <summary>
        /// System-column children are ignored. If all other children share a state, the parent
        /// takes it; a mix gives Indeterminate, for example Checked plus Unchecked. With no
        /// eligible child the parent is left unchanged.
        /// </summary>
        private void UpdateParentCheckState(TreeTableRow a)
        {
            CheckState? checkState = null;
            foreach (TreeTableRow filteredChild in a.FilteredChildren)
            {
                DeclarationCompletionItem declarationCompletionItem = filteredChild.Item as DeclarationCompletionItem;
                if (declarationCompletionItem != null && declarationCompletionItem.IsSystemColumn)
                {
                    continue;
                }

                if (!checkState.HasValue)
                {
                    checkState = filteredChild.CheckState;
                    continue;
                }

                if (checkState != filteredChild.CheckState)
                {
                    checkState = CheckState.Indeterminate;
                    break;
                }
            }

            if (checkState.HasValue)
            {
                SetCheckState(a, checkState.Value);
            }
        }

        /// <summary>
        /// Checked becomes Unchecked, and both Unchecked and Indeterminate become Checked. Checking
        /// a table-source item expands it first, and nothing changes if Expand returns false. A
        /// child updates its parent, while a top-level row cascades to its children. Subscribers
        /// receive the live checkedItems set.
        /// </summary>
        private void ToggleCheckState(TreeTableRow a, int c)
        {
            CheckState checkState = ((a.CheckState == CheckState.Checked) ? CheckState.Unchecked : CheckState.Checked);
            if (checkState == CheckState.Checked && a.Item is DeclarationCompletionItem declarationCompletionItem && declarationCompletionItem.IsTableSource && !dataController.Expand(a, c))
            {
                return;
            }

            SetCheckState(a, checkState);
            if (a.ParentRow != null)
            {
                UpdateParentCheckState(a.ParentRow);
            }
            else
            {
                SetChildrenCheckState(a, checkState);
            }

            Invalidate();
            ItemsCheckedChanged?.Invoke(this, checkedItems);
        }

        /// <summary>
        /// Setting the same view again only marks the main table for rearrangement. Otherwise the
        /// old view's handler is removed and the main table, row height (plus 2), indent and
        /// handler come from the new view. A null model clears View and mainTable but keeps the old
        /// row height and indent.
        /// </summary>
        private void SetView(MemberListViewModel a)
        {
            ITreeTableView treeTableView = GetView(a);
            if (View != null && View == treeTableView)
            {
                mainTable.IsArranged = false;
                return;
            }

            if (View != null)
            {
                View.Invalidated -= OnViewInvalidated;
            }

            View = treeTableView;
            mainTable = View?.GetMainTable();
            if (View != null)
            {
                RowHeight = View.GetRowHeight() + 2;
                tablesIndent = View.GetTablesIndent();
                View.Invalidated += OnViewInvalidated;
            }
        }
    }
}
