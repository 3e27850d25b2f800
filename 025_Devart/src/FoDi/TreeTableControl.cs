/*
 * Scrollable control that shows a list of items as a tree of rows, where each nesting level draws
 * the columns of its own table, and keeps the rows on screen in one flat list. Root rows come from
 * Items. Child rows come from the view object when a row is expanded and are spliced in right
 * after their parent, so a row's subtree is the run of later rows whose table level is deeper. An
 * optional filter rebuilds that list and keeps the ancestors of matching rows as context rows.
 * Layout measures columns only for tables in the visible range before painting. Key and mouse
 * input go first to the cell objects that view.x9FI returns and otherwise move the current row,
 * expand or collapse, or drag column edges; BeginUpdate and EndUpdate defer rebuild and layout
 * until the outermost EndUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor.ZalbeLia;

namespace FoDi
{
	internal class TreeTableControl : XtraScrollableControl
	{
		private enum RowChangeMode
		{
			Move = 0,
			ActivateOrMove = 1,
			MoveAndActivate = 2
		}

		private enum CellArea
		{
			Bounds = 0,
			Border = 1,
			Selection = 2,
			Content = 3
		}

		/// <summary>
		/// Chooses the selection fill in DrawSelection: a vertical gradient for Strong, a solid
		/// selectionBackColor fill otherwise.
		/// </summary>
		private SelectionKind selectionKind;

		/// <summary>
		/// Only when true does OnMouseMove copy the handle under the mouse into hoverResizeTarget,
		/// which DrawRows then marks with a black line.
		/// </summary>
		private bool highlightResizeHandle;

		/// <summary>
		/// Supplies the root table, row height, indent, children, child tables, initial expansion
		/// and filter flags, column spans and the cell objects; Expand and Collapse throw while it
		/// is null.
		/// </summary>
		private toKj view;

		/// <summary>
		/// Column table for rows without a parent; GetTable falls back to it. It is set by
		/// ApplyViewSettings, and RebuildRows builds nothing while it is null.
		/// </summary>
		private TreeTable rootTable;

		/// <summary>
		/// Top-level items; RebuildRows turns each one, in order, into a root row whose Index is
		/// its position here.
		/// </summary>
		private IList items;

		private aoKW filter;

		/// <summary>
		/// Last text given to ApplyFilter. It is stored even when filtering is skipped, so the next
		/// RebuildRows passes it to BeforeFiltration.
		/// </summary>
		private string filterText;

		/// <summary>
		/// Number of rows inserted only because a descendant passed the filter; reset before each
		/// filtering pass and subtracted in MatchedRowCount.
		/// </summary>
		private int contextRowCount;

		/// <summary>
		/// Client rectangle captured in UpdateScrollSize; its size bounds the scroll-into-view
		/// check and the free width that StretchTables hands out.
		/// </summary>
		private Rectangle viewRectangle;

		/// <summary>
		/// First row of the visible range computed by UpdateVisibleRange from the scroll offset.
		/// </summary>
		private int firstVisibleRow;

		/// <summary>
		/// Rows that fit in the client height, counting partly shown rows at either edge; PageUp
		/// and PageDown move by this amount.
		/// </summary>
		private int visibleRowCount;

		/// <summary>
		/// Exclusive end of the visible range; painting, layout and IsRowVisible stop before it,
		/// and DrawCellBorders treats the row before it as the last visible one.
		/// </summary>
		private int visibleRowsEnd;

		private bool selectionActive;

		/// <summary>
		/// Index into visibleRows. Readers guard against -1 and against values at or past the row
		/// count.
		/// </summary>
		private int currentRow;

		/// <summary>
		/// Row height without borders, set by ApplyViewSettings as the view's height plus 2.
		/// </summary>
		private int rowHeight;

		/// <summary>
		/// Set when any root column draws a horizontal border, which adds one pixel to every row
		/// step.
		/// </summary>
		private bool hasRowBorders;

		/// <summary>
		/// Cell under the mouse, kept so DrawRows can set the hover flag on the matching cell's
		/// paint arguments.
		/// </summary>
		private Gojk hoverCell;

		private qojA hoverResizeTarget;

		/// <summary>
		/// Set by a left press that lands on a column's resize zone. While it is non-null, mouse
		/// moves resize that column; mouse up or leave clears it.
		/// </summary>
		private qojA resizeTarget;

		/// <summary>
		/// Key and time of the previous ProcessKey call, used by IsKeyRepeat.
		/// </summary>
		private KeyValuePair<Keys, DateTime> lastKey;

		/// <summary>
		/// Nesting depth of BeginUpdate calls; layout, rebuilds and filtering are skipped while it
		/// is above zero.
		/// </summary>
		private int updateLockCount;

		/// <summary>
		/// Records that Items was replaced during an update, so the final EndUpdate forces a full
		/// rebuild instead of keeping the old rows.
		/// </summary>
		private bool itemsChangedDuringUpdate;

		/// <summary>
		/// True while UpdateScrollSize changes AutoScrollMinSize; RefreshLayout returns at once
		/// meanwhile, so a layout pass triggered from inside that change does not run.
		/// </summary>
		private bool updatingScroll;

		private static readonly Point InvalidPoint = new Point(-1, -1);

		private Color borderColor = Color.LightGray;

		private Color selectionGradientStartColor = Color.FromArgb(255, 254, 253);

		private Color selectionGradientEndColor = Color.FromArgb(140, 195, 226);

		private Color selectionBorderColor = Color.FromArgb(49, 128, 179);

		/// <summary>
		/// Solid fill for an active selection when SelectionKind is not Strong.
		/// </summary>
		private Color selectionBackColor = Color.Blue;

		private Color selectionTextColor = Color.Black;

		private EventHandler<joWw> rowDoubleClick;

		private EventHandler itemActivated;

		private EventHandler currentRowChanged;

		private EventHandler selectionActiveChanged;

		private EventHandler columnResized;

		private EventHandler<FilterEventArgs> filtered;

		private EventHandler<ItemPropertyArgs> itemPropertyChanged;

		private EventHandler<TreeCancelEventArgs> beforeExpand;

		private EventHandler<TreeCancelEventArgs> beforeCollapse;

		private CodeContexts codeContexts;

		/// <summary>
		/// One row per item in Items order. Collapsing, expanding and filtering never remove
		/// entries here, so ApplyFilter and GetItems can restart from the full tree.
		/// </summary>
		private List<TreeTableRow> rootRows = new List<TreeTableRow>();

		/// <summary>
		/// Flat list in display order: every row is followed by its shown descendants. All public
		/// row indexes refer to positions in this list.
		/// </summary>
		private List<TreeTableRow> visibleRows = new List<TreeTableRow>();

		/// <summary>
		/// Horizontal offset per nesting level; LayoutTable sets a table's ooMs to its level times
		/// this value, and CalculateColumnLeft starts the first column there.
		/// </summary>
		private int indentWidth = 20;

		/// <summary>
		/// Lets OnVisibleChanged run a layout only the first time the control becomes visible.
		/// </summary>
		private bool firstShow = true;

		/// <summary>
		/// When set, a single Up or Down press past either end moves to the other end; held keys
		/// still stop at the ends.
		/// </summary>
		private bool wrapAround;

		/// <summary>
		/// Every accessor below swaps its delegate field with Interlocked.CompareExchange in a loop
		/// and retries when another thread changed the field between the read and the swap, so
		/// concurrent add and remove calls keep all handlers. This event is raised by a double
		/// click whose cell object did not handle it.
		/// </summary>
		public event EventHandler<joWw> RowDoubleClick
		{
			add
			{
				EventHandler<joWw> current = rowDoubleClick;
				EventHandler<joWw> previous;
				do
				{
					previous = current;
					EventHandler<joWw> combined = (EventHandler<joWw>)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref rowDoubleClick, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler<joWw> current = rowDoubleClick;
				EventHandler<joWw> previous;
				do
				{
					previous = current;
					EventHandler<joWw> combined = (EventHandler<joWw>)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref rowDoubleClick, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// Raised by the Return key when no cell object of the current row handled it.
		/// </summary>
		public event EventHandler ItemActivated
		{
			add
			{
				EventHandler current = itemActivated;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref itemActivated, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler current = itemActivated;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref itemActivated, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// Raised by SetCurrentRow on every move, even when the index stays the same.
		/// </summary>
		public event EventHandler CurrentRowChanged
		{
			add
			{
				EventHandler current = currentRowChanged;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref currentRowChanged, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler current = currentRowChanged;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref currentRowChanged, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// Raised on every assignment to IsSelectionActive, even when the value does not change.
		/// </summary>
		public event EventHandler SelectionActiveChanged
		{
			add
			{
				EventHandler current = selectionActiveChanged;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref selectionActiveChanged, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler current = selectionActiveChanged;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref selectionActiveChanged, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// Raised on every mouse move during a column drag, not only when the drag ends.
		/// </summary>
		public event EventHandler ColumnResized
		{
			add
			{
				EventHandler current = columnResized;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref columnResized, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler current = columnResized;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref columnResized, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// Raised before the new rows replace the shown list. Handlers may change ActivateSelection
		/// and SelectedIndex, and the caller reads both back to set activation and select a row.
		/// </summary>
		public event EventHandler<FilterEventArgs> Filtered
		{
			add
			{
				EventHandler<FilterEventArgs> current = filtered;
				EventHandler<FilterEventArgs> previous;
				do
				{
					previous = current;
					EventHandler<FilterEventArgs> combined = (EventHandler<FilterEventArgs>)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref filtered, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler<FilterEventArgs> current = filtered;
				EventHandler<FilterEventArgs> previous;
				do
				{
					previous = current;
					EventHandler<FilterEventArgs> combined = (EventHandler<FilterEventArgs>)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref filtered, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// Raised by SetValue with both the previous and the new value.
		/// </summary>
		public event EventHandler<ItemPropertyArgs> ItemPropertyChanged
		{
			add
			{
				EventHandler<ItemPropertyArgs> current = itemPropertyChanged;
				EventHandler<ItemPropertyArgs> previous;
				do
				{
					previous = current;
					EventHandler<ItemPropertyArgs> combined = (EventHandler<ItemPropertyArgs>)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref itemPropertyChanged, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler<ItemPropertyArgs> current = itemPropertyChanged;
				EventHandler<ItemPropertyArgs> previous;
				do
				{
					previous = current;
					EventHandler<ItemPropertyArgs> combined = (EventHandler<ItemPropertyArgs>)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref itemPropertyChanged, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// Handlers can set Cancel to leave the row collapsed and the shown rows untouched.
		/// </summary>
		public event EventHandler<TreeCancelEventArgs> BeforeExpand
		{
			add
			{
				EventHandler<TreeCancelEventArgs> current = beforeExpand;
				EventHandler<TreeCancelEventArgs> previous;
				do
				{
					previous = current;
					EventHandler<TreeCancelEventArgs> combined = (EventHandler<TreeCancelEventArgs>)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref beforeExpand, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler<TreeCancelEventArgs> current = beforeExpand;
				EventHandler<TreeCancelEventArgs> previous;
				do
				{
					previous = current;
					EventHandler<TreeCancelEventArgs> combined = (EventHandler<TreeCancelEventArgs>)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref beforeExpand, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// Handlers can set Cancel to keep the row's children on screen.
		/// </summary>
		public event EventHandler<TreeCancelEventArgs> BeforeCollapse
		{
			add
			{
				EventHandler<TreeCancelEventArgs> current = beforeCollapse;
				EventHandler<TreeCancelEventArgs> previous;
				do
				{
					previous = current;
					EventHandler<TreeCancelEventArgs> combined = (EventHandler<TreeCancelEventArgs>)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref beforeCollapse, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				EventHandler<TreeCancelEventArgs> current = beforeCollapse;
				EventHandler<TreeCancelEventArgs> previous;
				do
				{
					previous = current;
					EventHandler<TreeCancelEventArgs> combined = (EventHandler<TreeCancelEventArgs>)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref beforeCollapse, combined, previous);
				}
				while ((object)current != previous);
			}
		}

		public SelectionKind SelectionKind
		{
			get => selectionKind;
			set => selectionKind = value;
		}

		public Color BorderColor
		{
			get => borderColor;
			set => borderColor = value;
		}

		public Color SelectionGradientStartColor
		{
			get => selectionGradientStartColor;
			set => selectionGradientStartColor = value;
		}

		public Color SelectionGradientEndColor
		{
			get => selectionGradientEndColor;
			set => selectionGradientEndColor = value;
		}

		public Color SelectionBorderColor
		{
			get => selectionBorderColor;
			set => selectionBorderColor = value;
		}

		public Color SelectionBackColor
		{
			get => selectionBackColor;
			set => selectionBackColor = value;
		}

		public Color SelectionTextColor
		{
			get => selectionTextColor;
			set => selectionTextColor = value;
		}

		public bool HighlightResizeHandle
		{
			get => highlightResizeHandle;
			set => highlightResizeHandle = value;
		}

		/// <summary>
		/// The setter rejects null and ignores the current instance. Outside an update it reapplies
		/// the view settings, but RebuildRows(false) keeps any existing rows, so only an empty
		/// control gets new rows from the new view.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public toKj View
		{
			get
			{
				return view;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				if (view != value)
				{
					view = value;
					if (!IsUpdateLocked)
					{
						ApplyViewSettings();
						RebuildRows(false);
						RefreshLayout(true);
					}
				}
			}
		}

		/// <summary>
		/// Replacing the list always rebuilds the rows. During an update the rebuild is left to
		/// EndUpdate, which forces it through itemsChangedDuringUpdate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
				if (!IsUpdateLocked)
				{
					RebuildRows(true);
					RefreshLayout(true);
				}
				else
				{
					itemsChangedDuringUpdate = true;
				}
			}
		}

		/// <summary>
		/// Passed on to the filter's GetFilterAction for every row it judges.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CodeContexts CodeContexts
		{
			get
			{
				return codeContexts;
			}
			set
			{
				codeContexts = value;
			}
		}

		/// <summary>
		/// Assigning a filter does not refilter the rows; it takes effect on the next RebuildRows
		/// or on ApplyFilter with a changed text.
		/// </summary>
		public aoKW Filter
		{
			get => filter;
			set => filter = value;
		}

		public bool HasItems => items != null && items.Count > 0;

		/// <summary>
		/// The setter raises SelectionActiveChanged without comparing the old and new values.
		/// </summary>
		public bool IsSelectionActive
		{
			get
			{
				return selectionActive;
			}
			set
			{
				selectionActive = value;
				OnSelectionActiveChanged();
			}
		}

		/// <summary>
		/// The getter lists the items from the root down to the current row. The setter expands
		/// collapsed ancestors as needed, selects the row and scrolls it into view; unknown paths
		/// are ignored.
		/// </summary>
		[Browsable(false)]
		public TreePath CurrentPath
		{
			get
			{
				return GetPath(currentRow);
			}
			set
			{
				int index = FindRow(value, true);
				if (index != -1)
				{
					SelectRow(index, RowChangeMode.Move, true);
				}
			}
		}

		[Browsable(false)]
		public object CurrentItem
		{
			get
			{
				if (currentRow == -1 || currentRow >= visibleRows.Count)
				{
					return null;
				}
				return visibleRows[currentRow].Item;
			}
		}

		/// <summary>
		/// The setter clamps rather than rejects: with 4 rows, setting 10 selects row 3 and -5
		/// selects row 0.
		/// </summary>
		[Browsable(false)]
		public int CurrentRowIndex
		{
			get
			{
				return currentRow;
			}
			set
			{
				SelectRow(value, RowChangeMode.Move, true);
			}
		}

		[Browsable(false)]
		public int RowCount => visibleRows.Count;

		/// <summary>
		/// Rows that passed the filter themselves, for example 7 shown rows with 2 context rows
		/// gives 5.
		/// </summary>
		public int MatchedRowCount
		{
			get
			{
				return visibleRows.Count - contextRowCount;
			}
		}

		private bool IsUpdateLocked
		{
			get
			{
				return updateLockCount > 0;
			}
		}

		public bool WrapAround
		{
			get
			{
				return wrapAround;
			}
			set
			{
				wrapAround = value;
			}
		}

		/// <summary>
		/// Double-buffered, fully user-painted control that repaints on resize. AutoScroll lets the
		/// height set in UpdateScrollSize produce the vertical scrollbar.
		/// </summary>
		public TreeTableControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, value: true);
			SetStyle(ControlStyles.DoubleBuffer, value: true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, value: true);
			SetStyle(ControlStyles.UserPaint, value: true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, value: true);
			SetStyle(ControlStyles.ResizeRedraw, value: true);
			base.AutoScroll = true;
		}

		/// <summary>
		/// Calls nest; each one needs a matching EndUpdate before layout resumes.
		/// </summary>
		public void BeginUpdate()
		{
			updateLockCount++;
		}

		/// <summary>
		/// Only the outermost EndUpdate reapplies view settings and lays out. The rows are rebuilt
		/// only if Items was replaced meanwhile, or if none exist yet.
		/// </summary>
		public void EndUpdate()
		{
			updateLockCount--;
			if (!IsUpdateLocked)
			{
				ApplyViewSettings();
				RebuildRows(itemsChangedDuringUpdate);
				RefreshLayout(true);
			}
		}

		/// <summary>
		/// Row values are read through the row's own RojC lookup; a false result means the row has
		/// no value under that name.
		/// </summary>
		public bool TryGetRowValue(TreeTableRow row, string name, out object value)
		{
			return row.RojC(name, out value);
		}

		/// <summary>
		/// Missing names give defaultValue, but a stored value of another type makes the cast
		/// throw.
		/// </summary>
		public T GetRowValue<T>(TreeTableRow row, string name, T defaultValue)
		{
			object value;
			if (!TryGetRowValue(row, name, out value))
			{
				return defaultValue;
			}
			return (T)value;
		}

		/// <summary>
		/// An index outside the shown rows and a missing name both give defaultValue instead of
		/// throwing.
		/// </summary>
		public T GetValue<T>(int index, string name, T defaultValue)
		{
			object value;
			if (index < 0 || index >= visibleRows.Count || !TryGetRowValue(visibleRows[index], name, out value))
			{
				return defaultValue;
			}
			return (T)value;
		}

		public object GetValue(int index, string name)
		{
			return GetValue(index, name, (object)null);
		}

		/// <summary>
		/// The index must name a shown row, because the list indexer runs without a range check.
		/// The old value is read first so ItemPropertyChanged can carry both.
		/// </summary>
		public void SetValue(int index, string name, object value)
		{
			object oldValue = GetValue(index, name);
			TreeTableRow row = visibleRows[index];
			row.jojm(name, value);
			OnItemPropertyChanged(row.Item, index, name, oldValue, value);
		}

		/// <summary>
		/// Does not expand anything, so an item under a collapsed ancestor gives null.
		/// </summary>
		public object GetItem(TreePath path)
		{
			int index = FindRow(path, false);
			if (index == -1)
			{
				return null;
			}
			return visibleRows[index].Item;
		}

		public TreeTableRow GetRow(int index)
		{
			if (index < 0 || index >= visibleRows.Count)
			{
				return null;
			}
			return visibleRows[index];
		}

		/// <summary>
		/// Searches only the root table's columns and returns the first match's yoXt, or -1 for an
		/// empty name, no table or no match.
		/// </summary>
		public int GetColumnPosition(string name)
		{
			int result = -1;
			if (!string.IsNullOrEmpty(name) && rootTable != null)
			{
				for (int i = 0; i < rootTable.Columns.Count; i++)
				{
					TreeTableColumn column = rootTable.Columns[i];
					if (column.Name == name)
					{
						result = column.yoXt();
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Walks the rows after index until one is at the parent's level or higher, which ends the
		/// subtree. The predicate is called only for direct children, and returning false stops the
		/// walk; deeper descendants are passed over without a call.
		/// </summary>
		public void ForEachChild(int index, Predicate<int> predicate)
		{
			if (index < 0 || index >= visibleRows.Count || predicate == null)
			{
				return;
			}
			TreeTableRow parent = visibleRows[index];
			int level = GetTable(parent).poMw;
			for (int i = index + 1; i < visibleRows.Count; i++)
			{
				TreeTableRow child = visibleRows[i];
				if (GetTable(child).poMw <= level || (child.ParentRow == parent && !predicate(i)))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Scans backward because a parent always comes before its children in the shown list; root
		/// rows give -1.
		/// </summary>
		public int GetParentIndex(int index)
		{
			int result = -1;
			if (index >= 0 && index < visibleRows.Count)
			{
				TreeTableRow parent = visibleRows[index].ParentRow;
				if (parent != null)
				{
					for (int i = index - 1; i >= 0; i--)
					{
						if (visibleRows[i] == parent)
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
		/// A row's columns come from the table stored on its parent when the children were built;
		/// rows without a parent use rootTable.
		/// </summary>
		private TreeTable GetTable(TreeTableRow row)
		{
			if (row.ParentRow != null)
			{
				return row.ParentRow.Table;
			}
			return rootTable;
		}

		private TreeTable GetTable(int index)
		{
			if (visibleRows.Count <= index || index <= -1)
			{
				return null;
			}
			return GetTable(visibleRows[index]);
		}

		/// <summary>
		/// Removes any rows the target already shows, marks it expanded, inserts the child rows
		/// after it and shifts the current row by the net change. For example, expanding row 2 to
		/// show 3 new rows moves a current row 5 to row 8.
		/// </summary>
		public void Expand(int index, bool enforce = false)
		{
			if (view == null)
			{
				throw new InvalidOperationException();
			}
			if (visibleRows.Count == 0 || index > visibleRows.Count || index < 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			TreeTableRow row = visibleRows[index];
			if (row.IsExpanded && !enforce)
			{
				return;
			}
			// Handlers receive the item and its root-first path and may cancel before any row
			// changes.
			TreeCancelEventArgs e = new TreeCancelEventArgs(row.Item, GetPath(index));
			OnBeforeExpand(e);
			if (e.Cancel)
			{
				return;
			}
			// With enforce on an expanded row, the old subtree is taken out first so rebuilding it
			// does not show rows twice.
			int removedCount = 0;
			if (RemoveChildRows(index, out var from, out var to))
			{
				removedCount = to - from;
			}
			row.IsExpanded = true;
			List<TreeTableRow> childRows = BuildChildRows(row);
			if (childRows != null && childRows.Count > 0)
			{
				visibleRows.InsertRange(index + 1, childRows);
				if (currentRow > index)
				{
					SetCurrentRow(currentRow + (childRows.Count - removedCount), RowChangeMode.Move, false);
				}
				RefreshAfterExpand(index + 1);
			}
		}

		/// <summary>
		/// Expands collapsed ancestors along the path first, because FindRow is asked to expand.
		/// </summary>
		public void Expand(TreePath path, bool enforce = false)
		{
			int index = FindRow(path, true);
			if (index != -1)
			{
				Expand(index, enforce);
			}
		}

		/// <summary>
		/// Gives the removed range as from (inclusive) to to (exclusive), and always leaves the row
		/// collapsed.
		/// </summary>
		private bool RemoveChildRows(int index, out int from, out int to)
		{
			from = (to = 0);
			bool result = false;
			TreeTableRow row = visibleRows[index];
			if (row.IsExpanded && row.FilteredChildren != null && row.FilteredChildren.Count > 0)
			{
				// The direct children fill at least this many slots, so the scan starts past them
				// and then runs on over deeper rows. For row 4 whose first child shows 3
				// descendants and whose second child is a leaf, rows 5..9 go and to ends at 10.
				to = index + row.FilteredChildren.Count;
				int level = GetTable(row).poMw;
				while (to < visibleRows.Count)
				{
					if (GetTable(visibleRows[to]).poMw <= level)
					{
						break;
					}
					to++;
				}
				from = index + 1;
				visibleRows.RemoveRange(from, to - from);
				result = true;
			}
			row.IsExpanded = false;
			return result;
		}

		/// <summary>
		/// Collapsing moves a current row that was inside the removed range onto the collapsed row,
		/// and shifts a current row below it up. Removing rows 3..6 under row 2 turns current row 5
		/// into 2 and current row 9 into 5.
		/// </summary>
		public void Collapse(int index)
		{
			if (view == null)
			{
				throw new InvalidOperationException();
			}
			if (visibleRows.Count == 0 || index > visibleRows.Count || index < 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			TreeTableRow row = visibleRows[index];
			if (!row.IsExpanded)
			{
				return;
			}
			TreeCancelEventArgs e = new TreeCancelEventArgs(row.Item, GetPath(index));
			OnBeforeCollapse(e);
			if (!e.Cancel)
			{
				if (RemoveChildRows(index, out var from, out var to))
				{
					if (currentRow >= from && currentRow < to)
					{
						SetCurrentRow(index, RowChangeMode.Move, false);
					}
					else if (currentRow >= to)
					{
						int removedCount = to - from;
						SetCurrentRow(currentRow - removedCount, RowChangeMode.Move, false);
					}
				}
				// Runs even when nothing was removed, so the layout still refreshes for the
				// collapsed row.
				RefreshAfterExpand(index);
			}
		}

		/// <summary>
		/// Unlike Expand(path), the lookup does not expand ancestors, so a hidden row is left as
		/// is.
		/// </summary>
		public void Collapse(TreePath path)
		{
			int index = FindRow(path, false);
			if (index != -1)
			{
				Collapse(index);
			}
		}

		public Rectangle GetRowBounds(TreePath path)
		{
			int index = FindRow(path, false);
			if (index != -1)
			{
				return GetRowBounds(index);
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// Joins the selection rectangles of the first and last columns into one row rectangle in
		/// scrolled client coordinates. The index must be in range; the last column's bounds
		/// include any span starting there.
		/// </summary>
		public Rectangle GetRowBounds(int index)
		{
			TreeTableRow row = visibleRows[index];
			int column = 0;
			Rectangle first = GetCellBounds(ref column, index, CellArea.Selection);
			column = GetTable(row).Columns.Count - 1;
			Rectangle last = GetCellBounds(ref column, index, CellArea.Selection);
			return Rectangle.FromLTRB(first.Left, first.Top, last.Right, last.Bottom);
		}

		public bool IsRowVisible(TreePath path)
		{
			int index = FindRow(path, false);
			if (index == -1)
			{
				return false;
			}
			return IsRowVisible(index);
		}

		/// <summary>
		/// Uses the range from the last layout: partly shown rows count as visible, and the end
		/// bound is exclusive.
		/// </summary>
		public bool IsRowVisible(int index)
		{
			if (index >= firstVisibleRow)
			{
				return index < visibleRowsEnd;
			}
			return false;
		}

		/// <summary>
		/// Makes one pass over the shown rows and matches each path item by reference against rows
		/// at the matching depth. For path [A, B], A must be found at depth 0 and B at depth 1
		/// after it; with expand set, a collapsed A is expanded in place, so its new children
		/// follow and the loop reaches them.
		/// </summary>
		private int FindRow(TreePath path, bool expand)
		{
			int result = -1;
			if (path != null && !path.IsEmpty)
			{
				int level = 0;
				object item = path.Items[level];
				for (int i = 0; i < visibleRows.Count; i++)
				{
					TreeTableRow row = visibleRows[i];
					if (GetTable(row).poMw == level && row.Item == item)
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
								Expand(i);
							}
							item = path.Items[level];
							continue;
						}
						result = i;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Walks parent links up from the row and reverses the list so the path reads root first;
		/// an out-of-range index gives an empty path.
		/// </summary>
		private TreePath GetPath(int index)
		{
			List<object> list = new List<object>();
			if (index >= 0 && index < visibleRows.Count)
			{
				for (TreeTableRow row = visibleRows[index]; row != null; row = row.ParentRow)
				{
					list.Add(row.Item);
				}
				list.Reverse();
			}
			return new TreePath(list);
		}

		/// <summary>
		/// Returns the rows to show under parent in display order, each child followed by its own
		/// expanded descendants. Cached children are reused through FilteredChildren; otherwise the
		/// view supplies the children and a child table, which is stored on the parent one level
		/// deeper. Returns null when there are no children or no table.
		/// </summary>
		private List<TreeTableRow> BuildChildRows(TreeTableRow parent)
		{
			List<TreeTableRow> list = null;
			if (parent.AllChildren != null)
			{
				if (parent.FilteredChildren != null)
				{
					list = new List<TreeTableRow>(parent.FilteredChildren.Count);
					for (int i = 0; i < parent.FilteredChildren.Count; i++)
					{
						TreeTableRow child = parent.FilteredChildren[i];
						list.Add(child);
						if (child.IsExpanded)
						{
							List<TreeTableRow> descendants = BuildChildRows(child);
							if (descendants != null)
							{
								list.AddRange(descendants);
							}
						}
					}
				}
			}
			else
			{
				IList children = view.f9FE(parent.Item);
				if (children != null && children.Count > 0)
				{
					TreeTable childTable = view.n9Fp(parent.Item);
					if (childTable != null)
					{
						parent.Table = childTable;
						childTable.poMw = GetTable(parent).poMw + 1;
						list = new List<TreeTableRow>(children.Count);
						// Only direct children go here. The returned list also carries the
						// descendants, while AllChildren and FilteredChildren share this list
						// until filtering gives FilteredChildren its own.
						List<TreeTableRow> childRows = new List<TreeTableRow>(children.Count);
						for (int j = 0; j < children.Count; j++)
						{
							object item = children[j];
							TreeTableRow child = new TreeTableRow(item, parent);
							child.Index = j;
							child.IsExpanded = view.C9Fn(item);
							child.FilterChildren = view.n9Fi(item);
							list.Add(child);
							childRows.Add(child);
							if (child.IsExpanded)
							{
								List<TreeTableRow> descendants = BuildChildRows(child);
								if (descendants != null)
								{
									list.AddRange(descendants);
								}
							}
						}
						parent.AllChildren = (parent.FilteredChildren = childRows);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Returns how many rows went in. Rows with FilterChildren set are inserted alone here,
		/// because FilterRow has already appended their filtered children to the target.
		/// </summary>
		private int InsertRow(List<TreeTableRow> target, TreeTableRow row, int position)
		{
			int count = 1;
			target.Insert(position, row);
			if (row.IsExpanded && !row.FilterChildren)
			{
				List<TreeTableRow> childRows = BuildChildRows(row);
				if (childRows != null)
				{
					target.InsertRange(position + 1, childRows);
					count += childRows.Count;
				}
			}
			return count;
		}

		/// <summary>
		/// Merges one child's filter result into its parent's running state. A kept child raises a
		/// SkipItem action to AddItem and adds its rows to insertedCount. ClearAndAdd throws away
		/// the siblings kept so far, restarts the count and passes ClearAndAdd upward. Skipped
		/// children change nothing. Returns the child's selected index.
		/// </summary>
		private int FilterChildRow(List<TreeTableRow> target, TreeTableRow child, bool insert, List<TreeTableRow> filteredChildren, ref FilterAction action, ref int insertedCount)
		{
			FilterAction childAction = FilterRow(target, child, insert, out var selectedIndex, out var childInserted);
			if (childAction == FilterAction.AddItem)
			{
				filteredChildren.Add(child);
				insertedCount += childInserted;
				if (action == FilterAction.SkipItem)
				{
					action = FilterAction.AddItem;
				}
			}
			else if (childAction == FilterAction.ClearAndAdd)
			{
				filteredChildren.Clear();
				filteredChildren.Add(child);
				insertedCount = childInserted;
				action = childAction;
			}
			return selectedIndex;
		}

		/// <summary>
		/// Children are filtered first and their rows appended to target, so childCount tells how
		/// many trailing rows belong to them. The row itself then goes just before those rows. It
		/// is kept when the filter accepts it, kept alone when the filter asks to clear, or kept as
		/// a context row when any child was kept. Without a filter every row is kept.
		/// </summary>
		private FilterAction FilterRow(List<TreeTableRow> target, TreeTableRow row, bool insert, out int selectedIndex, out int insertedCount)
		{
			FilterAction action = FilterAction.SkipItem;
			insertedCount = 0;
			selectedIndex = -1;
			// Children are inserted only under an expanded row. A collapsed row's children are
			// still filtered, so a later Expand shows the filtered set.
			bool insertChildren = insert && row.IsExpanded;
			int childCount = 0;
			int childSelection = -1;
			if (row.FilterChildren)
			{
				if (row.AllChildren != null)
				{
					List<TreeTableRow> filteredChildren = new List<TreeTableRow>();
					for (int i = 0; i < row.AllChildren.Count; i++)
					{
						TreeTableRow child = row.AllChildren[i];
						int index = FilterChildRow(target, child, insertChildren, filteredChildren, ref action, ref childCount);
						if (index != -1)
						{
							childSelection = index;
						}
					}
					row.FilteredChildren = filteredChildren;
				}
				else
				{
					IList children = view.f9FE(row.Item);
					TreeTable childTable = view.n9Fp(row.Item);
					if (children != null && childTable != null)
					{
						childTable.poMw = GetTable(row).poMw + 1;
						row.Table = childTable;
						List<TreeTableRow> allChildren = new List<TreeTableRow>();
						List<TreeTableRow> filteredChildren = new List<TreeTableRow>();
						for (int j = 0; j < children.Count; j++)
						{
							object item = children[j];
							TreeTableRow child = new TreeTableRow(item, row);
							child.Index = j;
							child.IsExpanded = view.C9Fn(item);
							child.FilterChildren = view.n9Fi(item);
							int index = FilterChildRow(target, child, insertChildren, filteredChildren, ref action, ref childCount);
							if (index != -1)
							{
								childSelection = index;
							}
							allChildren.Add(child);
						}
						row.AllChildren = allChildren;
						row.FilteredChildren = filteredChildren;
					}
				}
			}
			if (filter != null)
			{
				// select asks for this row to become current; the filter also decides the action,
				// and CodeContexts is passed with the item.
				FilterAction rowAction = filter.GetFilterAction(row.Item, CodeContexts, out var select);
				// Example: target holds 4 rows and one child was appended at 4, so childCount is 1
				// and the row goes in at 5 - 1 = 4.
				int position = target.Count - childCount;
				if (rowAction == FilterAction.AddItem)
				{
					if (insert)
					{
						insertedCount = InsertRow(target, row, position) + childCount;
					}
					if (select)
					{
						selectedIndex = position;
					}
					else if (childSelection != -1)
					{
						// With children inserted, the parent now sits before them, so a child
						// selected at 4 is now at 5; with them not inserted, the parent's own
						// position is selected.
						selectedIndex = ((!insertChildren) ? position : (childSelection + 1));
					}
					if (action == FilterAction.SkipItem)
					{
						action = FilterAction.AddItem;
					}
				}
				else if (rowAction == FilterAction.ClearAndAdd)
				{
					// ClearAndAdd empties the whole target, including rows from earlier root
					// items, and leaves only this row and its subtree.
					target.Clear();
					if (row.FilterChildren && row.FilteredChildren != null)
					{
						row.FilteredChildren.Clear();
					}
					if (insert)
					{
						insertedCount = InsertRow(target, row, 0);
					}
					if (select)
					{
						selectedIndex = 0;
					}
					else if (childSelection != -1)
					{
						selectedIndex = ((!insertChildren) ? position : (childSelection + 1));
					}
					action = FilterAction.ClearAndAdd;
				}
				else if (action != FilterAction.SkipItem)
				{
					if (insert)
					{
						// Context rows are counted only when actually inserted.
						contextRowCount++;
						insertedCount = InsertRow(target, row, position) + childCount;
					}
					if (childSelection != -1)
					{
						selectedIndex = ((!insertChildren) ? position : (childSelection + 1));
					}
				}
			}
			else
			{
				int position = target.Count - childCount;
				if (insert)
				{
					insertedCount = InsertRow(target, row, position) + childCount;
				}
				action = FilterAction.AddItem;
			}
			return action;
		}

		/// <summary>
		/// Recurses through AllChildren, so it sees filtered-out and collapsed rows, but only under
		/// rows whose children have been built.
		/// </summary>
		private void CollectItems(IList result, IList<TreeTableRow> rows, Predicate<TreeTableRow> predicate)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				TreeTableRow row = rows[i];
				if (predicate(row))
				{
					result.Add(row.Item);
				}
				if (row.AllChildren != null)
				{
					CollectItems(result, row.AllChildren, predicate);
				}
			}
		}

		/// <summary>
		/// Walks rootRows, so the result follows tree order whatever the filter and expansion
		/// state. A null predicate matches only root rows. Items must be set, because its count
		/// sizes the result.
		/// </summary>
		public IList GetItems(Predicate<TreeTableRow> predicate)
		{
			if (predicate == null)
			{
				predicate = ((TreeTableRow row) => row.ParentRow == null);
			}
			ArrayList result = new ArrayList(items.Count);
			for (int i = 0; i < rootRows.Count; i++)
			{
				TreeTableRow row = rootRows[i];
				if (row.ParentRow == null)
				{
					if (predicate(row))
					{
						result.Add(row.Item);
					}
					if (row.AllChildren != null)
					{
						CollectItems(result, row.AllChildren, predicate);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Matches rows whose named value exists and equals value by object.Equals, so null matches
		/// only rows that store null.
		/// </summary>
		public IList GetItemsByValue(string name, object value)
		{
			return GetItems((TreeTableRow row) => row.RojC(name, out var rowValue) && object.Equals(rowValue, value));
		}

		/// <summary>
		/// The top edge uses the Top flag on the first visible row and the Line flag elsewhere; the
		/// bottom edge uses Bottom on the last visible row and Line elsewhere. Border rectangles of
		/// neighbouring rows share an edge, for example 0..21 and 21..42 with height 20 and
		/// borders, so inner lines land on the same pixel.
		/// </summary>
		private void DrawCellBorders(Graphics graphics, int row, ColumnBorder border, Rectangle bounds)
		{
			using (Pen pen = new Pen(borderColor))
			{
				int left = bounds.Left;
				int top = bounds.Top;
				int right = bounds.Right;
				int bottom = bounds.Bottom;
				ColumnBorder horizontalBorder = (row != firstVisibleRow) ? ColumnBorder.Line : ColumnBorder.Top;
				if ((border & horizontalBorder) != 0)
				{
					graphics.DrawLine(pen, left, top, right, top);
				}
				if ((border & ColumnBorder.Left) != 0)
				{
					graphics.DrawLine(pen, left, top, left, bottom);
				}
				if ((border & ColumnBorder.Right) != 0)
				{
					graphics.DrawLine(pen, right, top, right, bottom);
				}
				horizontalBorder = (row != visibleRowsEnd - 1) ? ColumnBorder.Line : ColumnBorder.Bottom;
				if ((border & horizontalBorder) != 0)
				{
					graphics.DrawLine(pen, left, bottom, right, bottom);
				}
			}
		}

		/// <summary>
		/// Skipped when both texts are empty, when the text is unchanged, when there is no filter,
		/// or during an update. When the filter allows it, the pass refines the rows now shown;
		/// otherwise it starts again from all root rows.
		/// </summary>
		public void ApplyFilter(string text)
		{
			string previousText = filterText;
			filterText = text;
			if ((string.IsNullOrEmpty(previousText) && string.IsNullOrEmpty(filterText)) || previousText == filterText || filter == null || IsUpdateLocked)
			{
				return;
			}
			contextRowCount = 0;
			filter.BeforeFiltration(filterText);
			int selectedIndex = -1;
			List<TreeTableRow> source = (filter.CanFilterPrevious(previousText, filterText) ? visibleRows : rootRows);
			List<TreeTableRow> filteredRows = new List<TreeTableRow>(source.Count);
			// Only top-level rows are passed in, because FilterRow recurses into their children
			// itself.
			for (int i = 0; i < source.Count; i++)
			{
				TreeTableRow row = source[i];
				if (row.ParentRow == null)
				{
					FilterRow(filteredRows, row, true, out var rowSelection, out var _);
					if (rowSelection != -1)
					{
						selectedIndex = rowSelection;
					}
				}
			}
			bool activate = filter.AfterFiltration();
			FilterEventArgs e = new FilterEventArgs(previousText, filterText, filteredRows);
			e.ActivateSelection = activate;
			e.SelectedIndex = selectedIndex;
			OnFiltered(e);
			visibleRows = filteredRows;
			IsSelectionActive = e.ActivateSelection;
			UpdateScrollSize();
			// The index from the Filtered handlers is clamped, so -1 selects row 0.
			SelectRow(e.SelectedIndex, RowChangeMode.Move, false);
			RefreshLayout(true);
		}

		/// <summary>
		/// The fill appears only while the selection is active, but the outline is drawn either
		/// way. A zero-width rectangle, such as the empty one DrawRowSelection can pass, draws
		/// nothing.
		/// </summary>
		private void DrawSelection(Graphics graphics, Rectangle bounds)
		{
			if (bounds.Width <= 0)
			{
				return;
			}
			if (IsSelectionActive)
			{
				if (selectionKind == SelectionKind.Strong)
				{
					using (Brush brush = new LinearGradientBrush(bounds, selectionGradientStartColor, selectionGradientEndColor, LinearGradientMode.Vertical))
					{
						graphics.FillRectangle(brush, bounds);
					}
				}
				else
				{
					using (Brush brush = new SolidBrush(selectionBackColor))
					{
						graphics.FillRectangle(brush, bounds);
					}
				}
			}
			using Pen pen = new Pen(selectionBorderColor);
			graphics.DrawRectangle(pen, bounds);
		}

		/// <summary>
		/// Joins runs of adjacent selectable columns into one rectangle, and a non-selectable
		/// column closes the run. With columns 0 and 1 selectable, 2 not and 3 selectable, two
		/// rectangles are drawn: 0..1 and 3. The ref index skips the columns covered by a span.
		/// </summary>
		private void DrawRowSelection(Graphics graphics, int rowIndex)
		{
			TreeTableRow row = visibleRows[rowIndex];
			TreeTable table = GetTable(row);
			Rectangle selection = Rectangle.Empty;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				TreeTableColumn column = table.Columns[i];
				if (column.IsSelectable)
				{
					Rectangle cellBounds = GetCellBounds(ref i, rowIndex, CellArea.Selection);
					if (selection == Rectangle.Empty)
					{
						selection = cellBounds;
					}
					else
					{
						selection = Rectangle.FromLTRB(selection.Left, selection.Top, cellBounds.Right, cellBounds.Bottom);
					}
				}
				if ((!column.IsSelectable && selection != Rectangle.Empty) || i == table.Columns.Count - 1)
				{
					DrawSelection(graphics, selection);
					selection = Rectangle.Empty;
				}
			}
		}

		/// <summary>
		/// One paint-argument object is reused for every cell of the visible rows; row, index,
		/// column, bounds and flags are overwritten before each cell object paints.
		/// </summary>
		private void DrawRows(Graphics graphics)
		{
			doM3 paintArgs = new doM3(this);
			paintArgs.woMR = graphics;
			paintArgs.koMo = false;
			paintArgs.qoMr = false;
			TreeTable resizeTable = ((hoverResizeTarget != null) ? GetTable(hoverResizeTarget.jojn()) : null);
			for (int i = firstVisibleRow; i < visibleRowsEnd && i < visibleRows.Count; i++)
			{
				TreeTableRow row = visibleRows[i];
				TreeTable table = GetTable(row);
				paintArgs.VoMv = row;
				paintArgs.zoMJ = i;
				paintArgs.qoMr = i == currentRow;
				if (paintArgs.qoMr)
				{
					DrawRowSelection(graphics, i);
				}
				for (int j = 0; j < table.Columns.Count; j++)
				{
					TreeTableColumn column = table.Columns[j];
					int lastColumn = j;
					paintArgs.JoMb = column;
					// The ref argument moves lastColumn to the end of the cell's span, so the
					// content covers every spanned column.
					paintArgs.GoMt = GetCellBounds(ref lastColumn, i, CellArea.Content);
					paintArgs.koMo = hoverCell != null && hoverCell.rojU() == i && hoverCell.Koj8() == j;
					foMn renderer = view.x9FI(row.Item, column);
					if (renderer != null)
					{
						renderer.H9F3(paintArgs);
					}
					// The index is reset because the previous call moved it; the border call moves
					// it again.
					lastColumn = j;
					Rectangle borderBounds = GetCellBounds(ref lastColumn, i, CellArea.Border);
					DrawCellBorders(graphics, i, column.Border, borderBounds);
					if (resizeTable != null && resizeTable == table && hoverResizeTarget.Koj8() == j)
					{
						using Pen pen = new Pen(Color.Black);
						graphics.DrawLine(pen, borderBounds.Right, borderBounds.Top, borderBounds.Right, borderBounds.Bottom);
					}
					// Jumps past the spanned columns: a span of 3 starting at column 1 leaves j at
					// 3, so the next pass starts at 4.
					j = lastColumn;
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			using (Brush brush = new SolidBrush(base.BackColor))
			{
				graphics.FillRectangle(brush, base.ClientRectangle);
			}
			DrawRows(graphics);
		}

		/// <summary>
		/// Layout needs a handle and a visible control; the first show is handled by
		/// OnVisibleChanged.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (base.IsHandleCreated && base.Visible)
			{
				RefreshLayout(true);
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (base.Visible && firstShow)
			{
				firstShow = false;
				RefreshLayout(true);
			}
		}

		/// <summary>
		/// A vertical scroll takes the event's new value as the offset for the visible range; other
		/// scrolls reuse the current vertical value.
		/// </summary>
		protected override void OnScroll(object sender, XtraScrollEventArgs e)
		{
			base.OnScroll(sender, e);
			if (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
			{
				RefreshLayout(false, e.NewValue);
			}
			else
			{
				RefreshLayout(false);
			}
		}

		protected override void OnMouseWheelCore(MouseEventArgs e)
		{
			Invalidate();
			base.OnMouseWheelCore(e);
			RefreshLayout(false);
		}

		/// <summary>
		/// Clearing both lists drops the row objects after the base control has been disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				rootRows.Clear();
				visibleRows.Clear();
			}
		}

		/// <summary>
		/// Without force, existing root rows are kept. Otherwise both lists are cleared and every
		/// item becomes a root row that goes through FilterRow. With a filter set, the pass is
		/// bracketed by BeforeFiltration and AfterFiltration and reported through Filtered with the
		/// same old and new text.
		/// </summary>
		private void RebuildRows(bool force)
		{
			if (rootRows.Count > 0 && !force)
			{
				return;
			}
			contextRowCount = 0;
			rootRows.Clear();
			visibleRows.Clear();
			// No items or no root table leaves both lists empty.
			if (!HasItems || rootTable == null)
			{
				return;
			}
			rootRows.Capacity = items.Count;
			visibleRows.Capacity = items.Count;
			itemsChangedDuringUpdate = false;
			if (filter != null)
			{
				filter.BeforeFiltration(filterText);
				int selectedIndex = -1;
				for (int i = 0; i < items.Count; i++)
				{
					object item = items[i];
					TreeTableRow row = new TreeTableRow(item);
					row.Index = i;
					rootRows.Add(row);
					row.IsExpanded = view.C9Fn(item);
					row.FilterChildren = view.n9Fi(item);
					FilterRow(visibleRows, row, true, out var rowSelection, out var _);
					if (rowSelection != -1)
					{
						selectedIndex = rowSelection;
					}
				}
				bool activate = filter.AfterFiltration();
				FilterEventArgs e = new FilterEventArgs(filterText, filterText, visibleRows);
				e.ActivateSelection = activate;
				e.SelectedIndex = selectedIndex;
				OnFiltered(e);
				IsSelectionActive = e.ActivateSelection;
				UpdateScrollSize();
				SelectRow(e.SelectedIndex, RowChangeMode.Move, false);
				return;
			}
			// Without a filter, FilterRow keeps every row and never selects one, so row 0 becomes
			// current.
			int selectedRow = 0;
			for (int j = 0; j < items.Count; j++)
			{
				object item = items[j];
				TreeTableRow row = new TreeTableRow(item);
				row.Index = j;
				rootRows.Add(row);
				row.IsExpanded = view.C9Fn(item);
				row.FilterChildren = view.n9Fi(item);
				FilterRow(visibleRows, row, true, out var rowSelection, out var _);
				if (rowSelection != -1)
				{
					selectedRow = rowSelection;
				}
			}
			UpdateScrollSize();
			SelectRow(selectedRow, RowChangeMode.Move, false);
		}

		/// <summary>
		/// Keeps the horizontal position and scrolls vertically only as far as needed. For example,
		/// with rows 20 high and no borders, row 10 spans 200..220; in a 150-high view at offset 0,
		/// y becomes 0 + 70 + 1 = 71.
		/// </summary>
		private Point GetScrollPositionForRow(int rowIndex)
		{
			int x = base.HorizontalScroll.Value;
			int y = base.VerticalScroll.Value;
			GetRowVerticalBounds(rowIndex, CellArea.Bounds, false, out var top, out var bottom);
			Rectangle visibleArea = new Rectangle(x, y, viewRectangle.Width, viewRectangle.Height);
			if (top < visibleArea.Top)
			{
				y = top;
			}
			else if (bottom > visibleArea.Bottom)
			{
				y = visibleArea.Top + (bottom - visibleArea.Bottom) + 1;
			}
			return new Point(x, y);
		}

		/// <summary>
		/// AutoScrollPosition takes the positive scroll offsets computed above.
		/// </summary>
		private void ScrollToRow(int rowIndex, bool refresh)
		{
			Point position = GetScrollPositionForRow(rowIndex);
			base.AutoScrollPosition = position;
			if (refresh)
			{
				RefreshLayout(false);
			}
		}

		/// <summary>
		/// Distance from one row's top to the next: the row height plus one pixel when rows have
		/// borders.
		/// </summary>
		public int GetRowStep()
		{
			int border = (hasRowBorders ? 1 : 0);
			return rowHeight + border;
		}

		/// <summary>
		/// Bounds spans the row plus a border pixel above and below, so neighbouring rows overlap
		/// by one pixel. With height 20 and borders, row 3 gives Bounds 63..85, Border 63..84,
		/// Selection 64..84 and Content 65..83. With relative set, the scroll offset is subtracted
		/// to get client coordinates.
		/// </summary>
		private void GetRowVerticalBounds(int rowIndex, CellArea area, bool relative, out int top, out int bottom)
		{
			int border = (hasRowBorders ? 1 : 0);
			top = rowIndex * (rowHeight + border);
			if (relative)
			{
				top -= base.VerticalScroll.Value;
			}
			bottom = top + rowHeight + border * 2;
			if (area == CellArea.Border)
			{
				top += border / 2;
				bottom -= (border + 1) / 2;
			}
			else if (area == CellArea.Selection)
			{
				top += border;
				bottom -= border;
			}
			else if (area == CellArea.Content)
			{
				top += border + 1;
				bottom -= border + 1;
			}
		}

		/// <summary>
		/// A span from view.y9Fh above 1 moves columnIndex to the last column it covers, for
		/// example index 2 with span 3 becomes 4; the span must fit within the table's columns.
		/// </summary>
		private TreeTableColumn GetLastSpannedColumn(ref int columnIndex, int rowIndex)
		{
			TreeTableRow row = visibleRows[rowIndex];
			ReadOnlyCollection<TreeTableColumn> columns = GetTable(row).Columns;
			TreeTableColumn column = columns[columnIndex];
			int span = view.y9Fh(row.Item, column);
			if (span > 1)
			{
				columnIndex = columnIndex + span - 1;
				column = columns[columnIndex];
			}
			return column;
		}

		/// <summary>
		/// The horizontal extent runs from the first column's yoXt to the last spanned column's
		/// yoXt plus xoX9. The area then adjusts it: Bounds grows onto left and right border lines,
		/// Border moves only the left edge onto the line, and Content applies the paddings.
		/// </summary>
		private Rectangle GetCellBounds(ref int columnIndex, int rowIndex, CellArea area)
		{
			GetRowVerticalBounds(rowIndex, area, true, out var top, out var bottom);
			TreeTableRow row = visibleRows[rowIndex];
			TreeTableColumn firstColumn = GetTable(row).Columns[columnIndex];
			TreeTableColumn lastColumn = GetLastSpannedColumn(ref columnIndex, rowIndex);
			int left = firstColumn.yoXt();
			int right = lastColumn.yoXt() + lastColumn.xoX9();
			switch (area)
			{
			case CellArea.Bounds:
				if ((firstColumn.Border & ColumnBorder.Left) != 0)
				{
					left--;
				}
				if ((lastColumn.Border & ColumnBorder.Right) != 0)
				{
					right++;
				}
				break;
			case CellArea.Selection:
				// Graphics.DrawRectangle paints one pixel beyond the width and height, so pulling
				// in right and bottom keeps the selection outline inside the cell.
				right--;
				bottom--;
				break;
			case CellArea.Border:
				if ((firstColumn.Border & ColumnBorder.Left) != 0)
				{
					left--;
				}
				break;
			case CellArea.Content:
				left += firstColumn.LeftPadding;
				right -= lastColumn.RightPadding;
				break;
			}
			return Rectangle.FromLTRB(left, top, right, bottom);
		}

		/// <summary>
		/// The double-click arguments are built from the hit-test result, with its point, row,
		/// column, row index and column index.
		/// </summary>
		private void OnRowDoubleClick(Gojk cell)
		{
			rowDoubleClick?.Invoke(this, new joWw(cell.vojI(), cell.jojn(), cell.aojY(), cell.rojU(), cell.Koj8()));
		}

		private void OnItemActivated()
		{
			itemActivated?.Invoke(this, EventArgs.Empty);
		}

		private void OnCurrentRowChanged()
		{
			currentRowChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnSelectionActiveChanged()
		{
			selectionActiveChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnColumnResized()
		{
			columnResized?.Invoke(this, EventArgs.Empty);
		}

		private void OnFiltered(FilterEventArgs e)
		{
			filtered?.Invoke(this, e);
		}

		private void OnItemPropertyChanged(object item, int index, string name, object oldValue, object newValue)
		{
			itemPropertyChanged?.Invoke(this, new ItemPropertyArgs(item, index, name, oldValue, newValue));
		}

		private void OnBeforeExpand(TreeCancelEventArgs e)
		{
			beforeExpand?.Invoke(this, e);
		}

		private void OnBeforeCollapse(TreeCancelEventArgs e)
		{
			beforeCollapse?.Invoke(this, e);
		}

		/// <summary>
		/// rowHeight adds 2 pixels to the view's height. Row borders are looked for only among the
		/// root table's columns, and l9F9 must return a table because its columns are read right
		/// away.
		/// </summary>
		private void ApplyViewSettings()
		{
			if (view != null)
			{
				rootTable = view.l9F9();
				rowHeight = view.g9FQ() + 2;
				for (int i = 0; i < rootTable.Columns.Count; i++)
				{
					if ((rootTable.Columns[i].Border & (ColumnBorder.Top | ColumnBorder.Bottom | ColumnBorder.Line)) != 0)
					{
						hasRowBorders = true;
						break;
					}
				}
				indentWidth = view.V9Fk();
			}
		}

		/// <summary>
		/// Example with step 21, offset 50 and height 100: first row 2, 4 whole rows, and leftovers
		/// 8 + 16 = 24 add one more row plus one for the 3-pixel rest, giving 6 rows and an end of
		/// 8. Rows 2 and 7 are the partly shown edges. A zero row height or client height leaves
		/// the old range in place.
		/// </summary>
		private void UpdateVisibleRange(int scrollOffset)
		{
			int height = base.ClientRectangle.Height;
			if (rowHeight == 0 || height == 0)
			{
				return;
			}
			int step = GetRowStep();
			firstVisibleRow = scrollOffset / step;
			visibleRowCount = height / step;
			int remainder = scrollOffset % step + height % step;
			visibleRowCount += remainder / step;
			if (remainder % step > 0)
			{
				visibleRowCount++;
			}
			visibleRowsEnd = firstVisibleRow + visibleRowCount;
		}

		/// <summary>
		/// The content ends at the bottom of the last row's Bounds; with no rows, index -1 gives
		/// just the border width, 0 or 1.
		/// </summary>
		private int GetContentHeight()
		{
			int bottom = 0;
			if (visibleRows != null)
			{
				GetRowVerticalBounds(visibleRows.Count - 1, CellArea.Bounds, false, out var _, out bottom);
			}
			return bottom;
		}

		/// <summary>
		/// The flag stays set while AutoScrollMinSize changes so that any layout request from that
		/// change is ignored; finally clears it even if the change throws.
		/// </summary>
		private void UpdateScrollSize()
		{
			try
			{
				updatingScroll = true;
				int height = GetContentHeight();
				base.AutoScrollMinSize = new Size(0, height);
				viewRectangle = base.ClientRectangle;
			}
			finally
			{
				updatingScroll = false;
			}
		}

		/// <summary>
		/// Absolute columns with a pixel width skip the cell object and return that width plus
		/// paddings. Other columns ask the cell object, and paddings are added only to a positive
		/// width, so a cell without an object measures 0.
		/// </summary>
		private int MeasureCell(Graphics graphics, AoKw cellArgs)
		{
			TreeTableColumn column = cellArgs.JoMb;
			if (column.SizeType == ColumnSizeType.Absolute && column.Width.WidthType == WidthValueType.Pixel)
			{
				return column.Width.Value + column.LeftPadding + column.RightPadding;
			}
			foMn renderer = view.x9FI(cellArgs.VoMv.Item, cellArgs.JoMb);
			int width = ((renderer != null) ? renderer.G9FJ(graphics, cellArgs) : 0);
			if (width > 0)
			{
				width += column.LeftPadding + column.RightPadding;
			}
			return width;
		}

		/// <summary>
		/// The first column starts at the table's indent ooMs, plus one pixel for a left border.
		/// Each later column starts after the previous one's yoXt plus xoX9, plus one pixel when
		/// either side of their shared edge has a border. For example, indent 40 and a left border
		/// give 41, and a 100-wide column then leads to 142 when a border separates them.
		/// </summary>
		private int CalculateColumnLeft(TreeTable table, int columnIndex)
		{
			TreeTableColumn column = table.Columns[columnIndex];
			if (columnIndex == 0)
			{
				return table.ooMs + ((column.Border & ColumnBorder.Left) != 0 ? 1 : 0);
			}
			TreeTableColumn previousColumn = table.Columns[columnIndex - 1];
			return previousColumn.yoXt() + previousColumn.xoX9() + (((previousColumn.Border & ColumnBorder.Right) != 0 || (column.Border & ColumnBorder.Left) != 0) ? 1 : 0);
		}

		/// <summary>
		/// When the row's right edge is -1 or less, the width runs from the row's left edge to the
		/// client's right edge.
		/// </summary>
		private int GetAvailableWidth(int rowIndex)
		{
			Rectangle bounds = GetRowBounds(rowIndex);
			if (bounds.Right <= -1)
			{
				return base.ClientSize.Width - bounds.Left;
			}
			return bounds.Width;
		}

		/// <summary>
		/// Minimum and maximum are resolved against the available width of the control that
		/// cellArgs.ooKs returns. Negative widths become the minimum, and a maximum of 0 or less
		/// means no upper limit.
		/// </summary>
		private int ClampColumnWidth(int width, AoKw cellArgs)
		{
			int availableWidth = cellArgs.ooKs().GetAvailableWidth(cellArgs.zoMJ);
			int minWidth = cellArgs.JoMb.MinWidth.GetValueInPixel(availableWidth);
			int maxWidth = cellArgs.JoMb.MaxWidth.GetValueInPixel(availableWidth);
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
		/// Lays out the table of the row at rowIndex once; after that, RoXv set means it is only
		/// collected for stretching. Widths are sampled from at most 75 rows for top-level tables
		/// and 20 for nested ones, counted from rowIndex. Nested tables met on the way are laid out
		/// recursively, and a row at the same or a higher level from another table ends the pass.
		/// </summary>
		private void LayoutTable(ref int rowIndex, Graphics graphics, bool collectStretched, List<TreeTable> stretchedTables)
		{
			TreeTableRow row = visibleRows[rowIndex];
			TreeTable table = GetTable(row);
			int level = table.poMw;
			if (table.RoXv)
			{
				if (stretchedTables != null && table.StrechColumns.Count > 0 && collectStretched)
				{
					stretchedTables.Add(table);
				}
				return;
			}
			AoKw cellArgs = new AoKw(this);
			int maxRows = ((level == 0) ? 75 : 20);
			int measuredRows = 0;
			table.ooMs = level * indentWidth;
			for (int i = rowIndex; i < visibleRows.Count && measuredRows < maxRows; i++)
			{
				TreeTableRow currentTableRow = visibleRows[i];
				TreeTable currentTable = GetTable(currentTableRow);
				bool measured = measuredRows > 0;
				cellArgs.VoMv = currentTableRow;
				cellArgs.zoMJ = i;
				if (currentTable == table)
				{
					int totalWidth = 0;
					for (int j = 0; j < table.Columns.Count; j++)
					{
						TreeTableColumn column = table.Columns[j];
						cellArgs.JoMb = column;
						// A spanning cell is not measured on its own: it counts as 0 on the first
						// sampled row and keeps the stored width on later rows.
						int width = ((view.y9Fh(currentTableRow.Item, column) > 1) ? (measured ? column.roXQ() : 0) : MeasureCell(graphics, cellArgs));
						if (!measured && column.SizeType == ColumnSizeType.Sparse)
						{
							stretchedTables.Add(table);
						}
						// The first sampled row can be widened by a percent width; later rows can
						// only grow the stored width.
						width = (measured ? Math.Max(column.roXQ(), width) : Math.Max(width, GetPercentWidth(cellArgs)));
						int clampedWidth = ClampColumnWidth(width, cellArgs);
						column.NoXp(clampedWidth);
						column.eoXk(clampedWidth);
						column.koXr(CalculateColumnLeft(table, j));
						totalWidth += column.roXQ();
					}
					// The table width only grows across rows and passes.
					table.doXu = (table.voMz = Math.Max(totalWidth, table.doXu));
				}
				else
				{
					if (currentTable.poMw <= level)
					{
						break;
					}
					// The recursive call advances i past the nested table's rows, so this loop
					// continues after them.
					LayoutTable(ref i, graphics, collectStretched, stretchedTables);
				}
				measuredRows++;
				// Hands the last processed row back so the caller's loop skips rows laid out here.
				rowIndex = i;
			}
			table.RoXv = true;
		}

		/// <summary>
		/// Only resizable Auto columns with a positive percent width give a width, resolved against
		/// the row's available width; others give 0.
		/// </summary>
		private int GetPercentWidth(AoKw cellArgs)
		{
			TreeTableColumn column = cellArgs.JoMb;
			if (column.SizeType != ColumnSizeType.Auto || !column.IsResizable || column.Width.WidthType != WidthValueType.Percent || column.Width.Value <= 0)
			{
				return 0;
			}
			int maxWidth = cellArgs.ooKs().GetAvailableWidth(cellArgs.zoMJ);
			return column.Width.GetValueInPixel(maxWidth);
		}

		/// <summary>
		/// Lays out each table seen in the visible range once per pass, starting at its first
		/// visible row; LayoutTable moves i past the rows it handled.
		/// </summary>
		private void LayoutVisibleTables(bool collectStretched, List<TreeTable> stretchedTables)
		{
			if (visibleRows.Count == 0)
			{
				return;
			}
			using Graphics graphics = CreateGraphics();
			List<TreeTable> processedTables = new List<TreeTable>();
			for (int i = firstVisibleRow; i < visibleRowsEnd && i < visibleRows.Count; i++)
			{
				TreeTable table = GetTable(i);
				if (processedTables.LastIndexOf(table) < 0)
				{
					LayoutTable(ref i, graphics, collectStretched, stretchedTables);
					processedTables.Add(table);
				}
			}
		}

		/// <summary>
		/// Used after expand and collapse. Passing false means tables already laid out are not
		/// collected again, so only freshly measured tables are stretched.
		/// </summary>
		private void LayoutTableAt(int index)
		{
			if (index < visibleRows.Count && index >= 0)
			{
				using (Graphics graphics = CreateGraphics())
				{
					List<TreeTable> stretchedTables = new List<TreeTable>();
					LayoutTable(ref index, graphics, false, stretchedTables);
					StretchTables(stretchedTables);
				}
			}
		}

		/// <summary>
		/// Splits the width left in the view evenly among the table's stretch columns and widens
		/// its Sparse columns by that share. Column positions are recomputed in order, so each left
		/// edge follows the widened column before it. For example, a view 800 wide, indent 20 and
		/// columns totalling 500 leave 280, which gives 140 to each of two stretch columns.
		/// </summary>
		private void StretchTables(List<TreeTable> tables)
		{
			if (tables == null)
			{
				return;
			}
			for (int i = 0; i < tables.Count; i++)
			{
				TreeTable table = tables[i];
				// Starting again from the unstretched width keeps repeated passes from adding
				// width twice.
				table.voMz = table.doXu;
				int freeWidth = viewRectangle.Width - (table.ooMs + table.voMz);
				if (freeWidth <= 0)
				{
					continue;
				}
				int extraWidth = freeWidth / table.StrechColumns.Count;
				int stretchedCount = 0;
				for (int j = 0; j < table.Columns.Count; j++)
				{
					TreeTableColumn column = table.Columns[j];
					column.koXr(CalculateColumnLeft(table, j));
					if (column.SizeType == ColumnSizeType.Sparse)
					{
						column.NoXp(column.roXQ() + extraWidth);
						table.voMz += extraWidth;
						stretchedCount++;
					}
				}
			}
		}

		private void RefreshLayout(bool collectStretched)
		{
			RefreshLayout(collectStretched, base.VerticalScroll.Value);
		}

		/// <summary>
		/// Updates the scroll size first, because the visible range and later scrolling depend on
		/// the content height; then it computes the visible range, lays out only tables in that
		/// range, stretches them and repaints.
		/// </summary>
		private void RefreshLayout(bool collectStretched, int scrollOffset)
		{
			if (IsUpdateLocked || updatingScroll)
			{
				return;
			}
			UpdateScrollSize();
			UpdateVisibleRange(scrollOffset);
			List<TreeTable> stretchedTables = new List<TreeTable>();
			LayoutVisibleTables(collectStretched, stretchedTables);
			StretchTables(stretchedTables);
			Invalidate();
		}

		/// <summary>
		/// Lays out only the table at index instead of every visible table.
		/// </summary>
		private void RefreshAfterExpand(int index)
		{
			UpdateScrollSize();
			UpdateVisibleRange(base.VerticalScroll.Value);
			LayoutTableAt(index);
			Invalidate();
		}

		/// <summary>
		/// Move always moves. ActivateOrMove moves only while the selection is active; otherwise it
		/// just activates, so the first arrow press on an inactive list leaves the row in place.
		/// MoveAndActivate does both. The index is wrapped or clamped, and the return value tells
		/// callers whether to scroll.
		/// </summary>
		private bool SetCurrentRow(int index, RowChangeMode mode, bool invalidate, bool wrap = false)
		{
			bool move = false;
			bool activate = false;
			if (mode == RowChangeMode.Move)
			{
				move = true;
			}
			else if (mode == RowChangeMode.ActivateOrMove)
			{
				if (IsSelectionActive)
				{
					move = true;
				}
				else
				{
					activate = true;
				}
			}
			else if (mode == RowChangeMode.MoveAndActivate)
			{
				move = true;
				activate = true;
			}
			if (move)
			{
				index = (wrap ? WrapRowIndex(index) : ClampRowIndex(index));
				currentRow = index;
				OnCurrentRowChanged();
			}
			if (activate)
			{
				IsSelectionActive = true;
			}
			if (invalidate && (move || activate))
			{
				Invalidate();
			}
			return move;
		}

		/// <summary>
		/// Handles a single step past an end: -1 becomes the last row and the row count becomes 0.
		/// </summary>
		private int WrapRowIndex(int index)
		{
			if (index < 0)
			{
				index = visibleRows.Count - 1;
			}
			else if (index >= visibleRows.Count)
			{
				index = 0;
			}
			return index;
		}

		/// <summary>
		/// Only one bound is applied per call, so on an empty list -1 becomes 0; readers such as
		/// CurrentItem treat that as no row through their count check.
		/// </summary>
		private int ClampRowIndex(int index)
		{
			if (index < 0)
			{
				index = 0;
			}
			else if (index >= visibleRows.Count)
			{
				index = visibleRows.Count - 1;
			}
			return index;
		}

		/// <summary>
		/// Scrolls only when the current row actually moved, and refresh controls both the repaint
		/// and the layout after scrolling.
		/// </summary>
		private void SelectRow(int index, RowChangeMode mode, bool refresh, bool wrap = false)
		{
			if (SetCurrentRow(index, mode, refresh, wrap))
			{
				ScrollToRow(currentRow, refresh);
			}
		}

		/// <summary>
		/// Works only while the selection is active. Right moves to the first child when the row is
		/// expanded and its next row is a direct child. Left moves to the parent.
		/// </summary>
		private bool NavigateHierarchy(bool toChild)
		{
			bool handled = false;
			if (currentRow >= 0 && currentRow < visibleRows.Count)
			{
				TreeTableRow row = visibleRows[currentRow];
				if (IsSelectionActive)
				{
					if (toChild)
					{
						int childIndex = currentRow + 1;
						if (row.IsExpanded && childIndex < visibleRows.Count && visibleRows[childIndex].ParentRow == row)
						{
							SelectRow(childIndex, RowChangeMode.ActivateOrMove, true);
						}
					}
					else if (row.ParentRow != null)
					{
						// The parent lies somewhere before the row, so scanning walks back from
						// the previous row until it reaches the parent.
						int parentIndex = currentRow - 1;
						while (parentIndex >= 0 && visibleRows[parentIndex] != row.ParentRow)
						{
							parentIndex--;
						}
						SelectRow(parentIndex, RowChangeMode.ActivateOrMove, true);
					}
					// For child rows the key counts as handled even when no move happened.
					handled = row.ParentRow != null;
					if (!handled)
					{
						TreeTable table = GetTable(currentRow);
						for (int i = 0; i < table.Columns.Count; i++)
						{
							// For a root row the key counts as handled only when one of its cell
							// objects is a coMD.
							if (handled = view.x9FI(row.Item, table.Columns[i]) is coMD)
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
		/// With an active selection, every cell object of the current row receives the key, even
		/// after one has handled it. If none did, the key drives navigation: arrows, page keys by
		/// the visible row count, Ctrl+PageUp and Ctrl+PageDown to the ends, and Return to
		/// activate. The control repaints after every key.
		/// </summary>
		private bool ProcessKey(Keys keyData)
		{
			bool handled = false;
			if (IsSelectionActive && currentRow >= 0 && currentRow < visibleRows.Count)
			{
				TreeTableRow row = visibleRows[currentRow];
				TreeTable table = GetTable(row);
				AoKw cellArgs = new AoKw(this);
				cellArgs.VoMv = row;
				cellArgs.zoMJ = currentRow;
				for (int i = 0; i < table.Columns.Count; i++)
				{
					TreeTableColumn column = table.Columns[i];
					foMn renderer = view.x9FI(row.Item, column);
					if (renderer != null)
					{
						cellArgs.JoMb = column;
						handled |= renderer.a9Fx(keyData, cellArgs);
					}
				}
			}
			if (!handled)
			{
				// Called for every unhandled key so the timing record stays current, although only
				// Up and Down use the result.
				bool isRepeat = IsKeyRepeat(keyData);
				if (handled = keyData == Keys.Up)
				{
					SelectRow(currentRow - 1, RowChangeMode.ActivateOrMove, true, !isRepeat && WrapAround);
				}
				else if (handled = keyData == Keys.Down)
				{
					SelectRow(currentRow + 1, RowChangeMode.ActivateOrMove, true, !isRepeat && WrapAround);
				}
				else if (keyData == Keys.Left)
				{
					handled = NavigateHierarchy(false);
				}
				else if (keyData == Keys.Right)
				{
					handled = NavigateHierarchy(true);
				}
				else if (handled = keyData == Keys.PageUp)
				{
					SelectRow(currentRow - visibleRowCount, RowChangeMode.MoveAndActivate, true);
				}
				else if (handled = keyData == Keys.PageDown)
				{
					SelectRow(currentRow + visibleRowCount, RowChangeMode.MoveAndActivate, true);
				}
				else if (handled = keyData == (Keys.Control | Keys.PageUp))
				{
					SelectRow(0, RowChangeMode.MoveAndActivate, true);
				}
				else if (handled = keyData == (Keys.Control | Keys.PageDown))
				{
					SelectRow(visibleRows.Count - 1, RowChangeMode.MoveAndActivate, true);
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
		/// A key counts as repeated when it matches the previous one within 200 ms. Every call
		/// records the new time, so a held key keeps counting as repeated.
		/// </summary>
		private bool IsKeyRepeat(Keys keyData)
		{
			DateTime now = DateTime.Now;
			bool isRepeat = keyData == lastKey.Key && (now - lastKey.Value).TotalMilliseconds < 200.0;
			lastKey = new KeyValuePair<Keys, DateTime>(keyData, now);
			return isRepeat;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			return ProcessKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Message 256 is WM_KEYDOWN. The current modifier keys are combined with the key code so
		/// combinations such as Ctrl+PageDown match, and a handled key is marked with result 1 and
		/// not passed on.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			bool handled = false;
			if (m.Msg == 256)
			{
				handled = ProcessKey((Keys)(m.WParam.ToInt32() | (int)Control.ModifierKeys));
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

		private Gojk HitTest(Point point)
		{
			qojA resizeHit;
			return HitTest(point, out resizeHit);
		}

		/// <summary>
		/// The row comes from the y position plus the scroll offset divided by the row step.
		/// Columns are checked in order, and the resize zone is tested only at the last column of a
		/// span. When the point falls in that zone, resizeHit is set and the returned cell is null,
		/// because the column's right edge has been pulled in first.
		/// </summary>
		private Gojk HitTest(Point point, out qojA resizeHit)
		{
			resizeHit = null;
			Gojk result = null;
			if (visibleRows.Count == 0)
			{
				return null;
			}
			int rowIndex = (point.Y + base.VerticalScroll.Value) / GetRowStep();
			if (rowIndex < 0 || rowIndex >= visibleRows.Count)
			{
				return null;
			}
			TreeTableRow row = visibleRows[rowIndex];
			TreeTable table = GetTable(row);
			int span = 0;
			int spanned = 0;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				TreeTableColumn column = table.Columns[i];
				bool found = false;
				int right = column.yoXt() + column.xoX9();
				if (span == 0)
				{
					span = view.y9Fh(row.Item, column);
				}
				spanned++;
				if (span == spanned)
				{
					span = (spanned = 0);
					if (column.IsResizable)
					{
						int nextIndex = i + 1;
						int handleRight = right;
						if (nextIndex < table.Columns.Count)
						{
							// The resize zone runs from the column's right edge to the next
							// column's left edge; after the last column it covers the right border
							// pixel.
							handleRight = table.Columns[nextIndex].yoXt();
						}
						else
						{
							handleRight += (((column.Border & ColumnBorder.Right) != 0) ? 1 : 0);
						}
						int gap = handleRight - right;
						// Zones narrower than 5 pixels are widened evenly to both sides: a 1-pixel
						// gap moves each side by 2, giving 5 pixels.
						if (gap < 5)
						{
							right -= (5 - gap) / 2;
							handleRight += (5 - gap) / 2;
						}
						if (point.X >= right && point.X < handleRight)
						{
							resizeHit = new qojA(point, row, column, rowIndex, i);
							found = true;
						}
					}
				}
				if (point.X >= column.yoXt() && point.X < right)
				{
					result = new Gojk(point, row, column, rowIndex, i);
					found = true;
				}
				if (found)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Any button takes focus, but only the left button continues. The hit test also sets
		/// resizeTarget, which starts a drag even when no cell is returned. The cell object may
		/// handle the press itself; otherwise the row becomes current and the selection active,
		/// without scrolling.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Select();
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			Gojk cell = HitTest(e.Location, out resizeTarget);
			if (cell == null)
			{
				return;
			}
			TreeTableRow row = cell.jojn();
			TreeTableColumn column = cell.aojY();
			int rowIndex = cell.rojU();
			foMn renderer = view.x9FI(row.Item, column);
			bool handled = false;
			if (renderer != null)
			{
				doM9 mouseArgs = new doM9(this, e.Location, e.Button);
				mouseArgs.VoMv = row;
				mouseArgs.JoMb = column;
				mouseArgs.zoMJ = rowIndex;
				handled |= renderer.o9FU(mouseArgs);
			}
			if (!handled)
			{
				SetCurrentRow(rowIndex, RowChangeMode.MoveAndActivate, true);
			}
			else
			{
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			resizeTarget = null;
		}

		/// <summary>
		/// The cell object gets the double click first, and RowDoubleClick is raised only when it
		/// declines.
		/// </summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			Gojk cell = HitTest(e.Location);
			if (cell != null)
			{
				TreeTableRow row = cell.jojn();
				TreeTableColumn column = cell.aojY();
				int rowIndex = cell.rojU();
				foMn renderer = view.x9FI(row.Item, column);
				bool handled = false;
				if (renderer != null)
				{
					doM9 mouseArgs = new doM9(this, e.Location, e.Button);
					mouseArgs.VoMv = row;
					mouseArgs.JoMb = column;
					mouseArgs.zoMJ = rowIndex;
					handled |= renderer.O9FT(mouseArgs);
				}
				if (!handled)
				{
					OnRowDoubleClick(cell);
				}
				Invalidate();
			}
		}

		/// <summary>
		/// During a drag, the new width is the column width saved at the press plus the horizontal
		/// distance moved, then clamped. For example, a 120-wide column pressed at x = 300 and
		/// dragged to 340 asks for 160. The column becomes Absolute, the table width changes by the
		/// difference, later columns shift and stretch is reapplied.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (resizeTarget != null)
			{
				TreeTableColumn column = resizeTarget.aojY();
				TreeTable table = GetTable(resizeTarget.jojn());
				int delta = e.X - resizeTarget.vojI().X;
				AoKw cellArgs = new AoKw(this);
				cellArgs.JoMb = resizeTarget.aojY();
				cellArgs.zoMJ = resizeTarget.rojU();
				cellArgs.VoMv = resizeTarget.jojn();
				int width = ClampColumnWidth(resizeTarget.HojF() + delta, cellArgs);
				column.SizeType = ColumnSizeType.Absolute;
				table.doXu += width - column.roXQ();
				column.eoXk(width);
				column.NoXp(width);
				for (int i = table.Columns.IndexOf(column) + 1; i < table.Columns.Count; i++)
				{
					table.Columns[i].koXr(CalculateColumnLeft(table, i));
				}
				if (table.StrechColumns.Count > 0)
				{
					StretchTables(new List<TreeTable> { table });
				}
				OnColumnResized();
			}
			else
			{
				qojA resizeHit;
				// Without a drag, the hover cell and resize handle are tracked so the cursor and
				// highlight follow the mouse.
				hoverCell = HitTest(e.Location, out resizeHit);
				base.Cursor = ((resizeHit == null) ? Cursors.Default : Cursors.VSplit);
				if (highlightResizeHandle)
				{
					hoverResizeTarget = resizeHit;
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Leaving the control ends any drag and clears the hover state, so no stale highlight is
		/// painted.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hoverCell = null;
			hoverResizeTarget = null;
			resizeTarget = null;
			Invalidate();
		}
	}
}
