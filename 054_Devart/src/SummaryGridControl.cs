/*
 * Shows summary data in a read-only, multi-select grid inside a tool window and reports selected
 * database objects back to its owner. DisplayContents rebuilds a DataTable from the summary
 * properties, binds it and styles each column. A hidden "SummaryObject" column carries the object
 * behind each row. GetSelectedObjects reads that column for the selected rows. The
 * selection-change, right-click, Enter and double-click handlers all go through it: they push
 * browse components to a properties window, show a popup menu, or pass the first object to the
 * selectObject callback given to the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Devart.SytaTor;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.XtraEditors.Repository;
using System.Collections.Generic;

[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
internal class SummaryGridControl : ToolWindowControl, ISummaryPanel
{
  /// <summary>
  /// Callback from the owner, called with the first selected summary object when the user presses
  /// Enter or double-clicks a cell. When it is null, nothing is notified.
  /// </summary>
  private Action<ISummaryObject> selectObject;
  #region Private fields

  private IContainer components = null;
  private CustomGridControl summaryGrid;
  private CustomGridView gridViewSummary;
  private PanelControl pnFooter;
  private LabelControl lbSelection;
  private LabelControl lbItemsCount;
  private BorderControl borderBottom;
  private ToolTip toolTip;

  #endregion

  public SummaryGridControl(Action<ISummaryObject> selectObject)
  {
    this.InitializeComponent();
    // The double-click handler is wired here rather than in InitializeComponent. It casts the
    // event args to DXMouseEventArgs so it can hit-test the click.
    this.gridViewSummary.DoubleClick += this.HandleDataDoubleClick;

    this.selectObject = selectObject;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      if (this.components != null)
      {
        this.components.Dispose();
      }
      // The tool tip is created directly, not through components, so it needs its own dispose
      // call.
      if (this.toolTip != null)
      {
        this.toolTip.Dispose();
      }
    }
    base.Dispose(disposing);
  }

  public Action<ISummaryObject> GetSelectionHandler()
  {
    return this.selectObject;
  }

  #region ISummaryPanel Members

  public bool IsRefreshing
  {
    get { return false; }
  }

  public void ClearContents()
  {
    // Unbinding before clearing the columns leaves an empty grid with no column definitions.
    this.summaryGrid.DataSource = null;
    this.gridViewSummary.Columns.Clear();
  }

  public void DisplayContents(ISummaryInfo summaryInfo, string objectNameToSelect)
  {
    // The selection tool tip stays off until SummaryGrid_SelectionChanged switches it back on for
    // a single selection.
    this.toolTip.Active = false;
    // These Begin calls are paired with the End calls in the finally block, so the view is
    // released even if building the table throws.
    this.gridViewSummary.BeginSelection();
    this.gridViewSummary.BeginUpdate();
    try
    {
      this.gridViewSummary.Columns.Clear();
      DataColumn column;

      DataTable data = null;
      // A null summaryInfo or null Properties leaves data null. That binds an empty grid and skips
      // all column styling below.
      ISummaryProperties sp = summaryInfo != null ? summaryInfo.Properties : null;
      if (sp != null)
      {
        data = new DataTable();
        foreach (SummaryPropertyColumn spc in sp.Columns)
        {
          column = new DataColumn(spc.Name, spc.Type);
          data.Columns.Add(column);
        }

        // Each values list is copied into a row by position, so it must match the order and types
        // of the columns defined above. Null lists are skipped.
        foreach (IList values in sp.Values)
        {
          if (values != null)
          {
            DataRow row = data.NewRow();
            object[] rowValues = new object[values.Count];
            values.CopyTo(rowValues, 0);
            row.ItemArray = rowValues;
            data.Rows.Add(row);
          }
        }

      }

      this.summaryGrid.DataSource = data;
      this.gridViewSummary.PopulateColumns(data);

      // With auto width off, BestFitColumns below sizes each column to its content instead of
      // stretching every column to the grid width.
      this.gridViewSummary.OptionsView.ColumnAutoWidth = false;

      if (data != null)
      {
        // Grid columns, DataTable columns and sp.Columns are matched by index. This holds because
        // PopulateColumns created the grid columns in table order.
        for (int i = 0; i < this.gridViewSummary.Columns.Count; i++)
        {
          DataColumn dataColumn = data.Columns[i];
          GridColumn gridColumn = this.gridViewSummary.Columns[i];

          // The object column is never shown, not even in the customization form, but
          // GetSelectedObjects still reads it from the data row.
          if (dataColumn.ColumnName == "SummaryObject")
          {
            gridColumn.Visible = false;
            gridColumn.OptionsColumn.ShowInCustomizationForm = false;
            continue;
          }
          
          // The name column gets incremental search and the initial focus, so typing jumps to a
          // matching object name.
          if (dataColumn.ColumnName == GlossaryRes.Name)
          {
            gridColumn.OptionsColumn.AllowIncrementalSearch = true;
            this.gridViewSummary.FocusedColumn = gridColumn;
          }

          // A DateTime column with no format falls back to "G", the general date and long time
          // pattern. A column whose format type is still None is set to Numeric before the format
          // string is applied.
          string format = sp.Columns[i].Format;
          if ((dataColumn.DataType == typeof(DateTime)) && string.IsNullOrEmpty(format))
          {
            format = "G";
          }

          if (!string.IsNullOrEmpty(format))
          {
            if(gridColumn.DisplayFormat.FormatType == DevExpress.Utils.FormatType.None)
            {
              gridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            }
            gridColumn.DisplayFormat.FormatString = format;
          }

          // Image columns become fixed 20-pixel icon columns with no caption, resizing or
          // filtering. A picture editor draws them, clipping images to 16 pixels high.
          if (dataColumn.DataType == typeof(System.Drawing.Image))
          {
            gridColumn.OptionsColumn.FixedWidth = true;
            gridColumn.OptionsColumn.AllowSize = false;
            gridColumn.OptionsFilter.AllowFilter = false;
            gridColumn.ToolTip = null;
            gridColumn.OptionsColumn.ShowCaption = false;
            gridColumn.Width = 20;

            RepositoryItemPictureEdit pictureEdit = new RepositoryItemPictureEdit();
            gridColumn.ColumnEdit = pictureEdit;
            pictureEdit.CustomHeight = 16;
            pictureEdit.SizeMode = PictureSizeMode.Clip;
          }
        }

        // Starts with the first row selected. A row matched by objectNameToSelect below replaces
        // this selection.
        this.gridViewSummary.SelectRow(this.gridViewSummary.GetRowHandle(0));
      }

      int itemsCount = this.gridViewSummary.RowCount;
      // The count is read from the view after binding, so it is 0 when data is null.
      this.lbItemsCount.Text = CommonServicesSR.SummaryItemsCount + itemsCount.ToString(ServiceManager.CultureInfo);
      // Now there are no any selected objects after refreshing
      this.lbSelection.Text = CommonServicesSR.SummaryNoObjectsSelected;

      // Widths are measured over at most 25 rows, the BestFitMaxRowCount set in
      // InitializeComponent.
      this.gridViewSummary.BestFitColumns();

      if (!string.IsNullOrEmpty(objectNameToSelect))
      {
        // If a row's Name value equals objectNameToSelect, the first-row selection is cleared and
        // that row takes focus. An unmatched name keeps the first row selected.
        int rowHandle = this.gridViewSummary.DataController.FindRowByValue(GlossaryRes.Name, objectNameToSelect);
        if (rowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle)
        {
          this.gridViewSummary.ClearSelection();
          this.gridViewSummary.FocusedRowHandle = rowHandle;
        }
      }
    }
    finally
    {
      this.gridViewSummary.EndUpdate();
      this.gridViewSummary.EndSelection();
    }

    this.gridViewSummary.OptionsBehavior.AllowIncrementalSearch = true;
  }

  public bool ReadyForUpdate()
  {
    return true;
  }

  public void Print()
  {
    this.summaryGrid.ShowPrintPreview();
  }

  public void StartRefresh()
  {
  }

  public void StopRefresh()
  {
  }

  #endregion

  /// <summary>
  /// Gets the objects those are selected in the Summary Grid.
  /// </summary>
  /// <returns>List of objects.</returns>
  private IList GetSelectedObjects()
  {
    IList dbObjects = new ArrayList();
    // Returns an empty list when nothing is bound or the table has no SummaryObject column. Rows
    // whose object is neither IDbObject nor IDbObjectCollection are left out, so the result can be
    // shorter than the selection.
    DataTable dataSource = this.gridViewSummary.GridControl.DataSource as DataTable;
    if (dataSource != null)
    {
      int columnIndex = dataSource.Columns.IndexOf("SummaryObject");
      if (columnIndex > -1)
      {
        foreach (int rowHandle in this.gridViewSummary.GetSelectedRows())
        {
          DataRow dataRow = this.gridViewSummary.GetDataRow(rowHandle);
          if (dataRow != null)
          {
            object dataRowEntity = dataRow[columnIndex];
            if (dataRowEntity is IDbObject || dataRowEntity is IDbObjectCollection)
              dbObjects.Add(dataRowEntity);
          }
        }
      }
    }

    return dbObjects;
  }

  private void NotifySelectedObjects()
  {
    // Only the first selected object is passed on, and only if it is also an ISummaryObject.
    var objs = this.GetSelectedObjects();
    if(objs.Count == 0)
      return;
    
    ISummaryObject obj = null;
    if (objs.Count > 0)
      obj = objs[0] as ISummaryObject;

    if (obj != null && this.GetSelectionHandler() != null)
      this.GetSelectionHandler()(obj);
  }

  private void InitializeComponent()
  {
    this.summaryGrid = new CustomGridControl();
    this.gridViewSummary = new CustomGridView();
    this.pnFooter = new PanelControl();
    this.lbSelection = new LabelControl();
    this.lbItemsCount = new LabelControl();
    this.borderBottom = new Devart.Shell.Controls.BorderControl();
    this.toolTip = new ToolTip();
    ((System.ComponentModel.ISupportInitialize)(this.summaryGrid)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(this.gridViewSummary)).BeginInit();
    this.SuspendLayout();
    // 
    // lbItemsCount
    // 
    this.lbItemsCount.Name = "lbItemsCount";
    this.lbItemsCount.Dock = System.Windows.Forms.DockStyle.Fill;
    this.lbItemsCount.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
    this.lbItemsCount.Location = new System.Drawing.Point(360, 3);
    this.lbItemsCount.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
    // 
    // lbSelection
    // 
    this.lbSelection.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
    this.lbSelection.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
    this.lbSelection.Dock = System.Windows.Forms.DockStyle.Left;
    this.lbSelection.Name = "lbSelection";
    this.lbSelection.Location = new System.Drawing.Point(5, 3);
    this.lbSelection.Width = 350;
    this.lbSelection.AutoEllipsis = true;
    // 
    // pnFooter
    // 
    this.pnFooter.Name = "pnFooter";
    this.pnFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
    this.pnFooter.BorderStyle = BorderStyles.Default;
    this.pnFooter.Size = new System.Drawing.Size(1, 22);
    this.pnFooter.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.pnFooter.Controls.Add(this.lbItemsCount);
    this.pnFooter.Controls.Add(this.lbSelection);
    // 
    // summaryGrid
    // 
    this.summaryGrid.Dock = System.Windows.Forms.DockStyle.Fill;
    this.summaryGrid.EmbeddedNavigator.Name = String.Empty;
    this.summaryGrid.MainView = this.gridViewSummary;
    this.summaryGrid.Name = "gridControl";
    this.summaryGrid.TabIndex = 0;
    this.summaryGrid.ViewCollection.AddRange(new BaseView[] { this.gridViewSummary });
    // 
    // gridViewSummary
    // 
    this.gridViewSummary.GridControl = this.summaryGrid;
    this.gridViewSummary.Name = "gridView";
    this.gridViewSummary.OptionsBehavior.Editable = false;
    this.gridViewSummary.BorderStyle = BorderStyles.Default;
    this.gridViewSummary.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
    this.gridViewSummary.BestFitMaxRowCount = 25;
    this.gridViewSummary.OptionsCustomization.AllowColumnMoving = false;
    this.gridViewSummary.OptionsCustomization.AllowGroup = false;
    this.gridViewSummary.OptionsMenu.EnableColumnMenu = false;
    this.gridViewSummary.OptionsMenu.EnableFooterMenu = false;
    this.gridViewSummary.OptionsMenu.EnableGroupPanelMenu = false;
    this.gridViewSummary.OptionsSelection.EnableAppearanceFocusedCell = false;
    this.gridViewSummary.OptionsSelection.MultiSelect = true;
    this.gridViewSummary.OptionsView.RowAutoHeight = true;
    this.gridViewSummary.OptionsView.ShowGroupPanel = false;
    this.gridViewSummary.OptionsView.ShowIndicator = false;
    this.gridViewSummary.OptionsNavigation.UseTabKey = false;
    this.gridViewSummary.SelectionChanged += new SelectionChangedEventHandler(this.SummaryGrid_SelectionChanged);
    this.gridViewSummary.MouseUp += new MouseEventHandler(this.OnContextMenu);
    this.gridViewSummary.KeyUp += new KeyEventHandler(this.gridView_KeyDown);
    this.gridViewSummary.CustomDrawCell += new RowCellCustomDrawEventHandler(this.gridViewData_CustomDrawCell);
    // 
    // borderBottom
    // 
    this.borderBottom.Dock = DockStyle.Bottom;
    this.borderBottom.Name = "borderBottom";
    this.borderBottom.Height = 1;
    //
    // SummaryGridControl
    //
    this.Controls.Add(this.summaryGrid);
    this.Controls.Add(this.borderBottom);
    this.Controls.Add(this.pnFooter);
    Name = "SummaryGridControl";
    ((System.ComponentModel.ISupportInitialize)(this.summaryGrid)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(this.gridViewSummary)).EndInit();

    this.ResumeLayout(false);
    
  }

  /// <summary>
  /// Subscribed to KeyUp, not KeyDown. Releasing Enter on the grid notifies the selection the same
  /// way a cell double-click does.
  /// </summary>
  private void gridView_KeyDown(object sender, KeyEventArgs e)
  {
    if (e.KeyData == Keys.Return)
      this.NotifySelectedObjects();
  }

  private void OnContextMenu(object sender, MouseEventArgs e)
  {

    // The popup appears only on a right click while the selection holds at least one database
    // object or collection.
    if (e.Button == MouseButtons.Right && summaryGrid.CanShowMenu)
    {
      var objs = this.GetSelectedObjects();
      if (objs.Count > 0)
        ((IPopupService)ServiceManager.CommandBars).ShowPopup(this.PointToScreen(e.Location), objs, null);
    }
  }

  # region Subscribed handlers

  private void SummaryGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    // Browse components are built only when every selected entry is an IDbObject. The first entry
    // that is not (a collection, for example) discards the list, and the properties window then
    // receives null.
    IDbObject dbObject = null;
    IList dbObjects = this.GetSelectedObjects();
    ArrayList installableComponent = null;
    for (int index = 0; index < dbObjects.Count; index++)
    {
      dbObject = dbObjects[index] as IDbObject;
      if(dbObject == null)
      {
        installableComponent = null;
        break;
      }
      if (installableComponent == null)
        installableComponent = new ArrayList();

      installableComponent.Add(Devart.Shell.Common.BrowseComponentBuilder.GetBrowseComponent(dbObject.ObjectType, dbObject, dbObject.FullName));
    }

    // The tool window found by this GUID is cast without a null check, so it must exist and
    // implement ISelectedObjectsContainer.
    var properties = (ISelectedObjectsContainer)ServiceManager.Windows.FindToolWindow(KnownGuids.MikeGuid);
    properties.SelectedObjects = installableComponent;

    this.toolTip.Active = false;
    
    // Footer text: two or more objects show a formatted count. One object shows its caption, with
    // a tool tip for text cut off by the ellipsis, and must be an ISummaryObject for the cast.
    // None clears the text.
    if (dbObjects.Count > 1)
      this.lbSelection.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, CommonServicesSR.SelectedObjects, dbObjects.Count);
    else if (dbObjects.Count == 1)
    {
      this.lbSelection.Text = ((ISummaryObject)dbObjects[0]).Caption;
      this.toolTip.SetToolTip(this.lbSelection, this.lbSelection.Text);
      this.toolTip.Active = true;
    }
    else
      this.lbSelection.Text = String.Empty;
  }

  private void HandleDataDoubleClick(object sender, EventArgs e)
  {
    // Select the Grid rows only.      
    if (!this.gridViewSummary.CalcHitInfo(((DevExpress.Utils.DXMouseEventArgs)e).Location).InRowCell)
      return;

    NotifySelectedObjects();
  }

  private void gridViewData_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
  {
    // Cells holding DBNull are marked handled, so the default painting is skipped for them.
    if(e.CellValue == DBNull.Value) {
      e.Handled = true;
    }
  }

  #endregion
}
