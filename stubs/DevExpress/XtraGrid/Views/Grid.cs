// Stand-in for the DevExpress.XtraGrid.Views.Grid classes: a table view that draws column headers and rows,
// scrolls, focuses and selects rows with the mouse and keys, hit-tests points, shows a context menu event
// and edits a cell in place with the column's editor.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
  /// <summary>Lets a handler change the look (font, colours) of one cell before it is drawn.</summary>
  public class RowCellStyleEventArgs : EventArgs
  {
    public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance, object cellValue)
    {
      RowHandle = rowHandle;
      Column = column;
      Appearance = appearance;
      CellValue = cellValue;
    }

    public int RowHandle { get; private set; }

    public GridColumn Column { get; private set; }

    public AppearanceObject Appearance { get; private set; }

    public object CellValue { get; private set; }
  }

  public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

  /// <summary>Lets a handler change the look (font, colours) of a whole row before it is drawn.</summary>
  public class RowStyleEventArgs : EventArgs
  {
    public RowStyleEventArgs(int rowHandle, AppearanceObject appearance)
    {
      RowHandle = rowHandle;
      Appearance = appearance;
    }

    public int RowHandle { get; private set; }

    public AppearanceObject Appearance { get; private set; }
  }

  public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

  /// <summary>A row was clicked (Clicks: 2 for a double click).</summary>
  public class RowClickEventArgs : MouseEventArgs
  {
    public RowClickEventArgs(MouseEventArgs e, int rowHandle) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
    {
      RowHandle = rowHandle;
    }

    public int RowHandle { get; private set; }

    public bool Handled { get; set; }
  }

  public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

  public enum DrawFocusRectStyle
  {
    None,
    CellFocus,
    RowFocus,
    RowFullFocus
  }

  public enum GridMultiSelectMode
  {
    RowSelect,
    CellSelect,
    CheckBoxRowSelect
  }

  public enum GroupFooterShowMode
  {
    Hidden,
    VisibleIfExpanded,
    VisibleAlways
  }

  public enum GridMenuType
  {
    User,
    Column,
    Group,
    Summary,
    Row
  }

  /// <summary>Where the row for entering a new record is shown.</summary>
  public enum NewItemRowPosition
  {
    None,
    Top,
    Bottom
  }

  /// <summary>How group rows are drawn (this view draws no group rows).</summary>
  public enum GroupDrawMode
  {
    Default,
    Standard
  }

  public enum RowVisibleState
  {
    Hidden,
    Visible,
    Partially
  }

  public class GridOptionsView
  {
    /// <summary>How the view shows that its data is loading: the stand-in loads at once, so it shows none.</summary>
    public DevExpress.XtraEditors.WaitAnimationOptions WaitAnimationOptions { get; set; }

    /// <summary>How changes are animated: the stand-in draws no animation, whatever is set.</summary>
    public DevExpress.XtraGrid.Views.Base.GridAnimationType AnimationType { get; set; }

    public GroupDrawMode GroupDrawMode { get; set; }

    public bool ShowFooter { get; set; }

    /// <summary>Whether lines are drawn between the columns.</summary>
    public bool ShowVertLines { get; set; } = true;

    /// <summary>Where the view shows its row for a new record (None: no such row).</summary>
    public NewItemRowPosition NewItemRowPosition { get; set; }

    public bool ShowGroupPanel { get; set; } = true;

    public bool ShowIndicator { get; set; } = true;

    public bool ShowColumnHeaders { get; set; } = true;

    public bool ShowDetailButtons { get; set; } = true;

    public bool ShowGroupExpandCollapseButtons { get; set; } = true;

    public DefaultBoolean ShowHorizontalLines { get; set; } = DefaultBoolean.Default;

    public DefaultBoolean ShowVerticalLines { get; set; } = DefaultBoolean.Default;

    public ShowFilterPanelMode ShowFilterPanelMode { get; set; }

    public GroupFooterShowMode GroupFooterShowMode { get; set; }

    public bool RowAutoHeight { get; set; }

    public bool ColumnAutoWidth { get; set; } = true;

    public bool EnableAppearanceEvenRow { get; set; }

    /// <summary>When the columns show their editors' buttons (a column's own mode wins over Default).</summary>
    public ShowButtonModeEnum ShowButtonMode { get; set; }
  }

  /// <summary>How a master view shows its rows' detail views.</summary>
  public class GridOptionsDetail
  {
    public bool AllowZoomDetail { get; set; } = true;

    public bool ShowDetailTabs { get; set; } = true;

    public bool EnableMasterViewMode { get; set; } = true;
  }

  public class GridOptionsBehavior
  {
    public GridEditingMode EditingMode { get; set; }

    public bool Editable { get; set; } = true;

    public bool ReadOnly { get; set; }

    public bool AllowIncrementalSearch { get; set; }

    /// <summary>Tab on the last cell moves the focus to the next control.</summary>
    public bool FocusLeaveOnTab { get; set; }

    /// <summary>Whether the focused row stays focused when the data are read anew.</summary>
    public bool KeepFocusedRowOnUpdate { get; set; } = true;

    /// <summary>Whether rows copied to the clipboard come with the column captions.</summary>
    public bool CopyToClipboardWithColumnHeaders { get; set; } = true;

    public DefaultBoolean AllowAddRows { get; set; } = DefaultBoolean.Default;

    public DefaultBoolean AllowDeleteRows { get; set; } = DefaultBoolean.Default;

    public bool AllowFixedGroups { get; set; }

    /// <summary>Whether group rows come expanded (this view draws no group rows: every row is shown).</summary>
    public bool AutoExpandAllGroups { get; set; }

    public bool AutoSelectAllInEditor { get; set; } = true;

    /// <summary>What opens a cell's editor besides a double click, F2 or F4: a press (MouseDown, or MouseDownFocused on the focused cell), or a click (Click, MouseUp); Default: MouseDownFocused, or Click with MultiSelect.</summary>
    public EditorShowMode EditorShowMode { get; set; }

    public bool SmartVertScrollBar { get; set; } = true;
  }

  public class GridOptionsCustomization
  {
    public bool AllowFilter { get; set; } = true;

    public bool AllowGroup { get; set; } = true;

    public bool AllowColumnMoving { get; set; } = true;

    public bool AllowColumnResizing { get; set; } = true;

    public bool AllowSort { get; set; } = true;

    public bool AllowQuickHideColumns { get; set; } = true;

    public bool AllowBandMoving { get; set; } = true;
  }

  public class GridOptionsMenu
  {
    public bool EnableColumnMenu { get; set; } = true;

    public bool EnableFooterMenu { get; set; } = true;

    public bool EnableGroupPanelMenu { get; set; } = true;

    public bool ShowAutoFilterRowItem { get; set; } = true;

    public bool ShowGroupSortSummaryItems { get; set; } = true;

    public bool ShowDateTimeGroupIntervalItems { get; set; } = true;
  }

  public class GridOptionsSelection
  {
    /// <summary>Whether a click on the row indicator selects the row.</summary>
    public bool UseIndicatorForSelection { get; set; } = true;

    public bool EnableAppearanceFocusedCell { get; set; } = true;

    public bool EnableAppearanceFocusedRow { get; set; } = true;

    public bool EnableAppearanceHideSelection { get; set; } = true;

    public bool MultiSelect { get; set; }

    /// <summary>What a multiple selection selects (the stand-in selects rows).</summary>
    public GridMultiSelectMode MultiSelectMode { get; set; }

    /// <summary>Whether the focused cell is drawn in the selection colours reversed.</summary>
    public bool InvertSelection { get; set; }
  }

  /// <summary>Which hints the view shows.</summary>
  public class GridOptionsHint
  {
    public bool ShowCellHints { get; set; } = true;

    public bool ShowColumnHeaderHints { get; set; } = true;
  }

  /// <summary>What a printout of the view holds.</summary>
  public class GridOptionsPrint
  {
    public bool PrintHeader { get; set; } = true;
  }

  /// <summary>The appearances of the view's parts.</summary>
  public class GridViewAppearances
  {
    private readonly AppearanceObject row = new AppearanceObject();
    private readonly AppearanceObject focusedRow = new AppearanceObject();
    private readonly AppearanceObject focusedCell = new AppearanceObject();
    private readonly AppearanceObject groupRow = new AppearanceObject();
    private readonly AppearanceObject groupButton = new AppearanceObject();
    private readonly AppearanceObject selectedRow = new AppearanceObject();

    public AppearanceObject GroupRow
    {
      get { return groupRow; }
    }

    public AppearanceObject GroupButton
    {
      get { return groupButton; }
    }

    public AppearanceObject SelectedRow
    {
      get { return selectedRow; }
    }

    public AppearanceObject Row
    {
      get { return row; }
    }

    public AppearanceObject FocusedRow
    {
      get { return focusedRow; }
    }

    public AppearanceObject FocusedCell
    {
      get { return focusedCell; }
    }
  }

  /// <summary>The row and column whose editor is asked for; a handler may set another repository item.</summary>
  public class CustomRowCellEditEventArgs : EventArgs
  {
    public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem)
    {
      RowHandle = rowHandle;
      Column = column;
      RepositoryItem = repositoryItem;
    }

    public int RowHandle { get; private set; }

    public GridColumn Column { get; private set; }

    public RepositoryItem RepositoryItem { get; set; }
  }

  public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

  public class GridOptionsFilter
  {
    public bool AllowColumnMRUFilterList { get; set; } = true;

    public bool AllowFilterEditor { get; set; } = true;

    public bool AllowMRUFilterList { get; set; } = true;
  }

  /// <summary>The find panel's options: whether it may be shown, the columns it searches ("*" for all) and its Find button.</summary>
  public class GridOptionsFind
  {
    public bool AllowFindPanel { get; set; } = true;

    public string FindFilterColumns { get; set; } = "*";

    public bool ShowFindButton { get; set; } = true;
  }

  public class GridOptionsNavigation
  {
    /// <summary>Whether Page Up and Page Down move by a page the way office programs do.</summary>
    public bool UseOfficePageNavigation { get; set; } = true;

    public bool AutoFocusNewRow { get; set; }

    public bool EnterMoveNextColumn { get; set; }

    /// <summary>Whether the arrow keys move the focus to the next row past the row's last cell.</summary>
    public bool AutoMoveRowFocus { get; set; }

    /// <summary>Tab and Shift+Tab move the focus from cell to cell (row by row) instead of to the next control.</summary>
    public bool UseTabKey { get; set; } = true;
  }

  public class PopupMenuShowingEventArgs : EventArgs
  {
    public PopupMenuShowingEventArgs(GridMenuType menuType, GridHitInfo hitInfo, Point point)
    {
      MenuType = menuType;
      HitInfo = hitInfo;
      Point = point;
      Allow = true;
      Menu = new DevExpress.Utils.Menu.DXPopupMenu();
    }

    /// <summary>The menu shown at Point when a handler adds items to it and leaves Allow set.</summary>
    public DevExpress.Utils.Menu.DXPopupMenu Menu { get; private set; }

    public GridMenuType MenuType { get; private set; }

    public GridHitInfo HitInfo { get; private set; }

    public Point Point { get; private set; }

    public bool Allow { get; set; }
  }

  public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

  /// <summary>Lets a handler draw a footer cell itself (Handled); Info is the cell's appearance and text, Painter draws it as the view does.</summary>
  public class FooterCellCustomDrawEventArgs : DevExpress.XtraGrid.Views.Base.CustomDrawEventArgs
  {
    public FooterCellCustomDrawEventArgs(GraphicsCache cache, GridColumn column, DevExpress.XtraGrid.Drawing.FooterCellInfoArgs info)
      : base(cache, info.Bounds, info.Appearance)
    {
      Column = column;
      Info = info;
    }

    public GridColumn Column { get; private set; }

    public DevExpress.XtraGrid.Drawing.FooterCellInfoArgs Info { get; private set; }

    public ObjectPainter Painter { get; } = new DevExpress.XtraGrid.Drawing.FooterCellPainter();
  }

  public delegate void FooterCellCustomDrawEventHandler(object sender, FooterCellCustomDrawEventArgs e);

  public class GridView : ColumnView
  {
    public bool AllowEditorNullInput { get; set; }

    public bool AllowReorderingDuringCustomization { get; set; }

    public bool AlwaysShowHint { get; set; }

    public ushort BestFitMaxColumnsCount { get; set; }

    public string CustomizationHelpKeyword { get; set; }

    public bool DoubleClickSupressesClick { get; set; }

    public bool KeepSelection { get; set; }

    public bool SimulateMultiCheck { get; set; }

    public bool UseGdiPlusPainter { get; set; }

    public event DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler CustomDrawFooter;

    /// <summary>Raised for each footer cell before it is drawn.</summary>
    public event FooterCellCustomDrawEventHandler CustomDrawFooterCell;

    /// <summary>The height of the band headers above the column headers (none in a plain grid view).</summary>
    protected internal virtual int BandPanelHeight
    {
      get { return 0; }
    }

    /// <summary>Draws the band headers (a banded view's).</summary>
    protected virtual void DrawBands(GraphicsCache cache, Font font)
    {
    }

    /// <summary>The footer: each visible column's summary text, told to CustomDrawFooterCell first.</summary>
    private void DrawFooter(GraphicsCache cache, Font font)
    {
      foreach (GridColumn column in VisibleColumns)
      {
        DevExpress.XtraGrid.Drawing.FooterCellInfoArgs info = new DevExpress.XtraGrid.Drawing.FooterCellInfoArgs(cache, viewInfo.GetFooterCellBounds(column), column.SummaryItem.GetDisplayText());
        info.Appearance.Font = font;
        FooterCellCustomDrawEventArgs e = new FooterCellCustomDrawEventArgs(cache, column, info);
        if (CustomDrawFooterCell != null)
          CustomDrawFooterCell(this, e);
        if (!e.Handled)
          e.Painter.DrawObject(info);
      }
    }

    /// <summary>Redraws the footer, whose summaries the CustomDrawFooter handlers write.</summary>
    public void UpdateSummary()
    {
      GridControl?.Invalidate();
    }

    private readonly GridOptionsView optionsView = new GridOptionsView();
    private readonly GridOptionsFind optionsFind = new GridOptionsFind();

    public GridOptionsFind OptionsFind
    {
      get { return optionsFind; }
    }

    /// <summary>Whether the find panel is shown (ShowFindPanel shows it when AllowFindPanel is set); its text is FindFilterText.</summary>
    public bool IsFindPanelVisible { get; private set; }

    public void ShowFindPanel()
    {
      if (optionsFind.AllowFindPanel)
        IsFindPanelVisible = true;
    }
    private readonly GridOptionsBehavior optionsBehavior = new GridOptionsBehavior();
    private readonly GridOptionsCustomization optionsCustomization = new GridOptionsCustomization();
    private readonly GridOptionsMenu optionsMenu = new GridOptionsMenu();
    private readonly GridOptionsSelection optionsSelection = new GridOptionsSelection();
    private readonly GridOptionsNavigation optionsNavigation = new GridOptionsNavigation();
    private GridViewInfo viewInfo;
    private int topRowIndex;
    private BaseEdit activeEditor;
    private int editingRowHandle = GridControl.InvalidRowHandle;
    private GridColumn editingColumn;

    public event PopupMenuShowingEventHandler PopupMenuShowing;

    public event BaseContainerValidateEditorEventHandler ValidatingEditor;

    public event InvalidValueExceptionEventHandler InvalidValueException;

    public event EventHandler ShownEditor;

    public event EventHandler HiddenEditor;

    public event RowCellCustomDrawEventHandler CustomDrawCell;

    public event RowCellStyleEventHandler RowCellStyle;

    public event RowStyleEventHandler RowStyle;

    public event RowClickEventHandler RowClick;

    /// <summary>Asks for the editor of a cell; the repository item that the handler sets is used.</summary>
    public event CustomRowCellEditEventHandler CustomRowCellEdit;

    /// <summary>Raised when the number of rows changes.</summary>
    public event EventHandler RowCountChanged;

    private readonly GridOptionsHint optionsHint = new GridOptionsHint();
    private readonly GridOptionsPrint optionsPrint = new GridOptionsPrint();
    private readonly GridViewAppearances appearance = new GridViewAppearances();
    private int lastRowCount;

    public GridView()
    {
      viewInfo = new GridViewInfo(this);
    }

    public GridView(GridControl gridControl)
      : this()
    {
      GridControl = gridControl;
    }

    private readonly GridOptionsDetail optionsDetail = new GridOptionsDetail();
    private readonly Dictionary<int, GridView> details = new Dictionary<int, GridView>();

    /// <summary>Raised after a master row's detail view is made (ExpandMasterRow).</summary>
    public event CustomMasterRowEventHandler MasterRowExpanded;

    /// <summary>Raised when a cell is clicked (before the click focuses the row).</summary>
    public event RowCellClickEventHandler RowCellClick;

    public GridOptionsDetail OptionsDetail
    {
      get { return optionsDetail; }
    }

    public int DetailVerticalIndent { get; set; }

    public ScrollVisibility HorzScrollVisibility { get; set; }

    public ScrollVisibility VertScrollVisibility { get; set; }

    /// <summary>Whether the row is shown whole, in part (the one below the last whole row) or not at all.</summary>
    public RowVisibleState IsRowVisible(int rowHandle)
    {
      if (!IsValidRowHandle(rowHandle) || rowHandle < topRowIndex || rowHandle > topRowIndex + viewInfo.VisibleRowCapacity)
        return RowVisibleState.Hidden;
      return rowHandle < topRowIndex + viewInfo.VisibleRowCapacity ? RowVisibleState.Visible : RowVisibleState.Partially;
    }

    /// <summary>Makes the detail view of a master row over the row's child list: the relation's rows of a DataRowView, else the row's list property at relationIndex.</summary>
    public void ExpandMasterRow(int rowHandle)
    {
      ExpandMasterRow(rowHandle, 0);
    }

    public void ExpandMasterRow(int rowHandle, int relationIndex)
    {
      if (!optionsDetail.EnableMasterViewMode || details.ContainsKey(rowHandle) || !IsValidRowHandle(rowHandle))
        return;
      object children = GetChildList(GetRow(rowHandle), relationIndex);
      if (children == null)
        return;
      GridView detail = new GridView();
      detail.SetDetailSource(children);
      detail.PopulateColumns();
      details[rowHandle] = detail;
      if (MasterRowExpanded != null)
        MasterRowExpanded(this, new CustomMasterRowEventArgs(rowHandle, relationIndex));
    }

    private static object GetChildList(object row, int relationIndex)
    {
      System.Data.DataRowView rowView = row as System.Data.DataRowView;
      if (rowView != null)
      {
        System.Data.DataRelationCollection relations = rowView.Row.Table.ChildRelations;
        return relationIndex < relations.Count ? rowView.CreateChildView(relations[relationIndex]) : null;
      }
      if (row == null)
        return null;
      int index = 0;
      foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(row))
        if (typeof(System.Collections.IList).IsAssignableFrom(property.PropertyType) && index++ == relationIndex)
          return property.GetValue(row);
      return null;
    }

    /// <summary>The detail view of an expanded master row; null while the row is collapsed.</summary>
    public BaseView GetDetailView(int rowHandle, int relationIndex)
    {
      GridView detail;
      return details.TryGetValue(rowHandle, out detail) ? detail : null;
    }

    public void CollapseAllDetails()
    {
      foreach (GridView detail in details.Values)
        detail.Dispose();
      details.Clear();
    }

    public void RefreshRow(int rowHandle)
    {
      viewInfo.UpdateRow(rowHandle);
      Invalidate();
    }

    public GridOptionsView OptionsView
    {
      get { return optionsView; }
    }

    public GridOptionsBehavior OptionsBehavior
    {
      get { return optionsBehavior; }
    }

    public GridOptionsCustomization OptionsCustomization
    {
      get { return optionsCustomization; }
    }

    public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();

    /// <summary>The sorting of the view, column by column.</summary>
    public GridColumnSortInfoCollection SortInfo
    {
      get { return sortInfo ?? (sortInfo = new GridColumnSortInfoCollection()); }
    }

    private GridColumnSortInfoCollection sortInfo;

    /// <summary>Raised before a cell's editor opens; a handler may cancel it.</summary>
    public event CancelEventHandler ShowingEditor;

    public GridOptionsMenu OptionsMenu
    {
      get { return optionsMenu; }
    }

    public GridOptionsSelection OptionsSelection
    {
      get { return optionsSelection; }
    }

    public GridOptionsNavigation OptionsNavigation
    {
      get { return optionsNavigation; }
    }

    public GridOptionsHint OptionsHint
    {
      get { return optionsHint; }
    }

    public GridOptionsPrint OptionsPrint
    {
      get { return optionsPrint; }
    }

    public GridViewAppearances Appearance
    {
      get { return appearance; }
    }

    /// <summary>The text of group rows ({0} the column, {1} the value).</summary>
    public string GroupFormat { get; set; } = "{0}: {1}";

    public GroupFooterShowMode GroupFooterShowMode
    {
      get { return optionsView.GroupFooterShowMode; }
      set { optionsView.GroupFooterShowMode = value; }
    }

    /// <summary>How many rows BestFitColumns measures (-1 or 0: all).</summary>
    public int BestFitMaxRowCount { get; set; } = -1;

    /// <summary>The number of data rows.</summary>
    public int DataRowCount
    {
      get { return RowCount; }
    }

    public bool IsDataRow(int rowHandle)
    {
      return IsValidRowHandle(rowHandle);
    }

    public bool IsNewItemRow(int rowHandle)
    {
      return rowHandle == GridControl.NewItemRowHandle;
    }

    /// <summary>Whether the focused cell may open an editor.</summary>
    public bool CanShowEditor
    {
      get
      {
        GridColumn column = FocusedColumn;
        return column != null && optionsBehavior.Editable && !optionsBehavior.ReadOnly && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly;
      }
    }

    /// <summary>The repository item that edits a cell: the column's, or the one a CustomRowCellEdit handler gives.</summary>
    protected RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column)
    {
      RepositoryItem item = column.ColumnEdit;
      if (CustomRowCellEdit != null)
      {
        CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(rowHandle, column, item);
        CustomRowCellEdit(this, e);
        item = e.RepositoryItem;
      }
      return item;
    }

    /// <summary>Writes the edited value to the cell and keeps the editor open; false when the value is not valid.</summary>
    public bool PostEditor()
    {
      if (activeEditor == null)
        return true;
      if (!ValidateEditor())
        return false;
      if (activeEditor != null && activeEditor.IsModified)
      {
        SetRowCellValue(editingRowHandle, editingColumn, activeEditor.EditValue);
        activeEditor.IsModified = false;
      }
      return true;
    }

    /// <summary>Ends the edit of the focused row, so that its values reach the data source.</summary>
    public void UpdateCurrentRow()
    {
      System.Data.DataRowView row = GetFocusedRow() as System.Data.DataRowView;
      if (row != null && row.IsEdit)
        row.EndEdit();
    }

    /// <summary>Puts the selected rows (the focused one when none is selected) on the clipboard as tab-separated text.</summary>
    public override void CopyToClipboard()
    {
      int[] rows = GetSelectedRows();
      if (rows.Length == 0 && IsValidRowHandle(FocusedRowHandle))
        rows = new int[] { FocusedRowHandle };
      if (rows.Length == 0)
        return;
      List<GridColumn> visibleColumns = VisibleColumns;
      System.Text.StringBuilder text = new System.Text.StringBuilder();
      if (optionsBehavior.CopyToClipboardWithColumnHeaders)
      {
        for (int i = 0; i < visibleColumns.Count; i++)
          text.Append(i > 0 ? "\t" : string.Empty).Append(visibleColumns[i].GetCaption());
        text.AppendLine();
      }
      foreach (int row in rows)
      {
        for (int i = 0; i < visibleColumns.Count; i++)
        {
          if (i > 0)
            text.Append('\t');
          text.Append(GetRowCellDisplayText(row, visibleColumns[i]));
        }
        text.AppendLine();
      }
      Clipboard.SetText(text.ToString());
    }

    /// <summary>Sizes each visible column to its widest text (header and the first BestFitMaxRowCount rows).</summary>
    public void BestFitColumns()
    {
      if (GridControl == null)
        return;
      Font font = GridControl.Font;
      int rowCount = BestFitMaxRowCount > 0 ? Math.Min(BestFitMaxRowCount, RowCount) : RowCount;
      foreach (GridColumn column in VisibleColumns)
      {
        int width = TextRenderer.MeasureText(column.GetCaption() ?? string.Empty, font).Width;
        for (int row = 0; row < rowCount; row++)
          width = Math.Max(width, TextRenderer.MeasureText(GetRowCellDisplayText(row, column) ?? string.Empty, font).Width);
        column.Width = Math.Max(column.MinWidth, width + 10);
      }
      LayoutChanged();
    }

    /// <summary>The handle of the first row from <paramref name="startRowHandle"/> on whose cell in the column equals the value; InvalidRowHandle when none does.</summary>
    public int LocateByValue(int startRowHandle, GridColumn column, object value)
    {
      for (int row = Math.Max(0, startRowHandle); row < RowCount; row++)
      {
        if (object.Equals(GetRowCellValue(row, column), value))
          return row;
      }
      return GridControl.InvalidRowHandle;
    }

    /// <summary>Focuses the last row.</summary>
    public void MoveLast()
    {
      if (RowCount > 0)
        FocusedRowHandle = RowCount - 1;
    }

    /// <summary>Focuses the next row (none past the last).</summary>
    public void MoveNext()
    {
      if (FocusedRowHandle >= 0 && FocusedRowHandle < RowCount - 1)
        FocusedRowHandle++;
    }

    /// <summary>Focuses the row before (none before the first).</summary>
    public void MovePrev()
    {
      if (FocusedRowHandle > 0)
        FocusedRowHandle--;
    }

    /// <summary>Focuses the first row.</summary>
    public void MoveFirst()
    {
      if (RowCount > 0)
        FocusedRowHandle = 0;
    }

    /// <summary>Focuses the last row shown (the stand-in shows every row).</summary>
    public void MoveLastVisible()
    {
      MoveLast();
    }

    /// <summary>Whether the first row has the focus.</summary>
    public bool IsFirstRow
    {
      get { return RowCount > 0 && FocusedRowHandle == 0; }
    }

    /// <summary>Whether the last row shown has the focus.</summary>
    public bool IsLastVisibleRow
    {
      get { return RowCount > 0 && FocusedRowHandle == RowCount - 1; }
    }

    /// <summary>The height of the column header panel; the row height when not above zero.</summary>
    public int ColumnPanelRowHeight { get; set; } = -1;

    /// <summary>The height of group rows (the stand-in shows no group rows).</summary>
    public int GroupRowHeight { get; set; } = -1;

    /// <summary>The view's grid got the input focus.</summary>
    public event EventHandler GotFocus;

    internal void RaiseGotFocus()
    {
      if (GotFocus != null)
        GotFocus(this, EventArgs.Empty);
    }

    public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;

    public ShowButtonModeEnum ShowButtonMode { get; set; }

    public GridViewInfo ViewInfo
    {
      get { return viewInfo; }
    }

    public new GridViewInfo GetViewInfo()
    {
      return viewInfo;
    }

    protected override DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo ViewInfoCore
    {
      get { return viewInfo; }
    }

    /// <summary>The view info comes from the paint style that the new grid registers for this view's kind.</summary>
    protected override void OnGridControlChanged()
    {
      viewInfo = (GridControl == null ? null : GridControl.CreateViewInfo(this) as GridViewInfo) ?? viewInfo;
      base.OnGridControlChanged();
    }

    /// <summary>Lets a handler compare two rows by a column itself (the stand-in shows rows in their source's order, so it is not raised).</summary>
    public event DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler CustomColumnSort;

    public BaseEdit ActiveEditor
    {
      get { return activeEditor; }
    }

    public bool IsEditing
    {
      get { return activeEditor != null; }
    }

    public int RowHeight { get; set; } = -1;

    internal int CalcRowHeight()
    {
      if (RowHeight > 0)
        return RowHeight;
      Font font = GridControl == null ? Control.DefaultFont : GridControl.Font;
      return font.Height + 6;
    }

    public int TopRowIndex
    {
      get { return topRowIndex; }
      set
      {
        int max = Math.Max(0, RowCount - viewInfo.VisibleRowCapacity);
        int index = Math.Max(0, Math.Min(max, value));
        if (index == topRowIndex)
          return;
        topRowIndex = index;
        Invalidate();
      }
    }

    public void ExpandAllGroups()
    {
      // Rows are not grouped in this view, so every row is already shown.
    }

    public void MakeRowVisible(int rowHandle)
    {
      if (!IsValidRowHandle(rowHandle))
        return;
      if (rowHandle < topRowIndex)
        TopRowIndex = rowHandle;
      else if (rowHandle >= topRowIndex + viewInfo.VisibleRowCapacity)
        TopRowIndex = rowHandle - viewInfo.VisibleRowCapacity + 1;
    }

    protected override void OnFocusedRowChanged(int previous, int current)
    {
      CloseEditor();
      MakeRowVisible(current);
      base.OnFocusedRowChanged(previous, current);
    }

    public GridHitInfo CalcHitInfo(Point pt)
    {
      return viewInfo.CalcHitInfo(pt);
    }

    public GridHitInfo CalcHitInfo(int x, int y)
    {
      return CalcHitInfo(new Point(x, y));
    }

    /// <summary>Opens the focused column's editor for a key the user pressed.</summary>
    public virtual void ShowEditorByKey(KeyEventArgs e)
    {
      ShowEditor();
    }

    /// <summary>Takes off the filter of the columns.</summary>
    public void ClearColumnsFilter()
    {
      ActiveFilterString = string.Empty;
    }

    /// <summary>Opens the focused column's editor over the focused cell.</summary>
    public void ShowEditor()
    {
      CloseEditor();
      GridColumn column = FocusedColumn;
      int rowHandle = FocusedRowHandle;
      if (ShowingEditor != null)
      {
        CancelEventArgs showing = new CancelEventArgs();
        ShowingEditor(this, showing);
        if (showing.Cancel)
          return;
      }
      if (GridControl == null || column == null || !optionsBehavior.Editable || optionsBehavior.ReadOnly || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly)
        return;
      if (rowHandle == GridControl.NewItemRowHandle)
      {
        AddNewRow();
        rowHandle = FocusedRowHandle;
      }
      if (!IsValidRowHandle(rowHandle))
        return;
      Rectangle bounds = viewInfo.GetCellBounds(rowHandle, column);
      if (bounds.IsEmpty)
        return;
      RepositoryItem item = GetRowCellRepositoryItem(rowHandle, column);
      // A column of booleans with no editor of its own is edited with a check box, as the grid's default editors give it.
      BaseEdit editor = item != null ? item.CreateEditor() : column.ColumnType == typeof(bool) ? (BaseEdit)new CheckEdit() : new TextEdit();
      if (item != null && editor.Properties.GetType().IsInstanceOfType(item))
        editor.Properties.Assign(item);
      editor.Bounds = bounds;
      editor.EditValue = GetRowCellValue(rowHandle, column);
      editor.IsModified = false;
      editor.KeyDown += EditorKeyDown;
      activeEditor = editor;
      editingRowHandle = rowHandle;
      editingColumn = column;
      GridControl.Controls.Add(editor);
      editor.Focus();
      if (ShownEditor != null)
        ShownEditor(this, EventArgs.Empty);
    }

    private void EditorKeyDown(object sender, KeyEventArgs e)
    {
      if (GridControl != null)
        GridControl.RaiseEditorKeyDown(sender, e);
      if (e.Handled)
        return;
      if (e.KeyCode == Keys.Enter)
      {
        CloseEditor();
        e.Handled = true;
      }
      else if (e.KeyCode == Keys.Escape)
      {
        HideEditor();
        e.Handled = true;
      }
    }

    /// <summary>Asks ValidatingEditor about the editor's value; an invalid value keeps the editor open.</summary>
    public bool ValidateEditor()
    {
      if (activeEditor == null || !activeEditor.IsModified)
        return true;
      BaseEdit editor = activeEditor;
      BaseContainerValidateEditorEventArgs e = new BaseContainerValidateEditorEventArgs(activeEditor.EditValue);
      // A handler that reloads the rows closes the editor (the focused row changes): it is not validated again, and nothing is left to write.
      editor.IsModified = false;
      if (ValidatingEditor != null)
        ValidatingEditor(this, e);
      if (activeEditor != editor)
        return true;
      editor.IsModified = true;
      if (!e.Valid)
      {
        InvalidValueExceptionEventArgs invalid = new InvalidValueExceptionEventArgs(new EditorValueException(e.ErrorText), e.ErrorText, e.Value);
        if (InvalidValueException != null)
          InvalidValueException(this, invalid);
        if (!string.IsNullOrEmpty(invalid.ErrorText))
          MessageBox.Show(GridControl == null ? null : GridControl.FindForm(), invalid.ErrorText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        activeEditor.Focus();
        return false;
      }
      activeEditor.EditValue = e.Value;
      return true;
    }

    /// <summary>Writes the edited value to the cell and closes the editor; false when the value is not valid.</summary>
    public bool CloseEditor()
    {
      if (activeEditor == null)
        return true;
      if (!ValidateEditor())
        return false;
      BaseEdit editor = activeEditor;
      if (editor != null && editor.IsModified)
        SetRowCellValue(editingRowHandle, editingColumn, editor.EditValue);
      HideEditor();
      return true;
    }

    /// <summary>Closes the editor and drops what was typed in it.</summary>
    public void HideEditor()
    {
      BaseEdit editor = activeEditor;
      if (editor == null)
        return;
      activeEditor = null;
      editingRowHandle = GridControl.InvalidRowHandle;
      editingColumn = null;
      editor.KeyDown -= EditorKeyDown;
      if (editor.Parent != null)
        editor.Parent.Controls.Remove(editor);
      editor.Dispose();
      if (GridControl != null && GridControl.CanFocus)
        GridControl.Focus();
      if (HiddenEditor != null)
        HiddenEditor(this, EventArgs.Empty);
    }

    /// <summary>Focuses the next (or previous) visible column's cell, going on to the next (or previous) row; past the last (or first) cell the focus goes on to the next control.</summary>
    private void MoveFocusedCell(bool forward)
    {
      List<GridColumn> columns = VisibleColumns;
      int row = FocusedRowHandle;
      int index = columns.IndexOf(FocusedColumn) + (forward ? 1 : -1);
      if (index >= columns.Count)
      {
        index = 0;
        row++;
      }
      else if (index < 0)
      {
        index = columns.Count - 1;
        row--;
      }
      if (columns.Count == 0 || row < 0 || row >= RowCount)
      {
        if (GridControl != null && GridControl.Parent != null)
          GridControl.Parent.SelectNextControl(GridControl, forward, true, true, true);
        return;
      }
      if (row != FocusedRowHandle)
      {
        ClearSelection();
        FocusedRowHandle = row;
        SelectRow(row);
      }
      FocusedColumn = columns[index];
    }

    public override void LayoutChanged()
    {
      base.LayoutChanged();
      if (!IsUpdateLocked && RowCount != lastRowCount)
      {
        lastRowCount = RowCount;
        if (RowCountChanged != null)
          RowCountChanged(this, EventArgs.Empty);
      }
      if (!IsUpdateLocked)
        TopRowIndex = topRowIndex;
    }

    protected internal override void Draw(GraphicsCache cache, Rectangle bounds)
    {
      viewInfo.Calc(bounds);
      Graphics g = cache.Graphics;
      Color back = SystemColors.Window;
      g.FillRectangle(cache.GetSolidBrush(back), bounds);
      Font font = GridControl.Font;
      List<GridColumn> visibleColumns = VisibleColumns;
      if (optionsView.ShowColumnHeaders)
      {
        foreach (GridColumn column in visibleColumns)
        {
          Rectangle header = viewInfo.GetHeaderBounds(column);
          g.FillRectangle(cache.GetSolidBrush(SystemColors.Control), header);
          g.DrawRectangle(cache.GetPen(SystemColors.ControlDark), new Rectangle(header.X, header.Y, header.Width - 1, header.Height - 1));
          if (column.OptionsColumn.ShowCaption)
            TextRenderer.DrawText(g, column.Caption, font, Rectangle.Inflate(header, -3, 0), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
      }
      if (optionsView.ShowColumnHeaders && BandPanelHeight > 0)
        DrawBands(cache, font);
      bool hideSelection = optionsSelection.EnableAppearanceHideSelection && !GridControl.ContainsFocus;
      bool horizontalLines = optionsView.ShowHorizontalLines != DefaultBoolean.False;
      bool verticalLines = optionsView.ShowVerticalLines != DefaultBoolean.False;
      for (int handle = topRowIndex; handle < RowCount && handle < topRowIndex + viewInfo.VisibleRowCapacity + 1; handle++)
      {
        Rectangle rowBounds = viewInfo.GetRowBounds(handle);
        if (rowBounds.IsEmpty)
          break;
        bool focused = handle == FocusedRowHandle && optionsSelection.EnableAppearanceFocusedRow;
        bool selected = IsRowSelected(handle) || focused;
        Color rowBack = selected ? (hideSelection ? SystemColors.ControlLight : SystemColors.Highlight) : back;
        Color rowFore = selected && !hideSelection ? SystemColors.HighlightText : SystemColors.WindowText;
        if (RowStyle != null)
        {
          AppearanceObject rowAppearance = new AppearanceObject();
          RowStyle(this, new RowStyleEventArgs(handle, rowAppearance));
          if (!rowAppearance.ForeColor.IsEmpty && !selected)
            rowFore = rowAppearance.ForeColor;
          if (!rowAppearance.BackColor.IsEmpty && !selected)
            g.FillRectangle(cache.GetSolidBrush(rowAppearance.BackColor), rowBounds);
        }
        if (selected)
          g.FillRectangle(cache.GetSolidBrush(rowBack), rowBounds);
        foreach (GridColumn column in visibleColumns)
        {
          Rectangle cell = viewInfo.GetCellBounds(handle, column);
          if (column == editingColumn && handle == editingRowHandle)
            continue;
          object value = GetRowCellValue(handle, column);
          string text = GetDisplayText(value, column, handle);
          AppearanceObject appearance = (AppearanceObject)column.AppearanceCell.Clone();
          appearance.ForeColor = rowFore;
          if (RowCellStyle != null)
          {
            Color cellBack = appearance.BackColor;
            RowCellStyle(this, new RowCellStyleEventArgs(handle, column, appearance, value));
            if (!selected && appearance.BackColor != cellBack && !appearance.BackColor.IsEmpty)
              g.FillRectangle(cache.GetSolidBrush(appearance.BackColor), cell);
          }
          if (CustomDrawCell != null)
          {
            RowCellCustomDrawEventArgs e = new RowCellCustomDrawEventArgs(cache, cell, appearance, handle, column, value, text);
            e.Cell = new GridCellInfo(handle, column, cell, null);
            CustomDrawCell(this, e);
            if (e.Handled || e.Cell.CellValueRect.Width <= 0 || e.Cell.CellValueRect.Height <= 0)
              continue;
            text = e.DisplayText;
          }
          DrawCell(cache, cell, column, value, text, appearance, font, appearance.ForeColor);
          if (verticalLines)
            g.DrawLine(cache.GetPen(SystemColors.ControlLight), cell.Right - 1, cell.Top, cell.Right - 1, cell.Bottom - 1);
        }
        if (horizontalLines)
          g.DrawLine(cache.GetPen(SystemColors.ControlLight), rowBounds.Left, rowBounds.Bottom - 1, rowBounds.Right, rowBounds.Bottom - 1);
        if (handle == FocusedRowHandle && GridControl.Focused && FocusRectStyle != DrawFocusRectStyle.None)
        {
          Rectangle focus = FocusRectStyle == DrawFocusRectStyle.CellFocus && FocusedColumn != null ? viewInfo.GetCellBounds(handle, FocusedColumn) : rowBounds;
          if (!focus.IsEmpty)
            ControlPaint.DrawFocusRectangle(g, focus);
        }
      }
      if (optionsView.ShowFooter)
        DrawFooter(cache, font);
    }

    private static void DrawCell(GraphicsCache cache, Rectangle cell, GridColumn column, object value, string text, AppearanceObject appearance, Font font, Color fore)
    {
      Image image = value as Image;
      if (image != null)
      {
        Rectangle target = new Rectangle(cell.X + 1, cell.Y + Math.Max(0, (cell.Height - image.Height) / 2), Math.Min(image.Width, cell.Width - 2), Math.Min(image.Height, cell.Height));
        cache.Graphics.DrawImage(image, target, new Rectangle(0, 0, target.Width, target.Height), GraphicsUnit.Pixel);
        return;
      }
      if (value is Color)
      {
        Color color = (Color)value;
        Rectangle swatch = new Rectangle(cell.X + 3, cell.Y + 3, Math.Min(cell.Height - 6, cell.Width - 6), cell.Height - 6);
        cache.Graphics.FillRectangle(cache.GetSolidBrush(color), swatch);
        cache.Graphics.DrawRectangle(cache.GetPen(SystemColors.ControlDark), swatch);
        cell = new Rectangle(swatch.Right + 3, cell.Y, Math.Max(0, cell.Right - swatch.Right - 3), cell.Height);
        text = color.IsNamedColor ? color.Name : text;
      }
      if (column.ColumnEdit != null && column.ColumnEdit.AllowHtmlDraw == DefaultBoolean.True)
      {
        // An HTML editor's text is markup: its tags and character references are drawn, not shown.
        DevExpress.Utils.Text.StringPainter.Default.DrawString(cache, DevExpress.Utils.Text.StringPainter.Default.Calculate(cache.Graphics, appearance, text, Rectangle.Inflate(cell, -3, -2)));
        return;
      }
      TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix;
      flags |= appearance.TextOptions.WordWrap == WordWrap.Wrap ? TextFormatFlags.WordBreak : TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
      TextRenderer.DrawText(cache.Graphics, text, appearance.Font ?? font, Rectangle.Inflate(cell, -3, 0), fore, flags);
    }

    protected internal override void OnMouseDown(MouseEventArgs e)
    {
      GridHitInfo hit = CalcHitInfo(e.Location);
      if (!hit.InRow)
        return;
      if (RowCellClick != null && hit.InRowCell)
      {
        RowCellClickEventArgs cellClick = new RowCellClickEventArgs(e, hit.RowHandle, hit.Column);
        RowCellClick(this, cellClick);
        if (cellClick.Handled)
          return;
      }
      if (RowClick != null)
      {
        RowClickEventArgs click = new RowClickEventArgs(e, hit.RowHandle);
        RowClick(this, click);
        if (click.Handled)
          return;
      }
      if (!CloseEditor())
        return;
      bool extend = optionsSelection.MultiSelect && (Control.ModifierKeys & Keys.Control) != 0;
      bool wasFocused = hit.RowHandle == FocusedRowHandle && hit.Column != null && hit.Column == FocusedColumn;
      if (!extend)
        ClearSelection();
      FocusedRowHandle = hit.RowHandle;
      if (hit.Column != null && hit.Column.OptionsColumn.AllowFocus)
        FocusedColumn = hit.Column;
      if (extend && IsRowSelected(hit.RowHandle))
        UnselectRow(hit.RowHandle);
      else
        SelectRow(hit.RowHandle);
      EditorShowMode mode = ShowMode;
      if (e.Button == MouseButtons.Left && hit.InRowCell && !extend && (e.Clicks == 2 || mode == EditorShowMode.MouseDown || (mode == EditorShowMode.MouseDownFocused && wasFocused)))
        ShowEditor();
    }

    // Default opens the editor with a press on the focused cell, or with a click where rows are multi-selected.
    private EditorShowMode ShowMode
    {
      get { return optionsBehavior.EditorShowMode != EditorShowMode.Default ? optionsBehavior.EditorShowMode : optionsSelection.MultiSelect ? EditorShowMode.Click : EditorShowMode.MouseDownFocused; }
    }

    protected internal override void OnMouseUp(MouseEventArgs e)
    {
      EditorShowMode mode = ShowMode;
      if (e.Button == MouseButtons.Left && (mode == EditorShowMode.Click || mode == EditorShowMode.MouseUp) && activeEditor == null && (Control.ModifierKeys & Keys.Control) == 0)
      {
        GridHitInfo cell = CalcHitInfo(e.Location);
        if (cell.InRowCell && cell.RowHandle == FocusedRowHandle && cell.Column == FocusedColumn)
          ShowEditor();
        return;
      }
      if (e.Button != MouseButtons.Right)
        return;
      GridHitInfo hit = CalcHitInfo(e.Location);
      PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(hit.InColumn ? GridMenuType.Column : (hit.InRow ? GridMenuType.Row : GridMenuType.User), hit, e.Location);
      if (hit.InColumn && !optionsMenu.EnableColumnMenu)
        return;
      if (PopupMenuShowing != null)
        PopupMenuShowing(this, args);
      if (args.Allow && args.Menu.Items.Count > 0)
        args.Menu.ShowPopup(GridControl, e.Location);
    }

    protected internal override void OnMouseWheel(MouseEventArgs e)
    {
      TopRowIndex -= Math.Sign(e.Delta) * Math.Max(1, SystemInformation.MouseWheelScrollLines);
    }

    protected internal override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (e.Handled || RowCount == 0)
        return;
      int handle = FocusedRowHandle;
      switch (e.KeyCode)
      {
        case Keys.Up: handle--; break;
        case Keys.Down: handle++; break;
        case Keys.PageUp: handle -= Math.Max(1, viewInfo.VisibleRowCapacity - 1); break;
        case Keys.PageDown: handle += Math.Max(1, viewInfo.VisibleRowCapacity - 1); break;
        case Keys.Home: handle = 0; break;
        case Keys.End: handle = RowCount - 1; break;
        case Keys.F2:
        case Keys.F4:
          ShowEditor();
          if (e.KeyCode == Keys.F4 && activeEditor is PopupBaseEdit)
            ((PopupBaseEdit)activeEditor).ShowPopup();
          e.Handled = true;
          return;
        case Keys.Tab:
          if (optionsNavigation.UseTabKey)
          {
            MoveFocusedCell(!e.Shift);
            e.Handled = true;
          }
          return;
        default:
          return;
      }
      handle = Math.Max(0, Math.Min(RowCount - 1, handle));
      if (!(optionsSelection.MultiSelect && e.Shift))
        ClearSelection();
      FocusedRowHandle = handle;
      SelectRow(handle);
      e.Handled = true;
    }
  }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
  /// <summary>What a group row shows: the text of its group value and the text drawn (by default the same).</summary>
  public class GridGroupRowInfo
  {
    public string GroupValueText { get; set; }

    public string GroupText { get; set; }
  }

  public enum GridHitTest
  {
    None,
    Column,
    RowCell,
    Row,
    EmptyRow,
    DetailButton
  }

  public class GridHitInfo
  {
    public GridHitInfo(GridHitTest hitTest, int rowHandle, GridColumn column, Point hitPoint)
    {
      HitTest = hitTest;
      RowHandle = rowHandle;
      Column = column;
      HitPoint = hitPoint;
    }

    public GridHitTest HitTest { get; private set; }

    public int RowHandle { get; private set; }

    public GridColumn Column { get; private set; }

    public Point HitPoint { get; private set; }

    public bool InRow
    {
      get { return HitTest == GridHitTest.Row || HitTest == GridHitTest.RowCell; }
    }

    public bool InRowCell
    {
      get { return HitTest == GridHitTest.RowCell; }
    }

    public bool InColumn
    {
      get { return HitTest == GridHitTest.Column; }
    }

    public bool IsValid
    {
      get { return HitTest != GridHitTest.None; }
    }
  }

  /// <summary>A cell on the screen: its bounds, its row and column, and the view info of its editor.</summary>
  public class GridCellInfo
  {
    public GridCellInfo(int rowHandle, GridColumn column, Rectangle bounds, DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo viewInfo)
    {
      RowHandle = rowHandle;
      Column = column;
      Bounds = bounds;
      CellValueRect = bounds;
      ViewInfo = viewInfo;
      CellValue = column != null && column.View != null ? column.View.GetRowCellValue(rowHandle, column) : null;
      ColumnInfo = new GridColumnInfoArgs(column);
    }

    /// <summary>The cell's column header: a data column's (the stand-in shows no indicator or band cells).</summary>
    public GridColumnInfoArgs ColumnInfo { get; private set; }

    public DevExpress.XtraGrid.Views.Base.GridRowCellState State { get; set; }

    /// <summary>Where the cell's value is drawn; an empty rectangle draws no value.</summary>
    public Rectangle CellValueRect { get; set; }

    /// <summary>The value the cell shows (taken when the cell is laid out).</summary>
    public object CellValue { get; set; }

    public int RowHandle { get; private set; }

    public GridColumn Column { get; private set; }

    public Rectangle Bounds { get; private set; }

    public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo { get; set; }
  }

  public enum GridColumnInfoType
  {
    Column,
    Indicator,
    EmptyColumn
  }

  public class GridColumnInfoArgs
  {
    public GridColumnInfoArgs(GridColumn column)
    {
      Column = column;
      Type = column == null ? GridColumnInfoType.EmptyColumn : GridColumnInfoType.Column;
    }

    public GridColumn Column { get; private set; }

    public GridColumnInfoType Type { get; private set; }
  }

  /// <summary>A shown data row and its cells.</summary>
  public class GridDataRowInfo
  {
    public GridDataRowInfo(int rowHandle, List<GridCellInfo> cells)
    {
      RowHandle = rowHandle;
      Cells = cells;
    }

    public int RowHandle { get; private set; }

    public List<GridCellInfo> Cells { get; private set; }
  }

  /// <summary>The id of a cell's animation: its view and row.</summary>
  public class GridCellId
  {
    public GridCellId(GridView view, GridCellInfo cell)
    {
      View = view;
      Column = cell.Column;
      Row = view.GetRow(cell.RowHandle);
    }

    public GridView View { get; private set; }

    public GridColumn Column { get; private set; }

    public object Row { get; private set; }

    public override bool Equals(object obj)
    {
      GridCellId other = obj as GridCellId;
      return other != null && other.View == View && other.Column == Column && Equals(other.Row, Row);
    }

    public override int GetHashCode()
    {
      return (Row == null ? 0 : Row.GetHashCode()) ^ (Column == null ? 0 : Column.GetHashCode());
    }
  }

  public class GridViewRects
  {
    /// <summary>The area below the last row, empty when the rows fill the view.</summary>
    public Rectangle EmptyRows { get; set; }
  }

  /// <summary>Where a shown row lies.</summary>
  public class GridRowInfo : DevExpress.Utils.Drawing.GraphicsInfoArgs
  {
    public GridRowInfo(int rowHandle, Rectangle bounds) : base(bounds)
    {
      RowHandle = rowHandle;
    }

    public int RowHandle { get; private set; }
  }

  /// <summary>Where the headers, rows and cells of a grid view lie.</summary>
  public class GridViewInfo : DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo
  {
    private readonly GridView view;
    private Rectangle bounds;
    private readonly GridViewRects viewRects = new GridViewRects();
    private readonly System.Collections.ArrayList removeItems = new System.Collections.ArrayList();
    private bool realHeightCalculate;

    /// <summary>Whether the detail views are laid out with the view (the stand-in lays out no details while measuring).</summary>
    public bool AllowUpdateDetails { get; set; } = true;

    public GridViewRects ViewRects
    {
      get { return viewRects; }
    }

    /// <summary>The ids of the animations to drop at the next layout (RemoveInvisibleItems).</summary>
    public System.Collections.ArrayList RemoveItems
    {
      get { return removeItems; }
    }

    protected void StartRealHeightCalculate()
    {
      realHeightCalculate = true;
    }

    protected void EndRealHeightCalculate()
    {
      realHeightCalculate = false;
    }

    /// <summary>Lays the rows out in that rectangle from the top row down; what is left below the last is ViewRects.EmptyRows. Outside a measure it is the view's layout, and the animations of cells no longer shown are dropped.</summary>
    public void Calc(Graphics g, Rectangle viewRect)
    {
      int used = HeaderHeight + Math.Max(0, view.RowCount - view.TopRowIndex) * view.CalcRowHeight();
      viewRects.EmptyRows = used >= viewRect.Height ? Rectangle.Empty : Rectangle.FromLTRB(viewRect.Left, viewRect.Top + used, viewRect.Right, viewRect.Bottom);
      if (realHeightCalculate)
        return;
      bounds = viewRect;
      RemoveInvisibleItems();
    }

    /// <summary>The height the header and rows take within that rectangle.</summary>
    public override int CalcRealViewHeight(Rectangle viewRect)
    {
      StartRealHeightCalculate();
      try
      {
        Calc(null, viewRect);
        return viewRect.Height - viewRects.EmptyRows.Height;
      }
      finally
      {
        EndRealHeightCalculate();
      }
    }

    protected virtual void RemoveInvisibleItems()
    {
      foreach (object id in removeItems)
        DevExpress.Utils.Drawing.Animation.XtraAnimator.RemoveObject(this, id);
      removeItems.Clear();
    }

    /// <summary>Takes a row's new values into its cells; a changed cell's editor view info is made again when it is drawn.</summary>
    protected virtual void UpdateRowCells(GridDataRowInfo ri, bool forPrinting)
    {
      foreach (GridCellInfo cell in ri.Cells)
      {
        object value = view.GetRowCellValue(ri.RowHandle, cell.Column);
        if (!Equals(cell.CellValue, value))
        {
          cell.CellValue = value;
          cell.ViewInfo = null;
        }
      }
    }

    /// <summary>The row's shown cells brought up to its data (RefreshRow).</summary>
    internal void UpdateRow(int rowHandle)
    {
      List<GridCellInfo> cells = new List<GridCellInfo>();
      foreach (GridColumn column in view.VisibleColumns)
      {
        GridCellInfo cell = GetGridCellInfo(rowHandle, column);
        if (cell != null)
          cells.Add(cell);
      }
      UpdateRowCells(new GridDataRowInfo(rowHandle, cells), false);
    }

    public GridViewInfo(GridView view)
    {
      this.view = view;
    }

    public GridView View
    {
      get { return view; }
    }

    public Rectangle Bounds
    {
      get { return bounds; }
    }

    internal void Calc(Rectangle bounds)
    {
      Calc(null, bounds);
    }

    private void EnsureBounds()
    {
      if (view.GridControl != null)
        bounds = view.GridControl.ClientRectangle;
    }

    private int HeaderHeight
    {
      get { return !view.OptionsView.ShowColumnHeaders ? 0 : view.BandPanelHeight + (view.ColumnPanelRowHeight > 0 ? view.ColumnPanelRowHeight : view.CalcRowHeight()); }
    }

    private int FooterHeight
    {
      get { return view.OptionsView.ShowFooter ? view.CalcRowHeight() + 2 : 0; }
    }

    /// <summary>A column's cell of the footer, along the view's bottom.</summary>
    public Rectangle GetFooterCellBounds(GridColumn column)
    {
      Rectangle band;
      if (!ColumnBands().TryGetValue(column, out band))
        return Rectangle.Empty;
      return new Rectangle(band.X, bounds.Bottom - FooterHeight, band.Width, FooterHeight);
    }

    public Rectangle RowsBounds
    {
      get
      {
        EnsureBounds();
        return new Rectangle(bounds.X, bounds.Y + HeaderHeight, bounds.Width, Math.Max(0, bounds.Height - HeaderHeight - FooterHeight));
      }
    }

    public int VisibleRowCapacity
    {
      get { return Math.Max(1, RowsBounds.Height / Math.Max(1, view.CalcRowHeight())); }
    }

    /// <summary>Column widths; with ColumnAutoWidth the columns that are not of fixed width share the spare room.</summary>
    private Dictionary<GridColumn, Rectangle> ColumnBands()
    {
      EnsureBounds();
      Dictionary<GridColumn, Rectangle> result = new Dictionary<GridColumn, Rectangle>();
      List<GridColumn> columns = view.VisibleColumns;
      int total = 0;
      int flexible = 0;
      foreach (GridColumn column in columns)
      {
        total += column.Width;
        if (!column.OptionsColumn.FixedWidth)
          flexible += column.Width;
      }
      int spare = view.OptionsView.ColumnAutoWidth ? bounds.Width - total : 0;
      int x = bounds.X;
      for (int i = 0; i < columns.Count; i++)
      {
        GridColumn column = columns[i];
        int width = column.Width;
        if (spare != 0 && flexible > 0 && !column.OptionsColumn.FixedWidth)
        {
          int extra = (int)((long)spare * column.Width / flexible);
          width = Math.Max(4, width + extra);
        }
        result[column] = new Rectangle(x, bounds.Y, width, bounds.Height);
        x += width;
      }
      return result;
    }

    public Rectangle GetHeaderBounds(GridColumn column)
    {
      Rectangle band;
      if (!ColumnBands().TryGetValue(column, out band))
        return Rectangle.Empty;
      return new Rectangle(band.X, bounds.Y + view.BandPanelHeight, band.Width, HeaderHeight - view.BandPanelHeight);
    }

    /// <summary>Where a row lies now, or null when it is not shown.</summary>
    public GridRowInfo GetGridRowInfo(int rowHandle)
    {
      Rectangle row = GetRowBounds(rowHandle);
      return row.IsEmpty ? null : new GridRowInfo(rowHandle, row);
    }

    public Rectangle GetRowBounds(int rowHandle)
    {
      Rectangle rows = RowsBounds;
      int index = rowHandle - view.TopRowIndex;
      if (!view.IsValidRowHandle(rowHandle) || index < 0)
        return Rectangle.Empty;
      int height = view.CalcRowHeight();
      Rectangle row = new Rectangle(rows.X, rows.Y + index * height, rows.Width, height);
      return row.Top >= rows.Bottom ? Rectangle.Empty : row;
    }

    public Rectangle GetCellBounds(int rowHandle, GridColumn column)
    {
      Rectangle row = GetRowBounds(rowHandle);
      Rectangle band;
      if (row.IsEmpty || column == null || !ColumnBands().TryGetValue(column, out band))
        return Rectangle.Empty;
      return new Rectangle(band.X, row.Y, band.Width, row.Height);
    }

    public GridHitInfo CalcHitInfo(Point pt)
    {
      EnsureBounds();
      if (!bounds.Contains(pt))
        return new GridHitInfo(GridHitTest.None, GridControl.InvalidRowHandle, null, pt);
      GridColumn column = null;
      foreach (KeyValuePair<GridColumn, Rectangle> band in ColumnBands())
      {
        if (pt.X >= band.Value.Left && pt.X < band.Value.Right)
          column = band.Key;
      }
      if (pt.Y < bounds.Y + HeaderHeight)
        return new GridHitInfo(GridHitTest.Column, GridControl.InvalidRowHandle, column, pt);
      int handle = view.TopRowIndex + (pt.Y - RowsBounds.Y) / Math.Max(1, view.CalcRowHeight());
      if (!view.IsValidRowHandle(handle))
        return new GridHitInfo(GridHitTest.EmptyRow, GridControl.InvalidRowHandle, column, pt);
      return new GridHitInfo(column == null ? GridHitTest.Row : GridHitTest.RowCell, handle, column, pt);
    }

    /// <summary>The cell of that row and column (as GetGridCellInfo(GridHitInfo) gives it); null when it is not shown.</summary>
    public GridCellInfo GetGridCellInfo(int rowHandle, GridColumn column)
    {
      if (column == null)
        return null;
      Rectangle cell = GetCellBounds(rowHandle, column);
      return cell.IsEmpty ? null : GetGridCellInfo(new GridHitInfo(GridHitTest.RowCell, rowHandle, column, new Point(cell.X, cell.Y)));
    }

    /// <summary>The cell under the hit, with a view info of its column's editor laid out at the cell's size; null off the cells.</summary>
    public GridCellInfo GetGridCellInfo(GridHitInfo hitInfo)
    {
      if (hitInfo == null || !hitInfo.InRowCell)
        return null;
      Rectangle cell = GetCellBounds(hitInfo.RowHandle, hitInfo.Column);
      if (cell.IsEmpty)
        return null;
      RepositoryItem item = hitInfo.Column.ColumnEdit ?? new RepositoryItemTextEdit();
      DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo editViewInfo = item.CreateViewInfo();
      editViewInfo.EditValue = view.GetRowCellValue(hitInfo.RowHandle, hitInfo.Column);
      editViewInfo.Bounds = new Rectangle(Point.Empty, cell.Size);
      return new GridCellInfo(hitInfo.RowHandle, hitInfo.Column, cell, editViewInfo);
    }
  }
}
