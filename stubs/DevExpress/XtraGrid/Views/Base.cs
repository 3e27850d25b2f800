// Stand-in for the DevExpress.XtraGrid.Views.Base classes: a view over the grid's data source that resolves
// the list and its fields, filters the rows (filter criteria and find text), keeps the focused and selected
// rows, and reads and writes cell values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
  public enum ShowFilterPanelMode
  {
    Default,
    ShowAlways,
    Never
  }

  public enum ShowButtonModeEnum
  {
    Default,
    ShowAlways,
    ShowForFocusedRow,
    ShowForFocusedCell,
    ShowOnlyInEditor
  }

  public class FocusedRowChangedEventArgs : EventArgs
  {
    public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
    {
      PrevFocusedRowHandle = prevFocusedRowHandle;
      FocusedRowHandle = focusedRowHandle;
    }

    public int PrevFocusedRowHandle { get; private set; }

    public int FocusedRowHandle { get; private set; }
  }

  public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

  public class FocusedRowObjectChangedEventArgs : EventArgs
  {
    public FocusedRowObjectChangedEventArgs(int rowHandle, object row)
    {
      RowHandle = rowHandle;
      Row = row;
    }

    public int RowHandle { get; private set; }

    public object Row { get; private set; }
  }

  public delegate void FocusedRowObjectChangedEventHandler(object sender, FocusedRowObjectChangedEventArgs e);

  /// <summary>The object a grid's tool tip is shown for (a cell's CellToolTipInfo), wrapped with the grid's hit point.</summary>
  public class GridToolTipInfo
  {
    public GridToolTipInfo(object obj, System.Drawing.Point point)
    {
      Object = obj;
      Point = point;
    }

    public object Object { get; private set; }

    public System.Drawing.Point Point { get; private set; }
  }

  /// <summary>What a grid cell's tooltip is about: the row, the column and the cell's value.</summary>
  public class CellToolTipInfo
  {
    public CellToolTipInfo(int rowHandle, GridColumn column, object value)
    {
      RowHandle = rowHandle;
      Column = column;
      Value = value;
    }

    public int RowHandle { get; private set; }

    public GridColumn Column { get; private set; }

    public object Value { get; private set; }

    public override bool Equals(object obj)
    {
      CellToolTipInfo other = obj as CellToolTipInfo;
      return other != null && other.RowHandle == RowHandle && other.Column == Column;
    }

    public override int GetHashCode()
    {
      return RowHandle;
    }
  }

  public class FocusedColumnChangedEventArgs : EventArgs
  {
    public FocusedColumnChangedEventArgs(GridColumn prevFocusedColumn, GridColumn focusedColumn)
    {
      PrevFocusedColumn = prevFocusedColumn;
      FocusedColumn = focusedColumn;
    }

    public GridColumn PrevFocusedColumn { get; private set; }

    public GridColumn FocusedColumn { get; private set; }
  }

  public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

  /// <summary>Lets a handler replace the text a cell shows for its value.</summary>
  public class CustomColumnDisplayTextEventArgs : EventArgs
  {
    public CustomColumnDisplayTextEventArgs(int rowHandle, int listSourceRowIndex, GridColumn column, object value, string displayText)
    {
      RowHandle = rowHandle;
      ListSourceRowIndex = listSourceRowIndex;
      Column = column;
      Value = value;
      DisplayText = displayText;
    }

    public int RowHandle { get; private set; }

    public int ListSourceRowIndex { get; private set; }

    public GridColumn Column { get; private set; }

    public object Value { get; private set; }

    public string DisplayText { get; set; }
  }

  public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

  /// <summary>A row whose values were committed (the stand-in commits each cell as it is set).</summary>
  public class ValidateRowEventArgs : EventArgs
  {
    public ValidateRowEventArgs(int rowHandle, object row)
    {
      RowHandle = rowHandle;
      Row = row;
    }

    public int RowHandle { get; private set; }

    public object Row { get; private set; }
  }

  public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

  public class CellValueChangedEventArgs : EventArgs
  {
    public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
    {
      RowHandle = rowHandle;
      Column = column;
      Value = value;
    }

    public int RowHandle { get; private set; }

    public GridColumn Column { get; private set; }

    public object Value { get; private set; }
  }

  public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

  public class CustomDrawEventArgs : EventArgs
  {
    public CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance)
    {
      Cache = cache;
      Bounds = bounds;
      Appearance = appearance;
    }

    public GraphicsCache Cache { get; private set; }

    public Graphics Graphics
    {
      get { return Cache.Graphics; }
    }

    public Rectangle Bounds { get; private set; }

    public AppearanceObject Appearance { get; private set; }

    public bool Handled { get; set; }
  }

  /// <summary>Lets a handler draw a row object that is no data row (a group row) itself; Info describes it.</summary>
  public class RowObjectCustomDrawEventArgs : CustomDrawEventArgs
  {
    public DevExpress.Utils.Drawing.ObjectPainter Painter { get; } = new DevExpress.Utils.Drawing.ObjectPainter();

    public RowObjectCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, object info)
      : base(cache, bounds, appearance)
    {
      RowHandle = rowHandle;
      Info = info;
    }

    public int RowHandle { get; private set; }

    public object Info { get; private set; }
  }

  public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

  /// <summary>Lets a handler decide whether a row of the data source is shown (Visible, with Handled set).</summary>
  public class RowFilterEventArgs : EventArgs
  {
    public RowFilterEventArgs(int listSourceRow)
    {
      ListSourceRow = listSourceRow;
      Visible = true;
    }

    public int ListSourceRow { get; private set; }

    public bool Visible { get; set; }

    public bool Handled { get; set; }
  }

  public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

  /// <summary>Lets a handler refuse an action on a row (a group row's collapse).</summary>
  public class RowAllowEventArgs : EventArgs
  {
    public RowAllowEventArgs(int rowHandle)
    {
      RowHandle = rowHandle;
      Allow = true;
    }

    public int RowHandle { get; private set; }

    public bool Allow { get; set; }
  }

  public delegate void RowAllowEventHandler(object sender, RowAllowEventArgs e);

  /// <summary>Whether a view shows its horizontal scroll bar.</summary>
  public enum GridAnimationType
  {
    Default,
    AnimateAllContent,
    AnimateFocusedItem,
    NeverAnimate
  }

  /// <summary>The state of a shown cell: Dirty until it is drawn with its new value.</summary>
  [Flags]
  public enum GridRowCellState
  {
    Default = 0,
    Dirty = 1,
    Focused = 2,
    Selected = 4
  }

  public enum ScrollVisibility
  {
    Never,
    Always,
    Auto
  }

  public class RowCellCustomDrawEventArgs : CustomDrawEventArgs
  {
    /// <summary>The cell being drawn; a handler may empty its CellValueRect to draw no value.</summary>
    public DevExpress.XtraGrid.Views.Grid.ViewInfo.GridCellInfo Cell { get; set; }

    public RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object cellValue, string displayText)
      : base(cache, bounds, appearance)
    {
      RowHandle = rowHandle;
      Column = column;
      CellValue = cellValue;
      DisplayText = displayText;
    }

    public int RowHandle { get; private set; }

    public GridColumn Column { get; private set; }

    public object CellValue { get; private set; }

    public string DisplayText { get; set; }
  }

  public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

  /// <summary>The row counts of a view.</summary>
  public class BaseGridController
  {
    private readonly ColumnView view;

    public BaseGridController(ColumnView view)
    {
      this.view = view;
    }

    /// <summary>Rows left after filtering.</summary>
    public int VisibleListSourceRowCount
    {
      get { return view.RowCount; }
    }

    /// <summary>Rows of the data source.</summary>
    public int ListSourceRowCount
    {
      get { return view.ListSourceRowCount; }
    }

    /// <summary>The handle of the first row whose field holds the value, or GridControl.InvalidRowHandle.</summary>
    public int FindRowByValue(string fieldName, object value)
    {
      for (int handle = 0; handle < view.RowCount; handle++)
        if (Equals(view.GetRowCellValue(handle, fieldName), value))
          return handle;
      return GridControl.InvalidRowHandle;
    }
  }

  public abstract class BaseView : Component, ISupportInitialize
  {
    /// <summary>The number of rows the view shows.</summary>
    public abstract int RowCount { get; }

    /// <summary>Puts the selected rows on the clipboard.</summary>
    public abstract void CopyToClipboard();

    private GridControl gridControl;
    private int updateCount;
    private int selectionLock;

    public event EventHandler Layout;

    public event KeyEventHandler KeyDown;

    public event KeyPressEventHandler KeyPress;

    public event MouseEventHandler MouseDown;

    public event MouseEventHandler MouseUp;

    public event KeyEventHandler KeyUp;

    public event EventHandler Click;

    public event EventHandler DoubleClick;

    public string Name { get; set; }

    /// <summary>Gives the focus to the view's grid control.</summary>
    public bool Focus()
    {
      return gridControl != null && gridControl.Focus();
    }

    public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }

    public GridControl GridControl
    {
      get { return gridControl; }
      set
      {
        if (gridControl == value)
          return;
        gridControl = value;
        OnGridControlChanged();
      }
    }

    private object detailSource;

    /// <summary>The rows of the view: a detail view's own child list, else its grid's data source.</summary>
    public object DataSource
    {
      get { return detailSource ?? (gridControl == null ? null : gridControl.DataSource); }
    }

    internal void SetDetailSource(object source)
    {
      detailSource = source;
      OnDataSourceChanged();
    }

    public object Tag { get; set; }

    public bool IsUpdateLocked
    {
      get { return updateCount > 0; }
    }

    /// <summary>Where the view's elements lie; null for a view that lays out nothing.</summary>
    public DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo GetViewInfo()
    {
      return ViewInfoCore;
    }

    protected virtual DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo ViewInfoCore
    {
      get { return null; }
    }

    protected virtual void OnGridControlChanged()
    {
      OnDataSourceChanged();
    }

    protected internal virtual void OnDataSourceChanged()
    {
      LayoutChanged();
    }

    public virtual void BeginUpdate()
    {
      updateCount++;
    }

    public virtual void EndUpdate()
    {
      if (updateCount > 0 && --updateCount == 0)
        LayoutChanged();
    }

    public void BeginDataUpdate()
    {
      BeginUpdate();
    }

    public void EndDataUpdate()
    {
      EndUpdate();
    }

    public void BeginSelection()
    {
      selectionLock++;
    }

    public void EndSelection()
    {
      if (selectionLock > 0 && --selectionLock == 0)
        Invalidate();
    }

    public void BeginInit()
    {
      BeginUpdate();
    }

    public void EndInit()
    {
      EndUpdate();
    }

    /// <summary>Recomputes the rows and repaints the grid.</summary>
    public virtual void LayoutChanged()
    {
      if (IsUpdateLocked)
        return;
      RefreshData();
      if (Layout != null)
        Layout(this, EventArgs.Empty);
      Invalidate();
    }

    public virtual void RefreshData()
    {
    }

    public void Invalidate()
    {
      if (gridControl != null)
        gridControl.Invalidate();
    }

    protected internal abstract void Draw(GraphicsCache cache, Rectangle bounds);

    protected internal virtual void OnMouseDown(MouseEventArgs e)
    {
    }

    protected internal virtual void OnMouseUp(MouseEventArgs e)
    {
    }

    protected internal virtual void OnMouseWheel(MouseEventArgs e)
    {
    }

    /// <summary>Raises the view's mouse and key events of its grid control (after the view handled them).</summary>
    internal void RaiseMouseDown(MouseEventArgs e)
    {
      if (MouseDown != null)
        MouseDown(this, e);
    }

    internal void RaiseMouseUp(MouseEventArgs e)
    {
      if (MouseUp != null)
        MouseUp(this, e);
    }

    internal void RaiseKeyPress(KeyPressEventArgs e)
    {
      if (KeyPress != null)
        KeyPress(this, e);
    }

    protected internal virtual void OnKeyDown(KeyEventArgs e)
    {
      if (KeyDown != null)
        KeyDown(this, e);
    }

    protected internal virtual void OnKeyUp(KeyEventArgs e)
    {
      if (KeyUp != null)
        KeyUp(this, e);
    }

    protected internal virtual void OnClick(EventArgs e)
    {
      if (Click != null)
        Click(this, e);
    }

    protected internal virtual void OnDoubleClick(EventArgs e)
    {
      if (DoubleClick != null)
        DoubleClick(this, e);
    }

    public abstract int FocusedRowHandle { get; set; }

    public abstract void SelectRow(int rowHandle);

    public abstract void ClearSelection();

    public abstract int GetVisibleRowHandle(int rowVisibleIndex);
  }

  public abstract class ColumnView : BaseView
  {
    private readonly GridColumnCollection columns;
    private readonly BaseGridController dataController;
    private readonly List<int> rows = new List<int>();
    private readonly List<int> selectedRows = new List<int>();
    private PropertyDescriptorCollection properties;
    private IList list;
    private IBindingList boundList;
    private int focusedRowHandle = GridControl.InvalidRowHandle;
    private GridColumn focusedColumn;
    private string activeFilterString = string.Empty;
    private string findFilterText = string.Empty;
    private CriteriaOperator activeFilter;

    public event FocusedRowChangedEventHandler FocusedRowChanged;

    public event FocusedColumnChangedEventHandler FocusedColumnChanged;

    public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;

    public event ValidateRowEventHandler ValidateRow;

    public event CellValueChangedEventHandler CellValueChanged;

    /// <summary>Raised for each row of the data source as the rows are filtered.</summary>
    public event RowFilterEventHandler CustomRowFilter;

    /// <summary>Raised before a group row is drawn (the stand-in shows no group rows).</summary>
    public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;

    /// <summary>Raised before a group row collapses (the stand-in shows no group rows).</summary>
    public event RowAllowEventHandler GroupRowCollapsing;

    public event EventHandler ColumnFilterChanged;

    public event DevExpress.Data.SelectionChangedEventHandler SelectionChanged;

    protected ColumnView()
    {
      columns = new GridColumnCollection(this);
      dataController = new BaseGridController(this);
    }

    public GridColumnCollection Columns
    {
      get { return columns; }
    }

    public List<GridColumn> VisibleColumns
    {
      get
      {
        List<GridColumn> result = new List<GridColumn>();
        foreach (GridColumn column in columns)
        {
          if (column.Visible)
            result.Add(column);
        }
        result.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
        return result;
      }
    }

    public BaseGridController DataController
    {
      get { return dataController; }
    }

    public override int RowCount
    {
      get { return rows.Count; }
    }

    /// <summary>Selects every row.</summary>
    public void SelectAll()
    {
      for (int i = 0; i < RowCount; i++)
        SelectRow(i);
    }

    internal int ListSourceRowCount
    {
      get { return list == null ? 0 : list.Count; }
    }

    public int SelectedRowsCount
    {
      get { return selectedRows.Count; }
    }

    public GridColumn FocusedColumn
    {
      get { return focusedColumn; }
      set
      {
        GridColumn previous = focusedColumn;
        focusedColumn = value;
        if (previous != value && FocusedColumnChanged != null)
          FocusedColumnChanged(this, new FocusedColumnChangedEventArgs(previous, value));
        Invalidate();
      }
    }

    /// <summary>A filter in the criteria language, such as "[Kind] = 1 OR [Kind] = 2".</summary>
    public string ActiveFilterString
    {
      get { return activeFilterString; }
      set
      {
        activeFilterString = value ?? string.Empty;
        activeFilter = CriteriaOperator.Parse(activeFilterString);
        LayoutChanged();
        if (ColumnFilterChanged != null)
          ColumnFilterChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>Keeps the rows where the display text of a shown column contains the text, case ignored.</summary>
    public string FindFilterText
    {
      get { return findFilterText; }
      set
      {
        findFilterText = value ?? string.Empty;
        LayoutChanged();
      }
    }

    public override int FocusedRowHandle
    {
      get { return focusedRowHandle; }
      set
      {
        int handle = value;
        if (handle != GridControl.InvalidRowHandle && handle != GridControl.NewItemRowHandle)
          handle = rows.Count == 0 ? GridControl.InvalidRowHandle : Math.Max(0, Math.Min(rows.Count - 1, handle));
        if (handle == focusedRowHandle)
          return;
        int previous = focusedRowHandle;
        focusedRowHandle = handle;
        OnFocusedRowChanged(previous, handle);
        Invalidate();
      }
    }

    protected virtual void OnFocusedRowChanged(int previous, int current)
    {
      if (FocusedRowChanged != null)
        FocusedRowChanged(this, new FocusedRowChangedEventArgs(previous, current));
      if (FocusedRowObjectChanged != null)
        FocusedRowObjectChanged(this, new FocusedRowObjectChangedEventArgs(current, GetRow(current)));
    }

    /// <summary>Raised after the focused row changed, with the row's object.</summary>
    public event FocusedRowObjectChangedEventHandler FocusedRowObjectChanged;

    /// <summary>The handle of the row whose object is row (by equality), or GridControl.InvalidRowHandle.</summary>
    public int FindRow(object row)
    {
      for (int handle = 0; handle < RowCount; handle++)
        if (Equals(GetRow(handle), row))
          return handle;
      return GridControl.InvalidRowHandle;
    }

    /// <summary>A view without columns makes them from its new data source's fields.</summary>
    protected internal override void OnDataSourceChanged()
    {
      if (columns.Count == 0)
        PopulateColumns();
      base.OnDataSourceChanged();
    }

    /// <summary>Makes a column for each field of the data source that has none yet.</summary>
    public void PopulateColumns()
    {
      ResolveList();
      if (properties == null)
        return;
      BeginUpdate();
      try
      {
        foreach (PropertyDescriptor property in properties)
        {
          if (columns[property.Name] == null)
          {
            GridColumn column = CreateColumn();
            column.FieldName = property.Name;
            column.Name = "col" + property.Name;
            columns.Add(column);
          }
        }
        foreach (GridColumn column in columns)
        {
          PropertyDescriptor property = column.FieldName == null ? null : properties.Find(column.FieldName, true);
          if (property != null)
            column.ColumnType = property.PropertyType;
        }
      }
      finally
      {
        EndUpdate();
      }
    }

    /// <summary>A new column of the view's kind (PopulateColumns).</summary>
    protected virtual GridColumn CreateColumn()
    {
      return new GridColumn();
    }

    public void PopulateColumns(object dataSource)
    {
      if (GridControl != null && GridControl.DataSource != dataSource)
        GridControl.DataSource = dataSource;
      PopulateColumns();
    }

    private void ResolveList()
    {
      object source = DataSource;
      IList newList = source == null ? null : ListBindingHelper.GetList(source, GridControl == null ? null : GridControl.DataMember) as IList;
      if (newList != list)
      {
        if (boundList != null)
          boundList.ListChanged -= OnListChanged;
        list = newList;
        boundList = list as IBindingList;
        if (boundList != null)
          boundList.ListChanged += OnListChanged;
      }
      properties = list == null ? null : ListBindingHelper.GetListItemProperties(list);
      if (properties != null)
      {
        foreach (GridColumn column in columns)
        {
          PropertyDescriptor property = column.FieldName == null ? null : properties.Find(column.FieldName, true);
          if (property != null)
            column.ColumnType = property.PropertyType;
        }
      }
    }

    private void OnListChanged(object sender, ListChangedEventArgs e)
    {
      LayoutChanged();
    }

    public override void RefreshData()
    {
      object focusedRow = GetRow(focusedRowHandle);
      List<object> selected = new List<object>();
      foreach (int handle in selectedRows)
        selected.Add(GetRow(handle));
      ResolveList();
      rows.Clear();
      if (list != null)
      {
        for (int i = 0; i < list.Count; i++)
        {
          if (RowFits(i))
            rows.Add(i);
        }
      }
      selectedRows.Clear();
      foreach (object row in selected)
      {
        int handle = FindHandle(row);
        if (handle >= 0)
          selectedRows.Add(handle);
      }
      int newFocused = FindHandle(focusedRow);
      if (newFocused < 0 && focusedRowHandle != GridControl.NewItemRowHandle)
        newFocused = rows.Count == 0 ? GridControl.InvalidRowHandle : Math.Min(Math.Max(focusedRowHandle, 0), rows.Count - 1);
      if (newFocused != focusedRowHandle && focusedRowHandle != GridControl.NewItemRowHandle)
      {
        int previous = focusedRowHandle;
        focusedRowHandle = newFocused;
        OnFocusedRowChanged(previous, newFocused);
      }
    }

    private int FindHandle(object row)
    {
      if (row == null || list == null)
        return -1;
      for (int h = 0; h < rows.Count; h++)
      {
        if (ReferenceEquals(list[rows[h]], row) || Equals(list[rows[h]], row))
          return h;
      }
      return -1;
    }

    private bool RowFits(int listIndex)
    {
      object row = list[listIndex];
      DataRowView rowView = row as DataRowView;
      if (rowView != null && rowView.Row.RowState == DataRowState.Deleted)
        return false;
      if (!ReferenceEquals(activeFilter, null) && !activeFilter.Fit(name => GetFieldValue(row, name)))
        return false;
      if (CustomRowFilter != null)
      {
        RowFilterEventArgs e = new RowFilterEventArgs(listIndex);
        CustomRowFilter(this, e);
        if (e.Handled)
          return e.Visible;
      }
      if (findFilterText.Length > 0)
      {
        foreach (GridColumn column in VisibleColumns)
        {
          if (!column.OptionsFilter.AllowFilter)
            continue;
          string text = GetDisplayText(GetFieldValue(row, column.FieldName), column);
          if (text.IndexOf(findFilterText, StringComparison.CurrentCultureIgnoreCase) >= 0)
            return true;
        }
        return false;
      }
      return true;
    }

    private object GetFieldValue(object row, string fieldName)
    {
      if (row == null || properties == null || fieldName == null)
        return null;
      PropertyDescriptor property = properties.Find(fieldName, true);
      if (property == null)
        return null;
      object value = property.GetValue(row);
      return value is DBNull ? null : value;
    }

    internal string GetDisplayText(object value, GridColumn column)
    {
      if (column != null && column.ColumnEdit != null)
        return column.ColumnEdit.GetCustomDisplayText(value);
      if (column != null && column.DisplayFormat.FormatType != DevExpress.Utils.FormatType.None)
        return column.DisplayFormat.GetDisplayText(value);
      return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
    }

    public bool IsValidRowHandle(int rowHandle)
    {
      return rowHandle >= 0 && rowHandle < rows.Count;
    }

    public int GetDataSourceRowIndex(int rowHandle)
    {
      return IsValidRowHandle(rowHandle) ? rows[rowHandle] : -1;
    }

    public int GetRowHandle(int dataSourceIndex)
    {
      int handle = rows.IndexOf(dataSourceIndex);
      return handle < 0 ? GridControl.InvalidRowHandle : handle;
    }

    /// <summary>The visible index of the row after the given one (-1: the first), or GridControl.InvalidRowHandle after the last.</summary>
    public int GetNextVisibleRow(int rowVisibleIndex)
    {
      int next = rowVisibleIndex + 1;
      return next >= 0 && next < rows.Count ? next : GridControl.InvalidRowHandle;
    }

    public override int GetVisibleRowHandle(int rowVisibleIndex)
    {
      return rowVisibleIndex >= 0 && rowVisibleIndex < rows.Count ? rowVisibleIndex : GridControl.InvalidRowHandle;
    }

    public object GetRow(int rowHandle)
    {
      return IsValidRowHandle(rowHandle) && rows[rowHandle] < list.Count ? list[rows[rowHandle]] : null;
    }

    public DataRow GetDataRow(int rowHandle)
    {
      DataRowView view = GetRow(rowHandle) as DataRowView;
      return view == null ? null : view.Row;
    }

    public object GetFocusedRow()
    {
      return GetRow(focusedRowHandle);
    }

    public DataRow GetFocusedDataRow()
    {
      return GetDataRow(focusedRowHandle);
    }

    /// <summary>The value of a column in the row at an index of the data source.</summary>
    public object GetListSourceRowCellValue(int listSourceRowIndex, GridColumn column)
    {
      if (list == null || listSourceRowIndex < 0 || listSourceRowIndex >= list.Count || column == null)
        return null;
      return GetFieldValue(list[listSourceRowIndex], column.FieldName);
    }

    public object GetRowCellValue(int rowHandle, GridColumn column)
    {
      return column == null ? null : GetFieldValue(GetRow(rowHandle), column.FieldName);
    }

    public object GetRowCellValue(int rowHandle, string fieldName)
    {
      return GetFieldValue(GetRow(rowHandle), fieldName);
    }

    public string GetRowCellDisplayText(int rowHandle, GridColumn column)
    {
      return GetDisplayText(GetRowCellValue(rowHandle, column), column, rowHandle);
    }

    /// <summary>The text a cell of a row shows, as CustomColumnDisplayText handlers give it.</summary>
    internal string GetDisplayText(object value, GridColumn column, int rowHandle)
    {
      string text = GetDisplayText(value, column);
      if (CustomColumnDisplayText == null)
        return text;
      CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs(rowHandle, GetDataSourceRowIndex(rowHandle), column, value, text);
      CustomColumnDisplayText(this, e);
      return e.DisplayText;
    }

    public object GetFocusedRowCellValue(GridColumn column)
    {
      return GetRowCellValue(focusedRowHandle, column);
    }

    public object GetFocusedRowCellValue(string fieldName)
    {
      return GetRowCellValue(focusedRowHandle, fieldName);
    }

    public void SetRowCellValue(int rowHandle, GridColumn column, object value)
    {
      if (column != null)
        SetRowCellValue(rowHandle, column.FieldName, value);
    }

    public void SetRowCellValue(int rowHandle, string fieldName, object value)
    {
      object row = GetRow(rowHandle);
      PropertyDescriptor property = properties == null || fieldName == null ? null : properties.Find(fieldName, true);
      if (row == null || property == null || property.IsReadOnly)
        return;
      property.SetValue(row, value ?? (row is DataRowView ? (object)DBNull.Value : null));
      DataRowView rowView = row as DataRowView;
      if (rowView != null && rowView.IsEdit)
        rowView.EndEdit();
      if (CellValueChanged != null)
        CellValueChanged(this, new CellValueChangedEventArgs(rowHandle, columns[fieldName], value));
      if (ValidateRow != null)
        ValidateRow(this, new ValidateRowEventArgs(rowHandle, row));
      Invalidate();
    }

    public void SetFocusedRowCellValue(GridColumn column, object value)
    {
      SetRowCellValue(focusedRowHandle, column, value);
    }

    public void SetFocusedRowCellValue(string fieldName, object value)
    {
      SetRowCellValue(focusedRowHandle, fieldName, value);
    }

    /// <summary>Adds a row to a data source that allows new rows and focuses it.</summary>
    public virtual void AddNewRow()
    {
      IBindingList bindingList = list as IBindingList;
      object row;
      if (bindingList != null && bindingList.AllowNew)
        row = bindingList.AddNew();
      else
        return;
      DataRowView rowView = row as DataRowView;
      if (rowView != null)
        rowView.EndEdit();
      LayoutChanged();
      FocusedRowHandle = FindHandle(row);
    }

    public void DeleteRow(int rowHandle)
    {
      object row = GetRow(rowHandle);
      if (row == null)
        return;
      DataRowView rowView = row as DataRowView;
      if (rowView != null)
        rowView.Delete();
      else if (!list.IsReadOnly && !list.IsFixedSize)
        list.Remove(row);
      LayoutChanged();
    }

    public void DeleteSelectedRows()
    {
      List<object> doomed = new List<object>();
      foreach (int handle in selectedRows)
        doomed.Add(GetRow(handle));
      BeginUpdate();
      try
      {
        foreach (object row in doomed)
        {
          int handle = FindHandle(row);
          if (handle >= 0)
          {
            DataRowView rowView = row as DataRowView;
            if (rowView != null)
              rowView.Delete();
            else if (!list.IsReadOnly && !list.IsFixedSize)
              list.Remove(row);
          }
        }
        selectedRows.Clear();
      }
      finally
      {
        EndUpdate();
      }
    }

    public override void SelectRow(int rowHandle)
    {
      if (IsValidRowHandle(rowHandle) && !selectedRows.Contains(rowHandle))
      {
        selectedRows.Add(rowHandle);
        OnSelectionChanged(DevExpress.Data.SelectionChangedAction.Add, rowHandle);
      }
    }

    public void UnselectRow(int rowHandle)
    {
      if (selectedRows.Remove(rowHandle))
        OnSelectionChanged(DevExpress.Data.SelectionChangedAction.Remove, rowHandle);
    }

    public bool IsRowSelected(int rowHandle)
    {
      return selectedRows.Contains(rowHandle);
    }

    public override void ClearSelection()
    {
      if (selectedRows.Count == 0)
        return;
      selectedRows.Clear();
      OnSelectionChanged(DevExpress.Data.SelectionChangedAction.Refresh, GridControl.InvalidRowHandle);
    }

    protected virtual void OnSelectionChanged(DevExpress.Data.SelectionChangedAction action, int rowHandle)
    {
      Invalidate();
      if (SelectionChanged != null)
        SelectionChanged(this, new DevExpress.Data.SelectionChangedEventArgs(action, rowHandle));
    }

    public int[] GetSelectedRows()
    {
      int[] result = selectedRows.ToArray();
      Array.Sort(result);
      return result;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && boundList != null)
      {
        boundList.ListChanged -= OnListChanged;
        boundList = null;
      }
      base.Dispose(disposing);
    }
  }
}
