// Stand-in for the DevExpress.XtraGrid.Columns classes: a grid column bound to a field of the data source,
// with its caption, width, order, options, cell appearance and in-place editor.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
  public enum FixedStyle
  {
    None,
    Left,
    Right
  }

  public class OptionsColumn
  {
    public bool AllowFocus { get; set; } = true;

    public bool AllowEdit { get; set; } = true;

    public bool ReadOnly { get; set; }

    public bool AllowMove { get; set; } = true;

    public bool AllowSize { get; set; } = true;

    public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;

    public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;

    public DefaultBoolean AllowMerge { get; set; } = DefaultBoolean.Default;

    public bool AllowIncrementalSearch { get; set; } = true;

    public bool AllowShowHide { get; set; } = true;

    public bool ShowInCustomizationForm { get; set; } = true;

    public bool FixedWidth { get; set; }

    public bool ShowCaption { get; set; } = true;
  }

  /// <summary>How a column may be filtered.</summary>
  public class OptionsColumnFilter
  {
    public bool AllowFilter { get; set; } = true;

    public bool AllowAutoFilter { get; set; } = true;

    public bool ImmediateUpdateAutoFilter { get; set; } = true;
  }

  /// <summary>A column's filter, as a criteria string ("[Category] = 'General'").</summary>
  public class ColumnFilterInfo
  {
    public static readonly ColumnFilterInfo Empty = new ColumnFilterInfo(string.Empty);

    /// <summary>No filter.</summary>
    public ColumnFilterInfo()
      : this(string.Empty)
    {
    }

    public ColumnFilterInfo(string filterString)
    {
      FilterString = filterString ?? string.Empty;
    }

    public string FilterString { get; private set; }
  }

  public class GridColumn
  {
    public int MaxWidth { get; set; }

    private readonly OptionsColumnFilter optionsFilter = new OptionsColumnFilter();

    public OptionsColumnFilter OptionsFilter
    {
      get { return optionsFilter; }
    }

    /// <summary>The hint of the column's header.</summary>
    public string ToolTip { get; set; }

    /// <summary>How the column's cells show their values (where the column has no editor of its own).</summary>
    public DevExpress.Utils.FormatInfo DisplayFormat { get; } = new DevExpress.Utils.FormatInfo();

    /// <summary>The column's place among the grouping columns; -1 when the view is not grouped by it.</summary>
    public int GroupIndex { get; set; } = -1;

    /// <summary>Groups the view by this column (after the columns it is grouped by already).</summary>
    public void Group()
    {
      if (GroupIndex >= 0)
        return;
      int index = 0;
      if (View != null)
        foreach (GridColumn column in View.Columns)
          if (column.GroupIndex >= index)
            index = column.GroupIndex + 1;
      GroupIndex = index;
    }

    private readonly OptionsColumn optionsColumn = new OptionsColumn();
    private readonly AppearanceObjectEx appearanceCell = new AppearanceObjectEx();
    private readonly AppearanceObjectEx appearanceHeader = new AppearanceObjectEx();
    private string caption;
    private int width = 75;
    private bool visible = true;
    private int visibleIndex = -1;

    public ColumnView View { get; internal set; }

    private ColumnFilterInfo filterInfo = ColumnFilterInfo.Empty;

    /// <summary>The column's filter; setting it filters the view's rows by the filter's criteria.</summary>
    public ColumnFilterInfo FilterInfo
    {
      get { return filterInfo; }
      set
      {
        filterInfo = value ?? ColumnFilterInfo.Empty;
        if (View != null)
          View.ActiveFilterString = filterInfo.FilterString;
      }
    }

    public string Name { get; set; }

    public string FieldName { get; set; }

    /// <summary>The column's handle: its index in the view's columns.</summary>
    public int ColumnHandle { get { return AbsoluteIndex; } }

    public int AbsoluteIndex
    {
      get { return View == null ? -1 : View.Columns.IndexOf(this); }
    }

    public string Caption
    {
      get { return caption ?? FieldName ?? string.Empty; }
      set
      {
        caption = value;
        Changed();
      }
    }

    public string GetTextCaption()
    {
      return Caption;
    }

    /// <summary>The width that shows the caption and every row's display text of the column whole.</summary>
    public int GetBestWidth()
    {
      var font = System.Windows.Forms.Control.DefaultFont;
      int best = System.Windows.Forms.TextRenderer.MeasureText(Caption ?? string.Empty, font).Width;
      if (View != null)
        for (int row = 0; row < View.RowCount; row++)
          best = Math.Max(best, System.Windows.Forms.TextRenderer.MeasureText(View.GetRowCellDisplayText(row, this) ?? string.Empty, font).Width);
      return Math.Max(MinWidth, best + 8);
    }

    public string GetCaption()
    {
      return Caption;
    }

    /// <summary>When the cells show their editor's buttons; Default takes the view's mode.</summary>
    public ShowButtonModeEnum ShowButtonMode { get; set; }

    /// <summary>Sizes the column to its widest text (the header and the view's rows).</summary>
    public void BestFit()
    {
      if (View == null)
        return;
      System.Drawing.Font font = View.GridControl != null ? View.GridControl.Font : System.Windows.Forms.Control.DefaultFont;
      int best = System.Windows.Forms.TextRenderer.MeasureText(GetCaption(), font).Width;
      for (int row = 0; row < View.RowCount; row++)
        best = Math.Max(best, System.Windows.Forms.TextRenderer.MeasureText(View.GetRowCellDisplayText(row, this) ?? string.Empty, font).Width);
      Width = Math.Max(MinWidth, best + 10);
    }

    public Type ColumnType { get; internal set; } = typeof(object);

    /// <summary>The narrowest the column may be made.</summary>
    public int MinWidth { get; set; } = 20;

    public int Width
    {
      get { return width; }
      set
      {
        width = Math.Max(Math.Max(1, MinWidth), value);
        Changed();
      }
    }

    public bool Visible
    {
      get { return visible; }
      set
      {
        if (visible == value)
          return;
        visible = value;
        if (value && visibleIndex < 0 && View != null)
          visibleIndex = View.VisibleColumns.Count;
        else if (!value)
          visibleIndex = -1;
        Changed();
      }
    }

    /// <summary>The place among the shown columns; -1 hides the column.</summary>
    public int VisibleIndex
    {
      get { return visible ? visibleIndex : -1; }
      set
      {
        visibleIndex = value;
        visible = value >= 0;
        Changed();
      }
    }

    public FixedStyle Fixed { get; set; }

    public OptionsColumn OptionsColumn
    {
      get { return optionsColumn; }
    }

    public AppearanceObjectEx AppearanceCell
    {
      get { return appearanceCell; }
    }

    public AppearanceObjectEx AppearanceHeader
    {
      get { return appearanceHeader; }
    }

    public RepositoryItem ColumnEdit { get; set; }

    private RepositoryItem defaultEdit;

    /// <summary>The column's editor, or else a text editor of its own (made once).</summary>
    public RepositoryItem RealColumnEdit
    {
      get { return ColumnEdit ?? (defaultEdit ?? (defaultEdit = new RepositoryItemTextEdit())); }
    }

    public DevExpress.Data.ColumnSortOrder SortOrder { get; set; }

    /// <summary>Whether the column sorts and groups by its values or by their display texts.</summary>
    public DevExpress.XtraGrid.ColumnSortMode SortMode { get; set; }

    public object Tag { get; set; }

    private GridColumnSummaryItem summaryItem;

    /// <summary>The column's footer summary (shown where the view's OptionsView.ShowFooter is set).</summary>
    public GridColumnSummaryItem SummaryItem
    {
      get { return summaryItem ?? (summaryItem = new GridColumnSummaryItem(this)); }
    }

    private void Changed()
    {
      if (View != null)
        View.LayoutChanged();
    }

    public override string ToString()
    {
      return Caption;
    }
  }

  public class GridColumnCollection : Collection<GridColumn>
  {
    private readonly ColumnView view;

    public GridColumnCollection(ColumnView view)
    {
      this.view = view;
    }

    public GridColumn this[string fieldName]
    {
      get
      {
        foreach (GridColumn column in this)
        {
          if (string.Equals(column.FieldName, fieldName, StringComparison.OrdinalIgnoreCase))
            return column;
        }
        return null;
      }
    }

    public GridColumn ColumnByName(string name)
    {
      foreach (GridColumn column in this)
      {
        if (column.Name == name)
          return column;
      }
      return null;
    }

    public GridColumn ColumnByFieldName(string fieldName)
    {
      return this[fieldName];
    }

    /// <summary>Adds a column bound to no field; its cells show what CustomColumnDisplayText gives.</summary>
    public GridColumn Add()
    {
      GridColumn column = new GridColumn();
      Add(column);
      return column;
    }

    public GridColumn AddField(string fieldName)
    {
      GridColumn column = new GridColumn { FieldName = fieldName, Name = "col" + fieldName };
      Add(column);
      column.Visible = true;
      return column;
    }

    /// <summary>Adds a shown column bound to <paramref name="fieldName"/> with the header <paramref name="caption"/>.</summary>
    public GridColumn AddVisible(string fieldName, string caption)
    {
      GridColumn column = AddField(fieldName);
      column.Caption = caption;
      return column;
    }

    public void AddRange(GridColumn[] columns)
    {
      foreach (GridColumn column in columns)
        Add(column);
    }

    protected override void InsertItem(int index, GridColumn item)
    {
      base.InsertItem(index, item);
      item.View = view;
      if (item.Visible && item.VisibleIndex < 0)
        item.VisibleIndex = Count - 1;
      view.LayoutChanged();
    }

    protected override void RemoveItem(int index)
    {
      this[index].View = null;
      base.RemoveItem(index);
      view.LayoutChanged();
    }

    protected override void ClearItems()
    {
      foreach (GridColumn column in this)
        column.View = null;
      base.ClearItems();
      view.LayoutChanged();
    }
  }

  /// <summary>A column's place in the sorting of a view.</summary>
  public class GridColumnSortInfo
  {
    public GridColumnSortInfo(GridColumn column, DevExpress.Data.ColumnSortOrder sortOrder)
    {
      Column = column;
      SortOrder = sortOrder;
    }

    public GridColumn Column { get; private set; }

    public DevExpress.Data.ColumnSortOrder SortOrder { get; private set; }
  }

  /// <summary>The sorting of a view: adding a column's sort info sorts the view by it.</summary>
  public class GridColumnSortInfoCollection : System.Collections.ObjectModel.Collection<GridColumnSortInfo>
  {
    public void AddRange(GridColumnSortInfo[] sortInfos)
    {
      foreach (GridColumnSortInfo info in sortInfos)
        Add(info);
    }

    protected override void InsertItem(int index, GridColumnSortInfo item)
    {
      base.InsertItem(index, item);
      item.Column.SortOrder = item.SortOrder;
    }
  }
}

namespace DevExpress.XtraGrid
{
  using DevExpress.Data;
  using DevExpress.XtraGrid.Columns;

  /// <summary>A column's footer summary: its kind, its display format and its value over the view's rows.</summary>
  public class GridColumnSummaryItem
  {
    private readonly GridColumn column;

    public GridColumnSummaryItem(GridColumn column)
    {
      this.column = column;
    }

    public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;

    /// <summary>The composite format of the value ("{0:F6}"); a Custom summary shows it as its text.</summary>
    public string DisplayFormat { get; set; }

    /// <summary>The summary over the rows of the column's view: a decimal for Sum, Min, Max and Average, an int for Count; null for Custom and None.</summary>
    public object SummaryValue
    {
      get
      {
        if (column.View == null || SummaryType == SummaryItemType.Custom || SummaryType == SummaryItemType.None)
          return null;
        System.Collections.Generic.List<decimal> values = new System.Collections.Generic.List<decimal>();
        for (int row = 0; row < column.View.RowCount; row++)
        {
          object value = column.View.GetRowCellValue(row, column);
          if (value != null && value != System.DBNull.Value)
            values.Add(System.Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture));
        }
        switch (SummaryType)
        {
          case SummaryItemType.Count: return values.Count;
          case SummaryItemType.Sum: return System.Linq.Enumerable.Sum(values);
          case SummaryItemType.Min: return values.Count == 0 ? (object)null : System.Linq.Enumerable.Min(values);
          case SummaryItemType.Max: return values.Count == 0 ? (object)null : System.Linq.Enumerable.Max(values);
          default: return values.Count == 0 ? (object)null : System.Linq.Enumerable.Average(values);
        }
      }
    }

    /// <summary>The footer's text: the value in the display format; a Custom summary's format as it stands.</summary>
    public string GetDisplayText()
    {
      if (SummaryType == SummaryItemType.None)
        return string.Empty;
      object value = SummaryValue;
      return string.IsNullOrEmpty(DisplayFormat) ? System.Convert.ToString(value) : string.Format(DisplayFormat, value);
    }
  }
}
