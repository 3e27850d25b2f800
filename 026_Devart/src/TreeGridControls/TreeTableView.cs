/*
 * Shows a scrollable, owner-drawn grid in which a row can open into a nested table of child rows,
 * fed by an ITreeTableProvider and a flat DataSource list. LoadRows turns each data item into a
 * top-level row in allRows and builds rows, the flattened display list, through FilterRow, which
 * asks the provider for children and the active filter for each item's action. ExpandRow,
 * CollapseRow and ApplyFilter later splice or rebuild that list. RefreshView sets the scroll size,
 * works out the visible row range, measures column widths per table and stretches sparse columns,
 * and OnPaint then draws only the visible rows through the provider's cell renderers. Keyboard and
 * mouse input reach those renderers first and fall back to row navigation, selection and column
 * resizing. BeginUpdate/EndUpdate hold back reloads and refreshes until the outermost EndUpdate.
 */
namespace TreeGridControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using DevExpress.XtraEditors;
    using Devart.SytaTor.ZalbeLia;
    using CompletionFiltration;
    using MouseEvents;
    using PaintEvents;
    using Renderers;
    using TreeRendering;
    using TreeTable.ExpandableCells;
    using TreeTableEvents;
    using TreeTableHitTesting;
    using TreeTableProviders;

    internal class TreeTableView : XtraScrollableControl
    {
        /// <summary>
        /// Pen colour for every cell border line drawn by DrawCellBorders.
        /// </summary>
        private System.Drawing.Color gridColor = System.Drawing.Color.LightGray;
        /// <summary>
        /// This colour and headerBottomColor are the top and bottom stops of the vertical gradient
        /// that fills the focused selection when selectionKind is Gradient.
        /// </summary>
        private System.Drawing.Color headerTopColor = System.Drawing.Color.FromArgb(255, 254, 253);
        private System.Drawing.Color headerBottomColor = System.Drawing.Color.FromArgb(140, 195, 226);
        /// <summary>
        /// Outline drawn around each selection rectangle, whether the view is focused or not.
        /// </summary>
        private System.Drawing.Color borderColor = System.Drawing.Color.FromArgb(49, 128, 179);
        /// <summary>
        /// Solid fill for the focused selection when selectionKind is anything other than Gradient.
        /// </summary>
        private System.Drawing.Color selectionColor = System.Drawing.Color.Blue;
        private System.Drawing.Color textColor = System.Drawing.Color.Black;
        public event EventHandler<TreeTableCellEventArgs> CellClick;
        public event EventHandler ItemActivated;
        public event EventHandler SelectionChanged;
        public event EventHandler FocusChanged;
        public event EventHandler ColumnResized;
        public event EventHandler<FilterEventArgs> Filtering;
        public event EventHandler<ItemPropertyArgs> ItemPropertyChanged;
        public event EventHandler<TreeCancelEventArgs> Expanding;
        public event EventHandler<TreeCancelEventArgs> Collapsing;
        private SelectionKind selectionKind;
        /// <summary>
        /// When false, a mouse press never starts a column drag and the hover splitter line is not
        /// tracked; the split cursor still shows over a splitter.
        /// </summary>
        private bool resizeEnabled;
        /// <summary>
        /// Supplies the root table, child items, child tables, cell renderers and column spans.
        /// Most paths use it without a null check, so it must be set before rows are loaded or
        /// painted.
        /// </summary>
        private ITreeTableProvider provider;
        /// <summary>
        /// Table used for the cells of top-level rows. GetTableOf returns it for any row without a
        /// parent. LoadTableLayout sets it, and LoadRows loads nothing while it is null.
        /// </summary>
        private TreeTable rootTable;
        /// <summary>
        /// One row per DataSource item, in source order and unfiltered, top level only. Nested rows
        /// are reached through each row's AllChildren.
        /// </summary>
        private System.Collections.Generic.List<TreeTableRow> allRows = new System.Collections.Generic.List<TreeTableRow>();
        /// <summary>
        /// Flattened display list: each shown row is followed directly by its shown descendants.
        /// Every public row index refers to this list, and ApplyFilter replaces it with a new list.
        /// </summary>
        private System.Collections.Generic.List<TreeTableRow> rows = new System.Collections.Generic.List<TreeTableRow>();
        private System.Collections.IList dataSource;
        /// <summary>
        /// Pixels of indent per nesting level. LoadTableLayout overwrites it from the provider, and
        /// MeasureTable multiplies it by a table's level to place that table's first column.
        /// </summary>
        private int indentWidth = 20;
        private ICompletionFilter activeFilter;
        private string filterText;
        /// <summary>
        /// Number of rows kept only because a descendant passed the filter. GetVisibleRowCount
        /// subtracts it from rows.Count.
        /// </summary>
        private int parentOnlyRowCount;
        /// <summary>
        /// Client rectangle captured in UpdateScrollSize. Its width is the target for stretching
        /// and its height bounds the scroll-into-view test.
        /// </summary>
        private System.Drawing.Rectangle viewBounds;
        /// <summary>
        /// First row index inside the viewport. visibleRowEnd is exclusive, and pageRowCount is
        /// their difference; UpdateVisibleRange sets all three.
        /// </summary>
        private int firstVisibleRow;
        private int pageRowCount;
        private int visibleRowEnd;
        /// <summary>
        /// The view's own focus flag, separate from Windows focus. It decides whether the selection
        /// is filled and whether arrow keys move the selection or only focus the view.
        /// </summary>
        private bool focused;
        /// <summary>
        /// Index into rows of the current row. Clamping against an empty list leaves it at -1.
        /// </summary>
        private int currentRowIndex;
        private int itemHeight;
        /// <summary>
        /// True when any root column draws top, bottom or line borders. Each row then takes one
        /// extra pixel of pitch for the grid line.
        /// </summary>
        private bool hasRowLines;
        /// <summary>
        /// Cell under the mouse, used by DrawRows for the hover state. hoverResize is the splitter
        /// under the mouse, and activeResize is the splitter being dragged, set on left press and
        /// cleared on release or leave.
        /// </summary>
        private TreeTableHitInfo hoverHit;
        private ResizeTableInfo hoverResize;
        private ResizeTableInfo activeResize;
        /// <summary>
        /// Last key seen and when, so IsKeyRepeat can tell held keys from fresh presses.
        /// </summary>
        private System.Collections.Generic.KeyValuePair<Keys, DateTime> lastKeyDown;
        private bool firstShow = true;
        /// <summary>
        /// Nesting depth of BeginUpdate calls. While above zero, reloads and refreshes are
        /// deferred.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// Set when DataSource changes during an update so EndUpdate rebuilds the rows from the new
        /// list.
        /// </summary>
        private bool reloadPending;
        /// <summary>
        /// Set while AutoScrollMinSize is being changed. RefreshView does nothing while it is set,
        /// so a refresh raised by that change does not run inside UpdateScrollSize.
        /// </summary>
        private bool updatingScrollSize;
        /// <summary>
        /// When true, a single Up or Down press past either end jumps to the other end.
        /// </summary>
        private bool wrapAround;

        /// <summary>
        /// How ChangeCurrentRow treats a request. Select always moves the current row. Navigate
        /// moves it only when the view is already focused and otherwise only focuses the view.
        /// SelectAndFocus does both.
        /// </summary>
        private enum RowSelectMode
        {
            Select,
            Navigate,
            SelectAndFocus
        }

        /// <summary>
        /// Vertical and horizontal band of a cell, from widest to narrowest. Outer includes the
        /// grid lines, Border is the band the lines are drawn on, Inner excludes the lines, and
        /// Content also excludes the column padding.
        /// </summary>
        private enum CellPart
        {
            Outer,
            Border,
            Inner,
            Content
        }

        /// <summary>
        /// Enables double-buffered user painting, repaint on resize and auto-scrolling, because
        /// every pixel is drawn in OnPaint.
        /// </summary>
        public TreeTableView()
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            this.AutoScroll = true;
        }
        public Color GetGridColor()
        {
            return gridColor;
        }

        /// <summary>
        /// The colour setters only store the value and do not invalidate, so a change shows at the
        /// next repaint.
        /// </summary>
        public void SetGridColor(Color value)
        {
            gridColor = value;
        }

        public Color GetHeaderTopColor()
        {
            return headerTopColor;
        }

        public void SetHeaderTopColor(Color value)
        {
            headerTopColor = value;
        }

        public Color GetHeaderBottomColor()
        {
            return headerBottomColor;
        }

        public void SetHeaderBottomColor(Color value)
        {
            headerBottomColor = value;
        }

        public Color GetBorderColor()
        {
            return borderColor;
        }

        public void SetBorderColor(Color value)
        {
            borderColor = value;
        }

        public Color GetSelectionColor()
        {
            return selectionColor;
        }

        public void SetSelectionColor(Color value)
        {
            selectionColor = value;
        }

        public Color GetTextColor()
        {
            return textColor;
        }

        public void SetTextColor(Color value)
        {
            textColor = value;
        }

        public SelectionKind GetSelectionKind()
        {
            return selectionKind;
        }

        public void SetSelectionKind(SelectionKind value)
        {
            selectionKind = value;
        }

        public bool IsResizeEnabled()
        {
            return resizeEnabled;
        }

        /// <summary>
        /// Read at each mouse press and move, so a drag already in progress continues after this is
        /// set to false.
        /// </summary>
        public void SetResizeEnabled(bool value)
        {
            resizeEnabled = value;
        }

        /// <summary>
        /// Assigning the same provider again does nothing, and null throws. A new provider reloads
        /// the table layout, but LoadRows(false) rebuilds the rows only when none are loaded yet.
        /// Inside an update the reload waits for EndUpdate.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITreeTableProvider View
        {
            get
            {
                return provider;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                if (provider != value)
                {
                    provider = value;
                    if (!IsUpdating())
                    {
                        LoadTableLayout();
                        LoadRows(false);
                        RefreshView(true);
                    }
                }
            }
        }

        /// <summary>
        /// Outside an update the rows are rebuilt at once. Inside one, only reloadPending is set
        /// and EndUpdate does the reload.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Collections.IList DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
                if (!IsUpdating())
                {
                    LoadRows(true);
                    RefreshView(true);
                }
                else
                {
                    reloadPending = true;
                }
            }
        }

        public ICompletionFilter GetActiveFilter()
        {
            return activeFilter;
        }

        /// <summary>
        /// Only stores the filter. It takes effect at the next LoadRows, or at an ApplyFilter call
        /// whose text differs from the previous text.
        /// </summary>
        public void SetActiveFilter(ICompletionFilter value)
        {
            activeFilter = value;
        }

        /// <summary>
        /// False for a null list as well as an empty one. LoadRows uses it to leave both row lists
        /// empty.
        /// </summary>
        public bool HasItems()
        {
            return dataSource != null && dataSource.Count > 0;
        }

        public bool IsFocused()
        {
            return focused;
        }

        /// <summary>
        /// Raises FocusChanged on every call, even when the value does not change.
        /// </summary>
        public void SetFocused(bool value)
        {
            focused = value;
            OnFocusChanged();
        }

        /// <summary>
        /// The getter returns an empty path when no row is current. The setter expands collapsed
        /// ancestors on the way so the target row exists, then selects it, scrolls to it and
        /// invalidates. An unknown path changes nothing.
        /// </summary>
        [Browsable(false)]
        public TreePath CurrentPath
        {
            get
            {
                return GetPathAt(currentRowIndex);
            }
            set
            {
                int index = FindPathIndex(value, true);
                if (index != -1)
                {
                    SelectRow(index, RowSelectMode.Select, true, false);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no current row or the index is past the end of rows, for
        /// example after a filter shortens the list.
        /// </summary>
        [Browsable(false)]
        public object CurrentItem
        {
            get
            {
                if (currentRowIndex == -1 || currentRowIndex >= rows.Count)
                {
                    return null;
                }
                return rows[currentRowIndex].Item;
            }
        }

        public bool IsWrapAround()
        {
            return wrapAround;
        }

        public void SetWrapAround(bool value)
        {
            wrapAround = value;
        }

        /// <summary>
        /// The setter clamps the value into range, raises SelectionChanged, scrolls the row into
        /// view and repaints.
        /// </summary>
        [Browsable(false)]
        public int CurrentRowIndex
        {
            get
            {
                return currentRowIndex;
            }
            set
            {
                SelectRow(value, RowSelectMode.Select, true, false);
            }
        }

        [Browsable(false)]
        public int RowCount
        {
            get
            {
                return rows.Count;
            }
        }

        /// <summary>
        /// Example: 12 displayed rows, 3 of which are kept only as parents of matching children,
        /// gives 9.
        /// </summary>
        public int GetVisibleRowCount()
        {
            return rows.Count - parentOnlyRowCount;
        }

        private bool IsUpdating()
        {
            return updateCount > 0;
        }

        /// <summary>
        /// Calls nest: only the EndUpdate that brings the counter back to zero reloads the layout,
        /// reloads rows if one is pending or none are loaded, and refreshes.
        /// </summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            updateCount--;
            if (!IsUpdating())
            {
                LoadTableLayout();
                LoadRows(reloadPending);
                RefreshView(true);
            }
        }

        /// <summary>
        /// Cell values are named tags stored on the row itself, not values read from the row's
        /// item.
        /// </summary>
        public bool TryGetCellValue(TreeTableRow row, string name, out object value)
        {
            return row.TryGetTag(name, out value);
        }

        /// <summary>
        /// Returns defaultValue only when the tag is missing. A stored value of another type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public T GetCellValue<T>(TreeTableRow row, string name, T defaultValue)
        {
            object value;
            if (!TryGetCellValue(row, name, out value))
            {
                return defaultValue;
            }
            return (T)value;
        }

        /// <summary>
        /// An out-of-range index is treated like a missing tag and returns defaultValue instead of
        /// throwing.
        /// </summary>
        public T GetCellValueAt<T>(int index, string name, T defaultValue)
        {
            object value;
            if (index < 0 || index >= rows.Count || !TryGetCellValue(rows[index], name, out value))
            {
                return defaultValue;
            }
            return (T)value;
        }

        public object GetCellObject(int index, string name)
        {
            return GetCellValueAt<object>(index, name, null);
        }

        /// <summary>
        /// Reads the old value before overwriting so ItemPropertyChanged carries both values.
        /// Unlike the getters, an out-of-range index throws from the list indexer.
        /// </summary>
        public void SetCellValue(int index, string name, object value)
        {
            var oldValue = GetCellObject(index, name);
            var row = rows[index];
            row.SetTag(name, value);
            OnItemPropertyChanged(row.Item, index, name, oldValue, value);
        }

        /// <summary>
        /// Unlike the CurrentPath setter, this does not expand anything: a path through a collapsed
        /// row gives null.
        /// </summary>
        public object GetItemByPath(TreePath path)
        {
            var index = FindPathIndex(path, false);
            if (index == -1)
            {
                return null;
            }
            return rows[index].Item;
        }

        public TreeTableRow GetRowAt(int index)
        {
            if (index >= 0 && index < rows.Count)
            {
                return rows[index];
            }
            return null;
        }

        /// <summary>
        /// Searches only the root table's columns by exact name and returns the first match, or -1
        /// for an empty name or when no layout is loaded.
        /// </summary>
        public int GetColumnIndex(string name)
        {
            var result = -1;
            if (!string.IsNullOrEmpty(name) && rootTable != null)
            {
                for (int i = 0; i < rootTable.Columns.Count; i++)
                {
                    var column = rootTable.Columns[i];
                    if (column.Name == name)
                    {
                        result = i;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Calls predicate with the index of each following row whose ParentRow is the given row,
        /// and stops at the first row with another parent or when predicate returns false.
        /// </summary>
        public void ForEachChild(int index, Predicate<int> predicate)
        {
            if (index >= 0 && index < rows.Count && predicate != null)
            {
                var row = rows[index];
                for (int i = index + 1; i < rows.Count; i++)
                {
                    if (rows[i].ParentRow != row || !predicate(i))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Parents always sit above their children in rows, so the search walks upward from the row
        /// just above. Returns -1 for top-level rows and out-of-range indexes.
        /// </summary>
        public int GetParentRowIndex(int index)
        {
            var result = -1;
            if (index >= 0 && index < rows.Count)
            {
                var parent = rows[index].ParentRow;
                if (parent != null)
                {
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (rows[i] == parent)
                        {
                            result = i;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A row's own cells use its parent's table. row.Table holds the table of the row's
        /// children, set by BuildChildRows or FilterRow.
        /// </summary>
        private TreeTable GetTableOf(TreeTableRow row)
        {
            if (row.ParentRow == null)
            {
                return rootTable;
            }
            return row.ParentRow.Table;
        }

        private TreeTable GetTableAt(int index)
        {
            if (rows.Count <= index || index <= -1)
            {
                return null;
            }
            return GetTableOf(rows[index]);
        }

        /// <summary>
        /// Expanding an already expanded row does nothing unless force is true. A forced expand
        /// first removes the existing child rows so they are not inserted twice. Expanding handlers
        /// can cancel.
        /// </summary>
        public void ExpandRow(int index, bool force = false)
        {
            if (provider == null)
            {
                throw new InvalidOperationException();
            }
            if (rows.Count == 0 || index > rows.Count || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            var row = rows[index];
            if (row.IsExpanded && !force)
            {
                return;
            }
            var args = new TreeCancelEventArgs(row.Item, GetPathAt(index));
            OnExpanding(args);
            if (!args.Cancel)
            {
                int removedCount = 0;
                int removedStart;
                int removedEnd;
                // removedCount is the number of old child rows taken out, so the current row
                // shifts by the net change below.
                if (RemoveChildRows(index, out removedStart, out removedEnd))
                {
                    removedCount = removedEnd - removedStart;
                }
                row.IsExpanded = true;
                // Uses the cached, filtered children when this row has been loaded before, and
                // otherwise asks the provider. When there are no children, the row stays marked
                // expanded with no rows inserted.
                var childRows = BuildChildRows(row);
                if (childRows != null && childRows.Count > 0)
                {
                    rows.InsertRange(index + 1, childRows);
                    // Keeps the same row current. Example: current row 10, expanding row 4 removes
                    // 3 old rows and inserts 5, so the current row becomes 12.
                    if (currentRowIndex > index)
                    {
                        ChangeCurrentRow(currentRowIndex + (childRows.Count - removedCount), RowSelectMode.Select, false, false);
                    }
                    // Only the newly shown table is measured, starting at its first child row.
                    RefreshAfterExpand(index + 1);
                }
            }
        }

        /// <summary>
        /// Ancestors on the path are expanded as needed to reach the row, and then the row itself
        /// is expanded.
        /// </summary>
        public void ExpandPath(TreePath path, bool force = false)
        {
            var index = FindPathIndex(path, true);
            if (index != -1)
            {
                ExpandRow(index, force);
            }
        }

        /// <summary>
        /// Removes the displayed descendants of the row at index. start is the first removed index
        /// and end is exclusive; both are 0 when nothing is removed. The row is always left marked
        /// collapsed.
        /// </summary>
        private bool RemoveChildRows(int index, out int start, out int end)
        {
            start = end = 0;
            bool removed = false;
            var row = rows[index];
            if (row.IsExpanded && row.FilteredChildren != null && row.FilteredChildren.Count > 0)
            {
                // index plus the direct child count never passes the block of descendants, so the
                // scan starts there. It then moves past every row whose table is nested deeper
                // than the row's own level.
                end = index + row.FilteredChildren.Count;
                int level = GetTableOf(row).headerHeight;
                while (end < rows.Count)
                {
                    // Stops at the first row at the same or a shallower level, which is the next
                    // sibling or an ancestor's sibling. Example: row 4 with 3 childless children
                    // gives end 8, so rows 5 to 7 are removed.
                    if (GetTableOf(rows[end]).headerHeight <= level)
                    {
                        break;
                    }
                    end++;
                }
                start = index + 1;
                rows.RemoveRange(start, end - start);
                removed = true;
            }
            row.IsExpanded = false;
            return removed;
        }

        /// <summary>
        /// Throws without a provider or for a bad index, and does nothing for a collapsed row.
        /// Collapsing handlers can cancel. The scroll size and visible range are recomputed without
        /// remeasuring column widths.
        /// </summary>
        public void CollapseRow(int index)
        {
            if (provider == null)
            {
                throw new InvalidOperationException();
            }
            if (rows.Count == 0 || index > rows.Count || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            var row = rows[index];
            if (!row.IsExpanded)
            {
                return;
            }
            var args = new TreeCancelEventArgs(row.Item, GetPathAt(index));
            OnCollapsing(args);
            if (!args.Cancel)
            {
                int removedStart;
                int removedEnd;
                if (RemoveChildRows(index, out removedStart, out removedEnd))
                {
                    // A current row that was inside the removed block moves to the collapsed row.
                    // One below the block moves up by the block size: removing 5 to 8 (3 rows)
                    // moves row 12 to 9.
                    if (currentRowIndex >= removedStart && currentRowIndex < removedEnd)
                    {
                        ChangeCurrentRow(index, RowSelectMode.Select, false, false);
                    }
                    else if (currentRowIndex >= removedEnd)
                    {
                        int removedCount = removedEnd - removedStart;
                        ChangeCurrentRow(currentRowIndex - removedCount, RowSelectMode.Select, false, false);
                    }
                }
                UpdateScrollSize();
                UpdateVisibleRange(VerticalScroll.Value);
                Invalidate();
            }
        }

        /// <summary>
        /// Does not expand ancestors: a path through a collapsed row is not found and nothing
        /// happens.
        /// </summary>
        public void CollapsePath(TreePath path)
        {
            int index = FindPathIndex(path, false);
            if (index != -1)
            {
                CollapseRow(index);
            }
        }

        /// <summary>
        /// The bounds are relative to the current scroll position. An unknown or hidden path gives
        /// Rectangle.Empty.
        /// </summary>
        public Rectangle GetPathBounds(TreePath path)
        {
            int index = FindPathIndex(path, false);
            if (index != -1)
            {
                return GetRowBounds(index);
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Joins the inner bounds of the first and last columns of the row's table. Spans are
        /// applied through the ref column index.
        /// </summary>
        public Rectangle GetRowBounds(int index)
        {
            var row = rows[index];
            int column = 0;
            Rectangle first = GetCellBounds(ref column, index, CellPart.Inner);
            column = GetTableOf(row).Columns.Count - 1;
            Rectangle last = GetCellBounds(ref column, index, CellPart.Inner);
            return Rectangle.FromLTRB(first.Left, first.Top, last.Right, last.Bottom);
        }

        /// <summary>
        /// Visible here means inside the computed viewport range, which can include a partly shown
        /// last row.
        /// </summary>
        public bool IsPathVisible(TreePath path)
        {
            var index = FindPathIndex(path, false);
            return index != -1 && IsRowVisible(index);
        }

        /// <summary>
        /// Uses the range set by the last UpdateVisibleRange, so it is stale until the next refresh
        /// after a scroll or resize.
        /// </summary>
        public bool IsRowVisible(int index)
        {
            return index >= firstVisibleRow && index < visibleRowEnd;
        }

        /// <summary>
        /// Walks rows once, matching the path items level by level. A row matches when its table's
        /// level equals the current depth and its item is the same object reference. When expand is
        /// true, a collapsed intermediate row is expanded, which inserts its children directly
        /// after it so the same scan continues into them. When expand is false, the search stops
        /// there and returns -1.
        /// </summary>
        private int FindPathIndex(TreePath path, bool expand)
        {
            int result = -1;
            if (path != null && !path.IsEmpty)
            {
                int level = 0;
                object item = path.Items[level];
                for (int i = 0; i < rows.Count; i++)
                {
                    var row = rows[i];
                    if (GetTableOf(row).headerHeight == level && row.Item == item)
                    {
                        level++;
                        if (level < path.Items.Length)
                        {
                            if (!row.IsExpanded)
                            {
                                if (!expand)
                                {
                                    break;
                                }
                                ExpandRow(i);
                            }
                            item = path.Items[level];
                        }
                        else
                        {
                            result = i;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects items from the row up through its ParentRow chain and reverses them, so the
        /// path runs from the top-level item down. An out-of-range index gives an empty path.
        /// </summary>
        private TreePath GetPathAt(int index)
        {
            var items = new System.Collections.Generic.List<object>();
            if (index >= 0 && index < rows.Count)
            {
                for (var row = rows[index]; row != null; row = row.ParentRow)
                {
                    items.Add(row.Item);
                }
                items.Reverse();
            }
            return new TreePath(items);
        }

        /// <summary>
        /// Returns the flattened descendant rows of parent in display order, each child followed by
        /// its own expanded descendants, or null when there are none. Children loaded before come
        /// from FilteredChildren, so the current filter is kept. Otherwise the provider's items
        /// become new rows; nothing is created unless there are items and a child table.
        /// </summary>
        private System.Collections.Generic.List<TreeTableRow> BuildChildRows(TreeTableRow parent)
        {
            var result = (System.Collections.Generic.List<TreeTableRow>)null;
            if (parent.AllChildren != null)
            {
                if (parent.FilteredChildren != null)
                {
                    result = new System.Collections.Generic.List<TreeTableRow>(parent.FilteredChildren.Count);
                    for (int i = 0; i < parent.FilteredChildren.Count; i++)
                    {
                        var child = parent.FilteredChildren[i];
                        result.Add(child);
                        if (child.IsExpanded)
                        {
                            var descendants = BuildChildRows(child);
                            if (descendants != null)
                            {
                                result.AddRange(descendants);
                            }
                        }
                    }
                }
            }
            else
            {
                var items = provider.GetChildren(parent.Item);
                if (items != null && items.Count > 0)
                {
                    var childTable = provider.GetTreeTableFor(parent.Item);
                    if (childTable != null)
                    {
                        // The parent keeps the table of its children, and that table's level is
                        // one below the parent's own table, which FindPathIndex and
                        // RemoveChildRows compare against.
                        parent.Table = childTable;
                        childTable.headerHeight = GetTableOf(parent).headerHeight + 1;
                        result = new System.Collections.Generic.List<TreeTableRow>(items.Count);
                        var children = new System.Collections.Generic.List<TreeTableRow>(items.Count);
                        for (int i = 0; i < items.Count; i++)
                        {
                            var item = items[i];
                            var child = new TreeTableRow(item, parent) { Index = i };
                            // IsExpanded takes the provider's IsExpandable answer and
                            // FilterChildren takes its IsExpanded answer.
                            child.IsExpanded = provider.IsExpandable(item);
                            child.FilterChildren = provider.IsExpanded(item);
                            result.Add(child);
                            children.Add(child);
                            if (child.IsExpanded)
                            {
                                var descendants = BuildChildRows(child);
                                if (descendants != null)
                                {
                                    result.AddRange(descendants);
                                }
                            }
                        }
                        // AllChildren and FilteredChildren point to the same list until a filter
                        // pass gives FilteredChildren its own list.
                        parent.AllChildren = parent.FilteredChildren = children;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Inserts row at position and returns how many rows went in. Rows with FilterChildren set
        /// get their children from the filter pass instead, so only other expanded rows have their
        /// descendants built here.
        /// </summary>
        private int InsertRow(System.Collections.Generic.List<TreeTableRow> list, TreeTableRow row, int position)
        {
            int result = 1;
            list.Insert(position, row);
            if (row.IsExpanded && !row.FilterChildren)
            {
                var childRows = BuildChildRows(row);
                if (childRows != null)
                {
                    list.InsertRange(position + 1, childRows);
                    result += childRows.Count;
                }
            }
            return result;
        }

        /// <summary>
        /// Filters one child of a row being filtered and folds the result into the parent's state.
        /// An accepted child is kept in filteredRows, and the parent's action moves from SkipItem
        /// to AddItem. A ClearAndAdd child discards the children collected before it, and its row
        /// count replaces the running total. Returns the child's selected index or -1.
        /// </summary>
        private int FilterChildRow(System.Collections.Generic.List<TreeTableRow> list, TreeTableRow row, bool insert, System.Collections.Generic.List<TreeTableRow> filteredRows, ref FilterAction action, ref int insertedCount)
        {
            int selectedIndex, rowInsertedCount;
            var result = FilterRow(list, row, insert, out selectedIndex, out rowInsertedCount);
            if (result == FilterAction.AddItem)
            {
                filteredRows.Add(row);
                insertedCount += rowInsertedCount;
                if (action == FilterAction.SkipItem)
                {
                    action = FilterAction.AddItem;
                }
            }
            else if (result == FilterAction.ClearAndAdd)
            {
                filteredRows.Clear();
                filteredRows.Add(row);
                insertedCount = rowInsertedCount;
                action = result;
            }
            return selectedIndex;
        }

        /// <summary>
        /// Filters one row and its subtree into the flat list. Children are handled first and
        /// appended to the end of list, and the row is then inserted at list.Count minus the
        /// children's count, which places it right in front of them. Returns AddItem when the row
        /// or a descendant is kept, ClearAndAdd when the filter asked to discard earlier rows, and
        /// SkipItem otherwise. selectedIndex gives the row in list that the filter asked to select.
        /// </summary>
        private FilterAction FilterRow(System.Collections.Generic.List<TreeTableRow> list, TreeTableRow row, bool insert, out int selectedIndex, out int insertedCount)
        {
            var result = FilterAction.SkipItem;
            insertedCount = 0;
            selectedIndex = -1;
            // Children are put into the display list only when the row is expanded. Collapsed rows
            // still filter their children so FilteredChildren is ready when they are expanded
            // later.
            bool insertChildren = insert && row.IsExpanded;
            int childInsertedCount = 0;
            int childSelectedIndex = -1;
            if (row.FilterChildren)
            {
                if (row.AllChildren != null)
                {
                    var filteredChildren = new System.Collections.Generic.List<TreeTableRow>();
                    for (int i = 0; i < row.AllChildren.Count; i++)
                    {
                        var child = row.AllChildren[i];
                        int nIndex = FilterChildRow(list, child, insertChildren, filteredChildren, ref result, ref childInsertedCount);
                        if (nIndex != -1)
                        {
                            childSelectedIndex = nIndex;
                        }
                    }
                    row.FilteredChildren = filteredChildren;
                }
                else
                {
                    // First filtering of this row: child rows are created from the provider here,
                    // as BuildChildRows does, and both child lists are stored at the end.
                    var items = provider.GetChildren(row.Item);
                    var childTable = provider.GetTreeTableFor(row.Item);
                    if (items != null && childTable != null)
                    {
                        childTable.headerHeight = GetTableOf(row).headerHeight + 1;
                        row.Table = childTable;
                        var children = new System.Collections.Generic.List<TreeTableRow>();
                        var filteredChildren = new System.Collections.Generic.List<TreeTableRow>();
                        for (int i = 0; i < items.Count; i++)
                        {
                            var item = items[i];
                            var child = new TreeTableRow(item, row) { Index = i };
                            child.IsExpanded = provider.IsExpandable(item);
                            child.FilterChildren = provider.IsExpanded(item);
                            int nIndex = FilterChildRow(list, child, insertChildren, filteredChildren, ref result, ref childInsertedCount);
                            if (nIndex != -1)
                            {
                                childSelectedIndex = nIndex;
                            }
                            children.Add(child);
                        }
                        row.AllChildren = children;
                        row.FilteredChildren = filteredChildren;
                    }
                }
            }
            if (activeFilter != null)
            {
                bool selectItem;
                var action = activeFilter.GetFilterAction(row.Item, out selectItem);
                // Example: list holds 5 rows and two kept children added 2 rows, making 7;
                // position is 5, so the row goes to 5 and its children move to 6 and 7.
                int position = list.Count - childInsertedCount;
                if (action == FilterAction.AddItem)
                {
                    if (insert)
                    {
                        insertedCount = InsertRow(list, row, position) + childInsertedCount;
                    }
                    if (selectItem)
                    {
                        selectedIndex = position;
                    }
                    else if (childSelectedIndex != -1)
                    {
                        // A child's index was taken before this row was inserted in front of it,
                        // so it moves down by one. When the children are not shown, the row itself
                        // is selected instead.
                        selectedIndex = insertChildren ? childSelectedIndex + 1 : position;
                    }
                    if (result == FilterAction.SkipItem)
                    {
                        result = FilterAction.AddItem;
                    }
                }
                else if (action == FilterAction.ClearAndAdd)
                {
                    // Discards every row collected so far, including this row's own children. The
                    // row is inserted alone at the top, and later rows still append after it.
                    list.Clear();
                    if (row.FilterChildren && row.FilteredChildren != null)
                    {
                        row.FilteredChildren.Clear();
                    }
                    if (insert)
                    {
                        insertedCount = InsertRow(list, row, 0);
                    }
                    if (selectItem)
                    {
                        selectedIndex = 0;
                    }
                    else if (childSelectedIndex != -1)
                    {
                        selectedIndex = insertChildren ? childSelectedIndex + 1 : position;
                    }
                    result = FilterAction.ClearAndAdd;
                }
                else if (result != FilterAction.SkipItem)
                {
                    if (insert)
                    {
                        parentOnlyRowCount++;
                        insertedCount = InsertRow(list, row, position) + childInsertedCount;
                    }
                    if (childSelectedIndex != -1)
                    {
                        selectedIndex = insertChildren ? childSelectedIndex + 1 : position;
                    }
                }
            }
            else
            {
                // Without a filter every row is kept and the action is always AddItem.
                // selectedIndex stays -1.
                int position = list.Count - childInsertedCount;
                if (insert)
                {
                    insertedCount = InsertRow(list, row, position) + childInsertedCount;
                }
                result = FilterAction.AddItem;
            }
            return result;
        }

        /// <summary>
        /// Recurses through cached AllChildren, so rows never loaded by expanding or filtering are
        /// not visited. Filtered-out rows are visited too.
        /// </summary>
        private void CollectItems(System.Collections.IList items, System.Collections.Generic.IList<TreeTableRow> rowList, Predicate<TreeTableRow> predicate)
        {
            for (int i = 0; i < rowList.Count; i++)
            {
                var row = rowList[i];
                if (predicate(row))
                {
                    items.Add(row.Item);
                }
                if (row.AllChildren != null)
                {
                    CollectItems(items, row.AllChildren, predicate);
                }
            }
        }

        /// <summary>
        /// Walks each top-level row and all its loaded descendants in tree order. A null predicate
        /// returns only the top-level items. dataSource must be set, since its count sizes the
        /// result.
        /// </summary>
        public System.Collections.IList GetItems(Predicate<TreeTableRow> predicate)
        {
            if (predicate == null)
            {
                predicate = row => row.ParentRow == null;
            }
            var items = new System.Collections.ArrayList(dataSource.Count);
            for (int i = 0; i < allRows.Count; i++)
            {
                var row = allRows[i];
                if (row.ParentRow == null)
                {
                    if (predicate(row))
                    {
                        items.Add(row.Item);
                    }
                    if (row.AllChildren != null)
                    {
                        CollectItems(items, row.AllChildren, predicate);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// A row matches when it has a tag with this name whose value is equal under object.Equals,
        /// so two null values match.
        /// </summary>
        public System.Collections.IList FindItemsByProperty(string propertyName, object propertyValue)
        {
            return GetItems(row =>
            {
                object value;
                return row.TryGetTag(propertyName, out value) && object.Equals(value, propertyValue);
            });
        }

        /// <summary>
        /// The text is always stored, but a filter pass runs only when the text really changed, it
        /// is not empty both times, a filter is set and no update is in progress.
        /// </summary>
        public void ApplyFilter(string text)
        {
            string previousText = filterText;
            filterText = text;
            if (!(string.IsNullOrEmpty(previousText) && string.IsNullOrEmpty(filterText)) && previousText != filterText && activeFilter != null)
            {
                if (!IsUpdating())
                {
                    parentOnlyRowCount = 0;
                    activeFilter.BeforeFiltration(filterText);
                    int index = -1;
                    // When the filter says the new text only narrows the old one, the rows already
                    // shown are filtered again. Otherwise the pass starts from all top-level rows.
                    var source = activeFilter.CanFilterPrevious(previousText, filterText) ? rows : allRows;
                    var filtered = new System.Collections.Generic.List<TreeTableRow>(source.Count);
                    for (int i = 0; i < source.Count; i++)
                    {
                        var row = source[i];
                        // Only top-level rows are fed in; FilterRow reaches their descendants
                        // through the cached children.
                        if (row.ParentRow == null)
                        {
                            int insertedCount;
                            int selectedIndex;
                            FilterRow(filtered, row, true, out selectedIndex, out insertedCount);
                            if (selectedIndex != -1)
                            {
                                index = selectedIndex;
                            }
                        }
                    }
                    bool activate = activeFilter.AfterFiltration();
                    // Filtering handlers see the new list before it is applied and can change
                    // ActivateSelection and SelectedIndex.
                    var args = new FilterEventArgs(previousText, filterText, filtered) { ActivateSelection = activate, SelectedIndex = index };
                    OnFiltering(args);
                    rows = filtered;
                    // The focus is set before selecting, and the scroll size is set before
                    // scrolling, so the selected row is scrolled into view against the new content
                    // height.
                    SetFocused(args.ActivateSelection);
                    UpdateScrollSize();
                    SelectRow(args.SelectedIndex, RowSelectMode.Select, false, false);
                    RefreshView(true);
                }
            }
        }

        /// <summary>
        /// Fills the whole client area with BackColor first, because UserPaint and
        /// AllPaintingInWmPaint leave no background erase.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(BackColor))
            {
                graphics.FillRectangle(brush, ClientRectangle);
            }
            DrawRows(graphics);
        }

        /// <summary>
        /// Draws the grid lines on the cell's border band. Left and Right follow their flags on
        /// every row. Top and bottom use the Top or Bottom flag on the first or last visible row
        /// and the Line flag on all other rows.
        /// </summary>
        private void DrawCellBorders(Graphics graphics, int rowIndex, ColumnBorder border, Rectangle bounds)
        {
            using (System.Drawing.Pen pen = new System.Drawing.Pen(gridColor, 1))
            {
                int l = bounds.Left;
                int t = bounds.Top;
                int r = bounds.Right;
                int b = bounds.Bottom;
                // On the first visible row only the Top flag draws the upper line. The last
                // visible row below likewise uses Bottom for its lower line.
                var edge = rowIndex == firstVisibleRow ? ColumnBorder.Top : ColumnBorder.Line;
                if ((border & edge) != 0)
                {
                    graphics.DrawLine(pen, l, t, r, t);
                }
                if ((border & ColumnBorder.Left) != 0)
                {
                    graphics.DrawLine(pen, l, t, l, b);
                }
                if ((border & ColumnBorder.Right) != 0)
                {
                    graphics.DrawLine(pen, r, t, r, b);
                }
                edge = rowIndex == visibleRowEnd - 1 ? ColumnBorder.Bottom : ColumnBorder.Line;
                if ((border & edge) != 0)
                {
                    graphics.DrawLine(pen, l, b, r, b);
                }
            }
        }

        /// <summary>
        /// Fills the rectangle only when the view is focused; the outline in borderColor is drawn
        /// either way, so an unfocused view shows just a frame.
        /// </summary>
        private void DrawSelection(Graphics graphics, Rectangle bounds)
        {
            // Skips the empty rectangle that DrawRowSelection passes when a row ends without any
            // selectable columns.
            if (bounds.Width <= 0)
            {
                return;
            }
            if (IsFocused())
            {
                if (selectionKind == SelectionKind.Gradient)
                {
                    using (System.Drawing.Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, headerTopColor, headerBottomColor, LinearGradientMode.Vertical))
                    {
                        graphics.FillRectangle(brush, bounds);
                    }
                }
                else
                {
                    using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(selectionColor))
                    {
                        graphics.FillRectangle(brush, bounds);
                    }
                }
            }
            using (System.Drawing.Pen pen = new System.Drawing.Pen(borderColor))
            {
                graphics.DrawRectangle(pen, bounds);
            }
        }

        /// <summary>
        /// Draws one selection rectangle for each run of adjacent selectable columns in the row,
        /// closing a run at a non-selectable column or at the last column.
        /// </summary>
        private void DrawRowSelection(Graphics graphics, int rowIndex)
        {
            var row = rows[rowIndex];
            var table = GetTableOf(row);
            var selection = System.Drawing.Rectangle.Empty;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                var column = table.Columns[i];
                if (column.IsSelectable)
                {
                    // Passing the loop variable by ref makes GetCellBounds move i to the last
                    // column of a span, so spanned columns are not visited twice.
                    var cellBounds = GetCellBounds(ref i, rowIndex, CellPart.Inner);
                    if (selection == System.Drawing.Rectangle.Empty)
                    {
                        selection = cellBounds;
                    }
                    else
                    {
                        selection = Rectangle.FromLTRB(selection.Left, selection.Top, cellBounds.Right, cellBounds.Bottom);
                    }
                }
                if (!column.IsSelectable && selection != System.Drawing.Rectangle.Empty || i == table.Columns.Count - 1)
                {
                    DrawSelection(graphics, selection);
                    selection = System.Drawing.Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Paints each visible row. The current row's selection is drawn first so cell content
        /// appears on top of it. Each column group is then painted by its renderer, followed by its
        /// borders and, for the hovered splitter, a black line.
        /// </summary>
        private void DrawRows(Graphics graphics)
        {
            var args = new PaintArgs(this);
            args.Canvas = graphics;
            args.IsHovered = false;
            args.IsFocused = false;
            // The splitter line is drawn only on rows of the same table as the hovered splitter,
            // so every row of that table shows the line at that column edge.
            var resizeTable = hoverResize != null ? GetTableOf(hoverResize.Row()) : null;
            for (int index = firstVisibleRow; index < visibleRowEnd && index < rows.Count; index++)
            {
                var row = rows[index];
                var table = GetTableOf(row);
                args.Row = row;
                args.Index = index;
                // Stores whether this row is current in the paint arguments and tests it in the
                // same step.
                if (args.IsFocused = index == currentRowIndex)
                {
                    DrawRowSelection(graphics, index);
                }
                for (int i = 0; i < table.Columns.Count;)
                {
                    int spanEnd = i;
                    var column = table.Columns[i];
                    args.Column = column;
                    args.Bounds = GetCellBounds(ref spanEnd, index, CellPart.Content);
                    args.IsHovered = hoverHit != null && hoverHit.RowIndex() == index && hoverHit.ColumnIndex() == i;
                    var renderer = provider.GetCellDisplay(row.Item, column);
                    if (renderer != null)
                    {
                        renderer.Paint(args);
                    }
                    // spanEnd is reset to the span's first column so the border band is computed
                    // for the same span again.
                    spanEnd = i;
                    var borderBounds = GetCellBounds(ref spanEnd, index, CellPart.Border);
                    DrawCellBorders(graphics, index, column.Border, borderBounds);
                    if (resizeTable != null && resizeTable == table && hoverResize.ColumnIndex() == i)
                    {
                        using (System.Drawing.Pen pen = new System.Drawing.Pen(Color.Black))
                        {
                            graphics.DrawLine(pen, borderBounds.Right, borderBounds.Top, borderBounds.Right, borderBounds.Bottom);
                        }
                    }
                    // Moves past the whole span; the loop's increment is this i++.
                    i = spanEnd;
                    i++;
                }
            }
        }

        /// <summary>
        /// Skipped until the control has a handle and is visible, since measuring creates a
        /// Graphics from the control.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (IsHandleCreated && Visible)
            {
                RefreshView(true);
            }
        }

        /// <summary>
        /// The first time the control becomes visible it is remeasured once, because earlier
        /// refreshes could run with no client size.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && firstShow)
            {
                firstShow = false;
                RefreshView(true);
            }
        }

        /// <summary>
        /// For vertical scrolling the new offset from the event is used rather than
        /// VerticalScroll.Value. Column widths are not remeasured while scrolling.
        /// </summary>
        protected override void OnScroll(object sender, XtraScrollEventArgs e)
        {
            base.OnScroll(sender, e);
            if (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
            {
                RefreshView(false, e.NewValue);
            }
            else
            {
                RefreshView(false);
            }
        }

        /// <summary>
        /// The base class scrolls the view, then RefreshView recomputes which rows are visible at
        /// the new offset.
        /// </summary>
        protected override void OnMouseWheelCore(System.Windows.Forms.MouseEventArgs e)
        {
            Invalidate();
            base.OnMouseWheelCore(e);
            RefreshView(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                allRows.Clear();
                rows.Clear();
            }
        }

        /// <summary>
        /// With reload false, an already loaded list is left alone. Otherwise both lists are
        /// rebuilt from DataSource: each item becomes a top-level row, and FilterRow inserts it
        /// with its children. With a filter the result passes through the Filtering event, as in
        /// ApplyFilter. Without one, FilterRow never returns a selected index, so the first row is
        /// selected.
        /// </summary>
        private void LoadRows(bool reload)
        {
            if (allRows.Count > 0 && !reload)
            {
                return;
            }
            parentOnlyRowCount = 0;
            allRows.Clear();
            rows.Clear();
            if (!HasItems() || rootTable == null)
            {
                return;
            }
            allRows.Capacity = dataSource.Count;
            rows.Capacity = dataSource.Count;
            reloadPending = false;
            if (activeFilter != null)
            {
                activeFilter.BeforeFiltration(filterText);
                int index = -1;
                for (int i = 0; i < dataSource.Count; i++)
                {
                    var item = dataSource[i];
                    var row = new TreeTableRow(item) { Index = i };
                    allRows.Add(row);
                    row.IsExpanded = provider.IsExpandable(item);
                    row.FilterChildren = provider.IsExpanded(item);
                    int insertedCount, selectedIndex;
                    FilterRow(rows, row, true, out selectedIndex, out insertedCount);
                    if (selectedIndex != -1)
                    {
                        index = selectedIndex;
                    }
                }
                bool activate = activeFilter.AfterFiltration();
                // The old and new text are the same here, since this is a full rebuild and not a
                // change of filter text.
                var args = new FilterEventArgs(filterText, filterText, rows) { ActivateSelection = activate, SelectedIndex = index };
                OnFiltering(args);
                SetFocused(args.ActivateSelection);
                UpdateScrollSize();
                SelectRow(args.SelectedIndex, RowSelectMode.Select, false, false);
            }
            else
            {
                int index = 0;
                for (int i = 0; i < dataSource.Count; i++)
                {
                    var item = dataSource[i];
                    var row = new TreeTableRow(item) { Index = i };
                    allRows.Add(row);
                    row.IsExpanded = provider.IsExpandable(item);
                    row.FilterChildren = provider.IsExpanded(item);
                    int insertedCount, selectedIndex;
                    FilterRow(rows, row, true, out selectedIndex, out insertedCount);
                    if (selectedIndex != -1)
                    {
                        index = selectedIndex;
                    }
                }
                UpdateScrollSize();
                SelectRow(index, RowSelectMode.Select, false, false);
            }
        }

        /// <summary>
        /// Keeps the horizontal offset and moves vertically only as far as needed. A row above the
        /// view becomes the top row. For a row below, the view scrolls down by the overhang plus
        /// one: view 100 to 300 and row bottom 320 give y 121.
        /// </summary>
        private System.Drawing.Point GetScrollPositionFor(int index)
        {
            int x = HorizontalScroll.Value;
            int y = VerticalScroll.Value;
            int top, bottom;
            GetRowVerticalBounds(index, CellPart.Outer, false, out top, out bottom);
            var view = new System.Drawing.Rectangle(x, y, viewBounds.Width, viewBounds.Height);
            if (top < view.Top)
            {
                y = top;
            }
            else if (bottom > view.Bottom)
            {
                y = view.Top + (bottom - view.Bottom) + 1;
            }
            return new Point(x, y);
        }

        /// <summary>
        /// AutoScrollPosition is set without a refresh unless refresh is true, in which case the
        /// visible range is recomputed for the new offset.
        /// </summary>
        private void ScrollToRow(int index, bool refresh)
        {
            var position = GetScrollPositionFor(index);
            AutoScrollPosition = position;
            if (refresh)
            {
                RefreshView(false);
            }
        }

        /// <summary>
        /// Example: itemHeight 18 gives a pitch of 19 with row lines and 18 without. Hit testing
        /// and the visible range divide by this.
        /// </summary>
        public int GetRowPitch()
        {
            if (!hasRowLines)
            {
                return itemHeight;
            }
            return itemHeight + 1;
        }

        /// <summary>
        /// Rows are laid out at index times pitch. The outer band spans itemHeight plus a line on
        /// each side, so neighbouring rows share a grid line. Example with itemHeight 18 and lines:
        /// row 3 has Outer 57 to 77, Border 57 to 76, Inner 58 to 76 and Content 59 to 75. With
        /// relative set, the values are moved into client coordinates by subtracting the vertical
        /// scroll.
        /// </summary>
        private void GetRowVerticalBounds(int index, CellPart part, bool relative, out int top, out int bottom)
        {
            int line = hasRowLines ? 1 : 0;
            top = index * (itemHeight + line);
            if (relative)
            {
                top -= VerticalScroll.Value;
            }
            bottom = top + itemHeight + line * 2;
            if (part == CellPart.Border)
            {
                top += line / 2;
                bottom -= (line + 1) / 2;
            }
            else if (part == CellPart.Inner)
            {
                top += line;
                bottom -= line;
            }
            else if (part == CellPart.Content)
            {
                top += (line + 1);
                bottom -= (line + 1);
            }
        }

        /// <summary>
        /// Horizontal bounds come from the first column's left and the last spanned column's left
        /// plus its width, and the band is then adjusted by part. columnIndex is advanced to the
        /// last column of the span so callers can skip past it.
        /// </summary>
        private System.Drawing.Rectangle GetCellBounds(ref int columnIndex, int rowIndex, CellPart part)
        {
            int top, bottom;
            GetRowVerticalBounds(rowIndex, part, true, out top, out bottom);
            var row = rows[rowIndex];
            var firstColumn = GetTableOf(row).Columns[columnIndex];
            var lastColumn = GetSpanEndColumn(ref columnIndex, rowIndex);
            int left = firstColumn.GetDisplayIndex();
            int right = lastColumn.GetDisplayIndex() + lastColumn.GetSortIndex();
            // Outer grows by one pixel on each side that has a border line. Inner drops the right
            // and bottom pixel, Border includes the left line, and Content removes the column
            // padding.
            if (part == CellPart.Outer)
            {
                if ((firstColumn.Border & ColumnBorder.Left) != 0)
                {
                    left--;
                }
                if ((lastColumn.Border & ColumnBorder.Right) != 0)
                {
                    right++;
                }
            }
            else if (part == CellPart.Inner)
            {
                right--;
                bottom--;
            }
            else if (part == CellPart.Border)
            {
                if ((firstColumn.Border & ColumnBorder.Left) != 0)
                {
                    left--;
                }
            }
            else if (part == CellPart.Content)
            {
                left += firstColumn.LeftPadding;
                right -= lastColumn.RightPadding;
            }
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// The provider's GetImageIndex value for the cell is used as the number of columns the
        /// cell spans. Example: span 3 at column 1 moves columnIndex to 3 and returns column 3.
        /// </summary>
        private TreeTableColumn GetSpanEndColumn(ref int columnIndex, int rowIndex)
        {
            var row = rows[rowIndex];
            var columns = GetTableOf(row).Columns;
            var column = columns[columnIndex];
            int span = provider.GetImageIndex(row.Item, column);
            if (span > 1)
            {
                columnIndex = columnIndex + span - 1;
                column = columns[columnIndex];
            }
            return column;
        }
        /// <summary>
        /// Each event raiser calls its event only when handlers are attached.
        /// </summary>
        private void OnCellClick(TreeTableHitInfo hit)
        {
            if (CellClick != null)
            {
                var args = new TreeTableCellEventArgs(hit.Location(), hit.Row(), hit.Column, hit.RowIndex(), hit.ColumnIndex());
                CellClick(this, args);
            }
        }

        private void OnItemActivated()
        {
            if (ItemActivated != null)
            {
                ItemActivated(this, System.EventArgs.Empty);
            }
        }

        private void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, System.EventArgs.Empty);
            }
        }

        private void OnFocusChanged()
        {
            if (FocusChanged != null)
            {
                FocusChanged(this, System.EventArgs.Empty);
            }
        }

        private void OnColumnResized()
        {
            if (ColumnResized != null)
            {
                ColumnResized(this, System.EventArgs.Empty);
            }
        }

        private void OnFiltering(FilterEventArgs args)
        {
            if (Filtering != null)
            {
                Filtering(this, args);
            }
        }

        private void OnItemPropertyChanged(object item, int index, string name, object oldValue, object newValue)
        {
            if (ItemPropertyChanged != null)
            {
                ItemPropertyChanged(this, new ItemPropertyArgs(item, index, name, oldValue, newValue));
            }
        }

        private void OnExpanding(TreeCancelEventArgs args)
        {
            if (Expanding != null)
            {
                Expanding(this, args);
            }
        }

        private void OnCollapsing(TreeCancelEventArgs args)
        {
            if (Collapsing != null)
            {
                Collapsing(this, args);
            }
        }

        /// <summary>
        /// Loads the root table and the row height and indent from the provider: itemHeight is the
        /// RowCount value plus 2 and indentWidth is the ColumnCount value. Only root columns are
        /// checked for row lines.
        /// </summary>
        private void LoadTableLayout()
        {
            if (provider != null)
            {
                rootTable = provider.GetTreeTable();
                itemHeight = provider.RowCount() + 2;
                indentWidth = provider.ColumnCount();
                var border = ColumnBorder.Top | ColumnBorder.Bottom | ColumnBorder.Line;
                for (int i = 0; i < rootTable.Columns.Count; i++)
                {
                    if ((rootTable.Columns[i].Border & border) != 0)
                    {
                        hasRowLines = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Example with pitch 21, scrollTop 50 and height 100: first row 2, 4 whole rows, leftover
        /// 8 + 16 = 24 adds 1 row plus 1 for the partial remainder, so rows 2 up to 8 (exclusive)
        /// are visible. Without a row height or client height nothing is changed.
        /// </summary>
        private void UpdateVisibleRange(int scrollTop)
        {
            int height = ClientRectangle.Height;
            if (itemHeight == 0 || height == 0)
            {
                return;
            }
            int pitch = GetRowPitch();
            firstVisibleRow = scrollTop / pitch;
            pageRowCount = height / pitch;
            int remainder = scrollTop % pitch + height % pitch;
            pageRowCount += remainder / pitch;
            if (remainder % pitch > 0)
            {
                pageRowCount++;
            }
            visibleRowEnd = firstVisibleRow + pageRowCount;
        }

        /// <summary>
        /// The content height is the bottom of the last row's outer band. Example: 10 rows at pitch
        /// 19 give 191.
        /// </summary>
        private int GetContentHeight()
        {
            int height = 0;
            if (rows != null)
            {
                int top;
                GetRowVerticalBounds(rows.Count - 1, CellPart.Outer, false, out top, out height);
            }
            return height;
        }

        /// <summary>
        /// Sets the scrollable height to the content height, and then captures the client
        /// rectangle, so viewBounds is taken after the scroll size is applied.
        /// </summary>
        private void UpdateScrollSize()
        {
            try
            {
                updatingScrollSize = true;
                int height = GetContentHeight();
                AutoScrollMinSize = new System.Drawing.Size(0, height);
                viewBounds = ClientRectangle;
            }
            finally
            {
                updatingScrollSize = false;
            }
        }

        /// <summary>
        /// A column with an absolute pixel width returns that width plus padding without asking a
        /// renderer. Otherwise the renderer measures the cell. A result of zero or less is returned
        /// without padding, leaving the minimum to the caller's clamp.
        /// </summary>
        private int MeasureCellWidth(Graphics graphics, RenderContext context)
        {
            var column = context.Column;
            if (column.SizeType == ColumnSizeType.Absolute && column.Width.WidthType == WidthValueType.Pixel)
            {
                return column.Width.Value + column.LeftPadding + column.RightPadding;
            }
            var renderer = provider.GetCellDisplay(context.Row.Item, context.Column);
            int width = renderer != null ? renderer.MeasureWidth(graphics, context) : 0;
            if (width <= 0)
            {
                return width;
            }
            return width + column.LeftPadding + column.RightPadding;
        }

        /// <summary>
        /// The first column starts at the table's indent, plus one pixel for a left border. Each
        /// other column starts at the previous column's right edge, plus one pixel when either
        /// column draws a line between them. Example: level 2 with indent 20 puts a bordered first
        /// column at 41.
        /// </summary>
        private int GetColumnLeft(TreeTable table, int columnIndex)
        {
            int result;
            var column = table.Columns[columnIndex];
            if (columnIndex == 0)
            {
                result = table.rowHeight;
                if ((column.Border & ColumnBorder.Left) != 0)
                {
                    result++;
                }
            }
            else
            {
                var previous = table.Columns[columnIndex - 1];
                result = previous.GetDisplayIndex() + previous.GetSortIndex();
                if ((previous.Border & ColumnBorder.Right) != 0 || (column.Border & ColumnBorder.Left) != 0)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// When the last cell's right edge is at or left of -1, the width from the row's left edge
        /// to the client's right edge is used instead.
        /// </summary>
        private int GetRowWidth(int index)
        {
            var bounds = GetRowBounds(index);
            if (bounds.Right <= -1)
            {
                return ClientSize.Width - bounds.Left;
            }
            return bounds.Width;
        }

        /// <summary>
        /// Widths below zero or below the minimum become the minimum. A maximum of zero or less
        /// means no cap. Both limits are taken in pixels relative to the row width: width 300, min
        /// 40 and max 200 give 200.
        /// </summary>
        private int ClampColumnWidth(int width, RenderContext context)
        {
            int rowWidth = context.GetTreeView().GetRowWidth(context.Index);
            int minWidth = context.Column.MinWidth.GetValueInPixel(rowWidth);
            int maxWidth = context.Column.MaxWidth.GetValueInPixel(rowWidth);
            if (width < 0 || width < minWidth)
            {
                width = minWidth;
            }
            if (maxWidth > 0 && width > maxWidth)
            {
                width = maxWidth;
            }
            return width;
        }

        /// <summary>
        /// Measures the table of the row at index from up to 75 of its rows at the top level, or 20
        /// when nested, and sets each column's width and left edge. Rows of deeper tables met along
        /// the way are measured recursively, and the scan ends at a row of the same or a shallower
        /// level. On return index is the last row processed.
        /// </summary>
        private void MeasureTable(ref int index, Graphics graphics, bool stretch, System.Collections.Generic.List<TreeTable> tablesToStretch)
        {
            var firstRow = rows[index];
            var table = GetTableOf(firstRow);
            int level = table.headerHeight;
            // The table was measured before: it is only queued for stretching when the caller asks
            // for it and the table has stretch columns.
            if (table.hasSparseColumns)
            {
                if (tablesToStretch != null && table.StrechColumns.Count > 0 && stretch)
                {
                    tablesToStretch.Add(table);
                }
                return;
            }
            var context = new RenderContext(this);
            int maxRows = level == 0 ? 75 : 20;
            int measuredRows = 0;
            // The table's indent is its nesting level times indentWidth; GetColumnLeft starts the
            // first column there.
            table.rowHeight = level * indentWidth;
            for (int i = index; i < rows.Count && measuredRows < maxRows; i++)
            {
                var row = rows[i];
                var rowTable = GetTableOf(row);
                bool hasMeasured = measuredRows > 0;
                context.Row = row;
                context.Index = i;
                if (rowTable == table)
                {
                    int totalWidth = 0;
                    for (int columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
                    {
                        var column = table.Columns[columnIndex];
                        context.Column = column;
                        // Cells spanning several columns are not measured; they keep the width
                        // already found for the column, or 0 on the first row.
                        int width = provider.GetImageIndex(row.Item, column) > 1 ? hasMeasured ? column.GetRenderIndex() : 0 : MeasureCellWidth(graphics, context);
                        // On the first measured row each sparse column queues the table, so a
                        // table can appear more than once. Stretching again gives the same result,
                        // since StretchTables starts from the measured widths each time.
                        if (!hasMeasured && column.SizeType == ColumnSizeType.Sparse)
                        {
                            tablesToStretch.Add(table);
                        }
                        // Later rows can only widen a column. The first row also takes a percent
                        // width into account.
                        width = hasMeasured ? System.Math.Max(column.GetRenderIndex(), width) : Math.Max(width, GetPercentWidth(context));
                        int clampedWidth = ClampColumnWidth(width, context);
                        column.SetSortIndex(clampedWidth);
                        column.SetRenderIndex(clampedWidth);
                        column.SetDisplayIndex(GetColumnLeft(table, columnIndex));
                        totalWidth += column.GetRenderIndex();
                    }
                    // The measured total is kept in scrollOffset and never shrinks across rows, so
                    // StretchTables can restore totalWidth from it before adding stretch shares.
                    table.scrollOffset = table.totalWidth = System.Math.Max(totalWidth, table.scrollOffset);
                }
                else
                {
                    if (rowTable.headerHeight <= level)
                    {
                        break;
                    }
                    // The recursive call leaves i on the last row of the nested table it measured,
                    // so this loop carries on after it.
                    MeasureTable(ref i, graphics, stretch, tablesToStretch);
                }
                measuredRows++;
                index = i;
            }
            // Marks the table as measured, so later calls only queue it for stretching.
            table.hasSparseColumns = true;
        }

        /// <summary>
        /// Gives a width only for resizable Auto columns with a positive percent width, computed
        /// against the row width; every other column gets 0.
        /// </summary>
        private int GetPercentWidth(RenderContext context)
        {
            var column = context.Column;
            if (column.SizeType != ColumnSizeType.Auto || !column.IsResizable || (column.Width.WidthType != WidthValueType.Percent || column.Width.Value <= 0))
            {
                return 0;
            }
            int rowWidth = context.GetTreeView().GetRowWidth(context.Index);
            return column.Width.GetValueInPixel(rowWidth);
        }

        /// <summary>
        /// Measures each distinct table that has rows in the visible range once per pass.
        /// MeasureTable moves i past the rows it covered.
        /// </summary>
        private void MeasureVisibleTables(bool stretch, System.Collections.Generic.List<TreeTable> tablesToStretch)
        {
            if (rows.Count != 0)
            {
                using (System.Drawing.Graphics graphics = CreateGraphics())
                {
                    var measuredTables = new System.Collections.Generic.List<TreeTable>();
                    for (int i = firstVisibleRow; i < visibleRowEnd && i < rows.Count; i++)
                    {
                        var table = GetTableAt(i);
                        if (measuredTables.LastIndexOf(table) < 0)
                        {
                            MeasureTable(ref i, graphics, stretch, tablesToStretch);
                            measuredTables.Add(table);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used after an expand to measure only the newly shown table. stretch is false, so only
        /// tables measured for the first time here are stretched.
        /// </summary>
        private void MeasureTableAt(int index)
        {
            if (index < rows.Count && index >= 0)
            {
                using (System.Drawing.Graphics graphics = CreateGraphics())
                {
                    var tablesToStretch = new System.Collections.Generic.List<TreeTable>();
                    MeasureTable(ref index, graphics, false, tablesToStretch);
                    StretchTables(tablesToStretch);
                }
            }
        }

        /// <summary>
        /// Hands the unused view width to each table's sparse columns in equal shares. Widths are
        /// rebuilt from the measured values each time, so repeated calls do not grow the columns.
        /// Example: width 500, indent 20 and measured total 380 leave 100; with 3 stretch columns
        /// each gets 33.
        /// </summary>
        private void StretchTables(System.Collections.Generic.List<TreeTable> tablesToStrech)
        {
            if (tablesToStrech != null)
            {
                for (int i = 0; i < tablesToStrech.Count; i++)
                {
                    var table = tablesToStrech[i];
                    table.totalWidth = table.scrollOffset;
                    int extraWidth = viewBounds.Width - (table.rowHeight + table.totalWidth);
                    if (extraWidth > 0)
                    {
                        int share = extraWidth / table.StrechColumns.Count;
                        int stretchedCount = 0;
                        
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            var column = table.Columns[j];
                            // Each column's left edge is recomputed from the column before it, so
                            // it moves right by the shares given to stretch columns to its left.
                            column.SetDisplayIndex(GetColumnLeft(table, j));
                            if (column.SizeType == ColumnSizeType.Sparse)
                            {
                                column.SetSortIndex(column.GetRenderIndex() + share);
                                table.totalWidth += share;
                                stretchedCount++;
                            }
                        }
                    }
                }
            }
        }

        private void RefreshView(bool remeasure)
        {
            RefreshView(remeasure, VerticalScroll.Value);
        }

        /// <summary>
        /// Runs only outside updates and outside UpdateScrollSize. The order matters: measuring
        /// reads the visible range, and stretching needs the measured widths and the view width
        /// captured by UpdateScrollSize.
        /// </summary>
        private void RefreshView(bool remeasure, int scrollTop)
        {
            if (!IsUpdating() && !updatingScrollSize)
            {
                UpdateScrollSize();
                UpdateVisibleRange(scrollTop);
                var tablesToStretch = new System.Collections.Generic.List<TreeTable>();
                MeasureVisibleTables(remeasure, tablesToStretch);
                StretchTables(tablesToStretch);
                Invalidate();
            }
        }

        /// <summary>
        /// Refreshes after an expand without remeasuring every visible table; only the table
        /// starting at index is measured.
        /// </summary>
        private void RefreshAfterExpand(int index)
        {
            UpdateScrollSize();
            UpdateVisibleRange(VerticalScroll.Value);
            MeasureTableAt(index);
            Invalidate();
        }

        /// <summary>
        /// Applies a RowSelectMode, raises SelectionChanged whenever the row is selected even at
        /// the same index, and returns whether a selection happened. Wrap sends -1 to the last row
        /// and Count to the first; clamping holds the index at the ends. With 10 rows, -1 wraps to
        /// 9 and clamps to 0. Clamping an empty list gives -1.
        /// </summary>
        private bool ChangeCurrentRow(int index, RowSelectMode mode, bool invalidate, bool wrap = false)
        {
            bool select = false;
            bool focus = false;
            if (mode == RowSelectMode.Select)
            {
                select = true;
            }
            else if (mode == RowSelectMode.Navigate)
            {
                if (IsFocused())
                {
                    select = true;
                }
                else
                {
                    focus = true;
                }
            }
            else if (mode == RowSelectMode.SelectAndFocus)
            {
                select = true;
                focus = true;
            }
            if (select)
            {
                index = wrap ? WrapIndex(index) : ClampIndex(index);
                currentRowIndex = index;
                OnSelectionChanged();
            }
            if (focus)
            {
                SetFocused(true);
            }
            // The non-short-circuit OR joins select and focus before the && applies, so a repaint
            // happens when either changed.
            if (invalidate && select | focus)
            {
                Invalidate();
            }
            return select;
        }

        private int WrapIndex(int index)
        {
            if (index < 0)
            {
                index = rows.Count - 1;
            }
            else if (index >= rows.Count)
            {
                index = 0;
            }
            return index;
        }

        private int ClampIndex(int index)
        {
            if (index < 0)
            {
                index = 0;
            }
            else if (index >= rows.Count)
            {
                index = rows.Count - 1;
            }
            return index;
        }

        /// <summary>
        /// The row is scrolled into view only when the mode actually selected it; a Navigate call
        /// that only focuses the view does not scroll.
        /// </summary>
        private void SelectRow(int index, RowSelectMode mode, bool invalidate, bool wrap = false)
        {
            if (ChangeCurrentRow(index, mode, invalidate, wrap))
            {
                ScrollToRow(currentRowIndex, invalidate);
            }
        }

        /// <summary>
        /// Works only when the view is focused. Right moves to the first child of an expanded row.
        /// Left moves from a nested row to its parent. The key counts as handled for any nested
        /// row, or for a top-level row having an expandable cell renderer, so such a renderer's own
        /// handling is not followed by other processing.
        /// </summary>
        private bool NavigateHorizontal(bool forward)
        {
            bool handled = false;
            if (currentRowIndex >= 0 && currentRowIndex < rows.Count)
            {
                var row = rows[currentRowIndex];
                if (IsFocused())
                {
                    if (forward)
                    {
                        int childIndex = currentRowIndex + 1;
                        if (row.IsExpanded && childIndex < rows.Count && rows[childIndex].ParentRow == row)
                        {
                            SelectRow(childIndex, RowSelectMode.Navigate, true);
                        }
                    }
                    else if (row.ParentRow != null)
                    {
                        // The parent is always above the child row. The loop searches upward from
                        // the row just above it.
                        int parentIndex = currentRowIndex - 1;
                        for (; parentIndex >= 0; parentIndex--)
                        {
                            if (rows[parentIndex] == row.ParentRow)
                            {
                                break;
                            }
                        }
                        SelectRow(parentIndex, RowSelectMode.Navigate, true);
                    }
                    handled = row.ParentRow != null;
                    if (!handled)
                    {
                        var table = GetTableAt(currentRowIndex);
                        for (int i = 0; i < table.Columns.Count; i++)
                        {
                            var column = table.Columns[i];
                            if (handled = provider.GetCellDisplay(row.Item, column) is ExpandableCellBase)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return handled;
        }

        /// <summary>
        /// Each renderer of the focused current row sees the key first, and their results are ORed,
        /// so every renderer gets it. Only when none handles it do the default keys move the
        /// selection or activate the row. The view is repainted after every key.
        /// </summary>
        private bool ProcessKey(Keys keyData)
        {
            bool handled = false;
            if (IsFocused() && currentRowIndex >= 0 && currentRowIndex < rows.Count)
            {
                var row = rows[currentRowIndex];
                var table = GetTableOf(row);
                var context = new RenderContext(this);
                context.Row = row;
                context.Index = currentRowIndex;
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    var column = table.Columns[i];
                    var renderer = provider.GetCellDisplay(row.Item, column);
                    if (renderer != null)
                    {
                        context.Column = column;
                        handled |= renderer.HandleKey(keyData, context);
                    }
                }
            }
            if (!handled)
            {
                bool isRepeat = IsKeyRepeat(keyData);
                if (handled = keyData == Keys.Up)
                {
                    // Wrapping applies only to fresh presses, so holding Up or Down stops at the
                    // ends of the list.
                    SelectRow(currentRowIndex - 1, RowSelectMode.Navigate, true, !isRepeat && IsWrapAround());
                }
                else if (handled = keyData == Keys.Down)
                {
                    SelectRow(currentRowIndex + 1, RowSelectMode.Navigate, true, !isRepeat && IsWrapAround());
                }
                else if (keyData == Keys.Left)
                {
                    handled = NavigateHorizontal(false);
                }
                else if (keyData == Keys.Right)
                {
                    handled = NavigateHorizontal(true);
                }
                else if (handled = keyData == Keys.PageUp)
                {
                    // Page keys move by the number of rows in the viewport and always focus the
                    // view; Ctrl+PageUp and Ctrl+PageDown jump to the first and last row.
                    SelectRow(currentRowIndex - pageRowCount, RowSelectMode.SelectAndFocus, true);
                }
                else if (handled = keyData == Keys.PageDown)
                {
                    SelectRow(currentRowIndex + pageRowCount, RowSelectMode.SelectAndFocus, true);
                }
                else if (handled = keyData == (Keys.Control | Keys.PageUp))
                {
                    SelectRow(0, RowSelectMode.SelectAndFocus, true);
                }
                else if (handled = keyData == (Keys.Control | Keys.PageDown))
                {
                    SelectRow(rows.Count - 1, RowSelectMode.SelectAndFocus, true);
                }
                else if (handled = keyData == Keys.Return)
                {
                    OnItemActivated();
                }
            }
            Invalidate();
            return handled;
        }

        /// <summary>
        /// The same key again within 200 ms counts as a repeat. Every call records the key and
        /// time, so only the gap between consecutive calls matters.
        /// </summary>
        private bool IsKeyRepeat(Keys key)
        {
            var now = DateTime.Now;
            bool isRepeat;
            if (key == lastKeyDown.Key)
            {
                isRepeat = (now - lastKeyDown.Value).TotalMilliseconds < 200;
            }
            else
            {
                isRepeat = false;
            }
            lastKeyDown = new System.Collections.Generic.KeyValuePair<Keys, DateTime>(key, now);
            return isRepeat;
        }

        /// <summary>
        /// Keys reach ProcessKey here before normal dispatch; unhandled keys go on to the base
        /// class.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            return ProcessKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Messages with number 256 are taken as key presses: WParam is the key code and the
        /// current modifier keys are ORed in to match ProcessCmdKey's key data. A handled key gets
        /// result 1 and is not passed to the base class.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            bool handled = false;
            if (m.Msg == 256)
            {
                handled = ProcessKey((Keys)(m.WParam.ToInt32() | (int)ModifierKeys));
            }
            if (handled)
            {
                m.Result = new IntPtr(1);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        private TreeTableHitInfo GetHitInfo(System.Drawing.Point location)
        {
            ResizeTableInfo resizeInfo;
            return GetHitInfo(location, out resizeInfo);
        }

        /// <summary>
        /// Maps a client point to a row by dividing by the row pitch, then walks that row's table
        /// columns left to right. A splitter zone is tested only at the last column of each span.
        /// The first column whose cell or splitter contains the point ends the walk, so a point can
        /// produce both a cell hit and resize info.
        /// </summary>
        private TreeTableHitInfo GetHitInfo(System.Drawing.Point location, out ResizeTableInfo resizeInfo)
        {
            resizeInfo = null;
            TreeTableHitInfo hit = null;
            if (rows.Count != 0)
            {
                // Example: pitch 19, Y 40 and scroll offset 100 give row 140 / 19 = 7.
                int rowIndex = (location.Y + VerticalScroll.Value) / GetRowPitch();
                if (rowIndex >= 0 && rowIndex < rows.Count)
                {
                    var row = rows[rowIndex];
                    var table = GetTableOf(row);
                    int spanCount = 0;
                    int spanPosition = 0;
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        var column = table.Columns[i];
                        bool found = false;
                        int right = column.GetDisplayIndex() + column.GetSortIndex();
                        // The span count is read at the first column of each span, and
                        // spanPosition counts the columns passed since then.
                        if (spanCount == 0)
                        {
                            spanCount = provider.GetImageIndex(row.Item, column);
                        }
                        spanPosition++;
                        if (spanCount == spanPosition)
                        {
                            spanCount = spanPosition = 0;
                            if (column.IsResizable)
                            {
                                int nextIndex = i + 1;
                                int splitterRight = right;

                                if (nextIndex < table.Columns.Count)
                                {
                                    splitterRight = table.Columns[nextIndex].GetDisplayIndex();
                                }
                                else
                                {
                                    splitterRight += (column.Border & ColumnBorder.Right) == 0 ? 0 : 1;
                                }
                                // The splitter runs from the column's right edge to the next
                                // column's left edge, or one pixel past the last column when it
                                // has a right border. A gap under 5 pixels is widened on both
                                // sides: a 1-pixel gap becomes 2 pixels either way.
                                int splitterWidth = splitterRight - right;
                                if (splitterWidth < 5)
                                {
                                    right -= (5 - splitterWidth) / 2;
                                    splitterRight += (5 - splitterWidth) / 2;
                                }
                                if (location.X >= right && location.X < splitterRight)
                                {
                                    resizeInfo = new ResizeTableInfo(location, row, column, rowIndex, i);
                                    found = true;
                                }
                            }
                        }
                        if (location.X >= column.GetDisplayIndex() && location.X < right)
                        {
                            hit = new TreeTableHitInfo(location, row, column, rowIndex, i);
                            found = true;
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                }
            }
            return hit;
        }

        /// <summary>
        /// Takes keyboard focus first. A left press records any splitter under the mouse as the
        /// drag to start, unless resizing is disabled. The cell's renderer gets the click next, and
        /// only an unhandled click selects and focuses the row.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Select();
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                var hit = GetHitInfo(e.Location, out activeResize);
                if (!resizeEnabled)
                {
                    activeResize = null;
                }
                if (hit != null)
                {
                    var row = hit.Row();
                    var column = hit.Column;
                    int rowIndex = hit.RowIndex();
                    var renderer = provider.GetCellDisplay(row.Item, column);
                    bool handled = false;
                    if (renderer != null)
                    {
                        var args = new MouseArgs(this, e.Location, e.Button);
                        args.Row = row;
                        args.Column = column;
                        args.Index = rowIndex;
                        handled |= renderer.OnMouseClick(args);
                    }
                    if (!handled)
                    {
                        ChangeCurrentRow(rowIndex, RowSelectMode.SelectAndFocus, true);
                    }
                    else
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Ends any column drag; the width set during the drag stays.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            activeResize = null;
        }

        /// <summary>
        /// The renderer gets the double click first; if it does not handle it, CellClick is raised
        /// with the hit cell.
        /// </summary>
        protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var hit = GetHitInfo(e.Location);
            if (hit != null)
            {
                var row = hit.Row();
                var column = hit.Column;
                int rowIndex = hit.RowIndex();
                var renderer = provider.GetCellDisplay(row.Item, column);
                bool handled = false;
                if (renderer != null)
                {
                    var args = new MouseArgs(this, e.Location, e.Button);
                    args.Row = row;
                    args.Column = column;
                    args.Index = rowIndex;
                    handled |= renderer.OnMouseDoubleClick(args);
                }
                if (!handled)
                {
                    OnCellClick(hit);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// While dragging, the column's width follows the mouse from its width at the press,
        /// clamped to its limits. The column switches to Absolute sizing, the table's measured
        /// total changes by the same amount, the columns to the right are moved, stretching is
        /// reapplied and ColumnResized is raised. Without a drag, the hover cell and splitter are
        /// updated.
        /// </summary>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (activeResize != null)
            {
                var column = activeResize.Column;
                var table = GetTableOf(activeResize.Row());
                int delta = e.X - activeResize.Location().X;
                var context = new RenderContext(this);
                context.Row = activeResize.Row();
                context.Index = activeResize.RowIndex();
                context.Column = activeResize.Column;
                int width = ClampColumnWidth(activeResize.WidthBeforeResize + delta, context);
                column.SizeType = ColumnSizeType.Absolute;
                // Keeps the measured total in step with the new width, so StretchTables computes
                // the spare width from the resized layout.
                table.scrollOffset += width - column.GetRenderIndex();
                column.SetRenderIndex(width);
                column.SetSortIndex(width);
                for (int i = table.Columns.IndexOf(column) + 1; i < table.Columns.Count; i++)
                {
                    table.Columns[i].SetDisplayIndex(GetColumnLeft(table, i));
                }
                if (table.StrechColumns.Count > 0)
                {
                    StretchTables(new System.Collections.Generic.List<TreeTable>(){table});
                }
                OnColumnResized();
            }
            else
            {
                ResizeTableInfo resizeInfo;
                hoverHit = GetHitInfo(e.Location, out resizeInfo);
                // The split cursor shows over any splitter even when resizing is disabled; only
                // hoverResize, which draws the splitter line, depends on resizeEnabled.
                Cursor = (resizeInfo == null) ? Cursors.Default : Cursors.VSplit;
                if (resizeEnabled)
                {
                    hoverResize = resizeInfo;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Leaving the control drops the hover cell and ends any drag, so a release outside the
        /// control does not leave a drag active.
        /// </summary>
        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            hoverHit = null;
            activeResize = null;
            Invalidate();
        }
    }
}
