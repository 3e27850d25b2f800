/*
 * Shows a scrollable, owner-drawn tree of nested tables: each DataSource item becomes a root row,
 * and expanding a row splices its children, laid out by a child table from the ITreeTableView,
 * into one flat list right after it. That flat list drives painting, hit testing, keyboard
 * handling and selection, while allRows keeps only the roots so filtering and searches can restart
 * from the full set. Changes to data, view, expansion or scroll follow the same chain: rebuild or
 * splice rows, recompute scroll size and visible range, measure and stretch the columns of visible
 * tables, then repaint. Cell drawing, measuring and input go to the TreeCellControl the view
 * returns per item and column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
  // Represents a hierarchical tree of tables.
  // Designed to support custom cell controls through TreeCellControl combining them in rows.
  internal class TreeTableControl : XtraScrollableControl
  {
    /// <summary>
    /// Caps on how many rows ArrangeTable samples from its start row when sizing a table's columns:
    /// up to 75 rows for root-level tables and up to 20 for nested ones, so widths come from a
    /// sample rather than from every row.
    /// </summary>
    const int MaxRowsToCheckInLevel0 = 75;
    const int MaxRowsToCheckInLevel1 = 20;

    // Constants. Extra padding added for each row. It allows to draw borders for the row.
    const int RowPadding = 1;

    // Constants. Internal table border width.
    const int InternalBorderWidth = 1;
    /// <summary>
    /// Narrowest horizontal zone, in pixels, in which GetHitInfo reports a column resize grip;
    /// smaller gaps between columns are widened on both sides to reach it.
    /// </summary>
    const int MinResizerWidth = 5;
    /// <summary>
    /// Per-level horizontal offset used until UpdateMainTable takes the view's value; ArrangeTable
    /// places a table at Level times this indent.
    /// </summary>
    const int DefaultTableIndent = 20;
    /// <summary>
    /// Sentinel for no row or column; when it reaches CorrectIndex as a selection it is clamped to
    /// 0.
    /// </summary>
    const int NoIndex = -1;
    static readonly Point NoPoint = new Point(NoIndex, NoIndex);

    // Fields. Appearance
    Color cellBorderColor = Color.LightGray;
    /// <summary>
    /// Chooses in DrawSelectionRect between a vertical gradient from the start to the end selection
    /// color and a fill with the solid selection color.
    /// </summary>
    SelectionKind selectionKind;
    Color selectionStartColor = Color.FromArgb(255, 254, 253);
    Color selectionEndColor = Color.FromArgb(140, 195, 226);
    Color selectionBorderColor = Color.FromArgb(49, 128, 179);
    Color selectionSolidColor = Color.Blue;
    /// <summary>
    /// When set, OnMouseMove copies the hovered resize hit into resizingHitInfo, and
    /// DrawVisibleRows then draws a black line at that column's right edge.
    /// </summary>
    bool showDeviderLine;
    Color deviderColor = Color.Black;

    // Fields. Logic
    ITreeTableView view;
    /// <summary>
    /// Root rows only, one per DataSource item in source order; their descendants hang off
    /// AllChildren. FindItems and any filtering that cannot reuse the previous result start from
    /// here.
    /// </summary>
    List<TreeTableRow> allRows = new List<TreeTableRow>();
    /// <summary>
    /// The flat list actually shown: each root row followed by its visible descendants,
    /// depth-first. Every internal index in the public API, selectedIndex and the visible range
    /// index into this list, so each insert or removal must also shift selectedIndex.
    /// </summary>
    List<TreeTableRow> rows = new List<TreeTableRow>();
    TreeTable mainTable;
    IList dataSource;
    /// <summary>
    /// Optional; when null, UpdateRows keeps every row and DoFiltering returns without doing
    /// anything.
    /// </summary>
    ITreeTableFilter rowsFilter;
    /// <summary>
    /// Text last passed to DoFiltering; UpdateRows hands it to BeforeFiltration again on each full
    /// rebuild.
    /// </summary>
    string filterText;
    /// <summary>
    /// Rows in rows that did not match the filter themselves but are shown because a descendant
    /// did; FilteredItemsCount subtracts them.
    /// </summary>
    int unmatchedOwnersCount;
    int tableIndent = DefaultTableIndent;

    // Fields. Metrics
    Rectangle clientRect;
    /// <summary>
    /// firstVisibleRow and afterLastVisibleRow form a half-open range of row indices that touch the
    /// viewport, set by UpdateViewBounds; drawing and arranging only walk this range.
    /// </summary>
    int firstVisibleRow;
    int pageRowsCount;
    int afterLastVisibleRow;
    /// <summary>
    /// Decides whether the selection is drawn filled and whether arrow keys move it; while false,
    /// SelectOrActivate only switches it on instead of moving.
    /// </summary>
    bool selectionActive;
    /// <summary>
    /// Index into rows of the selected row; it is only written by SetSelectedIndex, which clamps or
    /// wraps it first.
    /// </summary>
    int selectedIndex;
    /// <summary>
    /// Row height with RowPadding on both sides but without the shared border line;
    /// GetFullRowHeight adds that line when includeRowBorder is set.
    /// </summary>
    int rowHeight;
    /// <summary>
    /// Set by UpdateMainTable when any main-table column has a Top, Bottom or Line border, which
    /// makes every row one InternalBorderWidth taller for horizontal lines.
    /// </summary>
    bool includeRowBorder;
    /// <summary>
    /// Cell under the mouse from the last move, used only to set IsMouseOver while drawing.
    /// </summary>
    TreeTableHitInfo mouseHitInfo;

    // Fields. Drawing
    ResizeTableInfo resizingHitInfo;

    // Fields. Sizing
    ResizeTableInfo resizeTableInfo;
    /// <summary>
    /// Last key and the time it was pressed, compared by IsKeyClamped to tell auto-repeat from
    /// separate presses.
    /// </summary>
    KeyValuePair<Keys, DateTime> prevKeyPress;
    /// <summary>
    /// Lets the first time the control becomes visible run a full metrics update, since OnResize
    /// does nothing while the control is hidden.
    /// </summary>
    bool isFirstDisplay = true;

    // Fields. State
    int updateCounter;
    /// <summary>
    /// Set when DataSource changes inside BeginUpdate/EndUpdate, so EndUpdate rebuilds rows even
    /// though allRows is not empty; UpdateRows clears it once it rebuilds from valid data.
    /// </summary>
    bool forceUpdateRows;
    /// <summary>
    /// UpdateMetrics returns at once while this is set, so resize or scroll handling raised while
    /// CalculateScrollSize changes AutoScrollMinSize does not re-enter the layout pass.
    /// </summary>
    bool calculatingScroll;

    /// <summary>
    /// Double-buffered user painting with a repaint on every resize; all rows and cells are drawn
    /// in OnPaint.
    /// </summary>
    public TreeTableControl()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      SetStyle(ControlStyles.ResizeRedraw, true);
      AutoScroll = true;
    }

    // Visual Appearance

    public Color CellBorderColor
    {
      get { return this.cellBorderColor; }
      set { this.cellBorderColor = value; }
    }

    public Color SelectionStartColor
    {
      get { return this.selectionStartColor; }
      set { this.selectionStartColor = value; }
    }

    public Color SelectionEndColor
    {
      get { return this.selectionEndColor; }
      set { this.selectionEndColor = value; }
    }

    public Color SelectionBorderColor
    {
      get { return this.selectionBorderColor; }
      set { this.selectionBorderColor = value; }
    }

    public Color SelectionSolidColor
    {
      get { return this.selectionSolidColor; }
      set { this.selectionSolidColor = value; }
    }

    public Color DeviderColor
    {
      get { return this.deviderColor; }
      set { this.deviderColor = value; }
    }

    public SelectionKind SelectionKind
    {
      get { return this.selectionKind; }
      set { this.selectionKind = value; }
    }

    public bool ShowDeviderLine
    {
      get { return this.showDeviderLine; }
      set { this.showDeviderLine = value; }
    }

    // Data Source

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ITreeTableView View
    {
      get { return this.view; }
      // Replacing the view re-reads the main table and row height, then calls UpdateRows without
      // force, so rows are rebuilt only when none exist yet; inside an update block all of this
      // waits for EndUpdate.
      set
      {
        if (value == null)
          throw new ArgumentNullException();

        if (this.view != value)
        {
          this.view = value;

          if (!IsUpdating)
          {
            UpdateMainTable();
            UpdateRows(false);
            UpdateMetrics(true);
          }
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList DataSource
    {
      get { return this.dataSource; }
      set
      {
        // A new data source always forces a full rebuild; inside an update block only the flag is
        // set, and EndUpdate passes it to UpdateRows.
        this.dataSource = value;

        if (!IsUpdating)
        {
          UpdateRows(true);
          UpdateMetrics(true);
        }
        else
        {
          this.forceUpdateRows = true;
        }
      }
    }

    public ITreeTableFilter Filter
    {
      get { return this.rowsFilter; }
      set { this.rowsFilter = value; }
    }

    public bool IsDataSourceValid
    {
      // A null or empty list counts as invalid, and UpdateRows then leaves both row lists empty.
      get { return this.dataSource != null && this.dataSource.Count > 0; }
    }

    // Selection

    public bool SelectionActive
    {
      get { return this.selectionActive; }
      set
      {
        // The change event fires on every assignment, even when the value does not change.
        this.selectionActive = value;
        OnSelectionActiveChanged();
      }
    }

    [Browsable(false)]
    public TreePath SelectedPath
    {
      get { return GetTreePath(this.selectedIndex); }
      set
      {
        // Collapsed ancestors along the path are expanded so the target row exists in rows; a path
        // that matches nothing leaves the selection as it is.
        int selectedIndex = GetRowIndex(value, true);

        if (selectedIndex != NoIndex)
          SetSelectionAndNavigate(selectedIndex, SelectionAction.SelectOnly, true);
      }
    }

    [Browsable(false)]
    public object SelectedItem
    {
      get
      {
        // selectedIndex can point past the end of rows, so this check returns null instead of
        // indexing out of range.
        if (this.selectedIndex == NoIndex || this.selectedIndex >= this.rows.Count)
          return null;

        return this.rows[this.selectedIndex].Item;
      }
    }

    [Browsable(false)]
    public int InternalSelectedIndex
    {
      get { return this.selectedIndex; }
      // The index is clamped into rows, scrolled into view and repainted.
      set { SetSelectionAndNavigate(value, SelectionAction.SelectOnly, true); }
    }

    [Browsable(false)]
    public int VisibleItemsCount
    {
      get { return this.rows.Count; }
    }

    public int FilteredItemsCount
    {
      // Example: 10 shown rows of which 3 are owners kept only for matching descendants give 7.
      get { return this.rows.Count - this.unmatchedOwnersCount; }
    }

    // State

    bool IsUpdating
    {
      get { return this.updateCounter > 0; }
    }

    public void BeginUpdate()
    {
      this.updateCounter++;
    }

    public void EndUpdate()
    {
      // Calls nest: only the EndUpdate that brings the counter back to zero rebuilds.
      this.updateCounter--;

      if (!IsUpdating)
      {
        // Order matters: rows are built against the main table, and metrics are measured over the
        // rows.
        UpdateMainTable();
        UpdateRows(this.forceUpdateRows);
        UpdateMetrics(true);
      }
    }

    public bool AllowCircularNavigation { get; set; }

    // Rows

    public bool TryGetProperty(TreeTableRow row, string propertyName, out object value)
    {
      return row.TryGetProperty(propertyName, out value);
    }

    public T GetProperty<T>(TreeTableRow row, string propertyName, T defaultValue)
    {
      object value;

      if (!TryGetProperty(row, propertyName, out value))
        return defaultValue;

      // The stored value is cast to T, so a value of another type throws InvalidCastException
      // instead of returning defaultValue.
      return (T)value;
    }

    public T GetProperty<T>(int internalIndex, string propertyName, T defaultValue)
    {
      object value;

      // An index outside rows and a missing property both fall back to defaultValue.
      if (internalIndex < 0 ||
          internalIndex >= this.rows.Count ||
          !TryGetProperty(this.rows[internalIndex], propertyName, out value))
      {
        return defaultValue;
      }

      return (T)value;
    }

    public object GetProperty(int internalIndex, string propertyName)
    {
      return GetProperty<object>(internalIndex, propertyName, null);
    }

    public void SetProperty(int internalIndex, string propertyName, object value)
    {
      // The old value is read before writing so ItemPropertyChanged can report both old and new
      // values.
      object oldValue = GetProperty(internalIndex, propertyName);
      TreeTableRow row = this.rows[internalIndex];
      row.SetProperty(propertyName, value);

      OnItemPropertyChanged(row.Item, internalIndex, propertyName, oldValue, value);
    }

    public object GetTreeItem(TreePath path)
    {
      // Collapsed ancestors are not expanded here, so an item hidden under a collapsed row yields
      // null.
      int index = GetRowIndex(path, false);

      if (index == NoIndex)
        return null;

      return rows[index].Item;
    }

    public TreeTableRow GetTreeTableRow(int internalIndex)
    {
      if (internalIndex >= 0 && internalIndex < this.rows.Count)
        return this.rows[internalIndex];

      return null;
    }

    public int GetColumnPosition(string columnName)
    {
      int position = NoIndex;

      // Only the main table's columns are searched; the result is the laid-out x position, or
      // NoIndex for an empty name, no main table or no match.
      if (!string.IsNullOrEmpty(columnName) && this.mainTable != null)
      {
        for (int i = 0; i < this.mainTable.Columns.Count; i++)
        {
          TreeTableColumn col = this.mainTable.Columns[i];

          if (col.Name == columnName)
          {
            position = col.ActualPosition;
            break;
          }
        }
      }

      return position;
    }

    public void ProcessVisibleChildren(int internalRowIndex, Predicate<int> predicate)
    {
      // An index outside rows or a null predicate does nothing.
      if (internalRowIndex >= 0 && internalRowIndex < rows.Count && predicate != null)
      {
        TreeTableRow parent = rows[internalRowIndex];
        int level = GetParentTable(parent).Level;

        for (int i = internalRowIndex + 1; i < rows.Count; i++)
        {
          // Scanning stops at the first row past the parent's block, or when the predicate
          // returns false. Rows of expanded grandchildren are skipped.
          if (GetParentTable(rows[i]).Level <= level)
            break;
          if (rows[i].ParentRow == parent && !predicate(i))
            break;
        }
      }
    }

    public int GetParentIndex(int childRowIndex)
    {
      int parentIndex = NoIndex;

      if (childRowIndex >= 0 && childRowIndex < rows.Count)
      {
        TreeTableRow parentRow = rows[childRowIndex].ParentRow;

        if (parentRow != null)
        {
          // A parent always sits before its children in rows, so scanning backwards from the child
          // reaches it first.
          for (int i = childRowIndex - 1; i >= 0; i--)
          {
            if (rows[i] == parentRow)
            {
              parentIndex = i;
              break;
            }
          }
        }
      }

      return parentIndex;
    }

    // Expanding and collapsing

    TreeTable GetParentTable(TreeTableRow row)
    {
      // The table that lays out a row's cells: root rows use the main table, child rows the table
      // the view gave their parent. Its Level is the row's nesting depth, which collapse,
      // navigation and layout use to tell subtrees apart.
      if (row.ParentRow == null)
        return mainTable;
      else
        return row.ParentRow.Table;
    }

    TreeTable GetParentTable(int rowIndex)
    {
      // Returns null for an index outside rows instead of throwing.
      if (rows.Count <= rowIndex || rowIndex <= NoIndex)
        return null;

      return GetParentTable(rows[rowIndex]);
    }

    public void ExpandItem(int internalRowIndex, bool force = false)
    {
      if (this.view == null)
        throw new InvalidOperationException();

      if (this.rows.Count == 0 || internalRowIndex > this.rows.Count || internalRowIndex < 0)
        throw new ArgumentOutOfRangeException("index");

      TreeTableRow row = this.rows[internalRowIndex];

      // Unless forced, expanding an expanded row does nothing; force rebuilds its block of child
      // rows.
      if (row.IsExpanded && !force)
        return;

      // BeforeExpand handlers get the item and its path and can stop the expansion through Cancel.
      TreeCancelEventArgs args = new TreeCancelEventArgs(row.Item, GetTreePath(internalRowIndex));
      this.OnBeforeExpand(args);

      if (!args.Cancel)
      {
        int deletedCount = 0;

        int firstRemove, lastRemove;

        // Any descendant rows already shown are removed first, so a forced re-expand does not list
        // them twice; CollapseRowInternal also clears IsExpanded, which the next line sets again.
        if (CollapseRowInternal(internalRowIndex, out firstRemove, out lastRemove))
          deletedCount = lastRemove - firstRemove;

        row.IsExpanded = true;

        // GetChildren returns the direct children plus the rows of already expanded descendants,
        // flattened depth-first, loading them from the view on first use.
        var children = GetChildren(row);

        if (children != null && children.Count > 0)
        {
          this.rows.InsertRange(internalRowIndex + 1, children);

          // Rows after the expanded one move by the net number of rows added. Example:
          // re-expanding row 4 that showed 3 descendant rows and now yields 5 moves a selection at
          // 10 to 12; a selection at or above row 4 stays.
          if (this.selectedIndex > internalRowIndex)
            this.SetSelectedIndex(this.selectedIndex + (children.Count - deletedCount), SelectionAction.SelectOnly, false);

          // Only the table starting just below the row is re-measured, not every visible table.
          UpdateExpandedTableMetrics(internalRowIndex + 1);
        }
      }
    }

    public void ExpandItem(TreePath path, bool force = false)
    {
      // Collapsed ancestors on the path are expanded as well.
      int index = GetRowIndex(path, true);

      if (index != NoIndex)
        ExpandItem(index, force);
    }

    /// <summary>
    /// Removes the whole visible subtree below the row and marks the row collapsed even when
    /// nothing was removed. The removed range is [firstRemoveIndex, lastRemoveIndex); both are 0
    /// when it returns false.
    /// </summary>
    bool CollapseRowInternal(int internalRowIndex, out int firstRemoveIndex, out int lastRemoveIndex)
    {
      firstRemoveIndex = lastRemoveIndex = 0;
      bool collapsed = false;
      TreeTableRow row = this.rows[internalRowIndex];

      if (row.IsExpanded && row.FilteredChildren != null && row.FilteredChildren.Count > 0)
      {
        // The scan starts past the direct children and then runs over expanded grandchildren until
        // a row of the same or a shallower level. Example: row 2 at level 0 with 2 children, one
        // expanded to 3 rows, and the next root at 8: lastRemove goes from 4 to 8, and rows 3 to 7
        // are removed.
        lastRemoveIndex = internalRowIndex + row.FilteredChildren.Count;

        int level = GetParentTable(row).Level;

        while (lastRemoveIndex < rows.Count)
        {
          if (GetParentTable(rows[lastRemoveIndex]).Level <= level)
            break;

          lastRemoveIndex++;
        }

        firstRemoveIndex = internalRowIndex + 1;
        rows.RemoveRange(firstRemoveIndex, lastRemoveIndex - firstRemoveIndex);
        collapsed = true;
      }

      row.IsExpanded = false;

      return collapsed;
    }

    public void CollapseItem(int internalRowIndex)
    {
      if (this.view == null)
        throw new InvalidOperationException();

      if (rows.Count == 0 || internalRowIndex > rows.Count || internalRowIndex < 0)
        throw new ArgumentOutOfRangeException("index");

      TreeTableRow row = this.rows[internalRowIndex];

      // Collapsing a collapsed row does nothing, and BeforeCollapse handlers can cancel the
      // collapse.
      if (!row.IsExpanded)
        return;

      TreeCancelEventArgs args = new TreeCancelEventArgs(row.Item, GetTreePath(internalRowIndex));
      this.OnBeforeCollapse(args);

      if (!args.Cancel)
      {
        int firstRemove, lastRemove;

        if (CollapseRowInternal(internalRowIndex, out firstRemove, out lastRemove))
        {
          // A selection inside the removed subtree moves to the collapsed row; one below it moves
          // up by the removed count. Example: removing rows 3 to 7 moves a selection at 12 to 7.
          if (this.selectedIndex >= firstRemove && this.selectedIndex < lastRemove)
          {
            this.SetSelectedIndex(internalRowIndex, SelectionAction.SelectOnly, false);
          }
          else if (this.selectedIndex >= lastRemove)
          {
            int deletedCount = lastRemove - firstRemove;
            this.SetSelectedIndex(this.selectedIndex - deletedCount, SelectionAction.SelectOnly, false);
          }
        }

        // Metrics are refreshed even when there was nothing to remove.
        UpdateExpandedTableMetrics(internalRowIndex);
      }
    }

    public void CollapseItem(TreePath path)
    {
      int rowIndex = GetRowIndex(path, false);

      if (rowIndex != NoIndex)
        CollapseItem(rowIndex);
    }

    // Bounds

    public Rectangle GetRowBounds(TreePath path)
    {
      int rowIndex = GetRowIndex(path, false);

      if (rowIndex != NoIndex)
        return GetRowBounds(rowIndex);

      return Rectangle.Empty;
    }

    public Rectangle GetRowBounds(int internalIndex)
    {
      // The row spans from the first column's internal left edge to the last column's internal
      // right edge; GetCellBounds takes column indexes by ref and may move them to the end of a
      // column span.
      TreeTableRow row = this.rows[internalIndex];

      int columnIndex = 0;
      Rectangle leftBounds = GetCellBounds(ref columnIndex, internalIndex, BoundsKind.Internal);

      columnIndex = GetParentTable(row).Columns.Count - 1;
      Rectangle rightBounds = GetCellBounds(ref columnIndex, internalIndex, BoundsKind.Internal);

      return Rectangle.FromLTRB(leftBounds.Left, leftBounds.Top, rightBounds.Right, rightBounds.Bottom);
    }

    // Visible Items

    public bool IsItemVisible(TreePath path)
    {
      int internalIndex = GetRowIndex(path, false);
      return internalIndex != NoIndex && IsItemVisible(internalIndex);
    }

    public bool IsItemVisible(int internalIndex)
    {
      // Uses the range from the last UpdateViewBounds, so a row only partly scrolled into view
      // counts as visible.
      return internalIndex >= this.firstVisibleRow && internalIndex < this.afterLastVisibleRow;
    }

    /// <summary>
    /// Walks rows once, matching one path item per nesting level and comparing items by reference.
    /// At a collapsed ancestor it either stops with NoIndex or expands it, which inserts its
    /// children right after index i, so the same loop runs on into them. Example: for path [A, B]
    /// it finds A among level-0 rows, then the first level-1 row holding B after it.
    /// </summary>
    int GetRowIndex(TreePath path, bool expandIfCollapsed)
    {
      int itemIndex = NoIndex;

      if (path != null && !path.IsEmpty)
      {
        int level = 0;
        object item = path.Items[level];

        for (int i = 0; i < this.rows.Count; i++)
        {
          TreeTableRow row = rows[i];

          if (GetParentTable(row).Level == level && row.Item == item)
          {
            level++;

            if (level < path.Items.Length)
            {
              if (!row.IsExpanded)
              {
                if (!expandIfCollapsed)
                  break;

                ExpandItem(i);
              }

              item = path.Items[level];
            }
            else
            {
              itemIndex = i;
              break;
            }
          }
        }
      }

      return itemIndex;
    }

    TreePath GetTreePath(int rowIndex)
    {
      List<object> path = new List<object>();

      if (rowIndex >= 0 && rowIndex < rows.Count)
      {
        TreeTableRow row = rows[rowIndex];

        // Follows ParentRow links up to the root and then reverses, so the path runs from the root
        // item down to this row's item; an index outside rows gives an empty path.
        while (row != null)
        {
          path.Add(row.Item);
          row = row.ParentRow;
        }

        path.Reverse();
      }

      return new TreePath(path);
    }

    // Get Children

    List<TreeTableRow> GetChildren(TreeTableRow row)
    {
      List<TreeTableRow> childRows = null;

      if (row.AllChildren != null)
      {
        if (row.FilteredChildren != null)
        {
          childRows = new List<TreeTableRow>(row.FilteredChildren.Count);

          for (int i = 0; i < row.FilteredChildren.Count; i++)
          {
            TreeTableRow childRow = row.FilteredChildren[i];
            childRows.Add(childRow);

            if (childRow.IsExpanded)
            {
              List<TreeTableRow> expChildRows = GetChildren(childRow);

              if (expChildRows != null)
                childRows.AddRange(expChildRows);
            }
          }
        }
      }
      else
      {
        IList children = this.view.GetChildren(row.Item);

        if (children != null && children.Count > 0)
        {
          TreeTable table = this.view.GetTableForItem(row.Item);

          if (table != null)
          {
            row.Table = table;
            // The child table is one level deeper than the row's own table.
            table.Level = GetParentTable(row).Level + 1;

            childRows = new List<TreeTableRow>(children.Count);
            var filteredChildren = new List<TreeTableRow>(children.Count);

            for (int i = 0; i < children.Count; i++)
            {
              object item = children[i];
              // Index is the child's position among the view's children, not its place in rows.
              var childRow = new TreeTableRow(item, row) { Index = i };

              childRow.IsExpanded = this.view.IsExpandedByDefault(item);
              childRow.FilterChildren = this.view.NeedFilterChildren(item);

              childRows.Add(childRow);
              filteredChildren.Add(childRow);

              if (childRow.IsExpanded)
              {
                List<TreeTableRow> expChildRows = GetChildren(childRow);

                if (expChildRows != null)
                  childRows.AddRange(expChildRows);
              }
            }

            row.AllChildren = row.FilteredChildren = filteredChildren;
          }
        }
      }

      return childRows;
    }

    /// <summary>
    /// Inserts the row at index and, when it is expanded and does not filter its children, its
    /// visible subtree right after it; returns how many rows went in. Example: an expanded row with
    /// 2 children, one expanded to 3 rows, returns 6. Rows that filter their children get their
    /// subtree from AddHierarchyToList instead.
    /// </summary>
    int InsertRows(List<TreeTableRow> list, TreeTableRow row, int index)
    {
      int newItemsCount = 1;
      list.Insert(index, row);

      if (row.IsExpanded && !row.FilterChildren)
      {
        List<TreeTableRow> children = GetChildren(row);

        if (children != null)
        {
          list.InsertRange(index + 1, children);
          newItemsCount += children.Count;
        }
      }

      return newItemsCount;
    }

    /// <summary>
    /// Runs the filter over one child subtree and folds its outcome into the parent's. AddItem
    /// keeps the child in filteredRows, adds its row count and lifts the parent from SkipItem;
    /// ClearAndAdd drops the siblings gathered so far and makes this child the only one. Returns
    /// the row index the subtree asks to select, or NoIndex.
    /// </summary>
    int ProcessChildHierarchy(List<TreeTableRow> list, TreeTableRow childRow, bool addToList,
        List<TreeTableRow> filteredRows, ref FilterAction resulAction, ref int childrenCount)
    {
      int indexToSelect, addedChildRowsCount;
      FilterAction childAction = AddHierarchyToList(list, childRow, addToList, out indexToSelect, out addedChildRowsCount);

      if (childAction == FilterAction.AddItem)
      {
        filteredRows.Add(childRow);
        childrenCount += addedChildRowsCount;

        if (resulAction == FilterAction.SkipItem)
          resulAction = FilterAction.AddItem;
      }
      else if (childAction == FilterAction.ClearAndAdd)
      {
        filteredRows.Clear();
        filteredRows.Add(childRow);
        childrenCount = addedChildRowsCount;
        resulAction = childAction;
      }

      return indexToSelect;
    }

    /// <summary>
    /// Decides bottom-up whether the row and its subtree appear, appending them to list in display
    /// order. Children are processed first, then the row is inserted in front of the childrenCount
    /// rows they added. The result is SkipItem when neither the row nor any descendant is kept,
    /// AddItem when something is kept, and ClearAndAdd when the filter asked to discard everything
    /// gathered before. addedRowsCount is how many rows this call put into list.
    /// </summary>
    FilterAction AddHierarchyToList(List<TreeTableRow> list, TreeTableRow row, bool addToList, out int indexToSelect, out int addedRowsCount)
    {
      FilterAction result = FilterAction.SkipItem;

      addedRowsCount = 0;
      indexToSelect = NoIndex;

      // Descendants go into list only when this row is itself listed and expanded; otherwise they
      // are still filtered so FilteredChildren stays current.
      bool expandChildren = addToList && row.IsExpanded;
      int childrenCount = 0;
      int childIndexInParentAll = -1;

      // Only rows flagged by NeedFilterChildren run the filter over their children; the others
      // keep all children and get them through InsertRows.
      if (row.FilterChildren)
      {
        if (row.AllChildren != null)
        {
          List<TreeTableRow> filteredChildren = new List<TreeTableRow>();

          for (int i = 0; i < row.AllChildren.Count; i++)
          {
            var childRow = row.AllChildren[i];
            int childIndexInParent = ProcessChildHierarchy(list, childRow, expandChildren, filteredChildren, ref result, ref childrenCount);

            if (childIndexInParent != NoIndex)
              childIndexInParentAll = childIndexInParent;
          }

          row.FilteredChildren = filteredChildren;
        }
        else
        {
          // First visit: the children are loaded from the view and filtered in the same pass;
          // AllChildren keeps every child and FilteredChildren only the kept ones.
          IList children = this.view.GetChildren(row.Item);
          TreeTable childTable = this.view.GetTableForItem(row.Item);

          if (children != null && childTable != null)
          {
            childTable.Level = GetParentTable(row).Level + 1;
            row.Table = childTable;
            List<TreeTableRow> allRows = new List<TreeTableRow>();
            List<TreeTableRow> filteredRows = new List<TreeTableRow>();

            for (int i = 0; i < children.Count; i++)
            {
              object item = children[i];
              var childRow = new TreeTableRow(item, row) { Index = i };

              childRow.IsExpanded = this.view.IsExpandedByDefault(item);
              childRow.FilterChildren = this.view.NeedFilterChildren(item);

              int childIndexInParent = ProcessChildHierarchy(list, childRow, expandChildren, filteredRows, ref result, ref childrenCount);

              if (childIndexInParent != NoIndex)
                childIndexInParentAll = childIndexInParent;

              allRows.Add(childRow);
            }

            row.AllChildren = allRows;
            row.FilteredChildren = filteredRows;
          }
        }
      }

      if (this.rowsFilter != null)
      {
        bool activateSelection;
        // activateSelection asks for this row to be selected with the selection made active.
        var itemAction = this.rowsFilter.GetFilterAction(row.Item, out activateSelection);

        // The row goes in front of the rows its children just added at the end of list. Example:
        // list holds 10 rows, the last 4 added by its children, so the row is inserted at 6 and
        // its children follow at 7 to 10.
        int index = list.Count - childrenCount;

        if (itemAction == FilterAction.AddItem)
        {
          if (addToList)
            addedRowsCount = InsertRows(list, row, index) + childrenCount;

          // A descendant's index was computed before this row was inserted in front of it, so it
          // is shifted by one; when the descendants are not listed, the row itself is selected
          // instead.
          if (activateSelection)
            indexToSelect = index;
          else if (childIndexInParentAll != NoIndex)
            indexToSelect = expandChildren ? childIndexInParentAll + 1 : index;

          if (result == FilterAction.SkipItem)
            result = FilterAction.AddItem;
        }
        else if (itemAction == FilterAction.ClearAndAdd)
        {
          // Every row already in list is discarded, rows of earlier roots included, and a row that
          // filters its children also loses its kept children, so it is listed alone.
          list.Clear();

          if (row.FilterChildren && row.FilteredChildren != null)
            row.FilteredChildren.Clear();

          if (addToList)
            addedRowsCount = InsertRows(list, row, 0);

          if (activateSelection)
            indexToSelect = 0;
          else if (childIndexInParentAll != NoIndex)
            indexToSelect = expandChildren ? childIndexInParentAll + 1 : index;

          result = FilterAction.ClearAndAdd;
        }
        else if (result != FilterAction.SkipItem)
        {
          // The row does not match but a descendant does: it is still listed so the matching
          // descendant appears under it, and it is counted in unmatchedOwnersCount.
          if (addToList)
          {
            unmatchedOwnersCount++;
            addedRowsCount = InsertRows(list, row, index) + childrenCount;
          }

          if (childIndexInParentAll != NoIndex)
            indexToSelect = expandChildren ? childIndexInParentAll + 1 : index;
        }
      }
      else
      {
        // Without a filter every row is kept.
        int index = list.Count - childrenCount;

        if (addToList)
          addedRowsCount = InsertRows(list, row, index) + childrenCount;

        result = FilterAction.AddItem;
      }

      return result;
    }

    /// <summary>
    /// Depth-first walk in pre-order over cached children, adding the items whose rows satisfy the
    /// predicate; children never loaded from the view are not visited.
    /// </summary>
    void FillItemsList(IList itemList, IList<TreeTableRow> rowList, Predicate<TreeTableRow> predicate)
    {
      for (int i = 0; i < rowList.Count; i++)
      {
        TreeTableRow row = rowList[i];

        if (predicate(row))
          itemList.Add(row.Item);

        if (row.AllChildren != null)
          FillItemsList(itemList, row.AllChildren, predicate);
      }
    }

    public IList FindItems(Predicate<TreeTableRow> predicate)
    {
      // Without a predicate only root items are returned. The search covers every loaded row,
      // including collapsed and filtered-out ones, since it follows AllChildren rather than rows.
      if (predicate == null)
        predicate = row => row.ParentRow == null;

      ArrayList foundItems = new ArrayList(this.dataSource.Count);

      for (int i = 0; i < this.allRows.Count; i++)
      {
        TreeTableRow row = this.allRows[i];

        if (row.ParentRow == null)
        {
          if (predicate(row))
            foundItems.Add(row.Item);

          if (row.AllChildren != null)
            FillItemsList(foundItems, row.AllChildren, predicate);
        }
      }

      return foundItems;
    }

    public IList FindItems(string propertyName, object propertyValue)
    {
      return FindItems(delegate (TreeTableRow row)
      {
        object value;
        // Values are compared with Object.Equals, so a null propertyValue matches rows whose
        // property is stored as null.
        return (row.TryGetProperty(propertyName, out value) && Object.Equals(value, propertyValue));
      });
    }

    public void DoFiltering(string filter)
    {
      string oldFilter = this.filterText;
      this.filterText = filter;

      // Null and empty filters count as equal, so clearing an already empty filter does nothing;
      // the new text is stored even when filtering is skipped.
      if ((String.IsNullOrEmpty(oldFilter) && String.IsNullOrEmpty(this.filterText)) || (oldFilter == this.filterText) ||
        this.rowsFilter == null || IsUpdating)
        return;

      this.unmatchedOwnersCount = 0;

      this.rowsFilter.BeforeFiltration(this.filterText);
      int resultIndex = NoIndex;

      // When the filter says the new text can only narrow the previous result, the rows shown now
      // are filtered instead of all rows.
      List<TreeTableRow> rowsToFilter = this.rowsFilter.CanFilterPrevious(oldFilter, this.filterText) ? this.rows : this.allRows;

      List<TreeTableRow> filteredRows = new List<TreeTableRow>(rowsToFilter.Count);

      for (int i = 0; i < rowsToFilter.Count; i++)
      {
        TreeTableRow row = rowsToFilter[i];

        // Only root rows start a pass; AddHierarchyToList reaches children through AllChildren.
        if (row.ParentRow == null)
        {
          int newItemsCount, indexToSelect;
          AddHierarchyToList(filteredRows, row, true, out indexToSelect, out newItemsCount);

          // The last root that asks for a selection wins.
          if (indexToSelect != NoIndex)
            resultIndex = indexToSelect;
        }
      }

      bool activateSelection = this.rowsFilter.AfterFiltration();
      // FiltrationFinished handlers see the new rows before they are shown and may change
      // ActivateSelection and SelectedIndex.
      FilterEventArgs args = new FilterEventArgs(oldFilter, this.filterText, filteredRows) { ActivateSelection = activateSelection, SelectedIndex = resultIndex };
      OnFiltrationFinished(args);
      this.rows = filteredRows;
      this.SelectionActive = args.ActivateSelection;
      CalculateScrollSize();
      // The chosen index is clamped into the new rows and scrolled to; UpdateMetrics then lays out
      // and repaints.
      SetSelectionAndNavigate(args.SelectedIndex, SelectionAction.SelectOnly, false);
      UpdateMetrics(true);
    }

    // Drawing

    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics gridGraphics = e.Graphics;
      using (Brush bkBrush = new SolidBrush(BackColor))
      {
        // The whole client area is cleared to BackColor first, then only rows in the visible range
        // are drawn.
        gridGraphics.FillRectangle(bkBrush, this.ClientRectangle);
      }
      DrawVisibleRows(gridGraphics);
    }

    /// <summary>
    /// Draws the cell's border lines chosen by the column's ColumnBorder flags. The top edge uses
    /// the Top flag on the first visible row and the Line flag on every other row; the bottom edge
    /// uses Bottom on the last visible row and Line elsewhere, so Top and Bottom act only on the
    /// edge rows of the viewport.
    /// </summary>
    void DrawCellBorder(Graphics g, int rowIndex, ColumnBorder border, Rectangle bounds)
    {
      using (Pen pen = new Pen(this.cellBorderColor, 1.0f))
      {
        int left = bounds.Left;
        int top = bounds.Top;
        int right = bounds.Right;
        int bottom = bounds.Bottom;

        ColumnBorder indCorner = rowIndex == this.firstVisibleRow ? ColumnBorder.Top : ColumnBorder.Line;

        if ((border & indCorner) != 0)
          g.DrawLine(pen, left, top, right, top);

        if ((border & ColumnBorder.Left) != 0)
          g.DrawLine(pen, left, top, left, bottom);

        if ((border & ColumnBorder.Right) != 0)
          g.DrawLine(pen, right, top, right, bottom);

        indCorner = rowIndex == this.afterLastVisibleRow - 1 ? ColumnBorder.Bottom : ColumnBorder.Line;

        if ((border & indCorner) != 0)
          g.DrawLine(pen, left, bottom, right, bottom);
      }
    }

    void DrawSelectionRect(Graphics g, Rectangle bounds)
    {
      // Zero-width spans, such as an empty run passed by DrawSelection, draw nothing.
      if (bounds.Width <= 0)
        return;

      // The fill appears only while SelectionActive, but the border below is always drawn, so an
      // inactive selection shows as an outline.
      if (SelectionActive)
      {
        if (this.selectionKind == SelectionKind.Gradient)
        {
          using (Brush brush = new LinearGradientBrush(bounds, this.selectionStartColor, this.selectionEndColor, LinearGradientMode.Vertical))
          {
            g.FillRectangle(brush, bounds);
          }
        }
        else
        {
          using (Brush brush = new SolidBrush(this.selectionSolidColor))
          {
            g.FillRectangle(brush, bounds);
          }
        }
      }

      using (Pen pen = new Pen(this.selectionBorderColor))
      {
        g.DrawRectangle(pen, bounds);
      }
    }

    /// <summary>
    /// Merges adjacent selectable columns into one rectangle per run and draws a selection for
    /// each; a non-selectable column or the last column closes a run. Example: selectable flags
    /// yes, yes, no, yes give one rectangle over columns 0 and 1 and one over column 3.
    /// GetCellBounds moves i past a column span.
    /// </summary>
    void DrawSelection(Graphics g, int rowIndex)
    {
      TreeTableRow row = this.rows[rowIndex];
      TreeTable table = GetParentTable(row);

      Rectangle fullSelectBounds = Rectangle.Empty;

      for (int i = 0; i < table.Columns.Count; i++)
      {
        TreeTableColumn column = table.Columns[i];

        if (column.IsSelectable)
        {
          var bounds = GetCellBounds(ref i, rowIndex, BoundsKind.Internal);

          if (fullSelectBounds == Rectangle.Empty)
          {
            fullSelectBounds = bounds;
          }
          else
          {
            // Extends the run to the right and bottom edges of the current cell, keeping its left
            // and top edges.
            fullSelectBounds = Rectangle.FromLTRB(fullSelectBounds.Left, fullSelectBounds.Top, bounds.Right, bounds.Bottom);
          }
        }

        if ((!column.IsSelectable && fullSelectBounds != Rectangle.Empty) || (i == table.Columns.Count - 1))
        {
          DrawSelectionRect(g, fullSelectBounds);
          fullSelectBounds = Rectangle.Empty;
        }
      }
    }

    /// <summary>
    /// Paints each visible row: the selection first, then each cell through its TreeCellControl
    /// clipped to Content bounds, then the cell borders, and, while a resize zone is hovered with
    /// ShowDeviderLine on, a black line at that column's right edge in every visible row of the
    /// same table.
    /// </summary>
    void DrawVisibleRows(Graphics g)
    {
      DrawCellArgs cellArgs = new DrawCellArgs(this) { Graphics = g, IsMouseOver = false, IsRowSelected = false };

      TreeTable resizeTable = this.resizingHitInfo == null ? null : GetParentTable(resizingHitInfo.Row);

      for (int i = this.firstVisibleRow; i < this.afterLastVisibleRow && i < this.rows.Count; i++)
      {
        TreeTableRow row = this.rows[i];
        TreeTable table = GetParentTable(row);
        cellArgs.Row = row;
        cellArgs.InternalRowIndex = i;

        if ((cellArgs.IsRowSelected = (i == this.selectedIndex)))
          DrawSelection(g, i);

        // newIndex comes back from GetCellBounds moved to the last column of a span, and the loop
        // continues after it. Example: a cell spanning 3 columns at j = 0 leaves newIndex at 2, so
        // the next j is 3.
        for (int j = 0, newIndex = 0; j < table.Columns.Count; j = newIndex, j++)
        {
          newIndex = j;
          TreeTableColumn column = table.Columns[j];

          cellArgs.Column = column;
          cellArgs.ClipRectangle = GetCellBounds(ref newIndex, i, BoundsKind.Content);
          cellArgs.IsMouseOver = this.mouseHitInfo != null && mouseHitInfo.InternalRowIndex == i && mouseHitInfo.ColumnIndex == j;

          TreeCellControl cellControl = this.view.GetControl(row.Item, column);

          if (cellControl != null)
          {
            cellControl.Draw(cellArgs);
          }

          // Reset because the previous GetCellBounds call already advanced newIndex.
          newIndex = j;
          Rectangle drawBounds = GetCellBounds(ref newIndex, i, BoundsKind.DrawBounds);
          DrawCellBorder(g, i, column.Border, drawBounds);

          if (resizeTable != null && resizeTable == table && resizingHitInfo.ColumnIndex == j)
          {
            using (Pen pen = new Pen(Color.Black))
            {
              g.DrawLine(pen, drawBounds.Right, drawBounds.Top, drawBounds.Right, drawBounds.Bottom);
            }
          }
        }
      }
    }

    // Sizing

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      // Layout runs only once a handle exists and the control is visible; the first show is
      // handled in OnVisibleChanged.
      if (IsHandleCreated && Visible)
        UpdateMetrics(true);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);

      if (Visible && isFirstDisplay)
      {
        isFirstDisplay = false;
        UpdateMetrics(true);
      }
    }

    protected override void OnScroll(object sender, XtraScrollEventArgs e)
    {
      base.OnScroll(sender, e);

      // For vertical scrolling the event's new value sets the visible range rather than the
      // current VerticalScroll.Value.
      if (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
      {
        int newValue = e.NewValue;
        UpdateMetrics(false, newValue);
      }
      else
      {
        UpdateMetrics(false);
      }
    }

    protected override void OnMouseWheelCore(MouseEventArgs e)
    {
      // The base class scrolls first; the metrics then follow the new VerticalScroll.Value.
      Invalidate();
      base.OnMouseWheelCore(e);
      UpdateMetrics(false);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (disposing)
      {
        this.allRows.Clear();
        this.rows.Clear();
      }
    }

    // Event handling

    enum SelectionAction
    {
      /// <summary>
      /// SelectOnly always moves the selection; SelectOrActivate moves it when the selection is
      /// active and otherwise only activates it; SelectAndActivate does both.
      /// </summary>
      SelectOnly,
      SelectOrActivate,
      SelectAndActivate
    }

    enum BoundsKind
    {
      /// <summary>
      /// Insets applied by GetRowBounds and GetCellBounds: External is the full cell including
      /// shared borders, DrawBounds the line where borders are drawn, Internal the area inside the
      /// borders, and Content the area inside borders and padding where cell controls draw.
      /// </summary>
      External,
      DrawBounds,
      Internal,
      Content
    }

    /// <summary>
    /// Rebuilds allRows and rows from the data source, one root row per item with the view's
    /// default expansion and child-filter flags, each run through AddHierarchyToList. With a filter
    /// it follows the same steps as DoFiltering and lets FiltrationFinished choose the selection;
    /// without one, row 0 is selected.
    /// </summary>
    void UpdateRows(bool force)
    {
      // there should be only one call
      if (this.allRows.Count > 0 && !force)
        return;

      this.unmatchedOwnersCount = 0;
      this.allRows.Clear();
      this.rows.Clear();

      // Both lists stay empty without data or a main table, and forceUpdateRows stays set in that
      // case.
      if (!IsDataSourceValid || this.mainTable == null)
        return;

      this.allRows.Capacity = this.dataSource.Count;
      this.rows.Capacity = this.dataSource.Count;
      this.forceUpdateRows = false;

      if (this.rowsFilter != null)
      {
        this.rowsFilter.BeforeFiltration(this.filterText);
        int resultIndex = NoIndex;

        for (int i = 0; i < this.dataSource.Count; i++)
        {
          object item = this.dataSource[i];
          var row = new TreeTableRow(item) { Index = i };

          this.allRows.Add(row);
          row.IsExpanded = this.view.IsExpandedByDefault(item);
          row.FilterChildren = this.view.NeedFilterChildren(item);

          int indexToSelect, newItemsCount;
          AddHierarchyToList(this.rows, row, true, out indexToSelect, out newItemsCount);

          if (indexToSelect != NoIndex)
            resultIndex = indexToSelect;
        }

        bool activateSelection = this.rowsFilter.AfterFiltration();

        // Old and new filter text are the same because this is a rebuild, not a change of filter.
        FilterEventArgs args = new FilterEventArgs(this.filterText, this.filterText, this.rows) { ActivateSelection = activateSelection, SelectedIndex = resultIndex };
        OnFiltrationFinished(args);
        this.SelectionActive = args.ActivateSelection;
        CalculateScrollSize();
        SetSelectionAndNavigate(args.SelectedIndex, SelectionAction.SelectOnly, false);
        return;
      }

      int selectedIndex = 0;

      for (int i = 0; i < this.dataSource.Count; i++)
      {
        object item = this.dataSource[i];
        var row = new TreeTableRow(item) { Index = i };

        this.allRows.Add(row);
        row.IsExpanded = this.view.IsExpandedByDefault(item);
        row.FilterChildren = this.view.NeedFilterChildren(item);

        int newItemsCount, indexToSelect;
        AddHierarchyToList(this.rows, row, true, out indexToSelect, out newItemsCount);

        if (indexToSelect != NoIndex)
          selectedIndex = indexToSelect;
      }

      CalculateScrollSize();
      SetSelectionAndNavigate(selectedIndex, SelectionAction.SelectOnly, false);
    }

    /// <summary>
    /// Scrolls only as far as needed to show the row: a row above the viewport becomes its top
    /// line, a row below makes its bottom line the last visible one. Example: viewport at 0 with
    /// height 100 and a row ending at 115 give a vertical scroll of 16. Horizontal scroll stays as
    /// it is.
    /// </summary>
    Point GetNavigatePosition(int rowIndex)
    {
      int horScrollValue = this.HorizontalScroll.Value;
      int verScrollValue = this.VerticalScroll.Value;
      int top, bottom;

      GetRowBounds(rowIndex, BoundsKind.External, false, out top, out bottom);

      Rectangle clientBounds = new Rectangle(horScrollValue, verScrollValue, this.clientRect.Width, this.clientRect.Height);

      if (top < clientBounds.Top)
      {
        verScrollValue = top;
      }
      else if (bottom > clientBounds.Bottom)
      {
        verScrollValue = clientBounds.Top + (bottom - clientBounds.Bottom + 1);
      }

      return new Point(horScrollValue, verScrollValue);
    }

    void NavigateToRow(int index, bool update)
    {
      Point position = GetNavigatePosition(index);
      AutoScrollPosition = position;

      if (update)
        UpdateMetrics(false);
    }

    // Getting sizes

    public int GetFullRowHeight()
    {
      // Row pitch: rows are rowHeight apart, plus one border line when rows carry horizontal
      // borders.
      if (!includeRowBorder)
        return rowHeight;

      return rowHeight + InternalBorderWidth;
    }

    /// <summary>
    /// Vertical bounds of a row in content coordinates, or in viewport coordinates when relative.
    /// Rows start every rowHeight + borderWidth pixels but reach borderWidth * 2 further, so
    /// neighbours share one border line. Example with rowHeight 22, a border of 1, row 3: External
    /// 69 to 93, DrawBounds 69 to 92, Internal 70 to 92, Content 71 to 91.
    /// </summary>
    void GetRowBounds(int rowIndex, BoundsKind boundsKind, bool relative, out int topBound, out int bottomBound)
    {
      int borderWidth = this.includeRowBorder ? InternalBorderWidth : 0;

      topBound = rowIndex * (this.rowHeight + borderWidth);

      if (relative)
        topBound -= this.VerticalScroll.Value;

      bottomBound = topBound + this.rowHeight + borderWidth * 2;

      if (boundsKind == BoundsKind.DrawBounds)
      {
        topBound += borderWidth / 2;
        bottomBound -= (borderWidth + 1) / 2;
      }
      else if (boundsKind == BoundsKind.Internal)
      {
        topBound += borderWidth;
        bottomBound -= borderWidth;
      }
      else if (boundsKind == BoundsKind.Content)
      {
        topBound += borderWidth + 1;
        bottomBound -= borderWidth + 1;
      }
    }

    /// <summary>
    /// Moves columnIndex to the last column covered by the cell's column span and returns that
    /// column. Example: a span of 3 at index 1 ends at index 3; a span of 1 or less leaves the
    /// index as it is.
    /// </summary>
    TreeTableColumn GetEndSpanColumn(ref int columnIndex, int rowIndex)
    {
      TreeTableRow row = this.rows[rowIndex];
      var columns = GetParentTable(row).Columns;
      TreeTableColumn column = columns[columnIndex];
      int colspan = this.view.GetColSpan(row.Item, column);

      if (colspan > 1)
      {
        columnIndex += colspan - 1;
        column = columns[columnIndex];
      }

      return column;
    }

    /// <summary>
    /// Combines the row's vertical bounds with the horizontal extent from the start column's left
    /// edge to the right edge of the span's last column, then adjusts by kind: External grows over
    /// left and right borders, Internal drops the last pixel on the right and bottom, DrawBounds
    /// moves onto the left border line, and Content removes the paddings. columnIndex comes back at
    /// the span's last column.
    /// </summary>
    Rectangle GetCellBounds(ref int columnIndex, int rowIndex, BoundsKind boundsKind)
    {
      int topBound, bottomBound;
      GetRowBounds(rowIndex, boundsKind, true, out topBound, out bottomBound);

      TreeTableRow row = this.rows[rowIndex];
      var columns = GetParentTable(row).Columns;

      TreeTableColumn startColumn = columns[columnIndex];
      TreeTableColumn endColumn = GetEndSpanColumn(ref columnIndex, rowIndex);

      int leftBound = startColumn.ActualPosition;
      int rightBound = endColumn.ActualPosition + endColumn.ActualWidth;

      if (boundsKind == BoundsKind.External)
      {
        if ((startColumn.Border & ColumnBorder.Left) != 0)
          --leftBound;

        if ((endColumn.Border & ColumnBorder.Right) != 0)
          ++rightBound;
      }
      else if (boundsKind == BoundsKind.Internal)
      {
        --rightBound;
        --bottomBound;
      }
      else if (boundsKind == BoundsKind.DrawBounds)
      {
        if ((startColumn.Border & ColumnBorder.Left) != 0)
          --leftBound;
      }
      else if (boundsKind == BoundsKind.Content)
      {
        leftBound += startColumn.LeftPadding;
        rightBound -= endColumn.RightPadding;
      }

      return Rectangle.FromLTRB(leftBound, topBound, rightBound, bottomBound);
    }

    // Events

    void OnDoubleClickOnItem(TreeTableHitInfo hintInfo)
    {
      if (DoubleClickOnItem != null)
      {
        TreeTableDoubleClickArgs args =
            new TreeTableDoubleClickArgs(hintInfo.HitPoint, hintInfo.Row, hintInfo.Column, hintInfo.InternalRowIndex, hintInfo.ColumnIndex);

        DoubleClickOnItem(this, args);
      }
    }

    void OnEnterPressed()
    {
      if (EnterPressed != null)
        EnterPressed(this, EventArgs.Empty);
    }

    void OnSelectedIndexChanged()
    {
      if (SelectedIndexChanged != null)
        SelectedIndexChanged(this, EventArgs.Empty);
    }

    void OnSelectionActiveChanged()
    {
      if (SelectionActiveChanged != null)
        SelectionActiveChanged(this, EventArgs.Empty);
    }

    void OnColumnResized()
    {
      if (ColumnResized != null)
        ColumnResized(this, EventArgs.Empty);
    }

    void OnFiltrationFinished(FilterEventArgs args)
    {
      if (FiltrationFinished != null)
        FiltrationFinished(this, args);
    }

    void OnItemPropertyChanged(object item, int index, string propertyName, object oldValue, object newValue)
    {
      if (ItemPropertyChanged != null)
        ItemPropertyChanged(this, new ItemPropertyArgs(item, index, propertyName, oldValue, newValue));
    }

    /// <summary>
    /// Handlers may set Cancel to stop the expansion.
    /// </summary>
    void OnBeforeExpand(TreeCancelEventArgs args)
    {
      if (BeforeExpand != null)
        BeforeExpand(this, args);
    }

    void OnBeforeCollapse(TreeCancelEventArgs args)
    {
      if (BeforeCollapse != null)
        BeforeCollapse(this, args);
    }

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
    /// Pulls layout settings from the view: the main table, the row height padded by RowPadding on
    /// both sides (20 becomes 22), and the per-level indent. includeRowBorder becomes true when any
    /// main-table column has a Top, Bottom or Line border.
    /// </summary>
    void UpdateMainTable()
    {
      if (this.view != null)
      {
        this.mainTable = this.view.GetMainTable();
        this.rowHeight = this.view.GetRowHeight() + RowPadding * 2;
        this.tableIndent = this.view.GetTablesIndent();
        const ColumnBorder oddBorders = ColumnBorder.Top | ColumnBorder.Bottom | ColumnBorder.Line;

        for (int i = 0; i < this.mainTable.Columns.Count; i++)
        {
          if ((this.mainTable.Columns[i].Border & oddBorders) != 0)
          {
            this.includeRowBorder = true;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Derives the visible row range from the scroll offset, counting partly shown rows at both
    /// ends. Example: pitch 20, offset 50, height 105 give first row 2; 105 / 20 is 5 full rows,
    /// and the remainders 10 + 5 = 15 add one more, so rows 2 to 7 are visible. Nothing changes
    /// while the row height or client height is 0.
    /// </summary>
    void UpdateViewBounds(int verticalScroll)
    {
      int clientHeight = this.ClientRectangle.Height;

      if (this.rowHeight == 0 || clientHeight == 0)
        return;

      int fullRowHeight = GetFullRowHeight();

      this.firstVisibleRow = verticalScroll / fullRowHeight;
      this.pageRowsCount = clientHeight / fullRowHeight;
      int diffHeight = verticalScroll % fullRowHeight + clientHeight % fullRowHeight;
      this.pageRowsCount += diffHeight / fullRowHeight;

      if (diffHeight % fullRowHeight > 0)
        this.pageRowsCount++;

      this.afterLastVisibleRow = this.firstVisibleRow + this.pageRowsCount;
    }

    /// <summary>
    /// Height needed for all rows: the bottom bound of the last row, which the call below writes
    /// into the local named topBound.
    /// </summary>
    int GetRequiredRowsHeight()
    {
      int topBound = 0;

      if (this.rows != null)
      {
        int bottomBound;
        GetRowBounds(this.rows.Count - 1, BoundsKind.External, false, out bottomBound, out topBound);
      }

      return topBound;
    }

    /// <summary>
    /// Sets the scrollable height to the rows' total height and caches the client rectangle used by
    /// navigation and stretching; the finally block clears calculatingScroll even when an exception
    /// escapes.
    /// </summary>
    void CalculateScrollSize()
    {
      try
      {
        this.calculatingScroll = true;
        int height = GetRequiredRowsHeight();
        this.AutoScrollMinSize = new Size(0, height);
        this.clientRect = this.ClientRectangle;
      }
      finally
      {
        this.calculatingScroll = false;
      }
    }

    /// <summary>
    /// Auto columns with a fixed pixel width are not measured: the result is that width plus both
    /// paddings, so 100 with paddings 4 and 4 gives 108. Otherwise the cell control measures its
    /// content; zero or negative results come back without padding, and NormalizeWidth raises them
    /// to the minimum.
    /// </summary>
    int CalculateColumnWidth(Graphics g, TreeCellArgs args)
    {
      TreeTableColumn col = args.Column;

      if (col.SizeType == ColumnSizeType.Auto && col.Width.WidthType == WidthValueType.Pixel)
      {
        return col.Width.Value + col.LeftPadding + col.RightPadding;
      }

      TreeCellControl cellControl = this.view.GetControl(args.Row.Item, args.Column);
      int width = (cellControl != null) ? cellControl.MeasureWidth(g, args) : 0;

      if (width <= 0)
        return width;

      return width + col.LeftPadding + col.RightPadding;
    }

    /// <summary>
    /// The first column starts at the table's position; every other column right after its
    /// predecessor. One pixel is kept for a left border on the first column, or between two columns
    /// where either has a border there. Example: previous column at 20, 100 wide, with a border
    /// between, gives 121.
    /// </summary>
    int CalculateColumnPosition(TreeTable table, int columnIndex)
    {
      int leftBound;
      TreeTableColumn currCol = table.Columns[columnIndex];

      if (columnIndex == 0)
      {
        leftBound = table.ActualPosition;

        if ((currCol.Border & ColumnBorder.Left) != 0)
          ++leftBound;
      }
      else
      {
        TreeTableColumn prevCol = table.Columns[columnIndex - 1];
        leftBound = prevCol.ActualPosition + prevCol.ActualWidth;

        if (((prevCol.Border & ColumnBorder.Right) != 0) || ((currCol.Border & ColumnBorder.Left) != 0))
          ++leftBound;
      }

      return leftBound;
    }

    /// <summary>
    /// Width of the row's laid-out columns; when the right edge is at or left of -1, the client
    /// width from the row's left edge is used instead. Percent widths and limits are resolved
    /// against this value.
    /// </summary>
    int GetRowWidth(int internalIndex)
    {
      var rowBounds = GetRowBounds(internalIndex);

      if (rowBounds.Right <= -1)
        return ClientSize.Width - rowBounds.Left;

      return rowBounds.Width;
    }

    /// <summary>
    /// Clamps a width into the column's MinWidth and MaxWidth, both resolved against the row width
    /// so percent limits work. A negative width becomes the minimum, and a maximum of 0 means no
    /// upper limit. Example: 40 with a minimum of 60 gives 60.
    /// </summary>
    int NormalizeWidth(int measuredWidth, TreeCellArgs args)
    {
      int rowWidth = args.Control.GetRowWidth(args.InternalRowIndex);
      int minWidth = args.Column.MinWidth.GetValueInPixel(rowWidth);
      int maxWidth = args.Column.MaxWidth.GetValueInPixel(rowWidth);

      if (measuredWidth < 0 || measuredWidth < minWidth)
        measuredWidth = minWidth;

      if (maxWidth > 0 && measuredWidth > maxWidth)
        measuredWidth = maxWidth;

      return measuredWidth;
    }

    /// <summary>
    /// Measures the columns of the table holding rows[rowIndex] once. The first sampled row sets
    /// each width from its content or percent width; later rows can only widen it. Rows of deeper
    /// tables met along the way are arranged by a recursive call that moves i past them, and a row
    /// of another table at the same or a shallower level ends the sample. rowIndex comes back at
    /// the last row handled. An already arranged table is only queued for stretching, and only when
    /// stretchArranged is set.
    /// </summary>
    void ArrangeTable(ref int rowIndex, Graphics graphics, bool stretchArranged, List<TreeTable> tablesToStretch)
    {
      TreeTableRow row = this.rows[rowIndex];
      TreeTable table = GetParentTable(row);
      int level = table.Level;

      if (table.IsArranged)
      {
        if ((tablesToStretch != null && table.StrechColumns.Count > 0) & stretchArranged)
          tablesToStretch.Add(table);

        return;
      }

      TreeCellArgs args = new TreeCellArgs(this);

      int rowsToCheckCount = level == 0 ? MaxRowsToCheckInLevel0 : MaxRowsToCheckInLevel1;
      int checkedRows = 0;
      // Level 2 with an indent of 20 starts the table at x = 40.
      table.ActualPosition = level * this.tableIndent;

      for (int i = rowIndex; i < this.rows.Count && checkedRows < rowsToCheckCount; i++)
      {
        TreeTableRow currRow = this.rows[i];
        TreeTable currRowTable = GetParentTable(currRow);
        bool isAdjusted = checkedRows > 0;

        args.Row = currRow;
        args.InternalRowIndex = i;

        if (currRowTable == table)
        {
          int tableWidth = 0;

          for (int j = 0; j < table.Columns.Count; j++)
          {
            TreeTableColumn column = table.Columns[j];
            args.Column = column;

            int width;

            if (this.view.GetColSpan(currRow.Item, column) > 1)
            {
              // Spanning cells give no width of their own: 0 on the first row, the current
              // measured width afterwards.
              width = isAdjusted ? column.MeasuredWidth : 0;
            }
            else
            {
              width = CalculateColumnWidth(graphics, args);
            }

            // Tables with Sparse columns are queued on their first sampled row so
            // StrechTableColumns can share out free space among those columns.
            if (!isAdjusted && column.SizeType == ColumnSizeType.Sparse)
              tablesToStretch.Add(table);

            width = isAdjusted ? Math.Max(column.MeasuredWidth, width) : Math.Max(width, CalcRelativeColumnWidth(args));
            column.MeasuredWidth = column.ActualWidth = NormalizeWidth(width, args);
            column.ActualPosition = CalculateColumnPosition(table, j);
            tableWidth += column.MeasuredWidth;
          }

          // PreferredWidth only grows, so the widest row seen so far sets the table width.
          table.PreferredWidth = table.ActualWidth = Math.Max(tableWidth, table.PreferredWidth);
        }
        else
        {
          if (currRowTable.Level <= level)
            break;

          ArrangeTable(ref i, graphics, stretchArranged, tablesToStretch);
        }

        ++checkedRows;
        rowIndex = i;
      }

      table.IsArranged = true;
    }

    int CalcRelativeColumnWidth(TreeCellArgs args)
    {
      TreeTableColumn col = args.Column;

      if (!(col.SizeType == ColumnSizeType.Auto && col.IsResizable && col.Width.WidthType == WidthValueType.Percent && col.Width.Value > 0))
        return 0;

      int rowWidth = args.Control.GetRowWidth(args.InternalRowIndex);
      return col.Width.GetValueInPixel(rowWidth);
    }

    /// <summary>
    /// Arranges each distinct table with a row in the visible range once; ArrangeTable moves i
    /// forward past the rows it handled.
    /// </summary>
    void ArrangeVisibleTables(bool stretchArranged, List<TreeTable> tablesToStretch)
    {
      if (this.rows.Count == 0)
        return;

      using (Graphics gridGraphics = CreateGraphics())
      {
        TreeCellArgs args = new TreeCellArgs(this);
        List<TreeTable> checkedTables = new List<TreeTable>();

        for (int i = this.firstVisibleRow; i < this.afterLastVisibleRow && i < this.rows.Count; i++)
        {
          TreeTable newTable = GetParentTable(i);

          if (checkedTables.LastIndexOf(newTable) < 0)
          {
            ArrangeTable(ref i, gridGraphics, stretchArranged, tablesToStretch);
            checkedTables.Add(newTable);
          }
        }
      }
    }

    /// <summary>
    /// Re-measures only the table at one row and stretches it, as done after expand or collapse;
    /// because stretchArranged is false, an already arranged table is not queued for stretching
    /// here.
    /// </summary>
    void ArrangeTable(int rowIndex)
    {
      if (this.rows.Count > rowIndex && rowIndex >= 0)
      {
        using (Graphics gridGraphics = CreateGraphics())
        {
          List<TreeTable> tablesToStretch = new List<TreeTable>();
          ArrangeTable(ref rowIndex, gridGraphics, false, tablesToStretch);
          StrechTableColumns(tablesToStretch);
        }
      }
    }

    /// <summary>
    /// Gives each queued table's free width in the client area to its Sparse columns in equal
    /// parts, starting from PreferredWidth each time so repeated calls do not add up. Example:
    /// client width 500, table at 20 and 400 wide leaves 80, so two Sparse columns gain 40 each. A
    /// table that already fills the width keeps PreferredWidth, and the remainder of an uneven
    /// split is left unused.
    /// </summary>
    void StrechTableColumns(List<TreeTable> tablesToStrech)
    {
      if (tablesToStrech != null)
      {
        for (int i = 0; i < tablesToStrech.Count; i++)
        {
          TreeTable table = tablesToStrech[i];
          table.ActualWidth = table.PreferredWidth;

          int tableDX = this.clientRect.Width - (table.ActualPosition + table.ActualWidth);

          if (tableDX > 0)
          {
            int strechWidth = tableDX / table.StrechColumns.Count ;
            int columnDX = 0;

            for (int j = 0; j < table.Columns.Count; j++)
            {
              TreeTableColumn col = table.Columns[j];
              col.ActualPosition = CalculateColumnPosition(table, j);

              if (col.SizeType == ColumnSizeType.Sparse)
              {
                col.ActualWidth = col.MeasuredWidth + strechWidth;
                table.ActualWidth += strechWidth;
                ++columnDX;
              }
            }
          }
        }
      }
    }

    void UpdateMetrics(bool stretchArranged)
    {
      UpdateMetrics(stretchArranged, this.VerticalScroll.Value);
    }

    /// <summary>
    /// Full layout pass in a fixed order: scroll size and client rectangle, then the visible range
    /// from the offset, then arranging visible tables, which needs that range, then stretching,
    /// which needs the client width, then repaint. It does nothing inside an update block or while
    /// the scroll size is being set.
    /// </summary>
    void UpdateMetrics(bool stretchArranged, int scrollOffset)
    {
      if (IsUpdating || this.calculatingScroll)
        return;

      CalculateScrollSize();
      UpdateViewBounds(scrollOffset);

      List<TreeTable> tablesToStretch = new List<TreeTable>();
      ArrangeVisibleTables(stretchArranged, tablesToStretch);
      StrechTableColumns(tablesToStretch);

      Invalidate();
    }

    /// <summary>
    /// Lighter pass after expand or collapse that re-arranges only the table at rowIndex; it does
    /// not check the update counter.
    /// </summary>
    void UpdateExpandedTableMetrics(int rowIndex)
    {
      CalculateScrollSize();
      UpdateViewBounds(this.VerticalScroll.Value);
      ArrangeTable(rowIndex);

      Invalidate();
    }

    /// <summary>
    /// Applies a SelectionAction: the index is set, wrapped when withCyclicCorrection and clamped
    /// otherwise, and SelectedIndexChanged fires even if the index is unchanged; and/or the
    /// selection is activated. Returns whether the index was set, which SetSelectionAndNavigate
    /// uses to decide on scrolling.
    /// </summary>
    bool SetSelectedIndex(int newIndex, SelectionAction selectionAction, bool update, bool withCyclicCorrection = false)
    {
      bool updateIndex = false;
      bool activate = false;

      if (selectionAction == SelectionAction.SelectOnly)
      {
        updateIndex = true;
      }
      else if (selectionAction == SelectionAction.SelectOrActivate)
      {
        if (SelectionActive)
          updateIndex = true;
        else
          activate = true;
      }
      else if (selectionAction == SelectionAction.SelectAndActivate)
      {
        updateIndex = true;
        activate = true;
      }

      if (updateIndex)
      {
        newIndex = withCyclicCorrection ? CyclicIndexCorrect(newIndex) : CorrectIndex(newIndex);

        this.selectedIndex = newIndex;
        OnSelectedIndexChanged();
      }

      if (activate)
      {
        SelectionActive = true;
      }

      if (update && (updateIndex || activate))
        Invalidate();

      return updateIndex;
    }

    /// <summary>
    /// Wraps at the ends. Example with 10 rows: -1 becomes 9 and 10 becomes 0; any negative index
    /// lands on 9 and any index past the end on 0.
    /// </summary>
    int CyclicIndexCorrect(int index)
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

    /// <summary>
    /// Clamps to the ends. Example with 10 rows: -1 becomes 0 and 14 becomes 9.
    /// </summary>
    int CorrectIndex(int index)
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

    void SetSelectionAndNavigate(int newIndex, SelectionAction selectionAction, bool update, bool cyclicIndexing = false)
    {
      // Scrolls only when the index was set, so SelectOrActivate on an inactive selection only
      // activates it.
      if (SetSelectedIndex(newIndex, selectionAction, update, cyclicIndexing))
        NavigateToRow(this.selectedIndex, update);
    }

    /// <summary>
    /// Left and Right handling while the selection is active: Right moves to the first child when
    /// the row is expanded and the next row is its child, Left moves to the parent. The return says
    /// whether the key counts as handled: for child rows, and for root rows only when one of their
    /// cells uses a TreeExpanderControl.
    /// </summary>
    bool SelectLinkedRow(bool selectChild)
    {
      bool gotLink = false;

      if (this.selectedIndex >= 0 && this.selectedIndex < this.rows.Count)
      {
        TreeTableRow row = this.rows[this.selectedIndex];

        if (SelectionActive)
        {
          if (selectChild)
          {
            int childRowIndex = this.selectedIndex + 1;

            if (row.IsExpanded && childRowIndex < this.rows.Count && rows[childRowIndex].ParentRow == row)
              SetSelectionAndNavigate(childRowIndex, SelectionAction.SelectOrActivate, true);
          }
          else if (row.ParentRow != null)
          {
            // go to parent
            int parentRowIndex = this.selectedIndex - 1;

            // The parent always precedes its child in rows, so the backward scan reaches it.
            for (; parentRowIndex >= 0; parentRowIndex--)
            {
              if (this.rows[parentRowIndex] == row.ParentRow)
                break;
            }

            SetSelectionAndNavigate(parentRowIndex, SelectionAction.SelectOrActivate, true);
          }

          gotLink = row.ParentRow != null;

          if (!gotLink)
          {
            TreeTable table = GetParentTable(this.selectedIndex);

            for (int i = 0; i < table.Columns.Count; i++)
            {
              TreeTableColumn column = table.Columns[i];

              if (gotLink = view.GetControl(row.Item, column) is TreeExpanderControl)
                break;
            }
          }
        }
      }

      return gotLink;
    }

    /// <summary>
    /// Every cell control of the selected row gets the key first; when none handles it, built-in
    /// navigation applies. Up and Down wrap at the ends only when AllowCircularNavigation is on and
    /// the key is not auto-repeating, so holding Down stops at the last row instead of wrapping.
    /// PageUp and PageDown move by pageRowsCount and clamp.
    /// </summary>
    bool ProcessKeyDown(Keys keys)
    {
      bool processed = false;

      if (this.SelectionActive && this.selectedIndex >= 0 && this.selectedIndex < this.rows.Count)
      {
        TreeTableRow selectedRow = this.rows[this.selectedIndex];
        TreeTable table = GetParentTable(selectedRow);

        TreeCellArgs args = new TreeCellArgs(this) { Row = selectedRow, InternalRowIndex = selectedIndex };

        for (int i = 0; i < table.Columns.Count; i++)
        {
          TreeTableColumn column = table.Columns[i];
          TreeCellControl cellControl = view.GetControl(selectedRow.Item, column);

          if (cellControl != null)
          {
            args.Column = column;
            processed |= cellControl.KeyDown(keys, args);
          }
        }
      }

      if (!processed)
      {
        bool clamped = IsKeyClamped(keys);

        // Each branch assigns processed from its own key test, so only a recognised key counts as
        // handled. LButton | Space | Control and RButton | Space | Control equal Ctrl+PageUp and
        // Ctrl+PageDown, which jump to the first and last row.
        if (processed = keys == Keys.Up)
          SetSelectionAndNavigate(this.selectedIndex - 1, SelectionAction.SelectOrActivate, true, !clamped && AllowCircularNavigation);
        else if (processed = keys == Keys.Down)
          SetSelectionAndNavigate(this.selectedIndex + 1, SelectionAction.SelectOrActivate, true, !clamped && AllowCircularNavigation);
        else if (keys == Keys.Left)
          processed = SelectLinkedRow(false);
        else if (keys == Keys.Right)
          processed = SelectLinkedRow(true);
        else if (processed = keys == Keys.PageUp)
          SetSelectionAndNavigate(this.selectedIndex - this.pageRowsCount, SelectionAction.SelectAndActivate, true);
        else if (processed = keys == Keys.PageDown)
          SetSelectionAndNavigate(this.selectedIndex + this.pageRowsCount, SelectionAction.SelectAndActivate, true);
        else if (processed = keys == (Keys.LButton | Keys.Space | Keys.Control))
          SetSelectionAndNavigate(0, SelectionAction.SelectAndActivate, true);
        else if (processed = keys == (Keys.RButton | Keys.Space | Keys.Control))
          SetSelectionAndNavigate(this.rows.Count - 1, SelectionAction.SelectAndActivate, true);
        else if (processed = keys == Keys.Enter)
          OnEnterPressed();
      }

      this.Invalidate();
      return processed;
    }

    /// <summary>
    /// The same key pressed again within 200 ms counts as auto-repeat; every call records the key
    /// and time for the next comparison.
    /// </summary>
    bool IsKeyClamped(Keys keys)
    {
      DateTime timeNow = DateTime.Now;
      bool clamped = false;

      if (keys == prevKeyPress.Key)
      {
        TimeSpan pressInterval = timeNow - prevKeyPress.Value;
        clamped = pressInterval.TotalMilliseconds < 200;
      }

      prevKeyPress = new KeyValuePair<Keys, DateTime>(keys, timeNow);

      return clamped;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      return ProcessKeyDown(keyData) || base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void WndProc(ref Message m)
    {
      bool processed = false;
      const int WM_KEYDOWN = 0x0100;

      if (m.Msg == WM_KEYDOWN)
      {
        // WM_KEYDOWN carries only the virtual key, so the current modifier keys are added before
        // ProcessKeyDown; a handled key sets Result to 1 and skips the base handling.
        Keys kd = (Keys)(m.WParam.ToInt32() | (int)ModifierKeys);
        processed = ProcessKeyDown(kd);
      }

      if (processed)
      {
        m.Result = new IntPtr(1); // True;
      }
      else
      {
        base.WndProc(ref m);
      }
    }

    TreeTableHitInfo GetHitInfo(Point position)
    {
      ResizeTableInfo resizingTInfo;
      return GetHitInfo(position, out resizingTInfo);
    }

    /// <summary>
    /// Finds the row from the Y position plus scroll offset, then walks that row's table columns
    /// left to right. At the last column of each span, a resizable column has a resize zone between
    /// its right edge and the next column; a hit there fills resizingInfo. The returned info is
    /// null when the point is in no cell, so a point only in a resize gap returns null with
    /// resizingInfo set.
    /// </summary>
    TreeTableHitInfo GetHitInfo(Point position, out ResizeTableInfo resizingInfo)
    {
      resizingInfo = null;
      TreeTableHitInfo hitInfo = null;

      if (this.rows.Count == 0)
        return hitInfo;

      // Example: pitch 23, Y 40 and scroll 100 give 140 / 23, row 6.
      int rowIndex = (position.Y + VerticalScroll.Value) / GetFullRowHeight();

      if (rowIndex < 0 || rowIndex >= this.rows.Count)
        return hitInfo;

      TreeTableRow row = this.rows[rowIndex];
      TreeTable table = GetParentTable(row);
      int spanEnd = 0;
      int spanIndex = 0;

      for (int j = 0; j < table.Columns.Count; j++)
      {
        TreeTableColumn column = table.Columns[j];
        bool hitFound = false;
        int rightBound = column.ActualPosition + column.ActualWidth;

        if (spanEnd == 0)
        {
          spanEnd = this.view.GetColSpan(row.Item, column);
        }

        ++spanIndex;

        if (spanEnd == spanIndex)
        {
          spanEnd = spanIndex = 0;

          if (column.IsResizable)
          {
            int nextColumnIndex = j + 1;
            int nextColumnLeftBound = rightBound;

            if (nextColumnIndex < table.Columns.Count)
            {
              nextColumnLeftBound = table.Columns[nextColumnIndex].ActualPosition;
            }
            else
            {
              // The last column has no neighbour, so its zone ends after its right border, if it
              // has one.
              nextColumnLeftBound += (column.Border & ColumnBorder.Right) == 0 ? 0 : InternalBorderWidth;
            }

            // Widen sensitive area to the intervals of smaller then defined.
            int hitdelta = nextColumnLeftBound - rightBound;

            // Example: a 1-pixel gap grows by 2 on each side, giving a 5-pixel zone.
            if (hitdelta < MinResizerWidth)
            {
              rightBound -= (MinResizerWidth - hitdelta) / 2;
              nextColumnLeftBound += (MinResizerWidth - hitdelta) / 2;
            }

            if (position.X >= rightBound && position.X < nextColumnLeftBound)
            {
              resizingInfo = new ResizeTableInfo(position, row, column, rowIndex, j);
              hitFound = true;
            }
          }
        }

        if (position.X >= column.ActualPosition && position.X < rightBound)
        {
          hitInfo = new TreeTableHitInfo(position, row, column, rowIndex, j);
          hitFound = true;
        }

        if (hitFound)
          break;
      }

      return hitInfo;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      Select();

      // A left press stores any resize-zone hit in resizeTableInfo, which starts a column drag. A
      // cell hit goes to the cell's control first; only when it declines does the click select the
      // row and activate the selection.
      if (e.Button == MouseButtons.Left)
      {
        TreeTableHitInfo hitInfo = GetHitInfo(e.Location, out this.resizeTableInfo);

        if (hitInfo != null)
        {
          TreeTableRow row = hitInfo.Row;
          TreeTableColumn col = hitInfo.Column;
          int selectedIndex = hitInfo.InternalRowIndex;
          TreeCellControl cellControl = this.view.GetControl(row.Item, col);
          bool processed = false;

          if (cellControl != null)
          {
            MouseCellArgs args = new MouseCellArgs(this, e.Location, e.Button)
            {
              Row = row,
              Column = col,
              InternalRowIndex = selectedIndex
            };

            processed |= cellControl.MouseDown(args);
          }

          if (!processed)
          {
            SetSelectedIndex(selectedIndex, SelectionAction.SelectAndActivate, true);
          }
          else
          {
            Invalidate();
          }
        }
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      // Releasing any button ends a column drag.
      this.resizeTableInfo = null;
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      TreeTableHitInfo hitInfo = GetHitInfo(e.Location);

      if (hitInfo != null)
      {
        TreeTableRow row = hitInfo.Row;
        TreeTableColumn col = hitInfo.Column;
        int selectedIndex = hitInfo.InternalRowIndex;
        TreeCellControl cellControl = this.view.GetControl(row.Item, col);
        bool processed = false;

        // The cell control gets the double click first; DoubleClickOnItem is raised only when it
        // does not handle it.
        if (cellControl != null)
        {
          MouseCellArgs args = new MouseCellArgs(this, e.Location, e.Button)
          {
            Row = row,
            Column = col,
            InternalRowIndex = selectedIndex
          };

          processed |= cellControl.MouseDoubleClick(args);
        }

        if (!processed)
        {
          OnDoubleClickOnItem(hitInfo);
        }

        Invalidate();
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      // While dragging, the width follows the horizontal offset from the press point, clamped by
      // NormalizeWidth, and the column becomes Absolute. PreferredWidth changes by the same delta,
      // later columns shift and stretched columns are recomputed. Example: a 100-pixel column
      // dragged 30 pixels right becomes 130 unless MaxWidth is lower.
      if (this.resizeTableInfo != null)
      {
        TreeTableColumn col = this.resizeTableInfo.Column;
        TreeTable table = GetParentTable(this.resizeTableInfo.Row);
        int horOffset = e.X - this.resizeTableInfo.HitPoint.X;

        TreeCellArgs args = new TreeCellArgs(this)
        {
          Column = this.resizeTableInfo.Column,
          InternalRowIndex = this.resizeTableInfo.InternalRowIndex,
          Row = this.resizeTableInfo.Row
        };

        int width = NormalizeWidth(this.resizeTableInfo.WidthBeforeResize + horOffset, args);

        col.SizeType = ColumnSizeType.Absolute;
        table.PreferredWidth += width - col.MeasuredWidth;
        col.ActualWidth = col.MeasuredWidth = width;

        for (int i = table.Columns.IndexOf(col) + 1; i < table.Columns.Count; i++)
          table.Columns[i].ActualPosition = CalculateColumnPosition(table, i);

        if (table.StrechColumns.Count > 0)
          StrechTableColumns(new List<TreeTable> { table });

        OnColumnResized();
      }
      else
      {
        ResizeTableInfo resizeInfo;
        // Without a drag, hovering updates the mouse-over cell and shows the split cursor over a
        // resize zone.
        this.mouseHitInfo = GetHitInfo(e.Location, out resizeInfo);

        this.Cursor = resizeInfo == null ? Cursors.Default : Cursors.VSplit;

        if (this.showDeviderLine)
          this.resizingHitInfo = resizeInfo;
      }

      Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      // Leaving the control clears the hover cell and ends any drag.
      this.mouseHitInfo = null;
      this.resizeTableInfo = null;
      Invalidate();
    }
  }
}
