/*
 * Holds the control's shared state and the helpers the other parts call. The state covers row
 * height, the main table, the views for each ListViewKind, the visible-row window, hover and
 * resize hit info, the selection index and the set of checked items. Every selection move passes
 * through CoerceRowIndex, which keeps an index inside the visible rows; it wraps around the ends
 * only for a single Up or Down press when circular lists are enabled. Cell controls return
 * TreeCellAction flags, and ExecuteCellAction turns them into collapse, expand, check toggles or a
 * selection move. GetCellBounds turns column positions and widths into scroll-relative rectangles
 * for drawing, width measuring and visibility checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Internal;
using Devart.SytaTor.ZalbeLia.MemberList.Views;
using Devart.Shell;
using U3FA;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
    internal partial class TreeTableControl : XtraScrollableControl
    {
        /// <summary>
        /// Horizontal offset per nesting level: a nested table starts at Level * tablesIndent.
        /// SetView replaces this starting value with the view's own indent.
        /// </summary>
        private int tablesIndent = 20;

        /// <summary>
        /// Uniform height of every row, used by all row-to-pixel and pixel-to-row arithmetic. It
        /// stays zero until SetView sets it to the view's height plus 2, and CalculateVisibleRows
        /// does nothing while it is zero.
        /// </summary>
        private int rowHeight;
        private readonly TreeTableDataController dataController;
        private TreeTable mainTable;
        /// <summary>
        /// Built on the first GetView call, with one view per ListViewKind. Font changes are pushed
        /// into all of them.
        /// </summary>
        private SortedList<ListViewKind, FlatView> views;
        private bool firstShow = true;
        /// <summary>
        /// Client rectangle captured by UpdateScrollSize. StretchTables, IsRowVisible and
        /// GetScrollPositionForRow measure against it.
        /// </summary>
        private Rectangle viewRectangle;
        /// <summary>
        /// firstVisibleRow and endVisibleRow form the half-open window [first, end) set by
        /// CalculateVisibleRows. endVisibleRow can go past the row count, so loops also check
        /// VisibleCount.
        /// </summary>
        private int firstVisibleRow;
        private int visibleRowCount;
        private int endVisibleRow;
        /// <summary>
        /// Cell under the mouse pointer. DrawRow uses it to set IsMouseOver for exactly one cell.
        /// </summary>
        private TreeTableHitInfo hotHitInfo;
        private int selectedIndex;
        /// <summary>
        /// Column border under the pointer while no drag is in progress. DrawRows uses it to draw
        /// the resize marker.
        /// </summary>
        private ResizeTableInfo hoverResizeInfo;
        /// <summary>
        /// True only while UpdateScrollSize runs. UpdateLayoutAt returns at once while it is set,
        /// so any layout request raised by the scroll-size change is skipped.
        /// </summary>
        private bool isUpdatingScroll;
        /// <summary>
        /// Set by a left mouse-down on a column border and cleared on mouse-up or mouse-leave.
        /// While it is set, mouse moves resize that column instead of tracking hover.
        /// </summary>
        private ResizeTableInfo activeResizeInfo;
        private readonly HashSet<DeclarationCompletionItem> checkedItems = new HashSet<DeclarationCompletionItem>();
        /// <summary>
        /// Last key and its Environment.TickCount, used to tell a held-down key from separate
        /// presses.
        /// </summary>
        private (Keys key, int tick) lastKeyPress;
        /// <summary>
        /// Clamps a row index into [0, VisibleCount - 1]. Example with 10 rows: -1 becomes 9 for a
        /// single Up press when circular lists are on, otherwise 0; 10 becomes 0 or 9 in the same
        /// way. IsKeyRepeated is reached only for Up and Down, so only those keys update
        /// lastKeyPress. With no rows, a non-negative index becomes -1 unless wrapping applies.
        /// </summary>
        private int CoerceRowIndex(int a, Keys c)
        {
            bool allowCirculMove = (c == Keys.Up || c == Keys.Down) && !IsKeyRepeated(c) && AllowCircularList;
            if (a < 0)
            {
                a = allowCirculMove ? dataController.VisibleCount - 1 : 0;
            }
            else if (a >= dataController.VisibleCount)
            {
                a = allowCirculMove ? 0 : dataController.VisibleCount - 1;
            }
            return a;
        }

        /// <summary>
        /// The same key again within 200 ms counts as a repeat. Holding Up at the first row
        /// therefore stops there instead of cycling. Every call records the press, so a run of
        /// auto-repeats stays a repeat.
        /// </summary>
        private bool IsKeyRepeated(Keys key)
        {
            int now = Environment.TickCount;
            bool res = key == lastKeyPress.key && now - lastKeyPress.tick < 200;
            lastKeyPress = (key, now);
            return res;
        }

        private ITreeTableView view;
        private bool selectionActive;
        /// <summary>
        /// Replaced by the SelectedLine colour in ApplyVisualStyle.
        /// </summary>
        private Color selectionBorderColor = Color.FromArgb(49, 128, 179);

        private Color selectionBackColor = Color.Blue;
        private Color cellBorderColor = Color.LightGray;

        /// <summary>
        /// Row is the full cell rectangle. Border is one pixel smaller on the right and bottom, so
        /// DrawRectangle stays inside the cell. Content has the column paddings removed.
        /// </summary>
        private enum CellBounds
        {
            Row = 0,
            Border = 1,
            Content = 2
        }

        public Color CellBorderColor
        {
            get => cellBorderColor;
            set => cellBorderColor = value;
        }

        public int FilteredItemsCount => dataController.FilteredCount;

        public override Font Font
        {
            get => base.Font;
            set
            {
                base.Font = value;
                views?.ForEach(i => { i.Value.TextFont = value; });
            }
        }

        public bool IsEmpty => dataController.VisibleCount == 0;

        /// <summary>
        /// A partly scrolled-out selected row still counts as visible here.
        /// </summary>
        public bool IsSelectedItemVisible => IsRowVisible(selectedIndex, true);

        public int RowHeight
        {
            get => rowHeight;
            private set => rowHeight = value;
        }

        /// <summary>
        /// Null when the data controller returns no row for selectedIndex.
        /// </summary>
        [Browsable(false)]
        public object SelectedItem => dataController.GetRow(selectedIndex)?.Item;

        [Browsable(false)]
        public TreePath SelectedPath => GetPath(selectedIndex);

        /// <summary>
        /// Measured from the current vertical scroll position, so it can be negative when the row
        /// is scrolled above the view.
        /// </summary>
        [Browsable(false)]
        public int SelectedRowTop => GetRowTop(selectedIndex, true);

        public bool SelectionActive
        {
            get => selectionActive;
            private set => selectionActive = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITreeTableView View
        {
            get => view;
            private set => view = value;
        }

        [Browsable(false)]
        public int VisibleItemsCount => dataController.VisibleCount;

        public event EventHandler<TreeTableDoubleClickArgs> DoubleClickOnItem;

        public event EventHandler EnterPressed;

        public event EventHandler<FilteredEventArgs> Filtered;

        public event EventHandler<IEnumerable<DeclarationCompletionItem>> ItemsCheckedChanged;

        public event EventHandler SelectionChanged;

        public event EventHandler UpdateRequested;

        /// <summary>
        /// InsertItem wins over every other flag and only raises EnterPressed. The other flags can
        /// combine and run in this order: collapse, expand, check toggle, then move down.
        /// MoveSelectionDown moves only when the next row is a sibling, meaning it has the same
        /// ParentRow.
        /// </summary>
        private void ExecuteCellAction(TreeCellAction a, TreeTableRow c, int e)
        {
            if (a.HasFlag(TreeCellAction.InsertItem))
            {
                OnEnterPressed();
                return;
            }
            if (a.HasFlag(TreeCellAction.Collapse))
            {
                CollapseRow(c, e);
            }
            if (a.HasFlag(TreeCellAction.Expand))
            {
                dataController.Expand(c, e);
            }
            if (a.HasFlag(TreeCellAction.ToggleCheckBox))
            {
                ToggleCheckState(c, e);
            }
            if (a.HasFlag(TreeCellAction.MoveSelectionDown))
            {
                TreeTableRow nextRow = dataController.GetRow(e + 1);
                if (nextRow != null && nextRow.ParentRow == c.ParentRow)
                {
                    SelectRow(e + 1, true);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Arranges the table of row a and the nested tables under it, then stretches those that
        /// report sparse columns. Indexes outside the visible rows are ignored. Passing false means
        /// already arranged tables are not queued for stretching again.
        /// </summary>
        private void ArrangeTablesFrom(int a)
        {
            if (a >= dataController.VisibleCount || a < 0)
            {
                return;
            }

            using (Graphics graphics = CreateGraphics())
            {
                List<TreeTable> list = new List<TreeTable>();
                ArrangeTable(ref a, graphics, false, list);
                StretchTables(list);
            }
        }

        /// <summary>
        /// a is the row, c the column, e the indexes of empty SkipWhenEmpty columns just before it,
        /// f whether the cell runs to the last column, and g the kind of rectangle. With skipped
        /// columns the cell moves left over their widths. Example: widths 10, 20, 30 at positions
        /// 0, 10, 30, e = [1], c = 2: x becomes 10 instead of 30. The right edge is 40 for an Auto
        /// column; for any other column the skipped 20 is added back, giving 60.
        /// </summary>
        private Rectangle GetCellBounds(int a, int c, IList<int> e, bool f, CellBounds g)
        {
            ReadOnlyCollection<TreeTableColumn> columns = GetTableAt(a).Columns;
            TreeTableColumn treeTableColumn = columns[c];
            int x;
            if (e == null || e.Count == 0)
            {
                x = treeTableColumn.ActualPosition;
            }
            else
            {
                int i = e.First();
                x = columns[i].ActualPosition;
                for (i++; i < c; i++)
                {
                    x += columns[i].ActualWidth;
                }
                x -= e.Skip(1).Sum(index => columns[index].ActualWidth);
            }

            int num5 = x;
            // Adds the width of column c and, when f is set, every column after it up to the end
            // of the table.
            do
            {
                num5 += columns[c++].ActualWidth;
            }
            while (f && c < columns.Count);
            if (treeTableColumn.SizeType != ColumnSizeType.Auto)
            {
                num5 += (e != null ? e.Sum(index => columns[index].ActualWidth) : 0);
            }

            int top = GetRowTop(a, true);
            int num6 = top + RowHeight;
            if (g == CellBounds.Border)
            {
                num5--;
                num6--;
                return Rectangle.FromLTRB(x, top, num5, num6);
            }

            if (g == CellBounds.Content)
            {
                x += treeTableColumn.LeftPadding;
                num5 -= (f ? columns.Last() : treeTableColumn).RightPadding;
            }

            return Rectangle.FromLTRB(x, top, num5, num6);
        }

        /// <summary>
        /// Does nothing unless the row is expanded and has filtered children. Afterwards the
        /// selection is kept on the same item or moved to the collapsed row. Example with the row
        /// at 3 and 4 children: selection 9 becomes 5, and selection 6 (inside the hidden children)
        /// becomes 3.
        /// </summary>
        private void CollapseRow(TreeTableRow a, int c)
        {
            if (!a.IsExpanded || a.FilteredChildren == null || a.FilteredChildren.Count == 0)
            {
                return;
            }

            a.IsExpanded = false;
            dataController.Collapse(a, c);
            if (selectedIndex > c + a.FilteredChildren.Count)
            {
                SelectRow(selectedIndex - a.FilteredChildren.Count, scrollToSelection: false, activateSelection: true);
            }
            else if (selectedIndex > c)
            {
                SelectRow(c, scrollToSelection: false, activateSelection: true);
            }

            Invalidate();
        }

        /// <summary>
        /// All views share the provider's IoC container and the current Font, and they differ only
        /// in type and constructor flags. A colour schema is applied to each view once they are
        /// created.
        /// </summary>
        private void CreateViews(Guid providerId)
        {
            IIocContainer container = ServiceManager.GetContainer(providerId);
            views = new SortedList<ListViewKind, FlatView>
            {
                [ListViewKind.List] = new FlatViewWithTypes(container, Font),
                [ListViewKind.Hierarchical] = new HierarchicalView(container, Font, false, false, false),
                [ListViewKind.HierarchicalTypesSorted] = new HierarchicalView(container, Font, false, true, false),
                [ListViewKind.AllMergedWithTablesFirst] = new HierarchicalView(container, Font, true, false, true),
                [ListViewKind.TypeWithTablesFirst] = new HierarchicalView(container, Font, true, false, false),
                [ListViewKind.TypeSortedWithTablesFirst] = new HierarchicalView(container, Font, true, true, false),
                [ListViewKind.Type] = new HierarchicalView(container, Font, true, true, true),
            };
            views.ForEach(i => { i.Value.UpdateColorSchema(); });
        }
    }
}
