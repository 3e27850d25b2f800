/*
 * A scrollable tree-grid control that flattens a hierarchy of data items into one list of shown
 * rows and does its own painting, column measuring, hit-testing and keyboard navigation over that
 * list. Each row is laid out by the column table of its parent level. Top-level rows come from
 * DataSource, and children are fetched from the ITreeTableView only when they are first needed.
 * Setting View or DataSource, EndUpdate and DoFiltering rebuild the list through CompileRows or
 * TryFilterVisible, and ReconfigureControl then refreshes the scroll size, the on-screen row range
 * and the column widths before repainting. BeginUpdate/EndUpdate pairs defer all of this until the
 * outermost EndUpdate. Selection, expand/collapse and mouse column resizing all edit the same list
 * and selected index, so any insertion or removal of shown rows must also correct _selectedIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using U3FA;
using gp;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Keeps the top-level rows in _allItems and the flattened shown order in _visibleItems, and
    /// recomputes layout lazily; any member that inserts or removes shown rows must also correct
    /// _selectedIndex and call one of the layout refreshes.
    /// </summary>
    internal class TreeTableControl : XtraScrollableControl
    {
        /// <summary>
        /// Windows message id for a key press; WndProc handles it before the base control does, so
        /// arrow and paging keys drive row selection.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;

        private static readonly Point _invalidPoint = new Point(-1, -1);

        private Color _borderColor = Color.LightGray;
        /// <summary>
        /// The start and end colours form the vertical gradient DrawSelection uses when
        /// SelectionKind is Gradient; the solid colour is used otherwise, and the border colour
        /// outlines the selection in both modes.
        /// </summary>
        private Color _selectionStartColor = Color.FromArgb(255, 254, 253);
        private Color _selectionEndColor = Color.FromArgb(140, 195, 226);
        private Color _selectionBorderColor = Color.FromArgb(49, 128, 179);
        private Color _selectionSolidColor = Color.Blue;
        private Color _deviderColor = Color.Black;

        /// <summary>
        /// Top-level rows, one per DataSource entry in source order; their descendants hang off
        /// each row's AllChildren and FilteredChildren rather than off this list.
        /// </summary>
        private List<TreeTableRow> _allItems = new List<TreeTableRow>();
        /// <summary>
        /// Rows in display order, each followed by its shown descendants, so a parent always comes
        /// before its children. Every internal index taken by the public members refers to this
        /// list, and DoFiltering replaces it with a new list instance.
        /// </summary>
        private List<TreeTableRow> _visibleItems = new List<TreeTableRow>();
        private SelectionKind _kind;

        /// <summary>
        /// Horizontal step per nesting level; LayoutRows places a table at Level * _indent.
        /// SetLayout overwrites the default of 20 with the view's value.
        /// </summary>
        private int _indent = 20;
        private bool _showDeviderLine;
        /// <summary>
        /// Stays set until the control first becomes visible, so that OnVisibleChanged runs one
        /// full layout pass at that moment.
        /// </summary>
        private bool _needInitialResize = true;

        private ITreeTableView _view;
        private TreeTable _layoutInfo;
        private IList _dataSource;
        private ITreeTableFilter _filter;
        /// <summary>
        /// Last text passed to DoFiltering; it is compared with new text to skip unchanged
        /// filtering and handed to the filter when rows are rebuilt.
        /// </summary>
        private string _currentFilter;
        /// <summary>
        /// Counts rows kept only because a descendant passed the filter; FilteredItemsCount
        /// subtracts it to report the rows that matched on their own.
        /// </summary>
        private int _filteredItemsCount;
        /// <summary>
        /// Client rectangle captured by RefreshContentSize; scroll-into-view and column stretching
        /// measure against its width and height.
        /// </summary>
        private Rectangle _viewSize;
        /// <summary>
        /// The on-screen range runs from _firstVisibleIndex up to but not including
        /// _lastVisibleIndex and is computed by SetVisibleBounds(int). _visibleItemsCount is also
        /// the page step for PageUp and PageDown.
        /// </summary>
        private int _firstVisibleIndex;
        private int _visibleItemsCount;
        private int _lastVisibleIndex;
        /// <summary>
        /// Whether the selection counts as active. DrawSelection fills the row only when this is
        /// set, and SelectMode.WhenActive moves the selection only when it is set.
        /// </summary>
        private bool _selectionActive;
        /// <summary>
        /// Index into _visibleItems of the selected row; it can be -1 or past the end, which the
        /// readers check.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// Row height in pixels without a grid line; when _drawGrid is set, each row gets one extra
        /// pixel for the line.
        /// </summary>
        private int _rowHeight;
        private bool _drawGrid;
        /// <summary>
        /// Cell under the mouse, refreshed on every move that is not a drag, so painting can pass
        /// IsMouseOver to the hovered cell.
        /// </summary>
        private TreeTableHitInfo _currentCellHitInfo;
        /// <summary>
        /// _deviderResizeInfo marks the column edge under the pointer, for the highlighted divider
        /// line. _currentResizeInfo is the edge grabbed on mouse down and is non-null only while a
        /// drag is in progress.
        /// </summary>
        private ResizeTableInfo _deviderResizeInfo;
        private ResizeTableInfo _currentResizeInfo;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; layout and row rebuilding are deferred while it is
        /// above zero.
        /// </summary>
        private int _updateCounter;
        /// <summary>
        /// Set when the data source or filter text changed during a batch, so that EndUpdate
        /// rebuilds the rows instead of keeping the existing ones.
        /// </summary>
        private bool _filtrationNeeded;
        /// <summary>
        /// Set only inside RefreshContentSize, so that layout passes triggered by the
        /// AutoScrollMinSize change return at once.
        /// </summary>
        private bool _dontTriggerScrolling;
        private bool _allowCircularNavigation;

        public event EventHandler<TreeTableDoubleClickArgs> DoubleClickOnItem;
        public event EventHandler EnterPressed;
        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectionActiveChanged;
        public event EventHandler ColumnResized;
        public event EventHandler<FilterEventArgs> FiltrationFinished;
        public event EventHandler<ItemPropertyArgs> ItemPropertyChanged;
        public event EventHandler<TreeCancelEventArgs> BeforeExpand;
        public event EventHandler<TreeCancelEventArgs> BeforeCollapse;

        /// <summary>
        /// Decides what SelectRowInternal does. Always moves the selection and leaves activation
        /// alone. WhenActive moves it only if the selection is already active and otherwise just
        /// activates it. Activate both moves and activates.
        /// </summary>
        private enum SelectMode
        {
            Always = 0,
            WhenActive = 1,
            Activate = 2
        }

        /// <summary>
        /// Vertical and horizontal insets for a row or cell rectangle, from the outermost Full box
        /// through the grid-line Border and the Cell interior to the padded Content area where cell
        /// controls draw.
        /// </summary>
        private enum BoundsKind
        {
            Full = 0,
            Border = 1,
            Cell = 2,
            Content = 3
        }

        /// <summary>
        /// OnPaint owns all painting with double buffering, and ResizeRedraw repaints the whole
        /// surface on resize. AutoScroll lets RefreshContentSize set the scrollable height through
        /// AutoScrollMinSize.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TreeTableControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            this.AutoScroll = true;
        }

        public Color CellBorderColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _borderColor; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _borderColor = value; }
        }

        public Color SelectionStartColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _selectionStartColor; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _selectionStartColor = value; }
        }

        public Color SelectionEndColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _selectionEndColor; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _selectionEndColor = value; }
        }

        public Color SelectionBorderColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _selectionBorderColor; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _selectionBorderColor = value; }
        }

        public Color SelectionSolidColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _selectionSolidColor; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _selectionSolidColor = value; }
        }

        public Color DeviderColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _deviderColor; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _deviderColor = value; }
        }

        /// <summary>
        /// Chooses between gradient and solid fill in DrawSelection.
        /// </summary>
        public SelectionKind SelectionKind
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _kind; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _kind = value; }
        }

        /// <summary>
        /// When set, moving the mouse over a resizable column edge records that edge, and
        /// DrawTreeTableRows draws a black line there on every row of the same table.
        /// </summary>
        public bool ShowDeviderLine
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _showDeviderLine; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _showDeviderLine = value; }
        }

        /// <summary>
        /// Replacing the view reloads the main table and row metrics, but CompileRows(false) builds
        /// rows only when none exist yet, so existing rows are kept. Null is rejected, and inside a
        /// batch the work waits for EndUpdate.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITreeTableView View
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _view; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (value == null) throw new ArgumentNullException();

                if (_view != value)
                {
                    this._view = value;

                    if (!IsBatchMode())
                    {
                        SetLayout();
                        CompileRows(false);
                        ReconfigureControl(true);
                    }
                }
            }
        }

        /// <summary>
        /// Outside a batch the rows are rebuilt at once with force. Inside a batch only
        /// _filtrationNeeded is set, which makes EndUpdate force the rebuild.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList DataSource
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _dataSource; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _dataSource = value;
                if (!IsBatchMode())
                {
                    CompileRows(true);
                    ReconfigureControl(true);
                    return;
                }
                _filtrationNeeded = true;
            }
        }

        /// <summary>
        /// The filter is read at the next rebuild or DoFiltering call; setting it does not refilter
        /// the existing rows.
        /// </summary>
        public ITreeTableFilter Filter
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _filter; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _filter = value; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsBatchMode()
        {
            return _updateCounter > 0;
        }

        /// <summary>
        /// True only for a non-null list with at least one item; CompileRows builds nothing
        /// otherwise.
        /// </summary>
        public bool IsDataSourceValid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _dataSource != null && _dataSource.Count > 0; }
        }

        /// <summary>
        /// Lets Up and Down wrap from the last row to the first and back, except when the same key
        /// repeats within 200 ms.
        /// </summary>
        public bool AllowCircularNavigation
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _allowCircularNavigation; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _allowCircularNavigation = value; }
        }

        /// <summary>
        /// The setter raises SelectionActiveChanged even when the value does not change, and it
        /// does not repaint.
        /// </summary>
        public bool SelectionActive
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _selectionActive; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _selectionActive = value; OnSelectionActiveChanged(); }
        }

        /// <summary>
        /// Reading builds the item chain from the top-level item down to the selected row, or an
        /// empty path when nothing valid is selected. Writing expands every collapsed ancestor on
        /// the way, then selects the row and scrolls to it; an unknown path is ignored.
        /// </summary>
        [Browsable(false)]
        public TreePath SelectedPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPath(_selectedIndex); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                int index = ExtractIndex(value, true);
                if (index != -1)
                {
                    SelectRow(index, SelectMode.Always, true);
                }
            }
        }

        /// <summary>
        /// Null when the index is -1 or past the shown rows, for example after a filter shrank the
        /// list.
        /// </summary>
        [Browsable(false)]
        public object SelectedItem
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (_selectedIndex == -1 || _selectedIndex >= _visibleItems.Count)
                    return null;
                return _visibleItems[_selectedIndex].Item;
            }
        }

        /// <summary>
        /// Index into the flattened shown rows. The setter clamps out-of-range values to the first
        /// or last row, raises SelectedIndexChanged, scrolls the row into view and repaints.
        /// </summary>
        [Browsable(false)]
        public int InternalSelectedIndex
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _selectedIndex; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SelectRow(value, SelectMode.Always, true);
            }
        }

        /// <summary>
        /// Number of rows in the flattened list, including rows scrolled out of view; this is not
        /// the on-screen count.
        /// </summary>
        [Browsable(false)]
        public int VisibleItemsCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _visibleItems.Count; }
        }

        /// <summary>
        /// Shown rows minus those kept only as ancestors of a match; for example, 12 shown rows of
        /// which 3 are context parents gives 9.
        /// </summary>
        public int FilteredItemsCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _visibleItems.Count - _filteredItemsCount; }
        }

        /// <summary>
        /// Calls nest, and each BeginUpdate needs a matching EndUpdate; only the outermost
        /// EndUpdate triggers work.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BeginUpdate()
        {
            _updateCounter++;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EndUpdate()
        {
            _updateCounter--;

            if (!IsBatchMode())
            {
                SetLayout();
                CompileRows(_filtrationNeeded);
                ReconfigureControl(true);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TryGetProperty(TreeTableRow row, string propertyName, out object value)
        {
            return row.TryGetProperty(propertyName, out value);
        }

        /// <summary>
        /// Falls back to defaultValue when the row lacks the property; a stored value of another
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public T GetProperty<T>(TreeTableRow row, string propertyName, T defaultValue)
        {
            object value;
            if (!TryGetProperty(row, propertyName, out value)) return defaultValue;
            return (T)value;
        }

        /// <summary>
        /// An out-of-range index yields defaultValue instead of throwing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public T GetProperty<T>(int internalIndex, string propertyName, T defaultValue)
        {
            object value;
            if (internalIndex < 0 || internalIndex >= _visibleItems.Count ||
                !TryGetProperty(_visibleItems[internalIndex], propertyName, out value))
                return defaultValue;
            return (T)value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object GetProperty(int internalIndex, string propertyName)
        {
            return GetProperty<object>(internalIndex, propertyName, null);
        }

        /// <summary>
        /// The old value is read first through the range-checked getter so that ItemPropertyChanged
        /// can report both values. The row indexer that follows is not guarded, so an out-of-range
        /// index throws. The event fires even when the value is unchanged, and no repaint is
        /// requested here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetProperty(int internalIndex, string propertyName, object value)
        {
            var oldValue = GetProperty(internalIndex, propertyName);
            var row = _visibleItems[internalIndex];
            row.SetProperty(propertyName, value);
            OnItemPropertyChanged(row.Item, internalIndex, propertyName, oldValue, value);
        }

        /// <summary>
        /// Looks the path up among shown rows without expanding anything, so an item under a
        /// collapsed ancestor returns null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object GetTreeItem(TreePath path)
        {
            int index = ExtractIndex(path);
            if (index == -1) return null;

            return _visibleItems[index].Item;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TreeTableRow GetTreeTableRow(int internalIndex)
        {
            if (internalIndex < 0 || internalIndex >= _visibleItems.Count) return null;
            return _visibleItems[internalIndex];
        }

        /// <summary>
        /// Searches only the main table's columns by exact name and returns the first match's
        /// ActualPosition in pixels. Returns -1 for a null or empty name, a missing column, or when
        /// no layout is loaded yet.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetColumnPosition(string columnName)
        {
            int position = -1;
            if (!string.IsNullOrEmpty(columnName) && _layoutInfo != null)
            {
                for (int i = 0; i < _layoutInfo.Columns.Count; i++)
                {
                    TreeTableColumn currentColumn = _layoutInfo.Columns[i];
                    if (currentColumn.Name == columnName)
                    {
                        position = currentColumn.ActualPosition;
                        break;
                    }
                }
            }
            return position;
        }

        /// <summary>
        /// Calls predicate with the shown index of each direct child of the row, in order. The scan
        /// ends at the first row whose table level is not deeper than the row's own, which marks
        /// the end of its subtree. Grandchildren inside the subtree are skipped, and a false return
        /// from predicate stops early. Example: a row at 4 followed by rows 5 (child), 6
        /// (grandchild), 7 (child) and 8 (sibling) visits 5 and 7.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ProcessVisibleChildren(int internalRowIndex, Predicate<int> predicate)
        {
            if (internalRowIndex >= 0 && internalRowIndex < _visibleItems.Count && predicate != null)
            {
                var row = _visibleItems[internalRowIndex];
                int rowLevel = GetTable(row).Level;
                for (int i = internalRowIndex + 1; i < _visibleItems.Count; i++)
                {
                    if (GetTable(_visibleItems[i]).Level <= rowLevel) break;
                    else if (_visibleItems[i].ParentRow != row) continue;
                    else if (!predicate(i)) break;
                }
            }
        }

        /// <summary>
        /// Parents always come before their children in the shown list, so the search walks
        /// backwards from the child. Returns -1 for a top-level row or an invalid index.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetParentIndex(int childRowIndex)
        {
            int parentIndex = -1;
            if (childRowIndex >= 0 && childRowIndex < _visibleItems.Count)
            {
                var parrentRow = _visibleItems[childRowIndex].ParentRow;
                if (parrentRow != null)
                {
                    for (int i = childRowIndex - 1; i >= 0; i--)
                    {
                        if (_visibleItems[i] == parrentRow)
                        {
                            parentIndex = i;
                            break;
                        }
                    }
                }
            }
            return parentIndex;
        }

        /// <summary>
        /// A row's cells follow the table of its parent row, which GenerateRows or TryFilterVisible
        /// attached when the children were created; top-level rows use the main table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TreeTable GetTable(TreeTableRow row)
        {
            if (row.ParentRow == null) return _layoutInfo;
            return row.ParentRow.Table;
        }

        /// <summary>
        /// Null for an index outside the shown rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TreeTable GetRowTable(int index)
        {
            if (_visibleItems.Count <= index || index <= -1) return null;
            return GetTable(_visibleItems[index]);
        }

        /// <summary>
        /// Raises BeforeExpand, which can cancel. With force on an already expanded row, ExpandRow
        /// first removes the shown descendants, so regenerating them does not duplicate rows. The
        /// child rows and their own expanded descendants are inserted right after the row. A
        /// selection below the row is shifted by the net number of added rows. Example: selection
        /// 10, row 3 gains 4 rows and loses none, so the selection becomes 14.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExpandItem(int internalRowIndex, bool force = false)
        {
            // A view is needed to fetch children.
            if (_view == null) throw new InvalidOperationException();
            if (_visibleItems.Count == 0 || internalRowIndex > _visibleItems.Count || internalRowIndex < 0)
                throw new ArgumentOutOfRangeException("index");

            var row = _visibleItems[internalRowIndex];
            if (row.IsExpanded && !force) return;

            var args = new TreeCancelEventArgs(row.Item, GetPath(internalRowIndex));
            OnBeforeExpand(args);
            if (!args.Cancel)
            {
                int addedCount = 0;
                int startChildIndex, lastChildIndex;
                // Counts the rows removed when re-expanding with force; zero for a collapsed row.
                if (ExpandRow(internalRowIndex, out startChildIndex, out lastChildIndex))
                    addedCount = lastChildIndex - startChildIndex;

                // Set before GenerateRows: a first expansion fetches children from the view, and
                // later ones reuse the cached FilteredChildren.
                row.IsExpanded = true;
                var childRows = GenerateRows(row);

                if (childRows != null && childRows.Count > 0)
                {
                    _visibleItems.InsertRange(internalRowIndex + 1, childRows);

                    if (_selectedIndex > internalRowIndex)
                    {
                        // performChecks is false because RecalculateClientView below repaints
                        // anyway.
                        SelectRowInternal(_selectedIndex + (childRows.Count - addedCount), SelectMode.Always,
                                  false);
                    }
                    // Only the table of the first inserted row is laid out again, not the whole
                    // list.
                    RecalculateClientView(internalRowIndex + 1);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExpandItem(TreePath path, bool force = false)
        {
            int index = ExtractIndex(path, true);
            if (index != -1)
            {
                ExpandItem(index, force);
            }
        }

        /// <summary>
        /// Removes the shown descendants of an expanded row from the list and always marks the row
        /// collapsed. The scan for the subtree end starts at beginIndex plus the number of direct
        /// children, since at least that many rows below belong to the row. It stops at a row whose
        /// table level is the row's own or shallower. The out values are the first removed index
        /// and the index just past the removed range. Example: row 5 with 3 children, one of them
        /// showing 2 rows, removes 6..10, giving firstChild 6 and childIndex 11. When nothing was
        /// shown it returns false and leaves the list alone.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ExpandRow(int beginIndex, out int firstChild, out int childIndex)
        {
            firstChild = childIndex = 0;
            bool result = false;
            var row = _visibleItems[beginIndex];
            if (row.IsExpanded && row.FilteredChildren != null && row.FilteredChildren.Count > 0)
            {
                childIndex = beginIndex + row.FilteredChildren.Count;
                int currentLevel = GetTable(row).Level;

                while (childIndex < _visibleItems.Count)
                {
                    if (GetTable(_visibleItems[childIndex]).Level <= currentLevel) break;
                    childIndex++;
                }

                firstChild = beginIndex + 1;
                _visibleItems.RemoveRange(firstChild, childIndex - firstChild);

                result = true;
            }

            row.IsExpanded = false;
            return result;
        }

        /// <summary>
        /// Raises BeforeCollapse, which can cancel. After removal, a selection inside the removed
        /// range moves to the collapsed row, and a selection after it moves back by the removed
        /// count. Example: rows 6..10 removed (5 rows), selection 14 becomes 9, and selection 8
        /// becomes 5.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CollapseItem(int internalRowIndex)
        {
            if (_view == null) throw new InvalidOperationException();
            if (_visibleItems.Count == 0 || internalRowIndex > _visibleItems.Count || internalRowIndex < 0)
                throw new ArgumentOutOfRangeException("index");

            var row = _visibleItems[internalRowIndex];
            if (!row.IsExpanded) return;

            var args = new TreeCancelEventArgs(row.Item, GetPath(internalRowIndex));
            OnBeforeCollapse(args);
            if (!args.Cancel)
            {
                int firstChild, childIndex;
                if (ExpandRow(internalRowIndex, out firstChild, out childIndex))
                {
                    if (_selectedIndex >= firstChild && _selectedIndex < childIndex)
                    {
                        SelectRowInternal(internalRowIndex, SelectMode.Always, false);
                    }
                    else if (_selectedIndex >= childIndex)
                    {
                        int coefficient = childIndex - firstChild;
                        SelectRowInternal(_selectedIndex - coefficient, SelectMode.Always, false);
                    }
                }
                // Collapse recomputes content size and visible bounds, then invalidates.
                RecalculateClientView(internalRowIndex);
            }
        }

        /// <summary>
        /// Does not expand ancestors, so an item under a collapsed parent is left unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CollapseItem(TreePath path)
        {
            int index = ExtractIndex(path, false);
            if (index != -1)
            {
                CollapseItem(index);
            }
        }

        /// <summary>
        /// Returns Rectangle.Empty when the item cannot be reached among the shown rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Rectangle GetRowBounds(TreePath path)
        {
            int index = ExtractIndex(path, false);
            if (index != -1)
            {
                return GetRowBounds(index);
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Joins the Cell rectangle of the first column with that of the last column of the row's
        /// table, in client coordinates after vertical scrolling; the index is not range-checked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Rectangle GetRowBounds(int internalIndex)
        {
            var row = _visibleItems[internalIndex];
            int columnIndex = 0;
            var begin = GetColumnRowBounds(ref columnIndex, internalIndex, BoundsKind.Cell);
            columnIndex = GetTable(row).Columns.Count - 1;
            var last = GetColumnRowBounds(ref columnIndex, internalIndex, BoundsKind.Cell);

            return Rectangle.FromLTRB(begin.Left, begin.Top, last.Right, last.Bottom);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsItemVisible(TreePath path)
        {
            int index = ExtractIndex(path, false);
            return index != -1 && IsItemVisible(index);
        }

        /// <summary>
        /// _lastVisibleIndex is exclusive and partly shown rows count, so a row cut off at the
        /// bottom edge still reports true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsItemVisible(int internalIndex)
        {
            return internalIndex >= _firstVisibleIndex && internalIndex < _lastVisibleIndex;
        }

        /// <summary>
        /// Matches the path element by element in one forward pass. A row matches when its table
        /// level equals the element's position in the path and its item is the same reference.
        /// After an ancestor matches, the scan goes on and finds the child, because children follow
        /// their parent. A collapsed ancestor stops the search with -1, unless force is set;
        /// ExpandItem then inserts its children so the scan can continue. A null or empty path
        /// returns -1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ExtractIndex(TreePath path, bool force = false)
        {
            int index = -1;

            if (path != null && !path.IsEmpty)
            {
                int pathIndex = 0;
                object modelItem = path.Items[pathIndex];

                for (int i = 0; i < _visibleItems.Count; i++)
                {
                    var row = _visibleItems[i];
                    if (GetTable(row).Level == pathIndex && row.Item == modelItem)
                    {
                        pathIndex++;
                        if (pathIndex < path.Items.Length)
                        {
                            if (!row.IsExpanded)
                            {
                                if (!force) break;
                                else ExpandItem(i);
                            }
                            modelItem = path.Items[pathIndex];
                        }
                        else
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Follows ParentRow links up to the top and reverses the list, so the path runs from the
        /// top-level item to the row's item; an invalid index gives an empty path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TreePath GetPath(int index)
        {
            List<object> parents = new List<object>();

            if (index >= 0 && index < _visibleItems.Count)
            {
                var current = _visibleItems[index];
                while (current != null)
                {
                    parents.Add(current.Item);
                    current = current.ParentRow;
                }

                parents.Reverse();
            }
            return new TreePath(parents);
        }

        /// <summary>
        /// Returns the rows to show under an expanded parent, depth-first, including the
        /// descendants of children that are expanded themselves. If the parent's children already
        /// exist, the cached FilteredChildren are reused, so a filtered parent shows only the
        /// children that passed. Otherwise the children and their table are fetched from the view,
        /// the table's level is set one deeper than the parent's, and the new rows are cached as
        /// both AllChildren and FilteredChildren. Null means nothing to show. When the view gives
        /// no children or no table, nothing is cached, so the next expansion asks again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<TreeTableRow> GenerateRows(TreeTableRow parentRow)
        {
            List<TreeTableRow> addedRows = null;

            if (parentRow.AllChildren != null) // если потомки уже зафильтрованы
            {
                if (parentRow.FilteredChildren != null)
                {
                    addedRows = new List<TreeTableRow>(parentRow.FilteredChildren.Count);
                    for (int i = 0; i < parentRow.FilteredChildren.Count; i++)
                    {
                        var chilRow = parentRow.FilteredChildren[i];
                        addedRows.Add(chilRow);
                        if (chilRow.IsExpanded)
                        {
                            var childVisible = GenerateRows(chilRow);
                            if (childVisible != null)
                                addedRows.AddRange(childVisible);
                        }
                    }
                }
            }
            else
            {
                IList children = _view.GetChildren(parentRow.Item);
                if (children != null && children.Count > 0)
                {
                    var table = _view.GetTableForItem(parentRow.Item);
                    if (table != null)
                    {
                        parentRow.Table = table;

                        // Level drives the subtree boundaries in ExpandRow, ProcessVisibleChildren
                        // and LayoutRows, and the indent in LayoutRows.
                        table.Level = GetTable(parentRow).Level + 1;

                        addedRows = new List<TreeTableRow>(children.Count);

                        var allChildren = new List<TreeTableRow>(children.Count);
                        for (int i = 0; i < children.Count; i++)
                        {
                            var childItem = children[i];
                            // Index keeps the child's position in the view's list.
                            var row = new TreeTableRow(childItem, parentRow) { Index = i };
                            row.IsExpanded = _view.IsExpandedByDefault(childItem);
                            row.FilterChildren = _view.NeedFilterChildren(childItem);

                            addedRows.Add(row);
                            allChildren.Add(row);

                            if (row.IsExpanded)
                            {
                                var childVisible = GenerateRows(row);
                                if (childVisible != null)
                                    addedRows.AddRange(childVisible);
                            }
                        }

                        parentRow.AllChildren = parentRow.FilteredChildren = allChildren;
                    }
                }
            }

            return addedRows;
        }

        /// <summary>
        /// Inserts the row at index and returns how many rows went in. For an expanded row whose
        /// children are not filtered, its descendants are generated and inserted after it. Rows
        /// with FilterChildren set already had their passing children inserted by the recursion in
        /// TryFilterVisible, so inserting them here again would duplicate them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int AddFiltered(List<TreeTableRow> results, TreeTableRow row, int index)
        {
            int count = 1;

            results.Insert(index, row);
            if (row.IsExpanded && !row.FilterChildren)
            {
                var childVisible = GenerateRows(row);
                if (childVisible != null)
                {
                    results.InsertRange(index + 1, childVisible);
                    count += childVisible.Count;
                }
            }
            return count;
        }

        /// <summary>
        /// Filters one child and folds the outcome into its parent's running state. allFiltered
        /// collects the children that passed, filteredFullCount the rows they inserted, and
        /// globalAction becomes AddItem once any child passes. ClearAndAdd from a child discards
        /// the earlier siblings and makes that child the only one left. Returns the child's found
        /// index, or -1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int TryFilterVisible(List<TreeTableRow> results, TreeTableRow row, bool treeVisible, List<TreeTableRow> allFiltered, ref FilterAction globalAction, ref int filteredFullCount)
        {
            int filteredIndex;
            int filteredCount;

            FilterAction action = TryFilterVisible(results, row, treeVisible, out filteredIndex, out filteredCount);
            if (action == FilterAction.AddItem)
            {
                allFiltered.Add(row);
                filteredFullCount += filteredCount;

                if (globalAction == FilterAction.SkipItem)
                    globalAction = FilterAction.AddItem;
            }
            else if (action == FilterAction.ClearAndAdd)
            {
                allFiltered.Clear();
                allFiltered.Add(row);

                filteredFullCount = filteredCount;
                globalAction = action;
            }
            return filteredIndex;
        }

        /// <summary>
        /// Decides whether a row appears after filtering, and inserts it into results when
        /// treeVisible is set. Children are processed first, so their rows are already appended;
        /// the row is then inserted in front of them at results.Count minus the number they added.
        /// Example: results holds 10 rows and the children add 3, so the row goes in at 10 and the
        /// children move to 11..13. A row stays when the filter accepts it, or as context when any
        /// descendant passed; otherwise it is dropped. Returns the strongest action seen in the
        /// subtree.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private FilterAction TryFilterVisible(List<TreeTableRow> results, TreeTableRow row, bool treeVisible, out int filteredIndex, out int filteredCount)
        {
            var action = FilterAction.SkipItem;
            filteredCount = 0;
            filteredIndex = -1;

            // Children are inserted only when the row itself is inserted and expanded. Their
            // filtering still runs when they are hidden, so FilteredChildren and the parent's
            // outcome stay correct.
            bool expanded = treeVisible && row.IsExpanded;
            int tempCounter = 0;
            int tempFilteredIndex = -1;

            // filter children and detect filterAction state
            if (row.FilterChildren)
            {
                if (row.AllChildren != null)
                {
                    var allVisible = new List<TreeTableRow>();

                    // add in allVisible childs, thats passed filtration
                    for (int i = 0; i < row.AllChildren.Count; i++)
                    {
                        TreeTableRow childRow = row.AllChildren[i];

                        int childFiltered = TryFilterVisible(results, childRow, expanded, allVisible, ref action, ref tempCounter);
                        if (childFiltered != -1)
                        {
                            tempFilteredIndex = childFiltered;
                        }
                    }

                    // Replaces the shown children with those that passed, while AllChildren keeps
                    // every child for later refiltering and for FindItems.
                    row.FilteredChildren = allVisible;
                }
                else
                {
                    var children = _view.GetChildren(row.Item);
                    var childAsTreeTable = _view.GetTableForItem(row.Item);

                    // Without children or a table, the row gets no AllChildren and is filtered as
                    // a leaf.
                    if (childAsTreeTable != null && children != null)
                    {
                        childAsTreeTable.Level = GetTable(row).Level + 1;
                        row.Table = childAsTreeTable;

                        var allRows = new List<TreeTableRow>();
                        var filteredRows = new List<TreeTableRow>();
                        for (int i = 0; i < children.Count; i++)
                        {
                            var childItem = children[i];
                            TreeTableRow imRow = new TreeTableRow(childItem, row) { Index = i };

                            imRow.IsExpanded = _view.IsExpandedByDefault(childItem);
                            imRow.FilterChildren = _view.NeedFilterChildren(childItem);

                            int childFilteredIndex = TryFilterVisible(results, imRow, expanded, filteredRows, ref action, ref tempCounter);
                            if (childFilteredIndex != -1)
                            {
                                tempFilteredIndex = childFilteredIndex;
                            }

                            allRows.Add(imRow);
                        }

                        row.AllChildren = allRows;
                        row.FilteredChildren = filteredRows;
                    }
                }
            }

            if (_filter != null)
            {
                bool filteredIndexFound;
                var curChildAction = _filter.GetFilterAction(row.Item, out filteredIndexFound);

                // Insertion point for this row, in front of the rows its children just added.
                int resultLength = results.Count - tempCounter;

                if (curChildAction == FilterAction.AddItem)
                {
                    if (treeVisible)
                    {
                        filteredCount = AddFiltered(results, row, resultLength) + tempCounter;
                    }

                    // A match on this row itself wins. Otherwise a match reported by a descendant
                    // is used, shifted by one for the row inserted above it, or the row's own
                    // position when it is collapsed and the descendant is hidden.
                    if (filteredIndexFound) filteredIndex = resultLength;
                    else if (tempFilteredIndex != -1) filteredIndex = expanded ? tempFilteredIndex + 1 : resultLength;

                    // global filteration action analyze
                    if (action == FilterAction.SkipItem) action = FilterAction.AddItem;
                }
                else if (curChildAction == FilterAction.ClearAndAdd)
                {
                    // ClearAndAdd discards every row collected so far, including other top-level
                    // rows, as well as this row's passing children, so only this row and what
                    // follows remain.
                    results.Clear();
                    if (row.FilterChildren && row.FilteredChildren != null) row.FilteredChildren.Clear();

                    if (treeVisible)
                    {
                        filteredCount = AddFiltered(results, row, 0);
                    }

                    if (filteredIndexFound) filteredIndex = 0;
                    else if (tempFilteredIndex != -1) filteredIndex = expanded ? tempFilteredIndex + 1 : resultLength;

                    action = FilterAction.ClearAndAdd;
                }
                else if (action != FilterAction.SkipItem)
                {
                    // The filter rejected the row but a descendant passed, so the row is kept as
                    // context and counted in _filteredItemsCount.
                    if (treeVisible)
                    {
                        _filteredItemsCount++;
                        filteredCount = AddFiltered(results, row, resultLength) + tempCounter;
                    }

                    if (tempFilteredIndex != -1) filteredIndex = expanded ? tempFilteredIndex + 1 : resultLength;
                }
            }
            else //not filter (all rows)
            {
                // Without a filter every row is kept, and no found index is ever reported.
                int resultIndex = results.Count - tempCounter;
                if (treeVisible)
                {
                    filteredCount = AddFiltered(results, row, resultIndex) + tempCounter;
                }
                action = FilterAction.AddItem;
            }
            return action;
        }

        /// <summary>
        /// Depth-first over AllChildren, so rows hidden by a filter or under collapsed parents are
        /// searched too; subtrees whose children were never created are not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExtractItemsByPredicate(IList items, IList<TreeTableRow> rows, Predicate<TreeTableRow> predicate)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                if (predicate(row))
                {
                    items.Add(row.Item);
                }
                if (row.AllChildren != null)//not filtered childrens too!
                {
                    ExtractItemsByPredicate(items, row.AllChildren, predicate);
                }
            }
        }

        /// <summary>
        /// Walks every top-level row in _allItems regardless of the current filter, then their
        /// created descendants, and returns the matching items in tree order. A null predicate
        /// matches only top-level rows, which gives back the DataSource items.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IList FindItems(Predicate<TreeTableRow> predicate)
        {
            if (predicate == null)
                predicate = row => row.ParentRow == null;

            ArrayList result = new ArrayList(_dataSource.Count);// capacity = count by default ;)
            for (int i = 0; i < _allItems.Count; i++)
            {
                var row = _allItems[i];
                if (row.ParentRow == null)
                {
                    if (predicate(row))
                        result.Add(row.Item);

                    if (row.AllChildren != null)
                        ExtractItemsByPredicate(result, row.AllChildren, predicate);
                }
            }
            return result;
        }

        /// <summary>
        /// Matches rows that have the property and whose value equals propertyValue by
        /// object.Equals, so null matches a stored null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IList FindItems(string propertyName, object propertyValue)
        {
            return FindItems(row =>
                       {
                           object value;
                           return row.TryGetProperty(propertyName, out value) && Equals(value, propertyValue);
                       });
        }

        /// <summary>
        /// Applies the filter again to the top-level rows and swaps in the new shown list. When the
        /// filter allows narrowing from the previous text, only the currently shown rows are
        /// filtered again; otherwise all top-level rows are. FiltrationFinished is raised before
        /// the swap, and handlers can change ActivateSelection and SelectedIndex. The chosen index
        /// is then clamped and scrolled into view.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DoFiltering(string filter)
        {
            var originalFilter = _currentFilter;
            _currentFilter = filter;

            // Filtering is skipped when the text has not changed, when no filter is set, or while
            // updates are batched; a batch then rebuilds the rows at its end.
            if (IsBatchMode() && _filter != null && originalFilter != _currentFilter)
                _filtrationNeeded = true;
            if ((string.IsNullOrEmpty(originalFilter) && string.IsNullOrEmpty(_currentFilter)) || //empty filter or
                originalFilter == _currentFilter || _filter == null || IsBatchMode()) return;

            // Reset before filtering, because TryFilterVisible counts context rows into it.
            _filteredItemsCount = 0;

            _filter.BeforeFiltration(_currentFilter);

            int foundIndex = -1;
            List<TreeTableRow> inputRows = _filter.CanFilterPrevious(originalFilter, _currentFilter) ? _visibleItems : _allItems;
            List<TreeTableRow> resultRows = new List<TreeTableRow>(inputRows.Count);
            // filter all rows
            for (int i = 0; i < inputRows.Count; i++)
            {
                var row = inputRows[i];
                // Descendants are handled recursively through their parent, so only top-level rows
                // start a pass.
                if (row.ParentRow == null)
                {
                    int rowFilteredIndex, rowFilteredCount;
                    TryFilterVisible(resultRows, row, true, out rowFilteredIndex, out rowFilteredCount);
                    // The last found index among the top-level rows is kept.
                    if (rowFilteredIndex != -1) foundIndex = rowFilteredIndex;
                }
            }
            bool selectFirstRow = _filter.AfterFiltration();

            var args = new FilterEventArgs(originalFilter, _currentFilter, resultRows) { ActivateSelection = selectFirstRow, SelectedIndex = foundIndex };
            OnFiltrationFinished(args);

            // save filter and refresh layout

            _visibleItems = resultRows;
            // The new list has to be in place before RefreshContentSize, so the scroll height
            // matches the filtered rows; SelectRow then relies on that height when scrolling the
            // selection into view.
            SelectionActive = args.ActivateSelection;
            RefreshContentSize();

            // An index of -1, meaning no match, is clamped to the first row.
            SelectRow(args.SelectedIndex, SelectMode.Always, false);
            ReconfigureControl(true);
        }

        /// <summary>
        /// Clears the client area with BackColor, then paints only the rows inside the on-screen
        /// range.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Brush brush = new SolidBrush(BackColor))
            {
                g.FillRectangle(brush, ClientRectangle);
            }
            DrawTreeTableRows(g);
        }

        /// <summary>
        /// Draws the borders that the column flags request around a cell. Horizontal edges use Top
        /// and Bottom only on the first and last on-screen rows, and Line on the rows between, so a
        /// column can have an outer frame without inner lines or the other way round.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawLine(Graphics g, int internalRowIndex, ColumnBorder border, Rectangle rect)
        {
            using (Pen pen = new Pen(_borderColor, 1f))
            {
                int left = rect.Left;
                int top = rect.Top;
                int right = rect.Right;
                int bottom = rect.Bottom;

                ColumnBorder topB = internalRowIndex == _firstVisibleIndex ? ColumnBorder.Top : ColumnBorder.Line;
                if ((border & topB) != 0) { g.DrawLine(pen, left, top, right, top); }

                if ((border & ColumnBorder.Left) != 0) { g.DrawLine(pen, left, top, left, bottom); }
                if ((border & ColumnBorder.Right) != 0) { g.DrawLine(pen, right, top, right, bottom); }

                topB = internalRowIndex == (_lastVisibleIndex - 1) ? ColumnBorder.Bottom : ColumnBorder.Line;
                if ((border & topB) != 0) { g.DrawLine(pen, left, bottom, right, bottom); }
            }
        }

        /// <summary>
        /// An active selection is filled with the gradient or solid colour; an inactive one gets
        /// only the outline. Zero-width rectangles are skipped; this happens when DrawInRowRow
        /// flushes without having collected a selectable column.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawSelection(Graphics g, Rectangle rect)
        {
            if (rect.Width <= 0) return;

            if (SelectionActive)
            {
                if (_kind == SelectionKind.Gradient)
                {
                    using (Brush brush = new LinearGradientBrush(rect, _selectionStartColor, _selectionEndColor, LinearGradientMode.Vertical))
                    {
                        g.FillRectangle(brush, rect);
                    }
                }
                else
                {
                    using (Brush brush = new SolidBrush(_selectionSolidColor))
                    {
                        g.FillRectangle(brush, rect);
                    }
                }
            }

            using (Pen pen = new Pen(_selectionBorderColor))
            {
                g.DrawRectangle(pen, rect);
            }
        }

        #region Custom drawing

        /// <summary>
        /// Paints a row's selection as one rectangle per run of adjacent selectable columns,
        /// joining their Cell bounds. A run is flushed at the first non-selectable column after it
        /// or at the last column. Passing i by reference lets GetColumnRowBounds skip the columns
        /// covered by a span.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawInRowRow(Graphics g, int internalRowIndex)
        {
            var row = _visibleItems[internalRowIndex];
            var table = GetTable(row);

            Rectangle rect = Rectangle.Empty;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                var column = table.Columns[i];
                if (column.IsSelectable)
                {
                    Rectangle columnRect = GetColumnRowBounds(ref i, internalRowIndex, BoundsKind.Cell);


                    if (rect == Rectangle.Empty) rect = columnRect;
                    else rect = Rectangle.FromLTRB(rect.Left, rect.Top, columnRect.Right, columnRect.Bottom);
                }

                if ((!column.IsSelectable && rect != Rectangle.Empty) || //draw selection untill not selectable column
                    i == table.Columns.Count - 1) // draw selection until last column
                {
                    DrawSelection(g, rect);
                    rect = Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// For each row in the on-screen range, draws the selection first, then each cell's control
        /// clipped to its Content bounds, then the cell borders. One DrawCellArgs instance is
        /// reused and updated for each cell. A cell that spans columns is drawn once, and the loop
        /// resumes after its last spanned column.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawTreeTableRows(Graphics g)
        {
            DrawCellArgs args = new DrawCellArgs(this)
                                    {
                                        Graphics = g,
                                        IsMouseOver = false,
                                        IsRowSelected = false
                                    };

            // Table whose column edge is hovered for the divider line, or null.
            var resizeTargetTable = _deviderResizeInfo != null ? GetTable(_deviderResizeInfo.Row) : null;
            for (int rowIndex = _firstVisibleIndex; rowIndex < _visibleItems.Count && rowIndex < _lastVisibleIndex; rowIndex++)
            {
                var row = _visibleItems[rowIndex];
                var rowTable = GetTable(row);

                args.Row = row;
                args.InternalRowIndex = rowIndex;

                if (args.IsRowSelected = rowIndex == _selectedIndex)
                    DrawInRowRow(g, rowIndex);

                for (int columnIndex = 0; columnIndex < rowTable.Columns.Count; columnIndex++)
                {
                    // GetColumnRowBounds advances lastColumnIndex past a span, so it is reset
                    // before the second call.
                    int lastColumnIndex = columnIndex;
                    var column = rowTable.Columns[columnIndex];
                    args.Column = column;
                    args.ClipRectangle = GetColumnRowBounds(ref lastColumnIndex, rowIndex, BoundsKind.Content);
                    args.IsMouseOver = _currentCellHitInfo != null && _currentCellHitInfo.RowIndex == rowIndex &&
                                       _currentCellHitInfo.ColumnIndex == columnIndex;

                    var control = _view.GetControl(row.Item, column);
                    if (control != null) control.Draw(args);

                    lastColumnIndex = columnIndex;
                    var rect = GetColumnRowBounds(ref lastColumnIndex, rowIndex, BoundsKind.Border);
                    DrawLine(g, rowIndex, column.Border, rect);

                    // The divider is drawn on every on-screen row of the hovered table, at the
                    // right edge of the hovered column.
                    if (resizeTargetTable != null && rowTable == resizeTargetTable && _deviderResizeInfo.ColumnIndex == columnIndex)
                    {
                        using (Pen pen = new Pen(Color.Black))
                        {
                            g.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                        }
                    }
                    // Skips the columns covered by the span.
                    columnIndex = lastColumnIndex;
                }
            }
        }

        #endregion

        #region On..()

        /// <summary>
        /// Layout runs only once a handle exists and the control is visible; otherwise the first
        /// layout waits for OnVisibleChanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (IsHandleCreated && Visible)
            {
                ReconfigureControl(true);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && _needInitialResize)
            {
                _needInitialResize = false;
                ReconfigureControl(true);
            }
        }

        /// <summary>
        /// Vertical scrolling recomputes the on-screen row range from the new value. Horizontal
        /// scrolling runs layout again at the current vertical position. Neither one forces tables
        /// that are already measured into the stretch pass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnScroll(object sender, XtraScrollEventArgs e)
        {
            base.OnScroll(sender, e);

            if (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
            {
                SetVisibleBounds(false, e.NewValue);
            }
            else
            {
                ReconfigureControl(false);
            }
        }

        /// <summary>
        /// Repaints, lets the base control scroll, then recomputes the on-screen range at the new
        /// position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseWheelCore(MouseEventArgs e)
        {
            Invalidate();
            base.OnMouseWheelCore(e);
            ReconfigureControl(false);
        }

        #endregion

        /// <summary>
        /// Clears both row lists after the base disposal, dropping the references to data items.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _allItems.Clear();
                _visibleItems.Clear();
            }
        }

        /// <summary>
        /// Builds the row lists from DataSource: one top-level row per item, in order, with
        /// expansion and child-filtering flags from the view. Each row goes through
        /// TryFilterVisible, so default-expanded subtrees and the current filter are applied.
        /// Without force it does nothing if rows already exist. With a filter, FiltrationFinished
        /// is raised with the current text as both old and new value, and handlers can set the
        /// selection state; without a filter the selection goes to the first row. Both paths resize
        /// the scroll area before selecting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CompileRows(bool force)
        {
            if (_allItems.Count > 0 && !force) return;

            _filteredItemsCount = 0;

            _allItems.Clear();
            _visibleItems.Clear();

            // SetLayout sets _layoutInfo only from a non-null view, so passing this check also
            // means _view is set.
            if (!IsDataSourceValid || _layoutInfo == null) return;

            _allItems.Capacity = _dataSource.Count;
            _visibleItems.Capacity = _dataSource.Count;

            _filtrationNeeded = false;

            if (_filter != null)
            {
                _filter.BeforeFiltration(_currentFilter);

                int foundIndex = -1;
                for (int i = 0; i < _dataSource.Count; i++)
                {
                    var row = _dataSource[i];
                    var rtRow = new TreeTableRow(row) { Index = i };
                    _allItems.Add(rtRow);


                    rtRow.IsExpanded = _view.IsExpandedByDefault(row);
                    rtRow.FilterChildren = _view.NeedFilterChildren(row);

                    int rowFilteredIndex, rowFilteredCount;
                    TryFilterVisible(_visibleItems, rtRow, true, out rowFilteredIndex, out rowFilteredCount);
                    if (rowFilteredIndex != -1) foundIndex = rowFilteredIndex;
                }
                // AfterFiltration's result becomes the default for activating the selection.
                bool selectFirstRow = _filter.AfterFiltration();

                var args = new FilterEventArgs(_currentFilter, _currentFilter, _visibleItems) { ActivateSelection = selectFirstRow, SelectedIndex = foundIndex };
                OnFiltrationFinished(args);

                SelectionActive = args.ActivateSelection;
                RefreshContentSize();
                SelectRow(args.SelectedIndex, SelectMode.Always, false);
            }
            else
            {
                int index = 0;
                for (int i = 0; i < _dataSource.Count; i++)
                {
                    var row = _dataSource[i];
                    var rtRow = new TreeTableRow(row) { Index = i };
                    _allItems.Add(rtRow);

                    rtRow.IsExpanded = _view.IsExpandedByDefault(row);
                    rtRow.FilterChildren = _view.NeedFilterChildren(row);

                    int itemIndex, count;
                    TryFilterVisible(_visibleItems, rtRow, true, out itemIndex, out count);
                    // No filter is set on this path, so TryFilterVisible never reports an index
                    // and index stays 0.
                    if (itemIndex != -1) index = itemIndex;
                }
                RefreshContentSize();
                SelectRow(index, SelectMode.Always, false);
            }
        }

        #region Private layout code

        /// <summary>
        /// Returns the smallest scroll offset that brings the row fully into view, not a centred
        /// one, and keeps the horizontal offset. A row above the view gets its top aligned with the
        /// view's top; a row below it scrolls just enough to show its bottom. Example: view height
        /// 100 at offset 0 and a row bottom at 130 give a new offset of 31.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Point GetCenterScrollPoint(int internalRowIndex)
        {
            int xOffset = HorizontalScroll.Value;
            int yOffset = VerticalScroll.Value;

            int beginItem, endItem;
            GetRowPosition(internalRowIndex, BoundsKind.Full, false, out beginItem, out endItem);

            var visibleBounds = new Rectangle(xOffset, yOffset, _viewSize.Width, _viewSize.Height);
            if (beginItem < visibleBounds.Top)
                yOffset = beginItem;
            else if (endItem > visibleBounds.Bottom)
                yOffset = visibleBounds.Top + (endItem - visibleBounds.Bottom) + 1;
            return new Point(xOffset, yOffset);
        }

        /// <summary>
        /// Applies the offset; internalTransition also recomputes the on-screen range and the
        /// layout for it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RestoreLastPosition(int lastSelectedIndex, bool internalTransition)
        {
            Point point = GetCenterScrollPoint(lastSelectedIndex);

            AutoScrollPosition = point;
            if (internalTransition) ReconfigureControl(false);
        }

        /// <summary>
        /// With grid lines, each row owns one extra pixel for the line between rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetFullRowHeight()
        {
            if (!_drawGrid) return _rowHeight;
            return _rowHeight + 1;
        }

        /// <summary>
        /// Rows are stacked at _rowHeight plus one grid pixel each, and offset subtracts the
        /// vertical scroll to give client coordinates. Full spans the row plus a grid line on each
        /// side, and Border, Cell and Content shrink it inward. Example with _rowHeight 20 and
        /// grid: row 3 is Full 63..85, Border 63..84, Cell 64..84 and Content 65..83. Without a
        /// grid, Full, Border and Cell coincide and Content is inset by one pixel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetRowPosition(int internalRowIndex, BoundsKind kind, bool offset, out int top, out int bottom)
        {
            int border = _drawGrid ? 1 : 0;

            int fullHeight = _rowHeight + border;
            top = internalRowIndex * fullHeight;

            if (offset) top -= VerticalScroll.Value;

            bottom = top + _rowHeight + (border) * 2;

            if (kind == BoundsKind.Border)
            {
                top += (border) / 2;
                bottom -= (border + 1) / 2;
            }
            else if (kind == BoundsKind.Cell)
            {
                top += (border);
                bottom -= (border);
            }
            else if (kind == BoundsKind.Content)
            {
                top += (border + 1);
                bottom -= (border + 1);
            }
        }

        /// <summary>
        /// Advances columnIndex to the last column covered by the cell's span and returns that
        /// column; a span of 1 leaves it unchanged. Example: a span of 3 at index 1 moves it to 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TreeTableColumn GetColumn(ref int columnIndex, int internalRowIndex)
        {
            var row = _visibleItems[internalRowIndex];
            var columns = GetTable(row).Columns;
            var column = columns[columnIndex];

            int colSpan = _view.GetColSpan(row.Item, column);
            if (colSpan > 1)
            {
                columnIndex += colSpan - 1;
                column = columns[columnIndex];
            }
            return column;
        }

        /// <summary>
        /// Horizontal edges come from the first column's position and the right edge of the last
        /// spanned column; vertical edges come from GetRowPosition. columnIndex is advanced past
        /// the span so callers can continue after it. Full widens over the column border lines,
        /// Cell drops the right and bottom pixel, Border includes the left border line, and Content
        /// applies the column paddings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Rectangle GetColumnRowBounds(ref int columnIndex, int internalRowIndex, BoundsKind kind)
        {
            int top, bottom;
            GetRowPosition(internalRowIndex, kind, true, out top, out bottom);

            var row = _visibleItems[internalRowIndex];
            var firstColumn = GetTable(row).Columns[columnIndex];
            var lastColumn = GetColumn(ref columnIndex, internalRowIndex);

            int left = firstColumn.ActualPosition;
            int right = lastColumn.ActualPosition + lastColumn.ActualWidth;

            if (kind == BoundsKind.Full)
            {
                if ((firstColumn.Border & ColumnBorder.Left) != 0) left--;
                if ((lastColumn.Border & ColumnBorder.Right) != 0) right++;
            }
            else if (kind == BoundsKind.Cell)
            {
                right--;
                bottom--;
            }
            else if (kind == BoundsKind.Border)
            {
                if ((firstColumn.Border & ColumnBorder.Left) != 0) left--;
            }
            else if (kind == BoundsKind.Content)
            {
                left += firstColumn.LeftPadding;
                right -= lastColumn.RightPadding;
            }
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Raised only for double clicks that the cell control did not handle.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RaiseDoubleClick(TreeTableHitInfo hitInfo)
        {
            if (DoubleClickOnItem != null)
            {
                var args = new TreeTableDoubleClickArgs(hitInfo.Location, hitInfo.Row, hitInfo.Column, hitInfo.RowIndex, hitInfo.ColumnIndex);
                DoubleClickOnItem(this, args);
            }
        }

        #endregion

        #region Raise..()

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnEnterPressed()
        {
            if (EnterPressed != null)
            {
                EnterPressed(this, EventArgs.Empty);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSelectionActiveChanged()
        {
            if (SelectionActiveChanged != null)
            {
                SelectionActiveChanged(this, EventArgs.Empty);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnColumnResized()
        {
            if (ColumnResized != null)
            {
                ColumnResized(this, EventArgs.Empty);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFiltrationFinished(FilterEventArgs args)
        {
            if (FiltrationFinished != null)
            {
                FiltrationFinished(this, args);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnItemPropertyChanged(object item, int internalIndex, string propertyName, object oldValue,
                                                  object newValue)
        {
            if (ItemPropertyChanged != null)
            {
                var args = new ItemPropertyArgs(item, internalIndex, propertyName, oldValue, newValue);
                ItemPropertyChanged(this, args);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBeforeExpand(TreeCancelEventArgs args)
        {
            if (BeforeExpand != null)
            {
                BeforeExpand(this, args);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBeforeCollapse(TreeCancelEventArgs args)
        {
            if (BeforeCollapse != null)
            {
                BeforeCollapse(this, args);
            }
        }

        #endregion

        #region Setup{..Method}

        /// <summary>
        /// Reloads the main table, row height and indent from the view, and decides whether rows
        /// are separated by grid lines. The row height is the view's value plus 2 pixels.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetLayout()
        {
            if (_view != null)
            {
                _layoutInfo = _view.GetMainTable();
                _rowHeight = _view.GetRowHeight() + 2;
                _indent = _view.GetTablesIndent();

                ColumnBorder lineBorders = ColumnBorder.Top | ColumnBorder.Bottom | ColumnBorder.Line;
                _drawGrid = false;
                for (int i = 0; i < _layoutInfo.Columns.Count; i++)
                {
                    // Grid spacing is switched on if any main-table column has a horizontal
                    // border.
                    if ((_layoutInfo.Columns[i].Border & lineBorders) != 0)
                    {
                        _drawGrid = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Computes the first row touched by the scroll offset and how many rows fit in the client
        /// height, counting partial ones at the top and bottom. Example: full row height 22, offset
        /// 30, height 100 gives first row 1 and 4 whole rows; the leftover 8 + 12 = 20 pixels add
        /// one more, so rows 1..5 show and _lastVisibleIndex is 6. Returns without change until a
        /// row height and a client height exist.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetVisibleBounds(int yOffset)
        {
            int height = ClientRectangle.Height;

            if (_rowHeight == 0 || height == 0) return;

            int fullHeight = GetFullRowHeight();
            _firstVisibleIndex = yOffset / fullHeight;
            _visibleItemsCount = height / fullHeight;

            int additionalHeight = (yOffset % fullHeight) + (height % fullHeight);
            _visibleItemsCount += additionalHeight / fullHeight;
            if (additionalHeight % fullHeight > 0) _visibleItemsCount++;

            _lastVisibleIndex = _firstVisibleIndex + _visibleItemsCount;
        }

        /// <summary>
        /// The content height is the Full bottom of the last row, without scrolling. Example: 10
        /// rows of 20 pixels with grid put the last row's bottom at 189 + 22 = 211.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int MeasureContentSize()
        {
            int contentHeight = 0;
            if (_visibleItems != null)
            {
                int itemHeight;
                GetRowPosition(_visibleItems.Count - 1, BoundsKind.Full, false, out itemHeight, out contentHeight);
            }
            return contentHeight;
        }

        /// <summary>
        /// Sets the scrollable height for the current row count and captures the client rectangle.
        /// The flag makes nested SetVisibleBounds(bool, int) calls, which can come from the
        /// AutoScrollMinSize change, return at once, and finally clears it even if something
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshContentSize()
        {
            try
            {
                _dontTriggerScrolling = true;
                int contentHeight = MeasureContentSize();
                // Width 0 keeps the horizontal direction out of the minimum scroll size.
                AutoScrollMinSize = new Size(0, contentHeight);

                _viewSize = ClientRectangle;
            }
            finally { _dontTriggerScrolling = false; }
        }

        /// <summary>
        /// Width a cell needs, including paddings. A column with an absolute pixel width uses that
        /// width directly; otherwise the cell control measures its content. A zero or negative
        /// measure, including when there is no control, is returned without padding, so callers can
        /// treat it as no requirement.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetColumnStaticSize(Graphics graphics, TreeCellArgs args)
        {
            var column = args.Column;
            if (column.SizeType == ColumnSizeType.Absolute && column.Width.WidthType == WidthValueType.Pixel)
                return column.Width.Value + column.LeftPadding + column.RightPadding;

            var control = _view.GetControl(args.Row.Item, args.Column);
            int staticValue = control != null ? control.MeasureWidth(graphics, args) : 0;

            if (staticValue <= 0) return staticValue;
            return staticValue + column.LeftPadding + column.RightPadding;
        }

        /// <summary>
        /// X of a column's left edge, leaving one pixel for a border line between columns. The
        /// first column starts at the table position, plus one for a left border. Later columns
        /// start at the previous column's right edge, plus one when either side of the gap has a
        /// border. Example: a table at 40 with a left border puts column 0 at 41; with width 100
        /// and a right border, column 1 starts at 142. Each position depends on the earlier
        /// columns, so they must be computed left to right.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetActualTableColumnPosition(TreeTable layoutInfo, int columnIndex)
        {
            int value;
            var column = layoutInfo.Columns[columnIndex];
            if (columnIndex == 0)
            {
                value = layoutInfo.ActualPosition;
                if ((column.Border & ColumnBorder.Left) != 0) value++;
            }
            else
            {
                var previousColumn = layoutInfo.Columns[columnIndex - 1];
                value = previousColumn.ActualPosition + previousColumn.ActualWidth;
                if (((previousColumn.Border & ColumnBorder.Right) != 0) ||
                    ((column.Border & ColumnBorder.Left) != 0))
                    value++;
            }
            return value;
        }

        /// <summary>
        /// Width of the row across its table's columns. When the right edge is -1 or less, the
        /// space from the row's left edge to the client's right edge is used instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int MeasureRowtWidth(int internalRowIndex)
        {
            var rowBounds = GetRowBounds(internalRowIndex);
            if (rowBounds.Right <= -1)
                return ClientSize.Width - rowBounds.Left;
            return rowBounds.Width;
        }

        /// <summary>
        /// Clamps a width to the column's minimum and maximum, which are converted to pixels
        /// relative to the row's width. A negative width or one below the minimum takes the
        /// minimum, and the maximum applies only when it is positive. Example: min 50, max 0 and
        /// width 30 give 50, while width 400 stays 400.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int CheckWidthBounds(int width, TreeCellArgs args)
        {
            int rowWidth = args.Control.MeasureRowtWidth(args.InternalRowIndex);
            int min = args.Column.MinWidth.GetValueInPixel(rowWidth);
            int max = args.Column.MaxWidth.GetValueInPixel(rowWidth);

            if (width < 0 || width < min)
                width = min;

            if (max > 0 && width > max)
                width = max;
            return width;
        }

        /// <summary>
        /// Measures column widths for the table of the row at rowIndex, once per table until
        /// IsArranged is cleared. Up to 75 rows are sampled for a level 0 table and 20 for deeper
        /// ones, starting at rowIndex. The first sampled row sets the widths from its cells' needs
        /// and minimums, and later rows can only widen them. Rows of deeper tables are laid out
        /// recursively, and the walk stops at a row of a different table at the same or a shallower
        /// level. rowIndex is left at the last row processed, so the caller continues after this
        /// table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LayoutRows(ref int rowIndex, Graphics g, bool forceStrechColumns, List<TreeTable> visibleStrechions)
        {
            var row = _visibleItems[rowIndex];
            var table = GetTable(row);
            int tableLevel = table.Level;

            if (table.IsArranged)
            {
                // Tables that are already measured join the stretch pass only when forced.
                if (visibleStrechions != null && table.StrechColumns.Count > 0 && forceStrechColumns)
                    visibleStrechions.Add(table);
            }
            else
            {
                TreeCellArgs args = new TreeCellArgs(this);
                int maxTableRows = tableLevel == 0 ? 75 : 20;
                int tableRowIndex = 0;

                // Tables are indented by nesting level.
                table.ActualPosition = tableLevel * _indent;
                for (int i = rowIndex; i < _visibleItems.Count && tableRowIndex < maxTableRows; i++)
                {
                    var staticRow = _visibleItems[i];
                    var rowTable = GetTable(staticRow);

                    // False only for the first sampled row.
                    bool measureCell = tableRowIndex > 0;

                    args.Row = staticRow;
                    args.InternalRowIndex = i;
                    if (rowTable == table) // cells of our table
                    {
                        int calculatedWidth = 0;
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            var column = table.Columns[j];

                            args.Column = column;

                            // Cells that span columns do not add a width of their own: 0 on the
                            // first row, the existing width afterwards.
                            int valueWidth = _view.GetColSpan(staticRow.Item, column) > 1
                                ? (measureCell ? column.MeasuredWidth : 0)
                                : GetColumnStaticSize(g, args);

                            // A Sparse column on the first row enlists the table for stretching
                            // after measurement.
                            if (!measureCell && column.SizeType == ColumnSizeType.Sparse)
                                visibleStrechions.Add(table); //need strech this table

                            valueWidth = measureCell
                                             ? Math.Max(column.MeasuredWidth, valueWidth)
                                             : Math.Max(valueWidth, GetCellMinWidth(args));

                            // The width is clamped and recorded as both measured and actual width;
                            // positions are recomputed column by column because each depends on
                            // the one before.
                            column.MeasuredWidth = column.ActualWidth = CheckWidthBounds(valueWidth, args);
                            column.ActualPosition = GetActualTableColumnPosition(table, j);

                            calculatedWidth += column.MeasuredWidth;
                        }
                        // The preferred width only grows across layout passes, so later, narrower
                        // rows never make a table narrower.
                        table.PreferredWidth = table.ActualWidth = Math.Max(calculatedWidth, table.PreferredWidth);
                    }
                    else
                    {
                        if (rowTable.Level <= tableLevel)
                        {
                            break; // next table layouting
                        }
                        else // this is child table
                        {
                            // The recursion moves i over the child table's rows.
                            LayoutRows(ref i, g, forceStrechColumns, visibleStrechions);
                        }
                    }
                    tableRowIndex++;
                    rowIndex = i;
                }

                table.IsArranged = true;
            }
        }

        /// <summary>
        /// Minimum width used for the first measured row. Only Auto-sized, resizable columns with a
        /// positive percent width get one, equal to that percent of the row width; all others get
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetCellMinWidth(TreeCellArgs args)
        {
            var column = args.Column;

            if (column.SizeType != ColumnSizeType.Auto) return 0;

            if (column.IsResizable && column.Width.WidthType == WidthValueType.Percent && column.Width.Value > 0)
            {
                int rowWidth = args.Control.MeasureRowtWidth(args.InternalRowIndex);
                return column.Width.GetValueInPixel(rowWidth);
            }
            return 0;
        }

        /// <summary>
        /// Lays out each table that has a row in the on-screen range, once per pass, using a
        /// temporary Graphics for text measurement. LayoutRows moves i to the end of the table it
        /// handled, so the loop resumes with the next row.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MeasureVisibleWidth(bool forceStrechColumns, List<TreeTable> visibleStrechions)
        {
            if (_visibleItems.Count == 0) return;

            using (Graphics g = CreateGraphics())
            {
                List<TreeTable> tablesPassed = new List<TreeTable>();

                for (int i = _firstVisibleIndex; i < _lastVisibleIndex && i < _visibleItems.Count; i++)
                {
                    var table = GetRowTable(i);
                    if (tablesPassed.LastIndexOf(table) < 0)
                    {
                        LayoutRows(ref i, g, forceStrechColumns, visibleStrechions);
                        tablesPassed.Add(table);
                    }
                }
            }
        }

        /// <summary>
        /// Lays out and stretches only the table of one row, as needed after expand and collapse;
        /// an out-of-range index does nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LayoutStrechSingleRow(int internalRowIndex)
        {
            if (internalRowIndex < _visibleItems.Count && internalRowIndex >= 0)
            {
                using (Graphics g = CreateGraphics())
                {
                    var strechions = new List<TreeTable>();
                    LayoutRows(ref internalRowIndex, g, false, strechions);
                    StrechColumns(strechions);
                }
            }
        }

        /// <summary>
        /// Resets each table to its preferred width. Any room left up to the view's right edge is
        /// then shared among its Sparse columns in equal integer parts, with positions recomputed
        /// from left to right. Example: a view 500 wide and a table at 20 with preferred width 380
        /// and three stretch columns leave 100 spare; each column gets 33, and 1 pixel stays
        /// unused.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StrechColumns(List<TreeTable> visibleStrechions)
        {
            if (visibleStrechions != null)
            {
                for (int i = 0; i < visibleStrechions.Count; i++)
                {
                    var table = visibleStrechions[i];
                    table.ActualWidth = table.PreferredWidth;

                    int diff = _viewSize.Width - (((table.ActualPosition + table.ActualWidth)));
                    if (diff > 0)
                    {
                        int strechDiff = diff / table.StrechColumns.Count;
                        int step = 0;

                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            var column = table.Columns[j];
                            // The position is computed before this column is widened, so it builds
                            // on the already widened column to its left.
                            column.ActualPosition = GetActualTableColumnPosition(table, j);

                            // widen sparse columns and accumulate the step only for them
                            if (column.SizeType == ColumnSizeType.Sparse)
                            {
                                column.ActualWidth = column.MeasuredWidth + strechDiff;
                                table.ActualWidth += strechDiff;
                                step++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full refresh at the current vertical scroll; the flag makes tables that are already
        /// measured and have stretch columns stretch again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReconfigureControl(bool forceStrechSizeMeasure)
        {
            SetVisibleBounds(forceStrechSizeMeasure, VerticalScroll.Value);
        }

        /// <summary>
        /// Skipped during batches and while RefreshContentSize runs. The order matters: scroll size
        /// and view rectangle first, then the on-screen row range, then measuring those rows, then
        /// stretching against the view width, then the repaint.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetVisibleBounds(bool forceStrechSizeMeasure, int yOffset)
        {
            if (IsBatchMode() || _dontTriggerScrolling) return;

            RefreshContentSize();
            SetVisibleBounds(yOffset);

            List<TreeTable> visibleStrechions = new List<TreeTable>();
            MeasureVisibleWidth(forceStrechSizeMeasure, visibleStrechions);

            StrechColumns(visibleStrechions);

            Invalidate();
        }

        /// <summary>
        /// Lighter refresh after expand or collapse: resizes the scroll area and the on-screen
        /// range, then lays out only the table at the given row.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RecalculateClientView(int internalRowIndex)
        {
            RefreshContentSize();
            SetVisibleBounds(VerticalScroll.Value);

            LayoutStrechSingleRow(internalRowIndex);
            Invalidate();
        }

        #endregion

        #region Select{..Method}

        /// <summary>
        /// Applies a SelectMode. When the index is to move, it is wrapped (circular) or clamped to
        /// the shown rows and stored, and SelectedIndexChanged is raised even if the index did not
        /// change. Activation is set when the mode calls for it, and performChecks adds a repaint.
        /// Returns whether the index moved, which SelectRow uses to decide whether to scroll.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SelectRowInternal(int newSelection, SelectMode restoreFlags, bool performChecks, bool circular = false)
        {
            bool raiseEvent = false;
            bool selectFirsRow = false;
            if (restoreFlags == SelectMode.Always)
            {
                raiseEvent = true;
            }
            else if (restoreFlags == SelectMode.WhenActive)
            {
                if (SelectionActive) raiseEvent = true;
                else selectFirsRow = true;
            }
            else if (restoreFlags == SelectMode.Activate)
            {
                raiseEvent = true;
                selectFirsRow = true;
            }

            if (raiseEvent)
            {
                newSelection = circular ? GetCyclicIndex(newSelection) : GetNoCyclicIndex(newSelection);
                _selectedIndex = newSelection;

                OnSelectedIndexChanged();
            }
            if (selectFirsRow)
                SelectionActive = true;

            if (performChecks && (raiseEvent || selectFirsRow)) Invalidate();
            return raiseEvent;
        }

        /// <summary>
        /// Wraps one step past either end: with 10 rows, -1 becomes 9 and 10 becomes 0, and any
        /// larger overflow also becomes 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetCyclicIndex(int index)
        {
            if (index < 0) index = _visibleItems.Count - 1;
            else if (index >= _visibleItems.Count) index = 0;
            return index;
        }

        /// <summary>
        /// Clamps to the valid range: with 10 rows, -3 becomes 0 and 15 becomes 9.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetNoCyclicIndex(int index)
        {
            if (index < 0) index = 0;
            else if (index >= _visibleItems.Count) index = _visibleItems.Count - 1;
            return index;
        }

        /// <summary>
        /// Selects and, when the index moved, scrolls the row into view; performChecks also runs
        /// layout again for the new scroll position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SelectRow(int newSelection, SelectMode restoreFlags, bool performChecks, bool circular = false)
        {
            if (SelectRowInternal(newSelection, restoreFlags, performChecks, circular))
                RestoreLastPosition(_selectedIndex, performChecks);
        }

        /// <summary>
        /// Handles Right and Left for an active selection. Right moves to the first child when the
        /// row is expanded and the next row is its child; Left moves to the parent row. It does not
        /// change expansion itself. Returns true when the row has a parent, or, for a top-level
        /// row, when one of its cells uses a TreeExpanderControl, so the key counts as handled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ExpandCollapce(bool expand)
        {
            bool result = false;
            if (_selectedIndex >= 0 && _selectedIndex < _visibleItems.Count)
            {
                var row = _visibleItems[_selectedIndex];

                if (SelectionActive)
                {
                    if (expand)
                    {
                        int childIndex = _selectedIndex + 1;

                        if (row.IsExpanded && childIndex < _visibleItems.Count &&
                            _visibleItems[childIndex].ParentRow == row)
                        {
                            SelectRow(childIndex, SelectMode.WhenActive, true);
                        }
                    }
                    else if (row.ParentRow != null)
                    {
                        // The parent lies somewhere before the child row. The loop walks back
                        // from the previous row to find it.
                        int parentIndex = _selectedIndex - 1;
                        for (; parentIndex >= 0; parentIndex--)
                        {
                            if (_visibleItems[parentIndex] == row.ParentRow)
                                break;
                        }
                        // If no parent is found, -1 is clamped to the first row.
                        SelectRow(parentIndex, SelectMode.WhenActive, true);
                    }
                    result = row.ParentRow != null;
                    if (!result)
                    {
                        var table = GetRowTable(_selectedIndex);
                        for (int i = 0; i < table.Columns.Count; i++)
                        {
                            var column = table.Columns[i];
                            if (result = _view.GetControl(row.Item, column) is TreeExpanderControl)
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Offers the key first to every cell control of the active selected row; all of them see
        /// it, and any one that handles it consumes the key. Otherwise navigation keys are mapped.
        /// Up and Down step with WhenActive, so the first press on an inactive selection only
        /// activates it. PageUp and PageDown step by the on-screen row count, Ctrl combinations
        /// jump to the first or last row, and Return raises EnterPressed. The control repaints on
        /// every call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TryDownKeyDownOnRow(Keys keyData)
        {
            var result = false;
            if (SelectionActive && _selectedIndex >= 0 && _selectedIndex < _visibleItems.Count)
            {
                var row = _visibleItems[_selectedIndex];
                var table = GetTable(row);
                TreeCellArgs args = new TreeCellArgs(this) { Row = row, InternalRowIndex = _selectedIndex };
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    var column = table.Columns[i];
                    var control = _view.GetControl(row.Item, column);
                    if (control != null)
                    {
                        args.Column = column;
                        result |= control.KeyDown(keyData, args);
                    }
                }
            }
            if (!result)
            {
                // True when the same key came within 200 ms of the previous one; such quick
                // repeats do not wrap around, so a held key stops at either end.
                bool ctrlDown = ControlKeyDoubleClickExecuted(keyData);

                if (result = keyData == Keys.Up)
                {
                    SelectRow(_selectedIndex - 1, SelectMode.WhenActive, true, !ctrlDown && AllowCircularNavigation);
                }
                else if (result = keyData == Keys.Down)
                {
                    SelectRow(_selectedIndex + 1, SelectMode.WhenActive, true, !ctrlDown && AllowCircularNavigation);
                }
                else if (keyData == Keys.Left)
                {
                    // Left and Right count as handled only when ExpandCollapce says so.
                    result = ExpandCollapce(false);
                }
                else if (keyData == Keys.Right)
                {
                    result = ExpandCollapce(true);
                }
                else if (result = keyData == Keys.PageUp)
                {
                    SelectRow(_selectedIndex - _visibleItemsCount, SelectMode.Activate, true);
                }
                else if (result = keyData == Keys.PageDown)
                {
                    SelectRow(_selectedIndex + _visibleItemsCount, SelectMode.Activate, true);
                }
                else if (result = keyData == (Keys.Space | Keys.LButton | Keys.Control))
                {
                    // Space | LButton has the value of Keys.PageUp, so this branch is Ctrl+PageUp,
                    // which jumps to the first row and activates the selection.
                    SelectRow(0, SelectMode.Activate, true);
                }
                else if (result = keyData == (Keys.Space | Keys.RButton | Keys.Control))
                {
                    // Space | RButton has the value of Keys.PageDown, so this branch is
                    // Ctrl+PageDown, which jumps to the last row.
                    SelectRow(_visibleItems.Count - 1, SelectMode.Activate, true);
                }
                else if (result = keyData == Keys.Return)
                {
                    OnEnterPressed();
                }
            }
            Invalidate();
            return result;
        }

        #endregion

        /// <summary>
        /// Key and time of the previous key press, used to detect quick repeats.
        /// </summary>
        private KeyValuePair<Keys, DateTime> _lastKeyEnterDown;
        /// <summary>
        /// Records every key it sees, so the comparison is always against the most recent press.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ControlKeyDoubleClickExecuted(Keys keyData)
        {
            var now = DateTime.Now;

            bool doubleClicked = keyData == _lastKeyEnterDown.Key &&
                                 (now - _lastKeyEnterDown.Value).TotalMilliseconds < 200;

            _lastKeyEnterDown = new KeyValuePair<Keys, DateTime>(keyData, now);
            return doubleClicked;
        }

        /// <summary>
        /// Command keys go to row navigation first and fall back to the base handling when
        /// unhandled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return TryDownKeyDownOnRow(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Key-down messages are turned into a Keys value from the virtual key code plus the
        /// current modifier state and handled here. A handled key sets a non-zero result and never
        /// reaches the base window procedure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            bool keyProcessed = false;
            if (m.Msg == WM_KEYDOWN)
            {
                keyProcessed = TryDownKeyDownOnRow(((Keys)(m.WParam.ToInt32() | (int)Control.ModifierKeys)));
            }
            if (keyProcessed)
            {
                m.Result = new System.IntPtr(1);
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Hit test without resize detection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TreeTableHitInfo GetHitInfo(Point point)
        {
            ResizeTableInfo resize;
            return GetHitInfo(point, out resize);
        }

        /// <summary>
        /// Finds the row from the scrolled Y position and the column whose span covers X. Example:
        /// Y 50, scroll 30 and full row height 21 give row 3. At the last column of each span of a
        /// resizable column, the gap up to the next column also works as a resize grip, widened to
        /// about 5 pixels when narrower. A single point can set both results, and the loop stops at
        /// the first hit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TreeTableHitInfo GetHitInfo(Point point, out ResizeTableInfo resizeInfo)
        {
            resizeInfo = null;
            TreeTableHitInfo resultInfo = null;
            if (_visibleItems.Count != 0)
            {
                int rowIndex = (point.Y + VerticalScroll.Value) / GetFullRowHeight();
                if (rowIndex >= 0 && rowIndex < _visibleItems.Count)
                {
                    var row = _visibleItems[rowIndex];
                    var layoutInfo = GetTable(row);

                    int colSpanLeft = 0;
                    int colSpanOffset = 0;
                    for (int i = 0; i < layoutInfo.Columns.Count; i++)
                    {
                        var column = layoutInfo.Columns[i];
                        bool breakCycle = false;

                        int max = column.ActualPosition + column.ActualWidth;
                        // colSpanLeft holds the span started at the first column of a cell and
                        // colSpanOffset counts the columns within it, so the resize test runs only
                        // at the span's last column.
                        if (colSpanLeft == 0)
                        {
                            colSpanLeft = _view.GetColSpan(row.Item, column);
                        }
                        colSpanOffset++;
                        if (colSpanLeft == colSpanOffset)
                        {
                            colSpanLeft = colSpanOffset = 0;
                            if (column.IsResizable)
                            {
                                int nextColumnIndex = i + 1;
                                int nextColumnPosition = max;
                                if (nextColumnIndex < layoutInfo.Columns.Count)
                                    nextColumnPosition = layoutInfo.Columns[nextColumnIndex].ActualPosition;
                                else
                                {
                                    // For the last column, the grip extends over its right border
                                    // line if it has one.
                                    nextColumnPosition = nextColumnPosition +
                                                         (((column.Border & ColumnBorder.Right) != 0)
                                                              ? 1
                                                              : 0);
                                }

                                int difference = nextColumnPosition - max;
                                // Example: right edge at 200 and next column at 201 give a gap of
                                // 1; both ends move by 2, so the grip runs from 198 to 203.
                                if (difference < 5)
                                {
                                    max -= (5 - difference) / 2;
                                    nextColumnPosition += (5 - difference) / 2;
                                }


                                if (point.X >= max && point.X < nextColumnPosition)
                                {
                                    resizeInfo = new ResizeTableInfo(point, row, column, rowIndex, i);
                                    breakCycle = true;
                                }
                            }
                        }

                        if (point.X >= column.ActualPosition && point.X < max)
                        {
                            resultInfo = new TreeTableHitInfo(point, row, column, rowIndex, i);
                            breakCycle = true;
                        }
                        if (breakCycle) break;
                    }
                }
            }
            return resultInfo;
        }

        #region Aux protected methods

        /// <summary>
        /// Takes focus. For the left button, it hit-tests the point and remembers any resize grip
        /// in _currentResizeInfo, which starts a column drag. A cell control may consume the click;
        /// otherwise the row is selected and activated without scrolling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            Select();
            if (e.Button == MouseButtons.Left)
            {
                var hitInfo = GetHitInfo(e.Location, out _currentResizeInfo);
                if (hitInfo != null)
                {
                    var row = hitInfo.Row;
                    var column = hitInfo.Column;
                    int rowIndex = hitInfo.RowIndex;

                    var control = _view.GetControl(row.Item, column);

                    bool processed = false;
                    if (control != null)
                    {
                        MouseCellArgs ma = new MouseCellArgs(this, e.Location, e.Button)
                                               {
                                                   Row = row,
                                                   Column = column,
                                                   InternalRowIndex = rowIndex
                                               };
                        processed |= control.MouseDown(ma);
                    }
                    if (!processed)
                    {
                        // select row
                        SelectRowInternal(rowIndex, SelectMode.Activate, true);
                    }
                    else Invalidate();
                }
            }
        }

        /// <summary>
        /// Ends any column drag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _currentResizeInfo = null;
        }

        /// <summary>
        /// The cell control gets the double click first; DoubleClickOnItem is raised only if the
        /// control declined it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            var hitInfo = GetHitInfo(e.Location);
            if (hitInfo != null)
            {
                var row = hitInfo.Row;
                var column = hitInfo.Column;
                int rowIndex = hitInfo.RowIndex;

                var control = _view.GetControl(row.Item, column);

                bool processed = false;
                if (control != null)
                {
                    MouseCellArgs ma = new MouseCellArgs(this, e.Location, e.Button)
                    {
                        Row = row,
                        Column = column,
                        InternalRowIndex = rowIndex
                    };
                    processed |= control.MouseDoubleClick(ma);
                }
                if (!processed)
                {
                    RaiseDoubleClick(hitInfo);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// During a drag, the grabbed column's new width is its width at drag start plus the
        /// horizontal distance moved, clamped to its limits, and the column turns Absolute. The
        /// table's preferred width changes by the same amount, the following columns are
        /// repositioned and stretching is applied again. Example: width 100, drag start at X 300
        /// and pointer now at X 330 give 130, and the table grows by 30. Without a drag, the
        /// hovered cell, the split cursor and the divider line are updated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_currentResizeInfo != null)
            {
                TreeTableColumn resizingColumn = _currentResizeInfo.Column;
                TreeTable resizingTable = GetTable(_currentResizeInfo.Row);

                int xDispacement = e.X - _currentResizeInfo.Point.X;

                TreeCellArgs args = new TreeCellArgs(this)
                                        {
                                            Column = _currentResizeInfo.Column,
                                            InternalRowIndex = _currentResizeInfo.RowIndex,
                                            Row = _currentResizeInfo.Row
                                        };

                var validWidth = CheckWidthBounds(_currentResizeInfo.WidthBeforeResize + xDispacement, args);

                resizingColumn.SizeType = ColumnSizeType.Absolute;
                // Uses the width from before this update, so each move adds only the change since
                // the previous move.
                resizingTable.PreferredWidth += validWidth - resizingColumn.MeasuredWidth;
                resizingColumn.ActualWidth = resizingColumn.MeasuredWidth = validWidth;

                for (int i = resizingTable.Columns.IndexOf(resizingColumn) + 1; i < resizingTable.Columns.Count; i++)
                {
                    resizingTable.Columns[i].ActualPosition = GetActualTableColumnPosition(resizingTable, i);
                }

                if (resizingTable.StrechColumns.Count > 0)
                {
                    StrechColumns(new List<TreeTable> { resizingTable });
                }

                OnColumnResized();
            }
            else
            {
                //update cursor
                ResizeTableInfo resizeInfo;
                _currentCellHitInfo = GetHitInfo(e.Location, out resizeInfo);
                Cursor = resizeInfo == null ? Cursors.Default : Cursors.VSplit;
                if (_showDeviderLine)
                {
                    _deviderResizeInfo = resizeInfo;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Clears the hover, divider and drag state, so a drag ends when the pointer leaves the
        /// control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            _currentCellHitInfo = null;
            _deviderResizeInfo = null;
            _currentResizeInfo = null;

            Invalidate();
        }

        #endregion
    }
}
