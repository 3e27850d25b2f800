/*
 * Shows a hierarchy of data items as one flat, scrollable list of rows in which each nesting level
 * has its own table of columns, and handles painting, filtering, expansion, column sizing,
 * keyboard and mouse input. The data source supplies the root table, row height, child items,
 * child tables, column spans and cell renderers. BuildRows and FilterRow turn the top-level items
 * into allRows and into the displayed list rows, placing each expanded row's descendants directly
 * after it. ExpandRow and CollapseRow splice rows in or out of that list; currentIndex, the
 * visible range and hit testing all refer to positions in it. Layout runs in RefreshLayoutAt:
 * scroll size, visible range, column measurement per table in LayoutTable, then StretchTables and
 * a repaint. Changes made between BeginUpdate and EndUpdate are deferred and applied once, when
 * the nesting count returns to zero.
 */
using a4hYtQXTh9bJrPLITWw;
using c0SllBXRhyhgvOVbcNN;
using Devart.SytaTor.ZalbeLia;
using DevExpress.XtraEditors;
using DZheUhXS4e7ZkaFxcyo;
using I0qQdsXYgBTvQViYLj0;
using ISrpJ9XhKnaHsNkyVSe;
using nffPThXa8hC6HEswYEN;
using O3oRZiXpyQOuWFaerhS;
using pv5aQRXEEYS50X8U1jI;
using Rendering;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using gp;

namespace App.TreeGrid
{
	internal partial class TreeTableControl : XtraScrollableControl
	{
		/// <summary>
		/// Chooses how DrawSelection fills the current row: SelectionKind.Default paints the
		/// vertical gradient, and any other value paints the solid color.
		/// </summary>
		private SelectionKind selectionKind;

		/// <summary>
		/// When set, OnMouseMove copies the resize zone under the pointer into resizeHoverInfo, and
		/// PaintRows draws that zone as a black line at the column's right edge.
		/// </summary>
		private bool resizeTracking;

		/// <summary>
		/// Supplies the root table, row metrics, child items, child tables, span counts and cell
		/// renderers; most members dereference it without a null check once rows exist.
		/// </summary>
		private TreeDataSource dataSource;

		private TreeTable rootTable;

		/// <summary>
		/// Top-level items; BuildRows turns each one into a row in allRows, with its position as
		/// Index.
		/// </summary>
		private IList dataItems;

		/// <summary>
		/// When null, FilterRow keeps every row it reaches; when set, its GetFilterAction decides
		/// for each row and BeforeFiltration/AfterFiltration bracket each pass.
		/// </summary>
		private IRowFilter rowFilter;

		/// <summary>
		/// Last text given to SetFilterText; BuildRows passes it to BeforeFiltration again when it
		/// rebuilds.
		/// </summary>
		private string appliedFilterText;

		/// <summary>
		/// Counts rows that are shown only because a descendant passed the filter;
		/// GetMatchedRowCount subtracts it. It is reset to zero before each rebuild or refilter.
		/// </summary>
		private int hiddenRowCount;

		/// <summary>
		/// Client rectangle captured by UpdateScrollSize; StretchTables shares out its spare width,
		/// and GetScrollPositionFor uses its size as the viewport.
		/// </summary>
		private Rectangle viewRect;

		/// <summary>
		/// First row index that intersects the viewport; lastVisibleRow is exclusive, so rows
		/// firstVisibleRow through lastVisibleRow - 1 get painted, including rows that are only
		/// partly shown.
		/// </summary>
		private int firstVisibleRow;

		private int visibleRowCount;

		private int lastVisibleRow;

		private bool selectionVisible;

		/// <summary>
		/// Index into rows, not into dataItems; -1 means there is no current row, which is what
		/// ClampIndex returns on an empty list.
		/// </summary>
		private int currentIndex;

		/// <summary>
		/// Set by ApplyViewSettings to the data source's value plus 2; when hasRowLines is set,
		/// each row takes one more pixel (see GetRowStride).
		/// </summary>
		private int rowHeight;

		/// <summary>
		/// True when any root-table column has a Top, Bottom or Line border; it then reserves a
		/// 1-pixel line per row in all vertical coordinate math.
		/// </summary>
		private bool hasRowLines;

		/// <summary>
		/// Cell under the mouse from the last hover hit test; PaintRows sets the context's hot flag
		/// for the cell that matches it.
		/// </summary>
		private CellHitInfo hotCell;

		private ResizeTableInfo resizeHoverInfo;

		/// <summary>
		/// Non-null only during a left-button column drag: OnMouseDown's hit test sets it, and
		/// mouse up or leave clears it.
		/// </summary>
		private ResizeTableInfo resizeInfo;

		/// <summary>
		/// Key and time of the previous call to IsKeyRepeat.
		/// </summary>
		private KeyValuePair<Keys, DateTime> lastKey;

		/// <summary>
		/// Nesting depth of BeginUpdate calls; rebuilding and layout are skipped while it is above
		/// zero.
		/// </summary>
		private int updateCount;

		/// <summary>
		/// Set when the items or the filter text change during an update, so that EndUpdate forces
		/// BuildRows to rebuild instead of keeping the existing rows.
		/// </summary>
		private bool itemsChangedDuringUpdate;

		/// <summary>
		/// Makes RefreshLayoutAt do nothing while UpdateScrollSize is assigning AutoScrollMinSize.
		/// </summary>
		private bool updatingScrollSize;

		/// <summary>
		/// Read by ProcessNavigationKey: when true, a single Up or Down press wraps around at the
		/// ends instead of stopping there.
		/// </summary>
		private bool animateScroll;

		public event EventHandler<CellEventArgs> CellDoubleClick;

		public event EventHandler RowActivated;

		public event EventHandler CurrentRowChanged;

		public event EventHandler SelectionVisibleChanged;

		public event EventHandler ColumnResized;

		public event EventHandler<FilterEventArgs> Filtering;

		public event EventHandler<ItemPropertyArgs> ItemPropertyChanged;

		public event EventHandler<TreeCancelEventArgs> BeforeExpand;

		public event EventHandler<TreeCancelEventArgs> BeforeCollapse;

		/// <summary>
		/// Pen color for the grid lines in DrawCellBorder.
		/// </summary>
		private Color gridLineColor = Color.LightGray;

		/// <summary>
		/// A Default-kind selection is a vertical gradient from this color to selectionEndColor;
		/// selectionBorderColor outlines the selection in either kind.
		/// </summary>
		private Color selectionStartColor = Color.FromArgb(255, 254, 253);

		private Color selectionEndColor = Color.FromArgb(140, 195, 226);

		private Color selectionBorderColor = Color.FromArgb(49, 128, 179);

		private Color solidSelectionColor = Color.Blue;

		private Color tableBorderColor = Color.Black;

		/// <summary>
		/// One row per top-level item in data order, kept whatever the filter says; SetFilterText
		/// starts from it when the previous result cannot simply be narrowed.
		/// </summary>
		private List<TreeTableRow> allRows = new List<TreeTableRow>();

		/// <summary>
		/// Flat display list in which each expanded row is followed directly by its shown
		/// descendants; SetFilterText replaces it with a new list.
		/// </summary>
		private List<TreeTableRow> rows = new List<TreeTableRow>();

		/// <summary>
		/// Horizontal offset in pixels per nesting level; LayoutTable multiplies it by the table's
		/// DtfSadQNbS.
		/// </summary>
		private int indentWidth = 20;

		/// <summary>
		/// Lets OnVisibleChanged run a full layout only the first time the control becomes visible.
		/// </summary>
		private bool firstShow = true;

		/// <summary>
		/// The styles make OnPaint do all drawing into a double buffer and repaint the whole
		/// control on resize; AutoScroll provides the scrollbar whose range UpdateScrollSize sets.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetGridLineColor()
		{
			return gridLineColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetGridLineColor(Color value)
		{
			gridLineColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetSelectionStartColor()
		{
			return selectionStartColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectionStartColor(Color value)
		{
			selectionStartColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetSelectionEndColor()
		{
			return selectionEndColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectionEndColor(Color value)
		{
			selectionEndColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetSelectionBorderColor()
		{
			return selectionBorderColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectionBorderColor(Color value)
		{
			selectionBorderColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetSolidSelectionColor()
		{
			return solidSelectionColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSolidSelectionColor(Color value)
		{
			solidSelectionColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetTableBorderColor()
		{
			return tableBorderColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTableBorderColor(Color value)
		{
			tableBorderColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SelectionKind GetSelectionKind()
		{
			return selectionKind;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectionKind(SelectionKind value)
		{
			selectionKind = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetResizeTracking()
		{
			return resizeTracking;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetResizeTracking(bool value)
		{
			resizeTracking = value;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeDataSource View
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dataSource;
			}
			// Null throws, and assigning the same instance again does nothing. Outside an update
			// the new settings are applied, but BuildRows is not forced, so rows that already
			// exist are kept; during an update, EndUpdate does this work.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				if (!object.ReferenceEquals(dataSource, value))
				{
					dataSource = value;
					if (!IsUpdating())
					{
						ApplyViewSettings();
						BuildRows(force: false);
						RefreshLayout(reset: true);
					}
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList DataItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dataItems;
			}
			// A new item list outside an update always forces a full rebuild; during an update
			// only the flag is set, and EndUpdate rebuilds.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dataItems = value;
				if (!IsUpdating())
				{
					BuildRows(force: true);
					RefreshLayout(reset: true);
				}
				else
				{
					itemsChangedDuringUpdate = true;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IRowFilter GetRowFilter()
		{
			return rowFilter;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRowFilter(IRowFilter value)
		{
			rowFilter = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasDataItems()
		{
			return dataItems != null && dataItems.Count > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetSelectionVisible()
		{
			return selectionVisible;
		}

		/// <summary>
		/// Raises SelectionVisibleChanged on every call, even when the value does not change.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectionVisible(bool value)
		{
			selectionVisible = value;
			OnSelectionVisibleChanged();
		}

		[Browsable(false)]
		public TreePath CurrentPath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPathAt(currentIndex);
			}
			// The search expands collapsed ancestors along the path; a path that matches no row
			// leaves the current row as it was.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				int num = FindPathIndex(value, forceExpand: true);
				if (num != -1)
				{
					SelectRow(num, RowNavigationKind.CheckPosition, reset: true);
				}
			}
		}

		[Browsable(false)]
		public object CurrentItem
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Also covers a stale index left after rows shrank.
				if (currentIndex == -1 || currentIndex >= rows.Count)
				{
					return null;
				}
				return rows[currentIndex].Item;
			}
		}

		[Browsable(false)]
		public int CurrentIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return currentIndex;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SelectRow(value, RowNavigationKind.CheckPosition, reset: true);
			}
		}

		[Browsable(false)]
		public int RowCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return rows.Count;
			}
		}

		/// <summary>
		/// If 10 rows are shown and 3 of them appear only as ancestors of matches, the result is 7.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetMatchedRowCount()
		{
			return rows.Count - hiddenRowCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsUpdating()
		{
			return updateCount > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetAnimateScroll()
		{
			return animateScroll;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetAnimateScroll(bool value)
		{
			animateScroll = value;
		}

		/// <summary>
		/// Calls nest, and each one must be matched by EndUpdate before layout resumes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BeginUpdate()
		{
			updateCount++;
		}

		/// <summary>
		/// Only the call that brings the count to zero reapplies the view settings, rebuilds rows
		/// (forced only if items or filter text changed meanwhile) and resets the layout.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndUpdate()
		{
			updateCount--;
			if (!IsUpdating())
			{
				ApplyViewSettings();
				BuildRows(itemsChangedDuringUpdate);
				RefreshLayout(reset: true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryGetRowValue(TreeTableRow row, string propertyName, out object value)
		{
			return row.ax1WKExs4m(propertyName, out value);
		}

		/// <summary>
		/// Returns defaultValue when the row holds no value under that name; a stored value that is
		/// not a T makes the cast throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public T GetRowValue<T>(TreeTableRow row, string propertyName, T defaultValue)
		{
			if (!TryGetRowValue(row, propertyName, out object value))
			{
				return defaultValue;
			}
			return (T)value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public T GetRowValueAt<T>(int i, string propertyName, T defaultValue)
		{
			// Indexes outside rows return defaultValue instead of throwing.
			if (i < 0 || i >= rows.Count || !TryGetRowValue(rows[i], propertyName, out object value))
			{
				return defaultValue;
			}
			return (T)value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object GetRowValueAt(int i, string propertyName)
		{
			return GetRowValueAt(i, propertyName, (object)null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRowValueAt(int i, string propertyName, object value)
		{
			// Reads the old value first so ItemPropertyChanged can report both values; an index
			// outside rows then throws from the list indexer.
			object obj = GetRowValueAt(i, propertyName);
			TreeTableRow treeTableRow = rows[i];
			treeTableRow.rwfW5ygPxy(propertyName, value);
			OnItemPropertyChanged(treeTableRow.Item, i, propertyName, obj, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object GetItemByPath(TreePath path)
		{
			// Does not expand anything, so the result is null when an ancestor on the path is
			// collapsed.
			int num = FindPathIndex(path, forceExpand: false);
			if (num == -1)
			{
				return null;
			}
			return rows[num].Item;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TreeTableRow GetRowAt(int index)
		{
			if (index >= 0 && index < rows.Count)
			{
				return rows[index];
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnIndex(string name)
		{
			int result = -1;
			// Only the root table's columns are searched; the result is the matching column's
			// o3rSwupPJX() value, or -1 for an empty name, no root table or no match.
			if (!string.IsNullOrEmpty(name) && rootTable != null)
			{
				for (int i = 0; i < rootTable.Columns.Count; i++)
				{
					TreeTableColumn treeTableColumn = rootTable.Columns[i];
					if (treeTableColumn.Name == name)
					{
						result = treeTableColumn.o3rSwupPJX();
						break;
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ForEachChildIndex(int parentRowIndex, Predicate<int> predicate)
		{
			// Visits the rows that directly follow the parent and stops at the first row whose
			// ParentRow is a different object, or as soon as the predicate returns false.
			if (parentRowIndex >= 0 && parentRowIndex < rows.Count && predicate != null)
			{
				TreeTableRow parentRow = rows[parentRowIndex];
				for (int i = parentRowIndex + 1; i < rows.Count; i++)
				{
					if (!object.ReferenceEquals(rows[i].ParentRow, parentRow))
					{
						break;
					}
					if (!predicate(i))
					{
						break;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetParentRowIndex(int index)
		{
			int result = -1;
			if (index >= 0 && index < rows.Count)
			{
				// The parent sits above its children in rows, so the search walks upwards;
				// top-level rows and indexes out of range give -1.
				TreeTableRow parentRow = rows[index].ParentRow;
				if (parentRow != null)
				{
					for (int num = index - 1; num >= 0; num--)
					{
						if (object.ReferenceEquals(rows[num], parentRow))
						{
							result = num;
							break;
						}
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TreeTable GetOwnerTable(TreeTableRow row)
		{
			// Top-level rows use the root table; every other row uses the Table that
			// BuildChildRows or FilterRow assigned to its parent.
			if (row.ParentRow == null)
			{
				return rootTable;
			}
			return row.ParentRow.Table;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TreeTable GetOwnerTableAt(int indexRow)
		{
			// Returns null rather than throwing for indexes outside rows.
			if (rows.Count <= indexRow || indexRow <= -1)
			{
				return null;
			}
			return GetOwnerTable(rows[indexRow]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ExpandRow(int index, bool force = false)
		{
			// Raises BeforeExpand, which can cancel; an already expanded row is handled again only
			// when force is set. Children come from BuildChildRows and are spliced in directly
			// after the row.
			if (dataSource == null)
			{
				throw new InvalidOperationException();
			}
			if (rows.Count == 0 || index > rows.Count || index < 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			TreeTableRow treeTableRow = rows[index];
			if (!treeTableRow.IsExpanded || force)
			{
				TreeCancelEventArgs e = new TreeCancelEventArgs(treeTableRow.Item, GetPathAt(index));
				OnBeforeExpand(e);
				if (!e.Cancel)
				{
					int num = 0;
					// When force re-expands an expanded row, its current child rows are removed
					// first and num records how many, so the current index moves by the net
					// change. For example, expanding row 2 with current row 10, 3 rows removed and
					// 5 inserted, moves the current row to 12.
					if (RemoveExpandedChildren(index, out int fromIndex, out int toIndex))
					{
						num = toIndex - fromIndex;
					}
					// The flag is set even when the item turns out to have no children.
					treeTableRow.IsExpanded = true;
					List<TreeTableRow> list = BuildChildRows(treeTableRow);
					if (list != null && list.Count > 0)
					{
						rows.InsertRange(index + 1, list);
						if (currentIndex > index)
						{
							SetCurrentIndex(currentIndex + (list.Count - num), RowNavigationKind.CheckPosition, reset: false);
						}
						RefreshAfterExpand(index + 1);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ExpandPath(TreePath path, bool force = false)
		{
			int num = FindPathIndex(path, forceExpand: true);
			if (num != -1)
			{
				ExpandRow(num, force);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool RemoveExpandedChildren(int index, out int fromIndex, out int toIndex)
		{
			fromIndex = (toIndex = 0);
			bool result = false;
			TreeTableRow treeTableRow = rows[index];
			if (treeTableRow.IsExpanded && treeTableRow.FilteredChildren != null && treeTableRow.FilteredChildren.Count > 0)
			{
				toIndex = index + treeTableRow.FilteredChildren.Count;
				int level = GetOwnerTable(treeTableRow).DtfSadQNbS;
				while (toIndex < rows.Count && GetOwnerTable(rows[toIndex]).DtfSadQNbS > level)
				{
					toIndex++;
				}
				fromIndex = index + 1;
				rows.RemoveRange(fromIndex, toIndex - fromIndex);
				result = true;
			}
			// The row is marked collapsed even when it had nothing to remove.
			treeTableRow.IsExpanded = false;
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CollapseRow(int index)
		{
			// Raises BeforeCollapse, which can cancel, then removes the displayed descendants and
			// moves the current row to keep it valid.
			if (dataSource == null)
			{
				throw new InvalidOperationException();
			}
			if (rows.Count == 0 || index > rows.Count || index < 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			TreeTableRow treeTableRow = rows[index];
			if (treeTableRow.IsExpanded)
			{
				TreeCancelEventArgs e = new TreeCancelEventArgs(treeTableRow.Item, GetPathAt(index));
				OnBeforeCollapse(e);
				if (!e.Cancel)
				{
					if (RemoveExpandedChildren(index, out int fromIndex, out int toIndex))
					{
						// If rows 4 to 6 are removed under row 3 (fromIndex 4, toIndex 7), a
						// current row of 5 moves to 3 and a current row of 9 moves to 6.
						if (currentIndex >= fromIndex && currentIndex < toIndex)
						{
							SetCurrentIndex(index, RowNavigationKind.CheckPosition, reset: false);
						}
						else if (currentIndex >= toIndex)
						{
							int num = toIndex - fromIndex;
							SetCurrentIndex(currentIndex - num, RowNavigationKind.CheckPosition, reset: false);
						}
						UpdateScrollSize();
						UpdateVisibleRange(base.VerticalScroll.Value);
					}
					Invalidate();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CollapsePath(TreePath path)
		{
			int num = FindPathIndex(path, forceExpand: false);
			if (num != -1)
			{
				CollapseRow(num);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Rectangle GetPathBounds(TreePath path)
		{
			// Gives Rectangle.Empty when the path does not match a displayed row, which includes
			// rows under collapsed ancestors.
			int num = FindPathIndex(path, forceExpand: false);
			if (num != -1)
			{
				return GetRowBounds(num);
			}
			return Rectangle.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Rectangle GetRowBounds(int index)
		{
			// Joins the Main regions of the first and last columns of the row's own table; the top
			// and bottom come from GetRowCoords with the vertical scroll subtracted.
			TreeTableRow treeTableRow = rows[index];
			int a = 0;
			Rectangle rectangle = GetCellBounds(ref a, index, CellRegion.Main);
			a = GetOwnerTable(treeTableRow).Columns.Count - 1;
			Rectangle rectangle2 = GetCellBounds(ref a, index, CellRegion.Main);
			return Rectangle.FromLTRB(rectangle.Left, rectangle.Top, rectangle2.Right, rectangle2.Bottom);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsPathVisible(TreePath path)
		{
			int num = FindPathIndex(path, forceExpand: false);
			return num != -1 && IsRowVisible(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsRowVisible(int index)
		{
			// Uses the half-open range from UpdateVisibleRange, so a row that is only partly on
			// screen counts as visible.
			return index >= firstVisibleRow && index < lastVisibleRow;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int FindPathIndex(TreePath path, bool forceExpand)
		{
			// Walks rows in display order and matches one path item per depth: a row matches when
			// its owner table's DtfSadQNbS equals the current path position and its Item is the
			// same object as the path item. For path [A, B], A is found first and B is then sought
			// among the rows after it.
			int result = -1;
			if (path != null && !path.IsEmpty)
			{
				int num = 0;
				object obj = path.Items[num];
				for (int i = 0; i < rows.Count; i++)
				{
					TreeTableRow treeTableRow = rows[i];
					if (GetOwnerTable(treeTableRow).DtfSadQNbS != num || !object.ReferenceEquals(treeTableRow.Item, obj))
					{
						continue;
					}
					num++;
					if (num >= path.Items.Length)
					{
						result = i;
						break;
					}
					if (!treeTableRow.IsExpanded)
					{
						if (!forceExpand)
						{
							break;
						}
						// ExpandRow inserts the children directly after row i, so the loop goes on
						// into them; without forceExpand a collapsed ancestor ends the search with
						// -1.
						ExpandRow(i, false);
					}
					obj = path.Items[num];
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TreePath GetPathAt(int index)
		{
			// Follows ParentRow up to the top level and reverses the list, so the path runs from
			// the top-level item down; an index outside rows gives an empty path.
			List<object> list = new List<object>();
			if (index >= 0 && index < rows.Count)
			{
				for (TreeTableRow treeTableRow = rows[index]; treeTableRow != null; treeTableRow = treeTableRow.ParentRow)
				{
					list.Add(treeTableRow.Item);
				}
				list.Reverse();
			}
			return new TreePath(list);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<TreeTableRow> BuildChildRows(TreeTableRow rwRow)
		{
			// Returns the flat list of rows to show under rwRow, each child followed by its own
			// expanded descendants, or null when there is nothing to show.
			List<TreeTableRow> result = null;
			if (rwRow.AllChildren != null)
			{
				// Children already built are reused: only FilteredChildren are shown, expanded
				// recursively.
				if (rwRow.FilteredChildren != null)
				{
					result = new List<TreeTableRow>(rwRow.FilteredChildren.Count);
					for (int i = 0; i < rwRow.FilteredChildren.Count; i++)
					{
						TreeTableRow treeTableRow = rwRow.FilteredChildren[i];
						result.Add(treeTableRow);
						if (treeTableRow.IsExpanded)
						{
							List<TreeTableRow> list = BuildChildRows(treeTableRow);
							if (list != null)
							{
								result.AddRange(list);
							}
						}
					}
				}
			}
			else
			{
				// First visit: child items and the child table come from the data source, the
				// table's DtfSadQNbS is set one past the parent's, and each child row takes its
				// expanded and FilterChildren flags from the data source.
				IList list2 = dataSource.jCgNVwIyeH(rwRow.Item);
				if (list2 != null && list2.Count > 0)
				{
					TreeTable treeTable = dataSource.BvdNgEfMIF(rwRow.Item);
					if (treeTable != null)
					{
						rwRow.Table = treeTable;
						treeTable.DtfSadQNbS = GetOwnerTable(rwRow).DtfSadQNbS + 1;
						result = new List<TreeTableRow>(list2.Count);
						List<TreeTableRow> list3 = new List<TreeTableRow>(list2.Count);
						for (int j = 0; j < list2.Count; j++)
						{
							object obj = list2[j];
							TreeTableRow treeTableRow2 = new TreeTableRow(obj, rwRow)
							{
								Index = j
							};
							treeTableRow2.IsExpanded = dataSource.twJNN3scWa(obj);
							treeTableRow2.FilterChildren = dataSource.TpSNfuaoRu(obj);
							result.Add(treeTableRow2);
							list3.Add(treeTableRow2);
							if (treeTableRow2.IsExpanded)
							{
								List<TreeTableRow> list4 = BuildChildRows(treeTableRow2);
								if (list4 != null)
								{
									result.AddRange(list4);
								}
							}
						}
						// Both properties share the same list here; FilterRow later assigns
						// FilteredChildren a list of its own.
						rwRow.AllChildren = (rwRow.FilteredChildren = list3);
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int InsertRowWithChildren(List<TreeTableRow> list, TreeTableRow row, int index)
		{
			// Children are built here only when FilterChildren is false, because FilterRow has
			// already put the filtered descendants of such rows into the list. The return value is
			// the number of rows inserted, the row included.
			int result = 1;
			list.Insert(index, row);
			if (row.IsExpanded && !row.FilterChildren)
			{
				List<TreeTableRow> list2 = BuildChildRows(row);
				if (list2 != null)
				{
					list.InsertRange(index + 1, list2);
					result += list2.Count;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int FilterChildRow(List<TreeTableRow> list, TreeTableRow row, bool parentIsExpanded, List<TreeTableRow> filteredRows, ref FilterAction filterAction, ref int resultFilteredRowCount)
		{
			int itemIndex;
			int itemCount;
			// Filters one child and merges the outcome into its parent's state: AddItem appends
			// the child to filteredRows and adds to the running count, while ClearAndAdd drops the
			// siblings kept so far and restarts the count from this child.
			FilterAction filterAction2 = FilterRow(list, row, parentIsExpanded, out itemIndex, out itemCount);
			if (filterAction2 == FilterAction.AddItem)
			{
				filteredRows.Add(row);
				resultFilteredRowCount += itemCount;
				// The parent's aggregate action is raised from SkipItem to AddItem, but a
				// ClearAndAdd already recorded is never lowered.
				if (filterAction == FilterAction.SkipItem)
				{
					filterAction = FilterAction.AddItem;
				}
			}
			else if (filterAction2 == FilterAction.ClearAndAdd)
			{
				filteredRows.Clear();
				filteredRows.Add(row);
				resultFilteredRowCount = itemCount;
				filterAction = filterAction2;
			}
			return itemIndex;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private FilterAction FilterRow(List<TreeTableRow> list, TreeTableRow row, bool parentIsExpanded, out int resultIndex, out int resultFilteredRowCount)
		{
			// Filters one row and its subtree into list, returns the row's filter action, and
			// reports through the out values how many rows were inserted and a candidate index for
			// selection (-1 if none).
			FilterAction result = FilterAction.SkipItem;
			resultFilteredRowCount = 0;
			resultIndex = -1;
			// Children go into list only while every ancestor and this row are expanded; otherwise
			// they are filtered but not displayed.
			bool flag = parentIsExpanded && row.IsExpanded;
			int num = 0;
			int num2 = -1;
			// Children are filtered before the row itself and are appended at the end of list; num
			// counts the rows they added.
			if (row.FilterChildren)
			{
				if (row.AllChildren != null)
				{
					List<TreeTableRow> list2 = new List<TreeTableRow>();
					for (int i = 0; i < row.AllChildren.Count; i++)
					{
						TreeTableRow row2 = row.AllChildren[i];
						int num3 = FilterChildRow(list, row2, flag, list2, ref result, ref num);
						if (num3 != -1)
						{
							num2 = num3;
						}
					}
					row.FilteredChildren = list2;
				}
				else
				{
					IList list3 = dataSource.jCgNVwIyeH(row.Item);
					TreeTable treeTable = dataSource.BvdNgEfMIF(row.Item);
					if (list3 != null && treeTable != null)
					{
						treeTable.DtfSadQNbS = GetOwnerTable(row).DtfSadQNbS + 1;
						row.Table = treeTable;
						List<TreeTableRow> list4 = new List<TreeTableRow>();
						List<TreeTableRow> list5 = new List<TreeTableRow>();
						for (int j = 0; j < list3.Count; j++)
						{
							object obj = list3[j];
							TreeTableRow treeTableRow = new TreeTableRow(obj, row)
							{
								Index = j
							};
							treeTableRow.IsExpanded = dataSource.twJNN3scWa(obj);
							treeTableRow.FilterChildren = dataSource.TpSNfuaoRu(obj);
							int num4 = FilterChildRow(list, treeTableRow, flag, list5, ref result, ref num);
							if (num4 != -1)
							{
								num2 = num4;
							}
							list4.Add(treeTableRow);
						}
						row.AllChildren = list4;
						row.FilteredChildren = list5;
					}
				}
			}
			if (rowFilter != null)
			{
				FilterAction filterAction = rowFilter.GetFilterAction(row.Item, out bool parentIsExpanded2);
				// The row goes in before the descendants it just appended. For example, if list
				// held 10 rows and the children added 3, list.Count is 13, num is 3, and the row
				// is inserted at 10.
				int num5 = list.Count - num;
				if (filterAction == FilterAction.AddItem)
				{
					if (parentIsExpanded)
					{
						resultFilteredRowCount = InsertRowWithChildren(list, row, num5) + num;
					}
					if (parentIsExpanded2)
					{
						resultIndex = num5;
					}
					else if (num2 != -1)
					{
						resultIndex = ((!flag) ? num5 : (num2 + 1));
					}
					if (result == FilterAction.SkipItem)
					{
						result = FilterAction.AddItem;
					}
				}
				else if (filterAction == FilterAction.ClearAndAdd)
				{
					// ClearAndAdd discards everything kept so far, including this row's filtered
					// children, and restarts the list with this row at index 0.
					list.Clear();
					if (row.FilterChildren && row.FilteredChildren != null)
					{
						row.FilteredChildren.Clear();
					}
					if (parentIsExpanded)
					{
						resultFilteredRowCount = InsertRowWithChildren(list, row, 0);
					}
					if (parentIsExpanded2)
					{
						resultIndex = 0;
					}
					else if (num2 != -1)
					{
						resultIndex = ((!flag) ? num5 : (num2 + 1));
					}
					result = FilterAction.ClearAndAdd;
				}
				else if (result != FilterAction.SkipItem)
				{
					// The row failed the filter but a descendant was kept, so it is still shown as
					// an ancestor and counted in hiddenRowCount.
					if (parentIsExpanded)
					{
						hiddenRowCount++;
						resultFilteredRowCount = InsertRowWithChildren(list, row, num5) + num;
					}
					if (num2 != -1)
					{
						resultIndex = ((!flag) ? num5 : (num2 + 1));
					}
				}
			}
			else
			{
				// Without a filter, each row reached is kept and the action is always AddItem.
				int rowIndex = list.Count - num;
				if (parentIsExpanded)
				{
					resultFilteredRowCount = InsertRowWithChildren(list, row, rowIndex) + num;
				}
				result = FilterAction.AddItem;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectItems(IList resultRows, IList<TreeTableRow> rowList, Predicate<TreeTableRow> predicate)
		{
			// Walks AllChildren rather than displayed rows, so filtered-out rows and children of
			// collapsed rows are included once they have been built.
			for (int i = 0; i < rowList.Count; i++)
			{
				TreeTableRow treeTableRow = rowList[i];
				if (predicate(treeTableRow))
				{
					resultRows.Add(treeTableRow.Item);
				}
				if (treeTableRow.AllChildren != null)
				{
					CollectItems(resultRows, treeTableRow.AllChildren, predicate);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList FindItems(Predicate<TreeTableRow> predicate)
		{
			// With no predicate, the top-level items are returned.
			if (predicate == null)
			{
				predicate = row => row.ParentRow == null;
			}
			// Starts from allRows, so the result ignores both filtering and collapse state; rows
			// that were never built are not included.
			ArrayList arrayList = new ArrayList(dataItems.Count);
			for (int i = 0; i < allRows.Count; i++)
			{
				TreeTableRow treeTableRow = allRows[i];
				if (treeTableRow.ParentRow == null)
				{
					if (predicate(treeTableRow))
					{
						arrayList.Add(treeTableRow.Item);
					}
					if (treeTableRow.AllChildren != null)
					{
						CollectItems(arrayList, treeTableRow.AllChildren, predicate);
					}
				}
			}
			return arrayList;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList FindItemsByProperty(string propertyName, object propertyValue)
		{
			// Compares with object.Equals, so boxed values of equal content match.
			return FindItems(row =>
			{
				object value;
				return row.ax1WKExs4m(propertyName, out value) && object.Equals(value, propertyValue);
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFilterText(string filterText)
		{
			// Filters again with new text and replaces rows with the result, then applies the
			// selection that the Filtering event leaves behind.
			string text = appliedFilterText;
			appliedFilterText = filterText;
			// During an update the text is only stored, and EndUpdate rebuilds with it.
			if (IsUpdating() && rowFilter != null && text != appliedFilterText)
			{
				itemsChangedDuringUpdate = true;
			}
			// Nothing happens when the text has not changed (null and empty count as the same),
			// when no filter is set, or during an update.
			if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(appliedFilterText) || text == appliedFilterText || rowFilter == null || IsUpdating())
			{
				return;
			}
			hiddenRowCount = 0;
			rowFilter.BeforeFiltration(appliedFilterText);
			int num = -1;
			// When CanFilterPrevious allows it, the current result is narrowed instead of
			// filtering all rows again from allRows.
			List<TreeTableRow> list = rowFilter.CanFilterPrevious(text, appliedFilterText) ? rows : allRows;
			List<TreeTableRow> list2 = new List<TreeTableRow>(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				TreeTableRow treeTableRow = list[i];
				// Only top-level rows start a pass; FilterRow recurses into their children.
				if (treeTableRow.ParentRow == null)
				{
					FilterRow(list2, treeTableRow, parentIsExpanded: true, out int resultIndex, out int _);
					if (resultIndex != -1)
					{
						num = resultIndex;
					}
				}
			}
			bool activateSelection = rowFilter.AfterFiltration();
			FilterEventArgs filterEventArgs = new FilterEventArgs(text, appliedFilterText, list2)
			{
				ActivateSelection = activateSelection,
				SelectedIndex = num
			};
			// Handlers may change ActivateSelection and SelectedIndex, and their values are what
			// gets applied below.
			OnFiltering(filterEventArgs);
			rows = list2;
			SetSelectionVisible(filterEventArgs.ActivateSelection);
			UpdateScrollSize();
			SelectRow(filterEventArgs.SelectedIndex, RowNavigationKind.CheckPosition, reset: false);
			RefreshLayout(reset: true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPaint(PaintEventArgs args)
		{
			// The background is cleared first, and the rows are painted over it.
			Graphics graphics = args.Graphics;
			using (Brush brush = new SolidBrush(BackColor))
			{
				graphics.FillRectangle(brush, ClientRectangle);
			}
			PaintRows(graphics);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawCellBorder(Graphics gr, int indexRow, ColumnBorder border, Rectangle rect)
		{
			// Top and bottom lines use different flags at the edges: the first visible row draws
			// its top line only with Top and other rows only with Line; the last visible row draws
			// its bottom line only with Bottom.
			using (Pen pen = new Pen(gridLineColor, 1f))
			{
				int left = rect.Left;
				int top = rect.Top;
				int right = rect.Right;
				int bottom = rect.Bottom;
				ColumnBorder columnBorder = (indexRow == firstVisibleRow) ? ColumnBorder.Top : ColumnBorder.Line;
				if ((border & columnBorder) != 0)
				{
					gr.DrawLine(pen, left, top, right, top);
				}
				if ((border & ColumnBorder.Left) != 0)
				{
					gr.DrawLine(pen, left, top, left, bottom);
				}
				if ((border & ColumnBorder.Right) != 0)
				{
					gr.DrawLine(pen, right, top, right, bottom);
				}
				columnBorder = ((indexRow == lastVisibleRow - 1) ? ColumnBorder.Bottom : ColumnBorder.Line);
				if ((border & columnBorder) != 0)
				{
					gr.DrawLine(pen, left, bottom, right, bottom);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawSelection(Graphics gr, Rectangle rect)
		{
			// PaintRowSelection can pass Rectangle.Empty when the last column is not selectable
			// and nothing was collected.
			if (rect.Width <= 0)
			{
				return;
			}
			// The fill depends on SelectionVisible, but the border is drawn in both cases.
			if (GetSelectionVisible())
			{
				if (selectionKind == SelectionKind.Default)
				{
					using (Brush brush = new LinearGradientBrush(rect, selectionStartColor, selectionEndColor, LinearGradientMode.Vertical))
					{
						gr.FillRectangle(brush, rect);
					}
				}
				else
				{
					using (Brush brush2 = new SolidBrush(solidSelectionColor))
					{
						gr.FillRectangle(brush2, rect);
					}
				}
			}
			using (Pen pen = new Pen(selectionBorderColor))
			{
				gr.DrawRectangle(pen, rect);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PaintRowSelection(Graphics gr, int indexRow)
		{
			// Joins runs of adjacent selectable columns into one rectangle each. With columns 0
			// and 1 selectable, 2 not and 3 selectable, one rectangle covers 0 to 1 and is drawn
			// at column 2, and a second covers 3 and is drawn at the last column.
			TreeTableRow row = rows[indexRow];
			TreeTable treeTable = GetOwnerTable(row);
			Rectangle rectangle = Rectangle.Empty;
			for (int i = 0; i < treeTable.Columns.Count; i++)
			{
				TreeTableColumn treeTableColumn = treeTable.Columns[i];
				if (treeTableColumn.IsSelectable)
				{
					// Passing the loop variable by ref moves i past the columns this cell spans.
					Rectangle rectangle2 = GetCellBounds(ref i, indexRow, CellRegion.Main);
					rectangle = ((rectangle == Rectangle.Empty) ? rectangle2 : Rectangle.FromLTRB(rectangle.Left, rectangle.Top, rectangle2.Right, rectangle2.Bottom));
				}
				if ((!treeTableColumn.IsSelectable && rectangle != Rectangle.Empty) || i == treeTable.Columns.Count - 1)
				{
					DrawSelection(gr, rectangle);
					rectangle = Rectangle.Empty;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PaintRows(Graphics gr)
		{
			// Paints each visible row of rows: the selection for the current row, then each cell's
			// renderer output and border, and then the resize-hover line.
			CellPaintContext context = new CellPaintContext(this)
			{
				wllb8CBtd8 = gr,
				wpIbp7wUQ7 = false,
				Sxab77BN7y = false
			};
			TreeTable resizeTable = (resizeHoverInfo != null) ? GetOwnerTable(resizeHoverInfo.UTcWAf1ukX()) : null;
			for (int i = firstVisibleRow; i < lastVisibleRow && i < rows.Count; i++)
			{
				TreeTableRow row = rows[i];
				TreeTable table = GetOwnerTable(row);
				context.wk1bXLSbnr = row;
				context.t0PbEBJrP7 = i;
				// The selection is painted before the cells so the renderers draw over it.
				if (context.Sxab77BN7y = (i == currentIndex))
				{
					PaintRowSelection(gr, i);
				}
				int cell = 0;
				// The step col = cell + 1 resumes after the last column that the previous cell
				// spanned.
				for (int col = 0; col < table.Columns.Count; col = cell + 1)
				{
					cell = col;
					TreeTableColumn column = table.Columns[col];
					context.tlqbnbVfSN = column;
					context.TFsb4Nq8DE = GetCellBounds(ref cell, i, CellRegion.Content);
					context.wpIbp7wUQ7 = hotCell != null && hotCell.dF4WwrLb2G() == i && hotCell.rfVW94rwj5() == col;
					GridCellRenderer renderer = dataSource.PxnNFTDc9h(row.Item, column);
					if (renderer != null)
					{
						renderer.Paint(context);
					}
					// The first GetCellBounds advanced cell to the last spanned column, so it is
					// reset before the border rectangle is measured.
					cell = col;
					Rectangle rectangle = GetCellBounds(ref cell, i, CellRegion.Border);
					DrawCellBorder(gr, i, column.Border, rectangle);
					if (resizeTable != null && object.ReferenceEquals(resizeTable, table) && resizeHoverInfo.rfVW94rwj5() == col)
					{
						using (Pen blackPen = new Pen(Color.Black))
						{
							gr.DrawLine(blackPen, rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Bottom);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Layout is skipped until the control has a handle and is visible.
			if (IsHandleCreated && base.Visible)
			{
				RefreshLayout(reset: true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnVisibleChanged(EventArgs args)
		{
			base.OnVisibleChanged(args);
			if (base.Visible && firstShow)
			{
				firstShow = false;
				RefreshLayout(reset: true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnScroll(object sender, XtraScrollEventArgs e)
		{
			base.OnScroll(sender, e);
			// Vertical scrolling uses the event's new value rather than reading
			// VerticalScroll.Value again.
			if (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
			{
				RefreshLayoutAt(reset: false, e.NewValue);
			}
			else
			{
				RefreshLayout(reset: false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseWheelCore(MouseEventArgs e)
		{
			// Repaints around the base wheel scroll and then refreshes the visible range for the
			// new position.
			Invalidate();
			base.OnMouseWheelCore(e);
			RefreshLayout(reset: false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				allRows.Clear();
				rows.Clear();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildRows(bool force)
		{
			// Without force, existing rows are kept, so only an empty list is built.
			if (allRows.Count > 0 && !force)
			{
				return;
			}
			hiddenRowCount = 0;
			allRows.Clear();
			rows.Clear();
			if (!HasDataItems() || rootTable == null)
			{
				return;
			}
			// Capacity covers only the top-level items; descendants make the lists grow further.
			allRows.Capacity = dataItems.Count;
			rows.Capacity = dataItems.Count;
			itemsChangedDuringUpdate = false;
			if (rowFilter != null)
			{
				rowFilter.BeforeFiltration(appliedFilterText);
				// The filtered build starts with no selection (-1), while the unfiltered build
				// below defaults to row 0.
				int num = -1;
				for (int i = 0; i < dataItems.Count; i++)
				{
					object obj = dataItems[i];
					TreeTableRow treeTableRow = new TreeTableRow(obj)
					{
						Index = i
					};
					allRows.Add(treeTableRow);
					treeTableRow.IsExpanded = dataSource.twJNN3scWa(obj);
					treeTableRow.FilterChildren = dataSource.TpSNfuaoRu(obj);
					FilterRow(rows, treeTableRow, parentIsExpanded: true, out int resultIndex, out int _);
					if (resultIndex != -1)
					{
						num = resultIndex;
					}
				}
				bool activateSelection = rowFilter.AfterFiltration();
				FilterEventArgs filterEventArgs = new FilterEventArgs(appliedFilterText, appliedFilterText, rows)
				{
					ActivateSelection = activateSelection,
					SelectedIndex = num
				};
				OnFiltering(filterEventArgs);
				SetSelectionVisible(filterEventArgs.ActivateSelection);
				UpdateScrollSize();
				SelectRow(filterEventArgs.SelectedIndex, RowNavigationKind.CheckPosition, reset: false);
				return;
			}
			int selectedIndex = 0;
			for (int j = 0; j < dataItems.Count; j++)
			{
				object obj2 = dataItems[j];
				TreeTableRow treeTableRow2 = new TreeTableRow(obj2)
				{
					Index = j
				};
				allRows.Add(treeTableRow2);
				treeTableRow2.IsExpanded = dataSource.twJNN3scWa(obj2);
				treeTableRow2.FilterChildren = dataSource.TpSNfuaoRu(obj2);
				FilterRow(rows, treeTableRow2, parentIsExpanded: true, out int resultIndex2, out int _);
				if (resultIndex2 != -1)
				{
					selectedIndex = resultIndex2;
				}
			}
			UpdateScrollSize();
			SelectRow(selectedIndex, RowNavigationKind.CheckPosition, reset: false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point GetScrollPositionFor(int index)
		{
			// Keeps the horizontal position and changes the vertical position only as much as is
			// needed. With a viewport 100 high at 50, a row from 147 to 168 moves it to 50 + (168
			// - 150) + 1 = 69; a row above 50 is aligned to the top.
			int value = base.HorizontalScroll.Value;
			int num = base.VerticalScroll.Value;
			GetRowCoords(index, CellRegion.Outer, preScroll: false, out int topCoord, out int bottomCoord);
			Rectangle rectangle = new Rectangle(value, num, viewRect.Width, viewRect.Height);
			if (topCoord < rectangle.Top)
			{
				num = topCoord;
			}
			else if (bottomCoord > rectangle.Bottom)
			{
				num = rectangle.Top + (bottomCoord - rectangle.Bottom) + 1;
			}
			return new Point(value, num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ScrollIntoView(int index, bool reset)
		{
			Point autoScrollPosition = GetScrollPositionFor(index);
			base.AutoScrollPosition = autoScrollPosition;
			if (reset)
			{
				RefreshLayout(reset: false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetRowStride()
		{
			// Row lines add one pixel per row to the stride.
			if (!hasRowLines)
			{
				return rowHeight;
			}
			return rowHeight + 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetRowCoords(int index, CellRegion part, bool preScroll, out int topCoord, out int bottomCoord)
		{
			// With rowHeight 20 and row lines, the stride is 21 and row 3 spans 63 to 85 (Outer).
			// Border trims the bottom to 84, Main gives 64 to 84 and Content 65 to 83; preScroll
			// shifts all of them by the vertical scroll.
			int num = hasRowLines ? 1 : 0;
			int num2 = rowHeight + num;
			topCoord = index * num2;
			if (preScroll)
			{
				topCoord -= base.VerticalScroll.Value;
			}
			bottomCoord = topCoord + rowHeight + num * 2;
			if (part == CellRegion.Border)
			{
				topCoord += num / 2;
				bottomCoord -= (num + 1) / 2;
			}
			else if (part == CellRegion.Main)
			{
				topCoord += num;
				bottomCoord -= num;
			}
			else if (part == CellRegion.Content)
			{
				topCoord += num + 1;
				bottomCoord -= num + 1;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TreeTableColumn GetLastSpannedColumn(ref int cell, int indexRow)
		{
			// Moves cell forward to the last column covered by this row's span. For example, a
			// span of 3 starting at column 1 moves cell to 3 and returns that column.
			TreeTableRow treeTableRow = rows[indexRow];
			ReadOnlyCollection<TreeTableColumn> columns = GetOwnerTable(treeTableRow).Columns;
			TreeTableColumn result = columns[cell];
			int num = dataSource.pTvNXOGyFB(treeTableRow.Item, result);
			if (num > 1)
			{
				cell += num - 1;
				result = columns[cell];
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Rectangle GetCellBounds(ref int cell, int indexRow, CellRegion part)
		{
			// Combines the first and last spanned columns horizontally; cell comes back advanced
			// past the span, so callers can skip the spanned columns.
			GetRowCoords(indexRow, part, preScroll: true, out int topCoord, out int bottomCoord);
			TreeTableRow row = rows[indexRow];
			ReadOnlyCollection<TreeTableColumn> columns = GetOwnerTable(row).Columns;
			TreeTableColumn treeTableColumn = columns[cell];
			TreeTableColumn treeTableColumn2 = GetLastSpannedColumn(ref cell, indexRow);
			int num = treeTableColumn.o3rSwupPJX();
			int num2 = treeTableColumn2.o3rSwupPJX() + treeTableColumn2.QJhSvyqxfp();
			// Outer widens by one pixel for each side border, Main trims one pixel on the right
			// and bottom, Border widens left for a left border, and Content applies the column
			// paddings.
			if (part == CellRegion.Outer)
			{
				if ((treeTableColumn.Border & ColumnBorder.Left) != 0)
				{
					num--;
				}
				if ((treeTableColumn2.Border & ColumnBorder.Right) != 0)
				{
					num2++;
				}
			}
			else if (part == CellRegion.Main)
			{
				num2--;
				bottomCoord--;
			}
			else if (part == CellRegion.Border)
			{
				if ((treeTableColumn.Border & ColumnBorder.Left) != 0)
				{
					num--;
				}
			}
			else if (part == CellRegion.Content)
			{
				num += treeTableColumn.LeftPadding;
				num2 -= treeTableColumn2.RightPadding;
			}
			return Rectangle.FromLTRB(num, topCoord, num2, bottomCoord);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCellDoubleClick(CellHitInfo e)
		{
			if (CellDoubleClick != null)
			{
				CellEventArgs e2 = new CellEventArgs(e.MFIW1Q4aXa(), e.UTcWAf1ukX(), e.Column, e.dF4WwrLb2G(), e.rfVW94rwj5());
				CellDoubleClick(this, e2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRowActivated()
		{
			if (RowActivated != null)
			{
				RowActivated(this, EventArgs.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCurrentRowChanged()
		{
			if (CurrentRowChanged != null)
			{
				CurrentRowChanged(this, EventArgs.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSelectionVisibleChanged()
		{
			if (SelectionVisibleChanged != null)
			{
				SelectionVisibleChanged(this, EventArgs.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnColumnResized()
		{
			if (ColumnResized != null)
			{
				ColumnResized(this, EventArgs.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFiltering(FilterEventArgs e)
		{
			if (Filtering != null)
			{
				Filtering(this, e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnItemPropertyChanged(object item, int itemIndex, string propertyName, object oldValue, object value)
		{
			if (ItemPropertyChanged != null)
			{
				ItemPropertyChanged(this, new ItemPropertyArgs(item, itemIndex, propertyName, oldValue, value));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBeforeExpand(TreeCancelEventArgs e)
		{
			if (BeforeExpand != null)
			{
				BeforeExpand(this, e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBeforeCollapse(TreeCancelEventArgs e)
		{
			if (BeforeCollapse != null)
			{
				BeforeCollapse(this, e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyViewSettings()
		{
			// Reads all settings from the data source; hasRowLines depends only on the root
			// table's columns.
			if (dataSource != null)
			{
				rootTable = dataSource.R1mNDMpl6P();
				rowHeight = dataSource.QBhN1ngR85() + 2;
				indentWidth = dataSource.qgnNa9G6vJ();
				ColumnBorder columnBorder = ColumnBorder.Top | ColumnBorder.Bottom | ColumnBorder.Line;
				hasRowLines = false;
				for (int i = 0; i < rootTable.Columns.Count; i++)
				{
					if ((rootTable.Columns[i].Border & columnBorder) != 0)
					{
						hasRowLines = true;
						break;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVisibleRange(int scrollPosY)
		{
			// Works out the half-open row range that intersects the viewport. With stride 21,
			// scroll 50 and height 100: first is 2 and the count is 4, plus 1 from the leftover 8
			// + 16 = 24 pixels, plus 1 for the 3-pixel remainder, so rows 2 to 7 are covered and
			// lastVisibleRow is 8.
			int height = base.ClientRectangle.Height;
			// With no row height or no client height the previous range is kept.
			if (rowHeight == 0 || height == 0)
			{
				return;
			}
			int num = GetRowStride();
			firstVisibleRow = scrollPosY / num;
			visibleRowCount = height / num;
			int num2 = scrollPosY % num + height % num;
			visibleRowCount += num2 / num;
			if (num2 % num > 0)
			{
				visibleRowCount++;
			}
			lastVisibleRow = firstVisibleRow + visibleRowCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetContentHeight()
		{
			// The bottom of the last row's Outer region is the height the scrollbar needs to
			// cover.
			int toCoord = 0;
			if (rows != null)
			{
				GetRowCoords(rows.Count - 1, CellRegion.Outer, preScroll: false, out int _, out toCoord);
			}
			return toCoord;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateScrollSize()
		{
			// The flag stays set for the assignment to AutoScrollMinSize and is cleared even if it
			// throws; viewRect is captured again at the same time.
			try
			{
				updatingScrollSize = true;
				int num = GetContentHeight();
				base.AutoScrollMinSize = new Size(0, num);
				viewRect = base.ClientRectangle;
			}
			finally
			{
				updatingScrollSize = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int MeasureCell(Graphics gr, CellContext args)
		{
			// Fixed pixel columns return their width plus padding without asking the renderer;
			// otherwise padding is added only when the renderer reports a positive width, and zero
			// or negative widths are returned unchanged.
			TreeTableColumn column = args.tlqbnbVfSN;
			if (column.SizeType == ColumnSizeType.Absolute && column.Width.WidthType == WidthValueType.Pixel)
			{
				return column.Width.Value + column.LeftPadding + column.RightPadding;
			}
			GridCellRenderer renderer = dataSource.PxnNFTDc9h(args.wk1bXLSbnr.Item, args.tlqbnbVfSN);
			int num = (renderer != null) ? renderer.GetWidth(gr, args) : 0;
			if (num <= 0)
			{
				return num;
			}
			return num + column.LeftPadding + column.RightPadding;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnLeft(TreeTable table, int idx)
		{
			// The first column starts at the table's rimSImeXs5 offset; each later column starts
			// where the previous one ends, with one pixel added when a border lies between them.
			// At level 1 with indentWidth 20, column 0 starts at 20, or at 21 with a left border.
			int result;
			if (idx == 0)
			{
				result = table.rimSImeXs5;
				if ((table.Columns[idx].Border & ColumnBorder.Left) != 0)
				{
					result++;
				}
			}
			else
			{
				TreeTableColumn treeTableColumn = table.Columns[idx - 1];
				result = treeTableColumn.o3rSwupPJX() + treeTableColumn.QJhSvyqxfp();
				if ((treeTableColumn.Border & ColumnBorder.Right) != 0 || (table.Columns[idx].Border & ColumnBorder.Left) != 0)
				{
					result++;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetTableWidth(int rowIndex)
		{
			// When the row's right edge is -1 or less, the width available from its left edge to
			// the client edge is used instead.
			Rectangle rectangle = GetRowBounds(rowIndex);
			if (rectangle.Right <= -1)
			{
				return base.ClientSize.Width - rectangle.Left;
			}
			return rectangle.Width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int ClampColumnWidth(int columnWidth, CellContext args)
		{
			// The limits are resolved against the table width; a negative width or one below the
			// minimum becomes the minimum, and the maximum applies only when it is positive.
			int widthTable = args.PmmbC7rUBu().GetTableWidth(args.t0PbEBJrP7);
			int minWidth = args.tlqbnbVfSN.MinWidth.GetValueInPixel(widthTable);
			int maxWidth = args.tlqbnbVfSN.MaxWidth.GetValueInPixel(widthTable);
			if (columnWidth < 0 || columnWidth < minWidth)
			{
				columnWidth = minWidth;
			}
			if (maxWidth > 0 && columnWidth > maxWidth)
			{
				columnWidth = maxWidth;
			}
			return columnWidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LayoutTable(ref int indexRow, Graphics gr, bool autoSize, List<TreeTable> tablesToStretch)
		{
			// Measures the columns of the table that owns the row at indexRow, then recurses into
			// deeper tables found among the following rows.
			TreeTableRow treeTableRow = rows[indexRow];
			TreeTable treeTable = GetOwnerTable(treeTableRow);
			int level = treeTable.DtfSadQNbS;
			// A table already marked by kgmShNGkIO is not measured again; it is only queued for
			// stretching when autoSize is set and it has stretch columns.
			if (treeTable.kgmShNGkIO)
			{
				if (tablesToStretch != null && treeTable.StrechColumns.Count > 0 && autoSize)
				{
					tablesToStretch.Add(treeTable);
				}
			}
			else
			{
				CellContext args = new CellContext(this);
				// Limits how many rows are sampled: 75 for level 0 and 20 for deeper tables.
				int num = (level == 0) ? 75 : 20;
				int num2 = 0;
				treeTable.rimSImeXs5 = level * indentWidth;
				for (int i = indexRow; i < rows.Count && num2 < num; i++)
				{
					TreeTableRow treeTableRow2 = rows[i];
					TreeTable parentRowTable = GetOwnerTable(treeTableRow2);
					bool isChildrenTable = num2 > 0;
					args.wk1bXLSbnr = treeTableRow2;
					args.t0PbEBJrP7 = i;
					if (object.ReferenceEquals(parentRowTable, treeTable))
					{
						int val = 0;
						for (int j = 0; j < treeTable.Columns.Count; j++)
						{
							TreeTableColumn treeTableColumn = treeTable.Columns[j];
							args.tlqbnbVfSN = treeTableColumn;
							int num3 = dataSource.pTvNXOGyFB(treeTableRow2.Item, treeTableColumn);
							// The first sampled row is measured through MeasureCell and the
							// percent width; on later rows, spanned cells keep the current
							// MkpSQA6BbS and others take the larger of it and the measured width.
							int a = (num3 > 1) ? (isChildrenTable ? treeTableColumn.MkpSQA6BbS() : 0) : MeasureCell(gr, args);
							if (!isChildrenTable && treeTableColumn.SizeType == ColumnSizeType.Sparse)
							{
								tablesToStretch.Add(treeTable);
							}
							a = (isChildrenTable ? Math.Max(treeTableColumn.MkpSQA6BbS(), a) : Math.Max(a, GetPercentWidth(args)));
							int num4 = ClampColumnWidth(a, args);
							treeTableColumn.HkTSGeR0T4(num4);
							treeTableColumn.eo7SrRJqiV(num4);
							treeTableColumn.R2ZSmHuLxx(GetColumnLeft(treeTable, j));
							val += treeTableColumn.MkpSQA6BbS();
						}
						treeTable.Vd1S1iYEPh = (treeTable.FqPSYJTGmL = Math.Max(val, treeTable.Vd1S1iYEPh));
					}
					else
					{
						// A row from another table that is not deeper belongs to a sibling or an
						// ancestor, so this table's block has ended.
						if (parentRowTable.DtfSadQNbS <= level)
						{
							break;
						}
						LayoutTable(ref i, gr, autoSize, tablesToStretch);
					}
					num2++;
					// The caller receives the last row examined, so its own loop continues after
					// this block.
					indexRow = i;
				}
				treeTable.kgmShNGkIO = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetPercentWidth(CellContext args)
		{
			// Only Auto, resizable, percent columns with a positive value get a minimum from the
			// table width; all others give 0.
			TreeTableColumn column = args.tlqbnbVfSN;
			if (column.SizeType != ColumnSizeType.Auto || !column.IsResizable || column.Width.WidthType != WidthValueType.Percent || column.Width.Value <= 0)
			{
				return 0;
			}
			int tableWidth = args.PmmbC7rUBu().GetTableWidth(args.t0PbEBJrP7);
			return column.Width.GetValueInPixel(tableWidth);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LayoutVisibleTables(bool autoSize, List<TreeTable> tablesToStretch)
		{
			if (rows.Count != 0)
			{
				// Each distinct owner table among the visible rows is laid out once; LayoutTable
				// moves i past the rows it handled.
				using (Graphics gr = CreateGraphics())
				{
					List<TreeTable> list = new List<TreeTable>();
					for (int i = firstVisibleRow; i < lastVisibleRow && i < rows.Count; i++)
					{
						TreeTable treeTable = GetOwnerTableAt(i);
						if (list.LastIndexOf(treeTable) < 0)
						{
							LayoutTable(ref i, gr, autoSize, tablesToStretch);
							list.Add(treeTable);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LayoutTableAt(int indexRow)
		{
			if (indexRow >= rows.Count || indexRow < 0)
			{
				return;
			}
			using (Graphics gr = CreateGraphics())
			{
				List<TreeTable> tablesToStrech = new List<TreeTable>();
				LayoutTable(ref indexRow, gr, autoSize: false, tablesToStrech);
				StretchTables(tablesToStrech);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StretchTables(List<TreeTable> tablesToStrech)
		{
			// Shares the spare viewport width equally among Sparse columns. With a width of 800,
			// rimSImeXs5 20 and Vd1S1iYEPh 500, 280 pixels are spare, and 3 stretch columns get 93
			// each.
			if (tablesToStrech == null)
			{
				return;
			}
			for (int i = 0; i < tablesToStrech.Count; i++)
			{
				TreeTable treeTable = tablesToStrech[i];
				// Each pass starts again from the unstretched total, so stretching twice does not
				// add up.
				treeTable.FqPSYJTGmL = treeTable.Vd1S1iYEPh;
				int num = viewRect.Width - (treeTable.rimSImeXs5 + treeTable.FqPSYJTGmL);
				if (num <= 0)
				{
					continue;
				}
				int num2 = num / treeTable.StrechColumns.Count;
				int num3 = 0;
				for (int j = 0; j < treeTable.Columns.Count; j++)
				{
					TreeTableColumn treeTableColumn = treeTable.Columns[j];
					// The left edge is taken before this column widens, from the previous column,
					// which has already widened.
					treeTableColumn.R2ZSmHuLxx(GetColumnLeft(treeTable, j));
					if (treeTableColumn.SizeType == ColumnSizeType.Sparse)
					{
						treeTableColumn.HkTSGeR0T4(treeTableColumn.MkpSQA6BbS() + num2);
						treeTable.FqPSYJTGmL += num2;
						num3++;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshLayout(bool reset)
		{
			// Recomputes layout for the current vertical scroll position.
			RefreshLayoutAt(reset, base.VerticalScroll.Value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshLayoutAt(bool reset, int value)
		{
			// Does nothing during an update or while the scroll size is being set; otherwise the
			// steps run in order, since the visible range needs the scroll size and layout needs
			// the visible range.
			if (!IsUpdating() && !updatingScrollSize)
			{
				UpdateScrollSize();
				UpdateVisibleRange(value);
				List<TreeTable> tablesToStretch = new List<TreeTable>();
				LayoutVisibleTables(reset, tablesToStretch);
				StretchTables(tablesToStretch);
				Invalidate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshAfterExpand(int index)
		{
			// Only the table that owns the first inserted row is measured again.
			UpdateScrollSize();
			UpdateVisibleRange(base.VerticalScroll.Value);
			LayoutTableAt(index);
			Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool SetCurrentIndex(int index, RowNavigationKind kind, bool reset, bool isNavigationKey = false)
		{
			// CheckPosition only moves the current row; ActivateSelection moves it when the
			// selection is already visible and otherwise only makes the selection visible;
			// Navigate does both. The return value tells SelectRow whether the current row moved.
			bool result = false;
			bool flag = false;
			switch (kind)
			{
			case RowNavigationKind.CheckPosition:
				result = true;
				break;
			case RowNavigationKind.ActivateSelection:
				if (GetSelectionVisible())
				{
					result = true;
				}
				else
				{
					flag = true;
				}
				break;
			case RowNavigationKind.Navigate:
				result = true;
				flag = true;
				break;
			}
			if (result)
			{
				// Navigation keys wrap at the ends while all other moves clamp.
				index = (isNavigationKey ? WrapIndex(index) : ClampIndex(index));
				currentIndex = index;
				OnCurrentRowChanged();
			}
			if (flag)
			{
				SetSelectionVisible(value: true);
			}
			if (reset && (result || flag))
			{
				Invalidate();
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int WrapIndex(int index)
		{
			// With 3 rows, -1 wraps to 2 and 3 wraps to 0.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int ClampIndex(int index)
		{
			// With 3 rows, -4 becomes 0 and 5 becomes 2; with no rows every index becomes -1.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SelectRow(int index, RowNavigationKind kind, bool reset, bool isNavigationKey = false)
		{
			// The view scrolls only when the current row was actually moved.
			if (SetCurrentIndex(index, kind, reset, isNavigationKey))
			{
				ScrollIntoView(currentIndex, reset);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NavigateHorizontal(bool right)
		{
			// Right moves to the first child when the row is expanded and that child follows
			// directly; Left moves to the parent row.
			bool result = false;
			if (currentIndex >= 0 && currentIndex < rows.Count)
			{
				TreeTableRow treeTableRow = rows[currentIndex];
				if (GetSelectionVisible())
				{
					int num;
					if (right)
					{
						num = currentIndex + 1;
						if (treeTableRow.IsExpanded && num < rows.Count && object.ReferenceEquals(rows[num].ParentRow, treeTableRow))
						{
							SelectRow(num, RowNavigationKind.ActivateSelection, reset: true);
						}
					}
					else if (treeTableRow.ParentRow != null)
					{
						// The parent comes before all its earlier siblings and their expanded
						// rows, so the search goes upwards from the row above.
						for (num = currentIndex - 1; num >= 0; num--)
						{
							if (object.ReferenceEquals(rows[num], treeTableRow.ParentRow))
							{
								break;
							}
						}
						SelectRow(num, RowNavigationKind.ActivateSelection, reset: true);
					}
					// The key counts as handled for any child row, and for a top-level row only
					// when one of its cells has an ExpandableCell renderer.
					result = treeTableRow.ParentRow != null;
					if (!result)
					{
						TreeTable treeTable = GetOwnerTableAt(currentIndex);
						for (num = 0; num < treeTable.Columns.Count; num++)
						{
							TreeTableColumn treeTableColumn = treeTable.Columns[num];
							if (result = (dataSource.PxnNFTDc9h(treeTableRow.Item, treeTableColumn) is ExpandableCell))
							{
								break;
							}
						}
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ProcessNavigationKey(Keys keyData)
		{
			// The renderers of the current row's cells get the key first, and every one of them is
			// asked; the built-in navigation runs only if none handled it.
			bool result = false;
			if (GetSelectionVisible() && currentIndex >= 0 && currentIndex < rows.Count)
			{
				TreeTableRow treeTableRow = rows[currentIndex];
				TreeTable treeTable = GetOwnerTable(treeTableRow);
				CellContext args = new CellContext(this)
				{
					wk1bXLSbnr = treeTableRow,
					t0PbEBJrP7 = currentIndex
				};
				for (int i = 0; i < treeTable.Columns.Count; i++)
				{
					TreeTableColumn column = treeTable.Columns[i];
					GridCellRenderer renderer = dataSource.PxnNFTDc9h(treeTableRow.Item, column);
					if (renderer != null)
					{
						args.tlqbnbVfSN = column;
						result |= renderer.HandleKey(keyData, args);
					}
				}
			}
			if (!result)
			{
				// Held keys count as repeats, and a repeat never wraps around the ends.
				bool isRepeat = IsKeyRepeat(keyData);
				if (result = (keyData == Keys.Up))
				{
					SelectRow(currentIndex - 1, RowNavigationKind.ActivateSelection, reset: true, !isRepeat && GetAnimateScroll());
				}
				else if (result = (keyData == Keys.Down))
				{
					SelectRow(currentIndex + 1, RowNavigationKind.ActivateSelection, reset: true, !isRepeat && GetAnimateScroll());
				}
				else if (keyData == Keys.Left)
				{
					result = NavigateHorizontal(right: false);
				}
				else if (keyData == Keys.Right)
				{
					result = NavigateHorizontal(right: true);
				}
				else if (result = (keyData == Keys.PageUp))
				{
					// Page keys move by the number of visible rows and always show the selection.
					SelectRow(currentIndex - visibleRowCount, RowNavigationKind.Navigate, reset: true);
				}
				else if (result = (keyData == Keys.PageDown))
				{
					SelectRow(currentIndex + visibleRowCount, RowNavigationKind.Navigate, reset: true);
				}
				else if (result = (keyData == (Keys.Control | Keys.PageUp)))
				{
					SelectRow(0, RowNavigationKind.Navigate, reset: true);
				}
				else if (result = (keyData == (Keys.Control | Keys.PageDown)))
				{
					SelectRow(rows.Count - 1, RowNavigationKind.Navigate, reset: true);
				}
				else if (result = (keyData == Keys.Return))
				{
					OnRowActivated();
				}
			}
			// The control repaints after every key, handled or not.
			Invalidate();
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsKeyRepeat(Keys keyData)
		{
			// A key counts as a repeat when the same key came less than 200 ms before; the time is
			// stored on every call.
			DateTime now = DateTime.Now;
			bool result = keyData == lastKey.Key && (now - lastKey.Value).TotalMilliseconds < 200.0;
			lastKey = new KeyValuePair<Keys, DateTime>(keyData, now);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Keys not handled as navigation go to the base implementation.
			if (!ProcessNavigationKey(keyData))
			{
				return base.ProcessCmdKey(ref msg, keyData);
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void WndProc(ref Message m)
		{
			// Message 256 is WM_KEYDOWN; its WParam virtual-key code is combined with the current
			// modifier keys, so a combination such as Control+PageUp arrives as one Keys value. A
			// handled key sets the result and skips the base handler.
			bool flag = false;
			if (m.Msg == 256)
			{
				flag = ProcessNavigationKey((Keys)(m.WParam.ToInt32() | (int)Control.ModifierKeys));
			}
			if (flag)
			{
				m.Result = new IntPtr(1);
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private CellHitInfo HitTest(Point point)
		{
			return HitTest(point, out ResizeTableInfo _);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private CellHitInfo HitTest(Point point, out ResizeTableInfo info)
		{
			// Returns the cell under the point and, through info, a column-resize zone when the
			// point lies on a resizable column edge; both are null on empty space.
			info = null;
			CellHitInfo result = null;
			if (rows.Count != 0)
			{
				// The row comes straight from the stride: with stride 21 and scroll 50, a point at
				// y 30 is row 3.
				int num = (point.Y + base.VerticalScroll.Value) / GetRowStride();
				if (num >= 0 && num < rows.Count)
				{
					TreeTableRow treeTableRow = rows[num];
					TreeTable treeTable = GetOwnerTable(treeTableRow);
					int num2 = 0;
					int num3 = 0;
					for (int i = 0; i < treeTable.Columns.Count; i++)
					{
						TreeTableColumn treeTableColumn = treeTable.Columns[i];
						bool flag = false;
						int num4 = treeTableColumn.o3rSwupPJX() + treeTableColumn.QJhSvyqxfp();
						// Columns are counted through each span, so the resize zone is checked
						// only at the last column of a spanned cell.
						if (num2 == 0)
						{
							num2 = dataSource.pTvNXOGyFB(treeTableRow.Item, treeTableColumn);
						}
						num3++;
						if (num2 == num3)
						{
							num2 = (num3 = 0);
							if (treeTableColumn.IsResizable)
							{
								int index = i + 1;
								int num5 = (index < treeTable.Columns.Count) ? treeTable.Columns[index].o3rSwupPJX() : (num4 + (((treeTableColumn.Border & ColumnBorder.Right) != 0) ? 1 : 0));
								int num6 = num5 - num4;
								// Narrow gaps between columns are widened to about five pixels of
								// grab area; a 1-pixel gap grows by 2 on each side.
								if (num6 < 5)
								{
									num4 -= (5 - num6) / 2;
									num5 += (5 - num6) / 2;
								}
								if (point.X >= num4 && point.X < num5)
								{
									info = new ResizeTableInfo(point, treeTableRow, treeTableColumn, num, i);
									flag = true;
								}
							}
						}
						if (point.X >= treeTableColumn.o3rSwupPJX() && point.X < num4)
						{
							result = new CellHitInfo(point, treeTableRow, treeTableColumn, num, i);
							flag = true;
						}
						if (flag)
						{
							break;
						}
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Takes focus first so that keyboard navigation follows a click.
			Select();
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			// The hit test also stores resizeInfo, which starts a column drag when the press is on
			// a column edge.
			CellHitInfo hit = HitTest(e.Location, out resizeInfo);
			if (hit != null)
			{
				TreeTableRow row = hit.UTcWAf1ukX();
				TreeTableColumn column = hit.Column;
				int rowIndex = hit.dF4WwrLb2G();
				GridCellRenderer renderer = dataSource.PxnNFTDc9h(row.Item, column);
				bool handled = false;
				if (renderer != null)
				{
					CellMouseContext context = new CellMouseContext(this, e.Location, e.Button)
					{
						wk1bXLSbnr = row,
						tlqbnbVfSN = column,
						t0PbEBJrP7 = rowIndex
					};
					handled |= renderer.HandleMouseDown(context);
				}
				// Only when the renderer did not handle the press does the click move the current
				// row and show the selection.
				if (!handled)
				{
					SetCurrentIndex(rowIndex, RowNavigationKind.Navigate, reset: true);
				}
				else
				{
					Invalidate();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Releasing the button ends any column drag.
			resizeInfo = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			CellHitInfo hit = HitTest(e.Location);
			if (hit != null)
			{
				TreeTableRow row = hit.UTcWAf1ukX();
				TreeTableColumn column = hit.Column;
				int rowIndex = hit.dF4WwrLb2G();
				// The renderer's HandleMouseUp can take the double click; otherwise
				// CellDoubleClick is raised.
				GridCellRenderer renderer = dataSource.PxnNFTDc9h(row.Item, column);
				bool handled = false;
				if (renderer != null)
				{
					CellMouseContext context = new CellMouseContext(this, e.Location, e.Button)
					{
						wk1bXLSbnr = row,
						tlqbnbVfSN = column,
						t0PbEBJrP7 = rowIndex
					};
					handled |= renderer.HandleMouseUp(context);
				}
				if (!handled)
				{
					OnCellDoubleClick(hit);
				}
				Invalidate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (resizeInfo != null)
			{
				// During a drag, the width is the width before the drag plus the horizontal mouse
				// travel, clamped to the column limits.
				TreeTableColumn column = resizeInfo.Column;
				TreeTable treeTable = GetOwnerTable(resizeInfo.UTcWAf1ukX());
				int num = e.X - resizeInfo.MFIW1Q4aXa().X;
				CellContext args = new CellContext(this)
				{
					tlqbnbVfSN = resizeInfo.Column,
					t0PbEBJrP7 = resizeInfo.dF4WwrLb2G(),
					wk1bXLSbnr = resizeInfo.UTcWAf1ukX()
				};
				int num2 = ClampColumnWidth(resizeInfo.WidthBeforeResize + num, args);
				// The column becomes Absolute, and the table total Vd1S1iYEPh is changed by the
				// same amount as the column.
				column.SizeType = ColumnSizeType.Absolute;
				treeTable.Vd1S1iYEPh += num2 - column.MkpSQA6BbS();
				column.eo7SrRJqiV(num2);
				column.HkTSGeR0T4(num2);
				int num4 = treeTable.Columns.IndexOf(column);
				// Only the columns to the right need new left edges.
				for (int i = num4 + 1; i < treeTable.Columns.Count; i++)
				{
					treeTable.Columns[i].R2ZSmHuLxx(GetColumnLeft(treeTable, i));
				}
				if (treeTable.StrechColumns.Count > 0)
				{
					StretchTables(new List<TreeTable>
					{
						treeTable
					});
				}
				OnColumnResized();
			}
			else
			{
				// Without a drag, the hover cell, the cursor and, if tracking is on, the resize
				// highlight follow the pointer.
				hotCell = HitTest(e.Location, out ResizeTableInfo info);
				base.Cursor = ((info == null) ? Cursors.Default : Cursors.VSplit);
				if (resizeTracking)
				{
					resizeHoverInfo = info;
				}
			}
			Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Leaving the control clears the hover, the resize highlight and any drag in progress.
			hotCell = null;
			resizeHoverInfo = null;
			resizeInfo = null;
			Invalidate();
		}
	}
}
