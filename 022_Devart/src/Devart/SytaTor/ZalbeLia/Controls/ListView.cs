/*
 * Shows completion items as owner-drawn rows of a scrollable tree table, with keyboard, mouse,
 * check-box and column-splitter handling. DataSource picks a per-context view, fills the
 * TreeTableModel, and the model's NodesInserted, ItemsMapped and LoadUpDone events then drive
 * relayout, shifts of the selected row and the events raised to the owner. A layout pass
 * recomputes the scroll extent, works out the window of visible rows from the scroll position,
 * measures the columns of the tables seen in that window, widens Fill columns and repaints.
 * Painting, measuring and hit testing all read the column positions and widths that this pass
 * stores on the tables. The selected row index and the activation flag are shared by painting, key
 * handling and the events, and are changed only through SetSelectableRowIndexAndResize.
 */
using DevExpress.XtraEditors;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Controls.TreeTableControl;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.View;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Ind8;

namespace Devart.SytaTor.ZalbeLia.Controls
{
	internal class ListView : XtraScrollableControl
	{
		/// <summary>
		/// Selects which rectangle GetCellBounds returns: the whole cell slot, a frame one pixel
		/// smaller on the right and bottom for the selection border, or the content area inset by
		/// column padding.
		/// </summary>
		private enum CellArea
		{
			Cell,
			Frame,
			Content
		}

		/// <summary>
		/// Main table of the current view; rows whose parent row has a child table are laid out in
		/// that table instead, as GetRowTable shows.
		/// </summary>
		private Table _table;
		private readonly TreeTableModel _model;
		/// <summary>
		/// One view per ListViewKind, built on the first DataSource call and reused afterwards; it
		/// stays null until then, so Font and ApplyFontColorOptions check for null.
		/// </summary>
		private SortedList<ListViewKind, CompletionListView> _complitionListViews;
		/// <summary>
		/// Copy of ClientRectangle taken by UpdateClientArea; its width sizes whole-row cells and
		/// stretching, and its size bounds the auto-scroll target.
		/// </summary>
		private Rectangle _clientArea;
		/// <summary>
		/// First row index in the visible window (inclusive), derived from the scroll position in
		/// UpdateVisibleIndices.
		/// </summary>
		private int _firstVisibleNode;
		/// <summary>
		/// Number of rows touching the viewport, partial rows included; PageUp and PageDown also
		/// move by this many rows.
		/// </summary>
		private int _visibleNodesCount;
		/// <summary>
		/// One past the last row in the visible window, so the window is [_firstVisibleNode,
		/// _lastVisibleNode).
		/// </summary>
		private int _lastVisibleNode;
		/// <summary>
		/// Index into the model's flat row list, read by SelectedItem, SelectedPath and key
		/// handling; it is set only through SetSelectableRowIndexAndResize.
		/// </summary>
		private int _selectedRow;
		/// <summary>
		/// Cell under the mouse, used by PaintRow to set IsHover on exactly one cell.
		/// </summary>
		private CellHitInfo _cursorHoverInfo;
		/// <summary>
		/// Splitter under the mouse; PaintRow draws a black line at its position in every visible
		/// row of the same table.
		/// </summary>
		private SplitterHitInfo _hotSplitter;
		/// <summary>
		/// Splitter being dragged; set by a left-button press on a splitter and cleared on mouse up
		/// or leave.
		/// </summary>
		private SplitterHitInfo _draggedSplitter;
		/// <summary>
		/// Last Up or Down key seen by CheckIndexRange and the tick count when it arrived, for
		/// auto-repeat detection.
		/// </summary>
		private (Keys keys, int tc) _lastRepeatedKeys;
		/// <summary>
		/// While UpdateClientArea changes AutoScrollMinSize, UpdateLayoutInternal returns at once,
		/// so any layout request raised during that change does not start a nested pass.
		/// </summary>
		private bool _isUpdatingClientArea;
		/// <summary>
		/// Kept in step with ScrollBarSmallChange by the RowHeight setter.
		/// </summary>
		private int _rowHeight;
		/// <summary>
		/// When false, the selection is drawn as a border without fill, cell key handling is
		/// skipped, Left and Right do nothing, and Up or Down only turns this flag on.
		/// </summary>
		private bool _allowEmitActivated;
		/// <summary>
		/// Pixels of left indent per nesting level of a table; replaced by the view's value in
		/// UpdateView.
		/// </summary>
		private int _tableIndent = 20;
		/// <summary>
		/// True until the control first becomes visible, when a full layout is run once.
		/// </summary>
		private bool _layoutPending = true;
		/// <summary>
		/// Items whose rows are checked; ChangeCheckedState keeps it in step with the rows, and
		/// this same set is the argument of CheckedChanged.
		/// </summary>
		private readonly HashSet<CompletionItem> _checked = new HashSet<CompletionItem>();
		private Color _selectedRowBorderColor = Color.FromArgb(49, 128, 179);
		private Color _selectedRowColor = Color.Blue;
		private Color _separatorColor = Color.LightGray;

		public event EventHandler<ListItemEventArgs> ListItemDoubleClicked;

		public event EventHandler ListItemActivated;

		public event EventHandler<ItemMappingDoneEventArgs> ItemsMapped;

		public event EventHandler<IEnumerable<CompletionItem>> CheckedChanged;

		public event EventHandler SelectionChanged;

		public event EventHandler<LoadUpResult> TypingContinuousLoaded;

		/// <summary>
		/// Subscribes to the model before anything else so that every model change reaches the
		/// layout and selection handlers.
		/// </summary>
		public ListView()
		{
			_model = new TreeTableModel();
			_model.NodesInserted += OnNodesInserted;
			_model.ItemsMapped += OnModelItemsMapped;
			_model.LoadUpDone += OnLoadUpDone;

			// All painting goes through OnPaint into a double buffer, and ResizeRedraw repaints
			// the whole control when its size changes.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			AutoScroll = true;
		}

		public Color GetSeparatorColor() => _separatorColor;

		public void SetSeparatorColor(Color value) => _separatorColor = value;

		public int GetNodesCount() => _model.GetNodesCount();

		/// <summary>
		/// A new font is pushed into every per-kind view so their measurements follow it.
		/// </summary>
		public override Font Font
		{
			get => base.Font;
			set
			{
				base.Font = value;
				_complitionListViews?.ForEach(i => i.Value.UpdateFromOptions(value));
			}
		}

		public bool NotFound => _model.GetRowsCount() == 0;

		/// <summary>
		/// Activation is offered only while the selected row is at least partly inside the visible
		/// window.
		/// </summary>
		public bool CanEmitActivated => RowIsVisible(_selectedRow, true);

		public int RowHeight
		{
			get => _rowHeight;
			// One scroll-bar arrow step moves the list by exactly one row.
			private set => _rowHeight = ScrollBarSmallChange = value;
		}

		[Browsable(false)]
		public object SelectedItem => _model.GetRow(_selectedRow)?.OriginalItem;

		[Browsable(false)]
		public TreePath SelectedPath => GetPath(_selectedRow);

		/// <summary>
		/// Pixel offset of the selected row from the top of the first visible row; with row 7
		/// selected, row 5 first and 18-pixel rows it is (7 - 5) * 18 = 36.
		/// </summary>
		[Browsable(false)]
		public int SelectedItemOffset => (_selectedRow - _firstVisibleNode) * _rowHeight;

		public bool AllowEmitActivated()
		{
			return _allowEmitActivated;
		}

		private void AllowEmitActivated(bool value)
		{
			_allowEmitActivated = value;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeTableView View { get; private set; }

		[Browsable(false)]
		public int VisibleRootNodesCount => _model.GetRowsCount();

		/// <summary>
		/// Reads the SelectedLine element of the Text font-and-colors options and uses its back
		/// color for both the selection fill and border; the casts and the SortedList indexer throw
		/// if the option is absent or of another type.
		/// </summary>
		public void ApplyFontColorOptions()
		{
			var element = (Devart.Shell.Common.TextElement)
				((SortedList<string, Devart.Shell.Common.ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["SelectedLine"];

			_selectedRowColor = element.BackColor;
			_selectedRowBorderColor = element.BackColor;
			if (_complitionListViews != null)
				_complitionListViews.ForEach(i => i.Value.UpdateMarkerColors());
		}

		/// <summary>
		/// Turns activation off, empties the model and the checked set, then UpdateView(null)
		/// detaches the current view, leaving View and _table null.
		/// </summary>
		public void Clear()
		{
			AllowEmitActivated(false);
			_model.DeleteRows();
			_checked.Clear();
			UpdateView(null);
		}

		public void SetSelectedRow(string value)
		{
			_model.SetSelectedRow(value);
		}

		/// <summary>
		/// Returns -1 only when there is no table; First throws InvalidOperationException when no
		/// column is named NameColumn.
		/// </summary>
		public int GetNameColumnX()
		{
			return _table?.Columns.First(c => c.Name == "NameColumn")?.X ?? -1;
		}

		/// <summary>
		/// The view is chosen before filling because FillItems receives it; without a context the
		/// default CodeContexts value is passed, and layout runs only when at least one row was
		/// produced.
		/// </summary>
		public void DataSource(MemberListViewModel memberListViewModel, CompletionMode completionMode)
		{
			UpdateView(memberListViewModel);
			_model.FillItems(GetItems(memberListViewModel, completionMode), View, memberListViewModel.Filter, memberListViewModel.ContextInfo.Context?.CodeContext.Id ?? default(CodeContexts));
			if (_model.GetRowsCount() > 0)
			{
				UpdateLayout(true);
			}
		}

		/// <summary>
		/// Clear runs after base disposal and, through UpdateView(null), also removes the
		/// Invalidated handler from the view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				Clear();
			}
		}

		protected override void OnMouseWheelCore(MouseEventArgs e)
		{
			if (e.Delta == 0)
				return;

			Invalidate();
			// Each wheel notch reports a Delta of 120, so one notch scrolls three rows, for
			// example 3 * 18 * 120 / 120 = 54 pixels with an 18-pixel row. A negative Delta
			// scrolls down, and a larger Delta scrolls a longer distance.
			int value = VerticalScroll.Value - 3 * RowHeight * e.Delta / 120;

			// Keeps the scroll value inside the scroll bar's range, so wheeling past either end
			// stops at the first or last position.
			if (value < VerticalScroll.Minimum)
				value = VerticalScroll.Minimum;
			if (value > VerticalScroll.Maximum)
				value = VerticalScroll.Maximum;

			VerticalScroll.Value = value;

			// Passing false means fixed-layout tables are not queued for stretching in this pass.
			UpdateLayout(false);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (IsHandleCreated && Visible)
			{
				UpdateLayout(true);
			}
		}

		/// <summary>
		/// For vertical scrolling the event's NewValue is used as the scroll top, rather than
		/// reading VerticalScroll.Value.
		/// </summary>
		protected override void OnScroll(object se, XtraScrollEventArgs e)
		{
			base.OnScroll(se, e);
			if (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
			{
				UpdateLayoutInternal(false, e.NewValue);
				return;
			}
			UpdateLayout(false);
		}

		/// <summary>
		/// Layout is deferred until the control is first shown and then done once.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible && _layoutPending)
			{
				_layoutPending = false;
				UpdateLayout(true);
			}
		}

		/// <summary>
		/// Only expanded rows with children collapse; the selection is then moved so it stays on
		/// the same row or on the collapsed parent.
		/// </summary>
		private void CollapseRow(ITreeTableRow row, int rowIndex)
		{
			if (!row.IsExpanded || row.Children == null || row.Children.Count == 0)
				return;

			row.IsExpanded = false;
			_model.CollapseRow(row, rowIndex);

			// Example: collapsing row 3 with 4 children removes rows 4 to 7; a selection at 10
			// moves to 6, one at 5 moves to 3, and one at 3 or above stays put.
			if (_selectedRow > rowIndex + row.Children.Count)
			{
				SetSelectableRowIndexAndResize(_selectedRow - row.Children.Count, false, true, Keys.None);
			}
			else if (_selectedRow > rowIndex)
			{
				SetSelectableRowIndexAndResize(rowIndex, false, true, Keys.None);
			}

			Invalidate();
		}

		/// <summary>
		/// Builds one common view and six lined views that differ only in three boolean flags; all
		/// share the provider's container and context environment, then their marker colors are
		/// refreshed.
		/// </summary>
		private void CreateListViews(MemberListViewModel memberListViewModel)
		{
			IIocContainer container = ServiceManager.GetContainer(memberListViewModel.ProviderId);
			_complitionListViews = new SortedList<ListViewKind, CompletionListView>()
			{
				[ListViewKind.Common] = new ComplitionListViewManager(container, Font),
				[ListViewKind.Qualified] = new LinedListViewManager(container, Font, false, false, false)
				{
					Environment = memberListViewModel.ContextInfo.Environment
				},
				[ListViewKind.QualifiedFromTableAlias] = new LinedListViewManager(container, Font, false, true, false)
				{
					Environment = memberListViewModel.ContextInfo.Environment
				},
				[ListViewKind.AfterFrom] = new LinedListViewManager(container, Font, true, false, true)
				{
					Environment = memberListViewModel.ContextInfo.Environment
				},
				[ListViewKind.AfterCreate] = new LinedListViewManager(container, Font, true, false, false)
				{
					Environment = memberListViewModel.ContextInfo.Environment
				},
				[ListViewKind.SelectStar] = new LinedListViewManager(container, Font, true, true, false)
				{
					Environment = memberListViewModel.ContextInfo.Environment
				},
				[ListViewKind.Json] = new LinedListViewManager(container, Font, true, true, true)
				{
					Environment = memberListViewModel.ContextInfo.Environment
				}
			};
			_complitionListViews.ForEach(i => i.Value.UpdateMarkerColors());
		}

		/// <summary>
		/// RaiseItemsMapped also runs a full layout; then the extent is refreshed and the mapped
		/// selection is made visible, with FilterChanged deciding whether the selection is shown as
		/// active.
		/// </summary>
		private void HandleItemsMapped(ItemMappingDoneEventArgs args)
		{
			RaiseItemsMapped(args);
			UpdateClientArea();
			SetSelectableRowIndexAndResize(args.SelectedRowIndex, true, args.FilterChanged, Keys.None);
			Invalidate();
		}

		/// <summary>
		/// The callback returns the index to continue from, so a callback that handled several rows
		/// can skip past them; the loop stays inside both the visible window and the row count.
		/// </summary>
		private void EnumerateRows(Func<int, int> funcOnRow)
		{
			for (int i = _firstVisibleNode; i < _lastVisibleNode && i < _model.GetRowsCount(); i++)
			{
				i = funcOnRow(i);
			}
		}

		/// <summary>
		/// Computes a cell rectangle in control coordinates, with the row's top taken relative to
		/// the first visible row; indicesInGroup lists earlier columns without a cell of their own
		/// that the next painted cell should cover.
		/// </summary>
		private Rectangle GetCellBounds(int visibleRow, int columnIndex, IList<int> indicesInGroup,
			bool isWholeRowCell, CellArea area)
		{
			var columns = GetRowTable(visibleRow).Columns;
			var column = columns[columnIndex];

			int x = 0;
			if (indicesInGroup == null || indicesInGroup.Count == 0)
			{
				x = column.X;
			}
			else
			{
				// With a group, x starts at the first grouped column, adds the widths of columns
				// from there to this one, then subtracts the widths of the later group members;
				// columns 0 (X 20, width 30), 1 (X 50, width 40) and 2 (width 50) with group [0,
				// 1] give 20 + 40 - 40 = 20.
				var firstColumnInGroupIndex = indicesInGroup.First();
				x = columns[firstColumnInGroupIndex].X;
				firstColumnInGroupIndex++;
				while (firstColumnInGroupIndex < columnIndex)
				{
					x += columns[firstColumnInGroupIndex].DisplayWidth;
					firstColumnInGroupIndex++;
				}
				x -= indicesInGroup.Skip(1).Sum(i => columns[i].DisplayWidth);
			}

			// This variable holds the right edge, not a width: it starts at x and adds this
			// column's width, and a whole-row cell keeps adding every following column.
			var width = x;
			do
			{
				width += columns[columnIndex++].DisplayWidth;
			}
			while (isWholeRowCell && columnIndex < columns.Count);

			// A non-Auto cell also spans its merged columns; in the example above the right edge
			// becomes 20 + 50 + 30 + 40 = 140, the right edge of column 2.
			if (column.SizeMode != ColumnSizeMode.Auto)
			{
				width += indicesInGroup != null ? indicesInGroup.Sum(i => columns[i].DisplayWidth) : 0;
			}

			// Row 7 with row 5 first and 18-pixel rows gives top 36 and bottom 54.
			var top = (visibleRow - _firstVisibleNode) * _rowHeight;
			var bottom = top + _rowHeight;

			if (area == CellArea.Frame)
			{
				// Shrinking the frame by one pixel keeps DrawRectangle's border inside the cell
				// slot.
				width -= 1;
				bottom -= 1;
			}
			else if (area == CellArea.Content)
			{
				x += column.PaddingLeft;
				// A whole-row cell takes its right padding from the last column, since it ends
				// there.
				width -= (isWholeRowCell ? columns.Last() : column).PaddingRight;
			}
			// FromLTRB takes right and bottom edges, which is why the accumulated right edge is
			// passed as the third argument.
			return Rectangle.FromLTRB(x, top, width, bottom);
		}

		private IEnumerable<ICompletionItem> GetItems(MemberListViewModel memberListViewModel, CompletionMode completionMode)
		{
			// With no active scope, no declaration lookup is done and only snippets can be listed.
			var items = string.IsNullOrEmpty(memberListViewModel.ActiveScope) ? new List<ICompletionItem>() : GetCompletionItems(memberListViewModel);

			// Snippets are appended only in completion mode 0 and only when the CodeSnippets
			// feature is available.
			if (completionMode == 0 && ServiceManager.Features.IsAvailable("CodeSnippets"))
			{
				// Add snippets to list
				IList<ICompletionItem> snippetItems = new CodeSnippetCollection(memberListViewModel.ProviderId).GetSuitableResult(memberListViewModel.Feature);
				if (snippetItems != null)
				{
					items.AddRange(snippetItems);
				}
			}
			return items;
		}

		private List<ICompletionItem> GetCompletionItems(MemberListViewModel memberListViewModel)
		{
			((IDeclarationRepositorySnapshot)ServiceManager.GetService<IDeclarationRepository>()).CreateSnapshot(memberListViewModel.ActiveScope);

			List<ICompletionItem> results = ItemMapper.GetItems(memberListViewModel);

			// For incomplete results a ToggleExpandItem is placed first, at row 0.
			if (memberListViewModel.IncompleteInfo.IsIncomplete)
				results.Insert(0, new ToggleExpandItem(memberListViewModel.IncompleteInfo));

			return results;
		}

		/// <summary>
		/// Returns the scroll position that brings the given row fully into view, changing only the
		/// vertical part and only when the row lies outside the client area.
		/// </summary>
		private Point GetAutoScrollPosition(int nodeIndex)
		{
			int horizontalScrollPosition = HorizontalScroll.Value;
			int verticalScrollPosition = VerticalScroll.Value;

			var activeRowTop = nodeIndex * _rowHeight;
			var activeRowBottom = activeRowTop + _rowHeight;

			var arrayRectangle = new Rectangle(horizontalScrollPosition, verticalScrollPosition, _clientArea.Width, _clientArea.Height);

			if (activeRowTop < arrayRectangle.Top)
			{
				verticalScrollPosition = activeRowTop;
			}
			else if (activeRowBottom > arrayRectangle.Bottom)
			{
				// Example: 18-pixel rows, a 100-pixel client area at scroll 0 and row 6 (108 to
				// 126) give 0 + 26 + 1 = 27, so the row's bottom lands inside the viewport.
				verticalScrollPosition = arrayRectangle.Top + (activeRowBottom - arrayRectangle.Bottom) + 1;
			}

			return new Point(horizontalScrollPosition, verticalScrollPosition);
		}

		/// <summary>
		/// Child rows use their parent's child table; top-level rows, and a missing row, use the
		/// main table.
		/// </summary>
		private Table GetRowTable(ITreeTableRow row)
			=> row?.ParentRow?.ChildTable ?? _table;

		private Table GetRowTable(int rowIndex)
			=> GetRowTable(_model.GetRow(rowIndex));

		/// <summary>
		/// Walks from the row up through its parents, then reverses so the path runs from root to
		/// row.
		/// </summary>
		private TreePath GetPath(int rowIndex)
		{
			var path = new List<object>();
			for (var node = _model.GetRow(rowIndex); node != null; node = node.ParentRow)
			{
				path.Add(node.OriginalItem);
			}

			path.Reverse();
			return new TreePath(path);
		}

		private TreeTableView GetModelView(MemberListViewModel memberListViewModel)
		{
			if (memberListViewModel == null) return null;
			if (_complitionListViews == null)
				CreateListViews(memberListViewModel);

			// Without ContextInfo the default ListViewKind view is used.
			return _complitionListViews[memberListViewModel.ContextInfo?.ViewKind ?? default(ListViewKind)];
		}

		private bool IsToggleExpandRow(int index)
			=> _model.GetRow(index)?.OriginalItem is ToggleExpandItem;

		/// <summary>
		/// With partiallyVisible true any row in the window counts; otherwise only the first and
		/// last rows of the window are checked against the viewport edges.
		/// </summary>
		private bool RowIsVisible(int index, bool partiallyVisible)
		{
			var showed = _firstVisibleNode <= index && _lastVisibleNode > index;
			if (!showed || partiallyVisible)
				return showed;
			if (index == _lastVisibleNode - 1)
			{
				// Example: window rows 5 to 10 with 18-pixel rows give row 10 a bottom of 108;
				// with a 100-pixel client area it is not fully visible.
				var rowRect = GetCellBounds(index, 0, null, true, CellArea.Cell);
				return rowRect.Bottom <= _clientArea.Bottom;
			}
			if (index == _firstVisibleNode)
			{
				return GetCellBounds(index, 0, null, true, CellArea.Cell).Top >= 0;
			}
			return showed;
		}

		private void HandleListItemDoubleClicked(CellHitInfo hitInfo)
		{
			// The current activation flag travels with the event so handlers know whether the
			// selection was active.
			ListItemDoubleClicked?.Invoke(this, new ListItemEventArgs(hitInfo.Row, AllowEmitActivated()));
		}

		private void HandleListItemActivated()
		{
			ListItemActivated?.Invoke(this, EventArgs.Empty);
		}

		private void RaiseItemsMapped(ItemMappingDoneEventArgs args)
		{
			ItemsMapped?.Invoke(this, args);
			// Raising the event is followed by a full layout so the new rows are measured.
			UpdateLayout(true);
		}

		private void EmitSelectionChanged()
		{
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Pushes a state to direct children only; when checking, children that are not searchable
		/// are skipped, but unchecking reaches them too.
		/// </summary>
		private void VisitCheckable(ITreeTableRow row, CheckState checkState)
		{
			if (row.Children == null)
				return;

			foreach (ITreeTableRow child in row.Children)
			{
				if (child.OriginalItem is CompletionItem completionItem && completionItem.IsNotSearchable() &&
					checkState == CheckState.Checked)
					continue;
				if (child.CheckState != checkState)
					ChangeCheckedState(child, checkState);
			}
		}

		/// <summary>
		/// The cast requires every checkable row to hold a CompletionItem; any other item throws
		/// InvalidCastException.
		/// </summary>
		private void ChangeCheckedState(ITreeTableRow row, CheckState checkState)
		{
			row.SetCheckedState(checkState);
			if (checkState == CheckState.Checked)
			{
				_checked.Add((CompletionItem)row.OriginalItem);
			}
			else
			{
				_checked.Remove((CompletionItem)row.OriginalItem);
			}
		}

		/// <summary>
		/// Derives a parent's state from its searchable children: all equal gives that state, any
		/// mix gives Indeterminate, so Checked, Checked, Unchecked becomes Indeterminate; if no
		/// child counts, the parent is left unchanged.
		/// </summary>
		private void SetParentCheckState(ITreeTableRow row)
		{
			CheckState? state = null;
			foreach (ITreeTableRow child in row.Children)
			{
				var item = child.OriginalItem as CompletionItem;
				if (item != null && item.IsNotSearchable())
					continue;
				if (!state.HasValue)
					state = child.CheckState;
				else if (state.Value != child.CheckState)
				{
					state = CheckState.Indeterminate;
					break;
				}
			}

			if (state.HasValue)
				ChangeCheckedState(row, state.Value);
		}

		/// <summary>
		/// Toggles a row's check; Unchecked and Indeterminate both become Checked.
		/// </summary>
		private void ChangeChecked(ITreeTableRow row, int rowIndex)
		{
			CheckState checkState = row.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;

			// An incomplete item must first be expanded so its children exist; if expanding fails,
			// nothing is changed and no event is raised.
			if (checkState == CheckState.Checked && row.OriginalItem is CompletionItem item && item.IsIncomplete())
			{
				if (!_model.ExpandRow(row, rowIndex))
				{
					return;
				}
			}

			ChangeCheckedState(row, checkState);

			// A child updates its parent's combined state, while a top-level row pushes its new
			// state down to its children.
			if (row.ParentRow != null)
				SetParentCheckState(row.ParentRow);
			else
				VisitCheckable(row, checkState);

			Invalidate();

			CheckedChanged?.Invoke(this, _checked);
		}

		/// <summary>
		/// Reusing the same view only marks the main table as unmeasured; a new view swaps the
		/// Invalidated subscription and takes its row height, two pixels taller than the view's,
		/// and its indent.
		/// </summary>
		private void UpdateView(MemberListViewModel memberListViewModel)
		{
			TreeTableView provider = GetModelView(memberListViewModel);
			if (View != null && provider == View)
			{
				_table.IsMeasured = false;
				return;
			}
			if (View != null)
			{
				View.Invalidated -= InvalidateOnViewChange;
			}

			View = provider;
			_table = View?.GetMainTable();

			if (View != null)
			{
				RowHeight = View.GetRowHeight() + 2;
				_tableIndent = View.GetTablesIndent();
				View.Invalidated += InvalidateOnViewChange;
			}
		}

		/// <summary>
		/// Fills the whole client area with BackColor before rows are drawn, since all painting is
		/// done here.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;

			using (Brush brush = new SolidBrush(BackColor))
			{
				graphics.FillRectangle(brush, ClientRectangle);
			}

			PaintLines(graphics);
		}

		/// <summary>
		/// Zero or negative widths are skipped; the fill appears only while activation is allowed,
		/// the border always.
		/// </summary>
		private void DrawSelection(Graphics graphics, Rectangle rect)
		{
			if (rect.Width <= 0)
				return;

			if (AllowEmitActivated())
			{
				using (Brush brush = new SolidBrush(_selectedRowColor))
				{
					graphics.FillRectangle(brush, rect);
				}
			}

			using (Pen pen = new Pen(_selectedRowBorderColor))
			{
				graphics.DrawRectangle(pen, rect);
			}
		}

		/// <summary>
		/// One args object is reused for every row and cell; paintedCount counts rows drawn in this
		/// pass, starting at 0 for the first visible row.
		/// </summary>
		private void PaintLines(Graphics graphics)
		{
			var args = new CellPaintEventArgs(this);
			args.Graphics = graphics;
			args.IsHover = false;
			Table hotTable = _hotSplitter != null ? GetRowTable(_hotSplitter.Row) : null;
			int paintedCount = 0;
			EnumerateRows(i =>
			{
				PaintRow(args, i, hotTable, paintedCount++);
				return i;
			});
		}

		/// <summary>
		/// Paints the cells of one row left to right, keeping in currentIndices the columns that
		/// merge into the next painted cell.
		/// </summary>
		private void PaintRow(CellPaintEventArgs args, int index, Table hotTable, int paintedCount)
		{
			ITreeTableRow node = _model.GetRow(index);
			Table table = GetRowTable(node);
			args.Row = node;
			args.RowIndex = index;
			bool drawSelection = args.IsSelected = index == _selectedRow;
			var columns = table.Columns;
			var currentIndices = new List<int>(columns.Count);
			for (int j = 0; j < columns.Count; j++)
			{
				TreeTableColumn column = columns[j];
				bool isWholeRowCell = View.IsWholeRowOccupying(node.OriginalItem, column);
				Rectangle cellBounds = GetCellBounds(index, j, currentIndices, isWholeRowCell, CellArea.Content);
				// The bounds are moved up by the row's offset when fewer rows were painted than
				// that offset or when the cell starts below the row's slot.
				if (paintedCount < index - _firstVisibleNode || cellBounds.Top > (index - _firstVisibleNode) * _rowHeight)
				{
					cellBounds.Offset(new Point(0, -(index - _firstVisibleNode) * _rowHeight));
				}

				args.CheckState = node.CheckState;
				args.Column = column;
				args.Bounds = cellBounds;
				args.CheckType = node.CheckType;
				args.IsHover = _cursorHoverInfo != null && _cursorHoverInfo.RowIndex == index && _cursorHoverInfo.ColumnIndex == j;

				// The selection is drawn once per row, at the first column that shows selection,
				// and extends to the row's end.
				if (drawSelection && column.ShowSelection)
				{
					Rectangle rect = GetCellBounds(index, j, currentIndices, true, CellArea.Frame);
					DrawSelection(args.Graphics, rect);
					drawSelection = false;
				}
				ICell cell = View.GetControl(node.OriginalItem, column);
				if (cell != null)
				{
					cell.Paint(args);
					// After a non-Auto cell paints, the merged group it covered is emptied; a
					// cell-less column that merges with the next one joins the group.
					if (column.SizeMode != ColumnSizeMode.Auto)
					{
						currentIndices.Clear();
					}
				}
				else if (column.MergesWithNext)
				{
					currentIndices.Add(j);
				}

				// The hot splitter line sits at the left edge of the column after the splitter's
				// column, so it is drawn in each row of the same table.
				if (hotTable != null && ReferenceEquals(hotTable, table) && _hotSplitter.ColumnIndex + 1 == j)
				{
					using (var pen = new Pen(Color.Black))
					{
						var splitterPosition = cellBounds.Left - column.PaddingLeft;
						args.Graphics.DrawLine(pen, splitterPosition, cellBounds.Top, splitterPosition, cellBounds.Bottom - 1);
					}
				}

				// A whole-row cell covers the remaining columns, so they are not painted.
				if (isWholeRowCell)
					break;
			}
		}

		/// <summary>
		/// Remeasures from a given row, used after rows are inserted; out-of-range indices are
		/// ignored.
		/// </summary>
		private void RowToDraw(int row)
		{
			if (row >= _model.GetRowsCount() || row < 0)
				return;

			using (var graphics = CreateGraphics())
			{
				var list = new List<Table>();
				CalculateVisibleValues(ref row, graphics, false, list);
				StretchColumns(list);
			}
		}

		/// <summary>
		/// Measures rows of one table starting at startIndex, recursing into deeper nested tables
		/// and stopping at a row of a table at the same or a shallower level; on return startIndex
		/// holds the last row it processed.
		/// </summary>
		private void CalculateVisibleValues(ref int startIndex, Graphics graphics, bool layoutChanged, List<Table> stretchTables)
		{
			ITreeTableRow row = _model.GetRow(startIndex);
			Table table = GetRowTable(row);
			int levelOfTables = table.NestingLevel;
			// Fixed-layout tables are never measured; they are queued for stretching only on a
			// layout change that has Fill-sized columns to widen.
			if (table.HasFixedLayout)
			{
				if (stretchTables != null && table.StretchColumns.Count > 0 && layoutChanged)
				{
					stretchTables.Add(table);
				}
				return;
			}

			// At most 75 rows of a top-level table and 20 rows of a nested table are measured per
			// call.
			int maxRowsCalced = levelOfTables == 0 ? 75 : 20;
			int n = 0;
			table.Indent = levelOfTables * _tableIndent;
			for (var l = startIndex; l < _model.GetRowsCount() && n < maxRowsCalced; l++)
			{
				var currentRow = _model.GetRow(l);
				Table table2 = GetRowTable(currentRow);
				if (ReferenceEquals(table2, table))
				{
					// Rows after the first measured one are inner rows and can only widen a
					// column, so each column ends up as wide as its widest measured cell.
					CalculateCellSize(currentRow, table, graphics, n > 0, l, out var stretchColumnDisplayed);
					if (stretchColumnDisplayed)
					{
						stretchTables.Add(table);
					}
				}
				else
				{
					if (table2.NestingLevel <= levelOfTables)
						break;
					// The recursion advances l past the nested rows it measured.
					CalculateVisibleValues(ref l, graphics, layoutChanged, stretchTables);
				}
				n++;
				startIndex = l;
			}
			// Nested tables are marked measured, while the main table is left unmarked.
			if (!ReferenceEquals(table, _table))
			{
				table.IsMeasured = true;
			}
		}

		/// <summary>
		/// Measures each table seen in the visible window at most once per pass, resuming after the
		/// rows each measuring call has processed.
		/// </summary>
		private void CalculateVisibleRows(bool layoutChanged, List<Table> stretchTables)
		{
			if (_model.GetRowsCount() == 0)
				return;

			using (var graphics = CreateGraphics())
			{
				var calculatedTables = new List<Table>();
				EnumerateRows(i =>
				{
					var table = GetRowTable(i);
					if (calculatedTables.LastIndexOf(table) < 0)
					{
						CalculateVisibleValues(ref i, graphics, layoutChanged, stretchTables);
						calculatedTables.Add(table);
					}
					return i;
				});
			}
		}

		/// <summary>
		/// Only resizable Relative columns with a positive percentage width get a width resolved
		/// against the row's width; all others get 0.
		/// </summary>
		private int GetRelativeWidth(CellEventArgs args)
		{
			var column = args.Column;
			if (column.SizeMode != ColumnSizeMode.Relative || !column.CanBeResized ||
				column.PreferredWidth.Unit != WidthUnit.Percent || column.PreferredWidth.Value <= 0)
				return 0;

			int rowWidth = GetRowWidth(args.RowIndex);
			return column.PreferredWidth.Resolve(rowWidth);
		}

		/// <summary>
		/// Places each column right after the previous one and gives it a width, clamped by its
		/// limits; a whole-row cell takes all the client width left from its X.
		/// </summary>
		private void CalculateCellSize(ITreeTableRow row, Table table, Graphics graphics, bool isInnerRow, int rowIndex, out bool stretchColumnDisplayed)
		{
			var arg = new CellEventArgs(this) { RowIndex = rowIndex, Row = row };

			stretchColumnDisplayed = false;
			int pathWidth = 0;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				TreeTableColumn column = table.Columns[i];
				arg.Column = column;
				bool isWholeRowCell = View.IsWholeRowOccupying(row.OriginalItem, column);
				column.X = GetColumnX(table, i);
				int cellWidth = isWholeRowCell ? _clientArea.Width - column.X : CalculateActualCellWidth(graphics, arg);
				// A Fill column in the first measured row flags the table for stretching.
				if (!isInnerRow && column.SizeMode == ColumnSizeMode.Fill)
				{
					stretchColumnDisplayed = true;
				}
				cellWidth = isInnerRow
					? Math.Max(column.Width, cellWidth)
					: Math.Max(cellWidth, GetRelativeWidth(arg));

				column.DisplayWidth = column.Width = AdjustCellSizeAccordingToConstraint(cellWidth, arg);
				pathWidth += column.Width;
			}

			// The table's width only grows during measuring, from the largest column sum seen.
			table.ContentWidth = table.Width = Math.Max(pathWidth, table.ContentWidth);
		}

		/// <summary>
		/// Depends on the previous column already being placed, so columns must be positioned in
		/// order: indent 20 and a 30-pixel first column put the second at X 50.
		/// </summary>
		private int GetColumnX(Table table, int index)
		{
			int x = 0;
			if (index == 0)
			{
				x = table.Indent;
			}
			else
			{
				var prevColumn = table.Columns[index - 1];
				x = prevColumn.X + prevColumn.DisplayWidth;
			}

			return x;
		}

		/// <summary>
		/// Auto columns with a pixel width skip measuring; a cell measure of zero or less is
		/// returned without padding and later raised to the minimum width.
		/// </summary>
		private int CalculateActualCellWidth(Graphics graphics, CellEventArgs arg)
		{
			var column = arg.Column;
			if (column.SizeMode == ColumnSizeMode.Auto && column.PreferredWidth.Unit == WidthUnit.Pixel)
			{
				return column.PreferredWidth.Value + column.PaddingLeft + column.PaddingRight;
			}

			var cell = View.GetControl(arg.Row.OriginalItem, arg.Column);
			int cellWidth = cell != null ? cell.Measure(graphics, arg) : 0;
			if (cellWidth <= 0)
				return cellWidth;

			return cellWidth + column.PaddingLeft + column.PaddingRight;
		}

		/// <summary>
		/// The scroll extent is the row count times the row height, for example 40 rows of 18
		/// pixels give 720.
		/// </summary>
		private void UpdateClientArea()
		{
			_isUpdatingClientArea = true;
			try
			{
				var height = CalculateHeight();
				AutoScrollMinSize = new Size(0, height);
				_clientArea = ClientRectangle;
			}
			finally
			{
				_isUpdatingClientArea = false;
			}
		}

		private int CalculateHeight() => _model.GetRowsCount() * RowHeight;

		/// <summary>
		/// Uses the frame of the whole row; a right edge at -1 or less falls back to the client
		/// width minus the row's left edge.
		/// </summary>
		private int GetRowWidth(int rowIndex)
		{
			Rectangle bounds = GetCellBounds(rowIndex, 0, null, true, CellArea.Frame);
			if (bounds.Right <= -1)
			{
				return ClientSize.Width - bounds.Left;
			}
			return bounds.Width;
		}

		/// <summary>
		/// Negative or too small widths become the minimum; a maximum of 0 or less means no upper
		/// limit, so with limits 50 and 200, 30 becomes 50 and 250 becomes 200.
		/// </summary>
		private int AdjustCellSizeAccordingToConstraint(int width, CellEventArgs args)
		{
			int rowWidth = GetRowWidth(args.RowIndex);
			int minWidth = args.Column.MinWidth.Resolve(rowWidth);
			int maxWidth = args.Column.MaxWidth.Resolve(rowWidth);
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
		/// Spreads the space left in the client area evenly over the Fill columns and shifts later
		/// columns right; the remainder of the integer division stays unused.
		/// </summary>
		private void StretchColumns(List<Table> tables)
		{
			if (tables == null)
				return;

			for (var i = 0; i < tables.Count; i++)
			{
				var table = tables[i];
				table.Width = table.ContentWidth;
				var freeSpace = _clientArea.Width - (table.Indent + table.Width);
				if (freeSpace <= 0)
					continue;

				var delta = freeSpace / table.StretchColumns.Count;
				var numberOfStretchedColumns = 0;
				for (var j = 0; j < table.Columns.Count; j++)
				{
					var column = table.Columns[j];
					// Example: client width 500, content 400, Fill columns A and C around B: delta
					// 50, A grows to 150, B and C move right by 50, C grows by 50 and the table
					// becomes 500 wide.
					column.X = column.X + numberOfStretchedColumns * delta;
					if (column.SizeMode == ColumnSizeMode.Fill)
					{
						column.DisplayWidth = column.Width = column.Width + delta;
						table.Width = table.Width + delta;
						numberOfStretchedColumns++;
					}
				}
			}
		}

		/// <summary>
		/// After an insertion only the scroll extent, the visible window and rows from the
		/// insertion point are updated before repainting.
		/// </summary>
		private void RefreshFrom(int rowIndex)
		{
			UpdateClientArea();
			UpdateVisibleIndices(VerticalScroll.Value);
			RowToDraw(rowIndex);
			Invalidate();
		}

		private void UpdateLayout(bool layoutChanged)
		{
			UpdateLayoutInternal(layoutChanged, VerticalScroll.Value);
		}

		/// <summary>
		/// The order matters: the extent depends on the row count, the window on the extent and
		/// scroll position, measuring on the window, and stretching on measured content widths.
		/// </summary>
		private void UpdateLayoutInternal(bool layoutChanged, int scrollTop)
		{
			if (_isUpdatingClientArea)
				return;

			UpdateClientArea();
			UpdateVisibleIndices(scrollTop);
			var stretchTables = new List<Table>();
			CalculateVisibleRows(layoutChanged, stretchTables);
			StretchColumns(stretchTables);
			Invalidate();
		}

		/// <summary>
		/// Leaves the window unchanged when the row height or client height is zero.
		/// </summary>
		private void UpdateVisibleIndices(int scrollTop)
		{
			int visibleHeigh = ClientRectangle.Height;
			if (RowHeight == 0 || visibleHeigh == 0)
				return;

			_firstVisibleNode = scrollTop / RowHeight;
			_visibleNodesCount = visibleHeigh / RowHeight;
			// Example: scroll top 27, client height 100, 18-pixel rows give first row 1 and 5 full
			// rows; the remainder 9 + 10 = 19 adds one row and its leftover one more, so rows 1 to
			// 7 show and the last index is 8.
			var remainder = (scrollTop % RowHeight + visibleHeigh % RowHeight);
			_visibleNodesCount += remainder / RowHeight;

			if (remainder % RowHeight > 0)
				_visibleNodesCount++;

			_lastVisibleNode = _firstVisibleNode + _visibleNodesCount;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Command keys and WM_KEYDOWN messages both reach HandleKeyDown, so navigation works
			// whichever path delivers the key.
			return HandleKeyDown(keyData) || base.ProcessCmdKey(ref msg, keyData);
		}

		private bool AllowCircularList => ServiceManager.Options.GetValue<bool>("ZalbeLiaOptions", "AllowCircularList");

		private int CheckIndexRange(int index, Keys key)
		{
			// Wrapping applies only to single Up or Down presses with the AllowCircularList option
			// on; held keys and all other keys clamp to the ends.
			bool allowLoopedSelection = (key == Keys.Up || key == Keys.Down) && !IsKeyRepeated(key) && AllowCircularList;
			if (index < 0)
			{
				// Example with 10 rows: -1 becomes 9 when wrapping and 0 otherwise; 10 becomes 0
				// or 9.
				index = allowLoopedSelection ? _model.GetRowsCount() - 1 : 0;
			}
			else if (index >= _model.GetRowsCount())
			{
				index = allowLoopedSelection ? 0 : _model.GetRowsCount() - 1;
			}

			return index;
		}

		/// <summary>
		/// Records the key and time on every call, so a second press of the same key within 200 ms
		/// counts as repeated.
		/// </summary>
		private bool IsKeyRepeated(Keys keys)
		{
			int tickCount = System.Environment.TickCount;
			bool keyPressedRepeatedly = keys == _lastRepeatedKeys.keys && tickCount - _lastRepeatedKeys.tc < 200;
			_lastRepeatedKeys = (keys, tickCount);
			return keyPressedRepeatedly;
		}

		/// <summary>
		/// Activate handles the command alone; the other flags can combine and run in order:
		/// collapse, expand, toggle check, then move to the next row if it has the same parent.
		/// </summary>
		private void SelectItem(CellCommand value, ITreeTableRow row, int rowIndex)
		{
			if (value.HasFlag(CellCommand.Activate))
			{
				HandleListItemActivated();
				return;
			}
			if (value.HasFlag(CellCommand.Collapse))
			{
				CollapseRow(row, rowIndex);
			}
			if (value.HasFlag(CellCommand.Expand))
			{
				_model.ExpandRow(row, rowIndex);
			}
			if (value.HasFlag(CellCommand.ToggleCheck))
			{
				ChangeChecked(row, rowIndex);
			}
			if (value.HasFlag(CellCommand.SelectNextSibling))
			{
				var item = _model.GetRow(rowIndex + 1);
				if (item != null && ReferenceEquals(item.ParentRow, row.ParentRow))
				{
					SetSelectableRowIndexAndResize(rowIndex + 1, true, true, Keys.None);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Offers the key to every cell of the selected row and runs each returned command; the key
		/// counts as handled if any cell returned a command.
		/// </summary>
		private bool HandleInnerCells(Keys key)
		{
			var row = _model.GetRow(_selectedRow);
			Table table = GetRowTable(row);
			var args = new CellKeyEventArgs(this) { Row = row, RowIndex = _selectedRow };
			bool handled = false;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				args.Column = table.Columns[i];
				var control = View.GetControl(row.OriginalItem, args.Column);
				if (control != null)
				{
					var value = control.ProcessKey(key, args);
					handled |= value != CellCommand.None;
					SelectItem(value, row, _selectedRow);
				}
			}
			return handled;
		}

		private bool HandleKeyDown(Keys key)
		{
			var handled = false;
			if (_model.GetRowsCount() > 0)
			{
				// Cells get the key only while activation is allowed and the selection is inside
				// the row range.
				handled = AllowEmitActivated() && _selectedRow >= 0 && _selectedRow < _model.GetRowsCount() && HandleInnerCells(key);
				if (!handled)
				{
					// The assignment inside the condition both tests the key and marks it handled.
					if (handled = key == Keys.Up)
					{
						// Up and Down pass their key so CheckIndexRange can wrap and
						// SetSelectableRowIndexAndResize can apply its first-press rule.
						SetSelectableRowIndexAndResize(_selectedRow - 1, true, true, key);
					}
					else if (handled = key == Keys.Down)
					{
						SetSelectableRowIndexAndResize(_selectedRow + 1, true, true, key);
					}
					else if (key == Keys.Left)
					{
						handled = ExpandOrCollapseItem(false);
					}
					else if (key == Keys.Right)
					{
						handled = ExpandOrCollapseItem(true);
					}
					else if (handled = key == Keys.Prior)
					{
						// PageUp and PageDown move by the visible row count and clamp at the ends.
						SetSelectableRowIndexAndResize(_selectedRow - _visibleNodesCount, true, true, Keys.None);
					}
					else if (handled = key == Keys.Next)
					{
						SetSelectableRowIndexAndResize(_selectedRow + _visibleNodesCount, true, true, Keys.None);
					}
					else if (handled = key == (Keys.Control | Keys.Prior))
					{
						SetSelectableRowIndexAndResize(0, true, true, Keys.None);
					}
					else if (handled = key == (Keys.Control | Keys.Next))
					{
						SetSelectableRowIndexAndResize(_model.GetRowsCount() - 1, true, true, Keys.None);
					}
					else if (handled = key == Keys.Return)
					{
						HandleListItemActivated();
					}
				}
				Invalidate();
			}

			return handled;
		}

		/// <summary>
		/// Right moves into the first child of an expanded row, without expanding it; Left moves to
		/// the parent; both do nothing when activation is off.
		/// </summary>
		private bool ExpandOrCollapseItem(bool expand)
		{
			var selectedRow = _model.GetRow(_selectedRow);
			if (selectedRow == null || !AllowEmitActivated())
				return false;

			if (expand)
			{
				int index = _selectedRow + 1;
				if (selectedRow.IsExpanded && index < _model.GetRowsCount() && _model.GetRow(index).ParentRow == selectedRow)
				{
					SetSelectableRowIndexAndResize(index, true, true, Keys.None);
				}
				else
				{
					return false;
				}
			}
			else if (selectedRow.ParentRow != null)
			{
				int index;
				// A parent always sits above its child. The search starts at the row above and
				// walks up.
				for (index = _selectedRow - 1; index >= 0; index--)
				{
					if (_model.GetRow(index) == selectedRow.ParentRow)
						break;
				}

				// If the parent is not found the index ends at -1, which CheckIndexRange clamps to
				// 0.
				SetSelectableRowIndexAndResize(index, true, true, Keys.None);
			}
			else
			{
				return false;
			}

			return true;
		}

		private void SetSelectableRowIndexAndResize(int wishedIndex, bool ensureVisible, bool shouldFade = true, Keys keys = Keys.None)
		{
			// Up or Down move the selection only while activation is on or the selected row is a
			// toggle-expand row; otherwise the first press just activates the current row.
			if (keys != Keys.Up && keys != Keys.Down || AllowEmitActivated() || IsToggleExpandRow(_selectedRow))
			{
				_selectedRow = CheckIndexRange(wishedIndex, keys);
			}

			// A toggle-expand row never shows as active.
			AllowEmitActivated(shouldFade && !IsToggleExpandRow(_selectedRow));

			if (ensureVisible && !RowIsVisible(_selectedRow, false))
			{
				AutoScrollPosition = GetAutoScrollPosition(_selectedRow);
				UpdateLayout(false);
			}

			// SelectionChanged is raised on every call, even when the index did not change.
			EmitSelectionChanged();
		}

		protected override void WndProc(ref Message m)
		{
			bool handled = false;
			const int WM_KEYDOWN = 0x100;
			if (m.Msg == WM_KEYDOWN)
			{
				// The virtual key code is combined with the current modifier state; a handled key
				// sets the message result to 1 and skips the default processing.
				handled = HandleKeyDown((Keys)(m.WParam.ToInt32() | (int)ModifierKeys));
			}

			if (handled)
			{
				m.Result = new IntPtr(1);
				return;
			}
			base.WndProc(ref m);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			CellHitInfo hitInfo = HitTestNodeCell(e.Location, out _);
			if (hitInfo == null)
				return;
			var cellInfo = hitInfo.Row;
			var column = hitInfo.Column;
			var visibleRowIndex = hitInfo.RowIndex;
			// The cell under the mouse gets the double click first; the list event is raised only
			// if the cell did not handle it.
			ICell cell = View.GetControl(cellInfo.OriginalItem, column);
			bool theCellHandlesMouseDoubleClick = false;
			if (cell != null)
			{
				var args = new CellMouseEventArgs(this, e.Location, e.Button) { Row = cellInfo, Column = column, RowIndex = visibleRowIndex };
				theCellHandlesMouseDoubleClick |= cell.MouseDoubleClick(args);
			}
			if (!theCellHandlesMouseDoubleClick)
			{
				HandleListItemDoubleClicked(hitInfo);
			}

			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Taking focus first lets later key presses reach this control.
			Select();
			// Only the left button hit-tests; a press on a splitter stores it and starts a drag,
			// and a press in a gap between cells returns no row.
			CellHitInfo treePosition = e.Button == MouseButtons.Left ? HitTestNodeCell(e.Location, out _draggedSplitter) : null;
			var cellInfo = treePosition?.Row;
			if (cellInfo == null)
				return;
			var column = treePosition.Column;
			var visibleRowIndex = treePosition.RowIndex;
			ICell cell = View.GetControl(cellInfo.OriginalItem, column);
			CellCommand result = CellCommand.None;
			if (cell != null)
			{
				result = cell.MouseDown(new CellMouseEventArgs(this, e.Location, e.Button) { Row = cellInfo, Column = column, RowIndex = visibleRowIndex });
			}

			SelectItem(result, cellInfo, visibleRowIndex);

			// Exact matches of these commands select the clicked row without scrolling; Activate
			// and next-sibling commands leave the selection to SelectItem.
			if (result == CellCommand.Collapse || result == CellCommand.Expand ||
				result == CellCommand.None || result == CellCommand.ToggleCheck)
			{
				SetSelectableRowIndexAndResize(visibleRowIndex, false, true, Keys.None);
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			_cursorHoverInfo = null;
			_draggedSplitter = null;
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_draggedSplitter != null)
			{
				// While dragging, the new width is the splitter's recorded ColumnWidth plus the
				// distance moved since its recorded location, clamped to the column's limits.
				var column = _draggedSplitter.Column;
				var itemTable = GetRowTable(_draggedSplitter.Row);
				int delta = e.X - _draggedSplitter.Location.X;
				var args = new CellEventArgs(this)
				{
					Column = _draggedSplitter.Column,
					RowIndex = _draggedSplitter.RowIndex,
					Row = _draggedSplitter.Row
				};

				int newWidth = AdjustCellSizeAccordingToConstraint(_draggedSplitter.ColumnWidth + delta, args);
				// The table's content width changes by the same amount, and every later column is
				// placed again after the resized one.
				itemTable.ContentWidth = itemTable.ContentWidth + (newWidth - column.Width);
				column.Width = column.DisplayWidth = newWidth;
				for (int i = itemTable.Columns.IndexOf(column) + 1; i < itemTable.Columns.Count; i++)
				{
					itemTable.Columns[i].X = GetColumnX(itemTable, i);
				}

				if (itemTable.StretchColumns.Count > 0)
				{
					StretchColumns(new List<Table>() { itemTable });
				}
			}
			else
			{
				// Without a drag, the hover cell, cursor shape and hot splitter follow the mouse.
				_cursorHoverInfo = HitTestNodeCell(e.Location, out SplitterHitInfo splitterCell);
				Cursor = splitterCell == null ? Cursors.Default : Cursors.VSplit;
				_hotSplitter = splitterCell;
			}
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_draggedSplitter = null;
		}

		/// <summary>
		/// Returns the cell under a point and, through the out parameter, any splitter there; the
		/// row index is absolute, from the point's Y plus the scroll value.
		/// </summary>
		private CellHitInfo HitTestNodeCell(Point location, out SplitterHitInfo splitterColumnInfo)
		{
			splitterColumnInfo = null;
			if (_model.GetRowsCount() == 0) return null;
			int visibleRowIndex = (location.Y + VerticalScroll.Value) / RowHeight;

			if (visibleRowIndex < 0 || visibleRowIndex >= _model.GetRowsCount())
				return null;

			CellHitInfo result = null;
			ITreeTableRow row = _model.GetRow(visibleRowIndex);

			Table table = GetRowTable(row);
			for (int columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
			{
				TreeTableColumn column = table.Columns[columnIndex];
				bool isHit = false;
				var columnDimensionX = column.X + column.DisplayWidth;
				if (column.CanBeResized)
				{
					int nextColumnIndex = columnIndex + 1;
					int bottomBorder = columnDimensionX;
					if (nextColumnIndex < table.Columns.Count)
					{
						bottomBorder = table.Columns[nextColumnIndex].X;
					}

					// A splitter zone runs from a column's right edge to the next column's X; with
					// no gap it is widened by 2 pixels on each side, giving a 4-pixel zone.
					int difference = bottomBorder - columnDimensionX;
					if (difference < 5)
					{
						//splitter is too short, so make it longer by increasing its boundary
						columnDimensionX -= (5 - difference) / 2;
						bottomBorder += (5 - difference) / 2;
					}

					if (location.X >= columnDimensionX && location.X < bottomBorder)
					{
						splitterColumnInfo = new SplitterHitInfo(location, row, column, visibleRowIndex, columnIndex);
						isHit = true;
					}
				}

				// The widened splitter zone reaches into the column, so its last pixels belong to
				// the splitter as well as to the cell.
				if (location.X >= column.X && location.X < columnDimensionX)
				{
					result = new CellHitInfo(location, row, column, visibleRowIndex, columnIndex);
					isHit = true;
				}

				// The scan stops at the first column hit by either test.
				if (isHit)
					break;
			}
			return result;
		}

		/// <summary>
		/// Rows inserted at or above the selection shift it down by the count so the same item
		/// stays selected, keeping the current activation state; selected 5 with 3 rows inserted at
		/// 2 becomes 8.
		/// </summary>
		private void OnNodesInserted(object sender, NodesInsertedEventArgs e)
		{
			if (e.Count > 0 && _selectedRow >= e.StartIndex)
			{
				SetSelectableRowIndexAndResize(_selectedRow + e.Count, false, AllowEmitActivated(), Keys.None);
			}

			RefreshFrom(e.StartIndex);
		}

		private void OnModelItemsMapped(object sender, ItemMappingDoneEventArgs e)
		{
			HandleItemsMapped(e);
		}

		/// <summary>
		/// A removed row at or above the selection moves it up by one, keeping the current
		/// activation state, before the load result is passed on.
		/// </summary>
		private void OnLoadUpDone(object sender, LoadUpDoneEventArgs e)
		{
			if (e.RemovedRowIndex >= 0)
			{
				if (_selectedRow >= e.RemovedRowIndex)
				{
					SetSelectableRowIndexAndResize(_selectedRow - 1, false, AllowEmitActivated(), Keys.None);
				}
				Invalidate();
			}

			TypingContinuousLoaded?.Invoke(this, e.Result);
		}

		/// <summary>
		/// Any change reported by the view repaints the list.
		/// </summary>
		private void InvalidateOnViewChange(object sender, EventArgs evt)
		{
			Invalidate();
		}
	}
}
