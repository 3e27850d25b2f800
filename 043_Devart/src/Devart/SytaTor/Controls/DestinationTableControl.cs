/*
 * Lets the user pick a destination database object, either by choosing existing tables or views
 * from a grid or by typing a name for a new one. A nested database control supplies the connection
 * and database. When either changes, RefreshObjects resolves the database and LoadDbObjectsAsync
 * asks the provider for a presenter. The presenter fills the schema combo and the grid and maps
 * row indexes to objects and names. Values that arrive before the grid is bound are held in
 * deferredValue and applied by BindGrid. Selection changes go out through
 * RaiseBindablePropertyChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor.Data;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor.UI.ViewModel;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Data;
using Devart.Windows.Forms.XtraEditors;
using Devart.Windows.Forms.XtraGrid.Views.Grid;

namespace Devart.SytaTor.Controls;

/// <summary>
/// BeginInit and EndInit bracket a batch of setup; objects are loaded once, at the final EndInit.
/// </summary>
public sealed class DestinationTableControl : DestinationControl, ISupportInitialize
{
    private IDestinationObjectProvider provider;
    private IDestinationObjectPresenter presenter;
    /// <summary>
    /// Set between BeforeGroupCheckToggle and GroupCheckToggled so a group toggle raises
    /// SelectedObjects once rather than once per row.
    /// </summary>
    private bool ignoreGridMultiCheckChange;
    /// <summary>
    /// True while the new-name box is filled by code, so NewObjectNameChanged only reports user
    /// edits.
    /// </summary>
    private bool isDataChanging;
    /// <summary>
    /// Nesting depth of BeginInit calls; while above zero, refreshes and direct selections are
    /// skipped.
    /// </summary>
    private int beginUpdateCount;
    /// <summary>
    /// Guards LoadDbObjectsAsync against overlapping loads.
    /// </summary>
    private bool isLoadObjectsRunning;
    /// <summary>
    /// Suppresses the schema combo's change handler while FillDatabaseObjects sets its items and
    /// selection.
    /// </summary>
    private bool doNotNotifyDestinationChanges;
    /// <summary>
    /// Holds the latest owner requested while a load was running; it is loaded after the current
    /// one finishes.
    /// </summary>
    private IDbObject checkingObject;
    /// <summary>
    /// Selection requested before the grid had data or during init; BindGrid applies it and clears
    /// it.
    /// </summary>
    private object deferredValue;
    /// <summary>
    /// Non-null while the wait overlay is shown; IsBusy reads it.
    /// </summary>
    private WaitOverlayControlHandle waitOverlayHandle;
    private readonly DTableLayoutPanel mainPanel;
    private readonly DestinationDatabaseControl databaseControl;
    private readonly DCheckEdit rbNewTable;
    private readonly DTextEdit edNewTableName;
    private readonly DCheckEdit rbExistingTable;
    private readonly DLabelControl lbSchema;
    private readonly DComboBoxEdit cbSchema;
    private readonly CustomGridControl objectsGrid;
    private readonly DGridView singleView;
    private readonly CheckColumnGridView multiView;
    private readonly FilterEdit edFilter;
    private EventHandler newObjectNameChanged;
    private EventHandler<EventArgs<bool>> connectionManagerShow;

    public DestinationTableControl()
    {
        this.Dock = DockStyle.Fill;
        this.Name = nameof (DestinationTableControl);
        this.Margin = Padding.Empty;
        this.databaseControl = new DestinationDatabaseControl()
        {
            AllowChangeDatabase = true,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Name = "databaseControl",
            ShowServerVersion = false
        };
        this.databaseControl.BindablePropertyChanged += new EventHandler<PropertyChangedEventArgs<DestinationProperty>>(this.databaseControl_BindablePropertyChanged);
        this.lbSchema = new DLabelControl()
        {
            Name = "lbSchema",
            Text = UIRes.DestinationTableControl_lbSchema_Text
        };
        // HideTextEditor makes the combo selection-only, so a schema can only be picked from the
        // loaded list.
        this.cbSchema = new DComboBoxEdit() { Name = "cbSchema" };
        this.cbSchema.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
        this.cbSchema.SelectedValueChanged += new EventHandler(this.cbSchema_SelectedValueChanged);
        // rbNewTable and rbExistingTable share RadioGroupIndex 0, so checking one unchecks the
        // other. rbExistingTable starts checked.
        this.rbNewTable = new DCheckEdit()
        {
            Name = "rbNewTable",
            Properties = {
        Caption = UIRes.DestinationTableControl_rbNewTable_Properties_Caption,
        CheckStyle = CheckStyles.Default,
        RadioGroupIndex = 0
      }
        };
        this.rbNewTable.CheckedChanged += new EventHandler(this.rbFromDropDown_CheckedChanged);
        this.edNewTableName = new DTextEdit()
        {
            Name = "edNewTableName"
        };
        this.edNewTableName.TextChanged += new EventHandler(this.edNewTableName_TextChanged);
        this.rbExistingTable = new DCheckEdit()
        {
            EditValue = (object)true,
            Name = "rbExistingTable",
            Properties = {
        Caption = UIRes.DestinationTableControl_rbExistingTable_Properties_Caption,
        CheckStyle = CheckStyles.Default,
        RadioGroupIndex = 0
      }
        };
        this.rbExistingTable.CheckedChanged += new EventHandler(this.rbFromDropDown_CheckedChanged);
        // Single-selection view is the initial MainView, so MultiSelect reads false until set.
        this.singleView = new DGridView()
        {
            FocusRectStyle = DrawFocusRectStyle.RowFocus,
            Name = "singleView"
        };
        this.singleView.OptionsBehavior.Editable = false;
        this.singleView.OptionsClipboard.CopyColumnHeaders = DefaultBoolean.False;
        this.singleView.OptionsCustomization.AllowColumnMoving = false;
        this.singleView.OptionsCustomization.AllowFilter = false;
        this.singleView.OptionsCustomization.AllowGroup = false;
        this.singleView.OptionsMenu.EnableColumnMenu = false;
        this.singleView.OptionsMenu.EnableFooterMenu = false;
        this.singleView.OptionsMenu.EnableGroupPanelMenu = false;
        this.singleView.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.singleView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
        this.singleView.OptionsView.ShowGroupPanel = false;
        this.singleView.OptionsView.ShowIndicator = false;
        this.singleView.CalcRowHeight += new RowHeightEventHandler(this.view_CalcRowHeight);
        this.singleView.ColumnFilterChanged += new EventHandler(this.view_ColumnFilterChanged);
        this.singleView.CustomDrawCell += new RowCellCustomDrawEventHandler(this.gridView_CustomDrawCell);
        this.objectsGrid = new CustomGridControl()
        {
            Dock = DockStyle.Fill,
            MainView = (BaseView)this.singleView,
            Name = "objectsGrid",
            UseDisabledStatePainter = true
        };
        this.edFilter = new FilterEdit()
        {
            Name = "edFilter",
            ShowCount = true,
            ToolTip = UIRes.DestinationTableControl_edFilter_ToolTip
        };
        this.edFilter.ApplyFilter += new EventHandler<ApplyFilterEventArgs>(this.edFilter_ApplyFilter);
        // multiView is attached to the same grid control, so MultiSelect can switch views without
        // rebinding data.
        this.multiView = new CheckColumnGridView()
        {
            FocusRectStyle = DrawFocusRectStyle.RowFocus,
            GridControl = (GridControl)this.objectsGrid,
            Name = "multiView"
        };
        this.multiView.OptionsClipboard.CopyColumnHeaders = DefaultBoolean.False;
        this.multiView.OptionsCustomization.AllowColumnMoving = false;
        this.multiView.OptionsCustomization.AllowFilter = false;
        this.multiView.OptionsCustomization.AllowGroup = false;
        this.multiView.OptionsMenu.EnableColumnMenu = false;
        this.multiView.OptionsMenu.EnableFooterMenu = false;
        this.multiView.OptionsMenu.EnableGroupPanelMenu = false;
        this.multiView.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.multiView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
        this.multiView.OptionsView.ShowGroupPanel = false;
        this.multiView.OptionsView.ShowIndicator = false;
        this.multiView.BeforeGroupCheckToggle += new EventHandler<GroupCheckToggledEventArgs>(this.multiView_BeforeGroupCheckToggle);
        this.multiView.CalcRowHeight += new RowHeightEventHandler(this.view_CalcRowHeight);
        this.multiView.CheckChanged += new EventHandler<CheckChangedEventArgs>(this.multiView_CheckChanged);
        this.multiView.ColumnFilterChanged += new EventHandler(this.view_ColumnFilterChanged);
        this.multiView.CustomDrawCell += new RowCellCustomDrawEventHandler(this.gridView_CustomDrawCell);
        this.multiView.GroupCheckToggled += new EventHandler<GroupCheckToggledEventArgs>(this.multiView_GroupCheckToggled);
        this.mainPanel = new DTableLayoutPanel()
        {
            Name = "mainPanel"
        };
        this.mainPanel.SuspendLayout();
        // Eight rows; only row 6, the grid, takes a percentage height, so it absorbs all spare
        // space.
        this.mainPanel.InitColumnStyles(1, new (int, ColumnStyle)[1]
        {
      (0, new ColumnStyle(SizeType.Percent, 100f))
        });
        this.mainPanel.InitRowStyles(8, new (int, RowStyle)[1]
        {
      (6, new RowStyle(SizeType.Percent, 100f))
        });
        this.mainPanel.Controls.Add((Control)this.databaseControl, 0, 0);
        this.mainPanel.Controls.Add((Control)this.lbSchema, 0, 1);
        this.mainPanel.Controls.Add(Paddings.StickTop((Control)this.cbSchema), 0, 2);
        this.mainPanel.Controls.Add((Control)this.rbNewTable, 0, 3);
        this.mainPanel.Controls.Add(Paddings.Indent((Control)this.edNewTableName, AnchorStyles.Left, 2), 0, 4);
        this.mainPanel.Controls.Add((Control)this.rbExistingTable, 0, 5);
        this.mainPanel.Controls.Add(Paddings.Indent((Control)this.objectsGrid, AnchorStyles.Left, 2), 0, 6);
        this.mainPanel.Controls.Add(Paddings.Indent((Control)this.edFilter, AnchorStyles.Left, 2), 0, 7);
        this.mainPanel.ResumeLayout(false);
        this.Controls.Add((Control)this.mainPanel);
        // There is no data source yet, so this disables both radio buttons, the name box, the grid
        // and the filter.
        this.UpdateUI();
    }

    public bool AllowEditConnections
    {
        get => this.databaseControl.AllowEditConnections;
        set => this.databaseControl.AllowEditConnections = value;
    }

    public bool AllowCreatingObjects
    {
        // In WinForms the Visible getter also reflects whether the parents are shown, so this can
        // read false before the control is displayed.
        get => this.rbNewTable.Visible;
        set
    {
      // The two radio buttons and the name box are shown or hidden together. Column headers appear
      // only when creating objects is not allowed.
      bool flag;
      this.edNewTableName.Visible = flag = this.rbExistingTable.Visible = value;
      this.rbNewTable.Visible = flag;
      DGridOptionsView optionsView = this.singleView.OptionsView;
      this.multiView.OptionsView.ShowColumnHeaders = flag = !value;
      optionsView.ShowColumnHeaders = flag;
      // When creation is turned off, the grid and filter lose the left indent meant to sit under
      // the radio button and get the default margin.
      if (value)
        return;
      this.objectsGrid.Margin = Paddings.DefaultMargin;
      this.edFilter.Margin = Paddings.DefaultMargin;
    }
    }

    public IDestinationObjectProvider DestinationProvider
    {
        get => this.provider;
        set
    {
      // A null provider is ignored and the previous one stays in use.
      if (value == null)
        return;
      this.provider = value;
      // The provider must also implement IDatabaseDestinationPresenter, or this cast throws.
      this.databaseControl.DestinationPresenter = (IDatabaseDestinationPresenter) this.provider;
      this.rbExistingTable.Text = this.GetCaptionByObjectType();
      // The schema label and combo appear only for schema-aware providers.
      this.lbSchema.Visible = this.cbSchema.Visible = this.provider is IDestinationSchemaObjectProvider;
    }
    }

    public bool MultiSelect
    {
        get => this.objectsGrid.MainView == this.multiView;
        // Switching views does not repopulate columns; ConfigureGrid runs on the next BindGrid.
        set => this.objectsGrid.MainView = (BaseView) (value ? this.multiView : this.singleView);
    }

    public string ObjectName
    {
        // In existing mode this returns the name of the first checked or selected row, or an empty
        // string.
        get => this.rbNewTable.Checked ? this.edNewTableName.Text : this.GetCheckedObjectName();
        set => this.SetInitialObject(value);
    }

    public bool ShowConnections
    {
        get => this.databaseControl.ShowConnections;
        set => this.databaseControl.ShowConnections = value;
    }

    /// <summary>
    /// Existing mode in single select returns the first non-null object, or null. In multi select
    /// it returns a list, which can be empty. New mode returns null when creation is disabled or
    /// the name is empty; otherwise the presenter builds a new table object from the typed name.
    /// </summary>
    public object GetSelectedObjects()
  {
    if (this.rbExistingTable.Checked)
    {
      List<IDbObject> selectedObjects = new List<IDbObject>();
      foreach (int checkedRow in this.GetCheckedRows())
      {
        IDbObject dbObject = this.presenter.GetDbObject(checkedRow);
        if (dbObject != null)
        {
          if (!this.MultiSelect)
            return (object) dbObject;
          selectedObjects.Add(dbObject);
        }
      }
      return this.MultiSelect ? (object) selectedObjects : (object) null;
    }
    return !this.AllowCreatingObjects || string.IsNullOrEmpty(this.edNewTableName.Text) ? (object) null : (object) this.presenter.СreateTable(this.edNewTableName.Text);
  }

    /// <summary>
    /// Does nothing inside BeginInit/EndInit. With force, the old grid data and schema items are
    /// dropped before loading. The schema combo is enabled right away, before the asynchronous load
    /// finishes.
    /// </summary>
    public void RefreshObjects(bool force)
  {
    if (this.beginUpdateCount > 0)
      return;
    if (force)
    {
      this.objectsGrid.DataSource = (object) null;
      this.cbSchema.Properties.Items.Clear();
    }
    IDatabase database = this.GetCurrentDatabase();
    if (database == null)
    {
      this.ClearTablesList();
      this.cbSchema.Enabled = false;
    }
    else
    {
      this.LoadDbObjectsAsync((IDbObject) database);
      this.cbSchema.Enabled = true;
    }
  }

    public event EventHandler ItemSelected
    {
        // Forwards to both views' DoubleClick, so handlers fire whichever view is currently the
        // MainView.
        add
        {
            this.singleView.DoubleClick += value;
            this.multiView.DoubleClick += value;
        }
        remove
        {
            this.singleView.DoubleClick -= value;
            this.multiView.DoubleClick -= value;
        }
    }

    public event EventHandler NewObjectNameChanged
    {
        add => this.newObjectNameChanged = (EventHandler) Delegate.Combine((Delegate) this.newObjectNameChanged, (Delegate) value);
        remove => this.newObjectNameChanged = (EventHandler) Delegate.Remove((Delegate) this.newObjectNameChanged, (Delegate) value);
    }

    /// <summary>
    /// Schema and SelectedObjects are handled here; every other property goes to the nested
    /// database control.
    /// </summary>
    public override bool IsPropertySupported(DestinationProperty propertyId)
  {
    switch (propertyId)
    {
      case DestinationProperty.Schema:
      case DestinationProperty.SelectedObjects:
        return true;
      default:
        return this.databaseControl.IsPropertySupported(propertyId);
    }
  }

    public override object GetProperty(DestinationProperty propertyId)
  {
    switch (propertyId)
    {
      case DestinationProperty.Schema:
        // Returns the name of the object behind the selected schema item, or an empty string when
        // nothing is selected.
        return (object) ((this.cbSchema.SelectedItem as IDestinationObjectViewModel)?.Value?.Name ?? string.Empty);
      case DestinationProperty.SelectedObjects:
        return this.GetSelectedObjects();
      default:
        return this.databaseControl.GetProperty(propertyId);
    }
  }

    public override void SetProperty(DestinationProperty propertyId, object value)
  {
    switch (propertyId)
    {
      case DestinationProperty.Schema:
        // A schema value is stored only as the provider's RequestedSchema; non-schema providers
        // ignore it. The combo changes only on the next load.
        if (!(this.DestinationProvider is IDestinationSchemaObjectProvider destinationProvider))
          break;
        destinationProvider.RequestedSchema = (string) value;
        break;
      case DestinationProperty.SelectedObjects:
        this.SetInitialObject(value);
        break;
      default:
        this.databaseControl.SetProperty(propertyId, value);
        break;
    }
  }

    public void BeginInit() => ++this.beginUpdateCount;

    /// <summary>
    /// The counter is reset to 0 after refreshing, so extra EndInit calls cannot leave it negative
    /// and block later refreshes.
    /// </summary>
    public void EndInit()
  {
    if (--this.beginUpdateCount <= 0)
    {
      this.RefreshObjects(false);
      this.beginUpdateCount = 0;
    }
  }

    private string GetCheckedObjectName()
  {
    foreach (int num in this.GetCheckedRows())
      return this.presenter.GetItemName(num);
    return string.Empty;
  }

    public bool IsReady
    {
        get => this.rbExistingTable.Checked ? this.SelectedCount > 0 : !string.IsNullOrEmpty(this.edNewTableName.Text);
    }

    public override bool IsValid => this.databaseControl.IsValid && this.IsReady;

    public int SelectedCount
    {
        get => this.MultiSelect ? this.GetCheckedRows().Count<int>() : this.singleView.SelectedRowsCount;
    }

    public bool ShowServerVersion
    {
        get => this.databaseControl.ShowServerVersion;
        set => this.databaseControl.ShowServerVersion = value;
    }

    public event EventHandler<EventArgs<bool>> ConnectionManagerShow
    {
        add => this.connectionManagerShow = (EventHandler<EventArgs<bool>>) Delegate.Combine((Delegate) this.connectionManagerShow, (Delegate) value);
        remove => this.connectionManagerShow = (EventHandler<EventArgs<bool>>) Delegate.Remove((Delegate) this.connectionManagerShow, (Delegate) value);
    }

    /// <summary>
    /// Raises ConnectionManagerShow with the argument false.
    /// </summary>
    private void OnConnectionManagerShow()
  {
    if (this.connectionManagerShow == null)
      return;
    this.connectionManagerShow((object) this, new EventArgs<bool>(false));
  }

    /// <summary>
    /// GetCheckedRows yields data-source indexes, so each is mapped to a row handle. Rows hidden by
    /// the filter have no valid handle and are skipped. Only the first visible match is scrolled
    /// to.
    /// </summary>
    public void MakeSelectedVisible()
  {
    GridView gridView = this.GetGridView();
    foreach (int checkedRow in this.GetCheckedRows())
    {
      int rowHandle = gridView.GetRowHandle(checkedRow);
      if (gridView.IsValidRowHandle(rowHandle))
      {
        gridView.MakeRowVisible(rowHandle);
        if (this.MultiSelect)
          gridView.SelectRow(rowHandle);
        else
          gridView.FocusedRowHandle = rowHandle;
        break;
      }
    }
  }

    public override bool CanCopy => true;

    /// <summary>
    /// Busy while the wait overlay handle is held, that is, while an object load is in progress.
    /// </summary>
    public override bool IsBusy => this.waitOverlayHandle != null;

    public override StorageTypes Type => StorageTypes.Database;

    protected override void Dispose(bool disposing)
  {
    // Cancels the provider's pending work; LoadDbObjectsAsync checks IsDisposed after awaiting.
    if (disposing)
      this.DestinationProvider?.Cancel();
    base.Dispose(disposing);
  }

    private GridView GetGridView() => (GridView) this.objectsGrid.MainView;

    private GridColumn GetCheckedColumn() => this.multiView.Columns["Checked"];

    private void ClearTablesList()
  {
    this.cbSchema.Properties.Items.Clear();
    this.objectsGrid.BeginUpdate();
    try
    {
      this.objectsGrid.DataSource = (object) null;
      this.UpdateUI();
    }
    finally
    {
      this.objectsGrid.EndUpdate();
    }
  }

    /// <summary>
    /// Assumes the selected combo item is an IDestinationObjectViewModel; the Value it wraps is
    /// loaded as the owner.
    /// </summary>
    private IDbObject GetSelectedSchema()
  {
    return ((IDestinationObjectViewModel) this.cbSchema.SelectedItem).Value;
  }

    /// <summary>
    /// Reads the connection and database name from the nested control. It then resolves the object
    /// cache registered for the connection's provider and looks the database up by name. Returns
    /// null when either value is missing or the lookup is cancelled.
    /// </summary>
    private IDatabase GetCurrentDatabase()
  {
    try
    {
      IDataConnectionSupport connectionProvider = (IDataConnectionSupport) this.databaseControl.GetProperty(DestinationProperty.Connection);
      string property = (string) this.databaseControl.GetProperty(DestinationProperty.Database);
      return connectionProvider == null || string.IsNullOrEmpty(property) ? (IDatabase) null : (IDatabase) ServiceManager.GetContainer(connectionProvider.Provider).Resolve<IDbObjectCache>().GetManager(connectionProvider).FindDatabase(property, (IDbCommandExtension) null);
    }
    catch (OperationCanceledException)
    {
      return (IDatabase) null;
    }
  }

    /// <summary>
    /// Only exact flag combinations are matched; any other set of object types gives an empty
    /// caption.
    /// </summary>
    private string GetCaptionByObjectType()
  {
    if (this.DestinationProvider.ObjectTypes == DbObjectType.Table)
      return UIRes.DestinationTableControl_rbExistingTable_Properties_Caption;
    if (this.DestinationProvider.ObjectTypes == DbObjectType.View)
      return UIRes.TableDestinationControl_ExistingViews;
    if (this.DestinationProvider.ObjectTypes == (DbObjectType.Table | DbObjectType.View))
      return UIRes.TableDestinationControl_ExistingTablesAndViews;
    return string.Empty;
  }

    /// <summary>
    /// Single select maps each selected row value to a data-source index. Multi select scans every
    /// list-source row, visible or filtered out, and collects those whose Checked cell is true. The
    /// count is 0 when the data source is not an ICollection.
    /// </summary>
    private IEnumerable<int> GetCheckedRows()
  {
    if (!this.MultiSelect)
      return this.singleView.GetSelectedRows().Select<int, int>(this.GetDataSourceRowIndex);
    int count = this.objectsGrid.DataSource is ICollection collection ? collection.Count : 0;
    List<int> checkedRows = new List<int>(count);
    for (int i = 0; i < count; i++)
    {
      if ((bool) this.multiView.GetListSourceRowCellValue(i, this.multiView.Columns["Checked"]))
        checkedRows.Add(i);
    }
    return checkedRows;
  }

    /// <summary>
    /// Appends 1, 2, … until the presenter finds no item with that name. Example: with Orders and
    /// Orders1 present, "Orders" yields "Orders2". A base name that exists always gets a suffix.
    /// </summary>
    private string CreateUniqueName(string baseName)
  {
    int counter = 1;
    string name = baseName;
    while (this.presenter.FindItemIndex(name, false) >= 0)
    {
      name = baseName + counter.ToString((IFormatProvider) CultureInfo.CurrentCulture);
      counter++;
    }
    return name;
  }

    /// <summary>
    /// Columns are regenerated from the current data source. In multi select, Checked becomes the
    /// fixed-width check column and every other column is read-only. In single select, Checked is
    /// hidden if it exists.
    /// </summary>
    private void ConfigureGrid()
  {
    GridView gridView = this.GetGridView();
    gridView.PopulateColumns();
    if (this.MultiSelect)
    {
      GridColumn checkedColumn = this.GetCheckedColumn();
      this.multiView.AddCheckColumn(checkedColumn);
      checkedColumn.Width = WinUtils.Scale(32);
      checkedColumn.OptionsColumn.AllowSize = false;
      checkedColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
      checkedColumn.OptionsColumn.FixedWidth = true;
      checkedColumn.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
      checkedColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
      checkedColumn.OptionsFilter.AllowFilter = false;
      foreach (GridColumn column in this.multiView.Columns)
      {
        if (column != checkedColumn)
          column.OptionsColumn.AllowEdit = false;
      }
    }
    else if (this.singleView.Columns.Count > 0 && this.singleView.Columns.ColumnByFieldName("Checked") != null)
      this.singleView.Columns["Checked"].Visible = false;
    // The DisplayName header follows the provider's object types; unmatched combinations keep the
    // generated caption.
    if (this.provider.ObjectTypes == DbObjectType.Table)
      gridView.Columns["DisplayName"].Caption = UISR.TableDestinationControl_Tables;
    else if (this.provider.ObjectTypes == DbObjectType.View)
      gridView.Columns["DisplayName"].Caption = UISR.TableDestinationControl_Views;
    else if (this.provider.ObjectTypes == (DbObjectType.Table | DbObjectType.View))
      gridView.Columns["DisplayName"].Caption = UISR.TableDestinationControl_TablesAndViews;
    else if (this.provider.ObjectTypes == (DbObjectType.Procedure | DbObjectType.Function))
      gridView.Columns["DisplayName"].Caption = UISR.TableDestinationControl_ProceduresAndFunctions;
    // The find filter searches only DisplayName, which gridView_CustomDrawCell highlights.
    gridView.OptionsFind.FindFilterColumns = "DisplayName";
    GridColumn rowCountColumn = gridView.Columns["RowCount"];
    if (rowCountColumn != null)
      rowCountColumn.BestFit();
    // Only the first column can take focus, so keyboard navigation moves by row.
    for (int i = 0; i < gridView.Columns.Count; i++)
      gridView.Columns[i].OptionsColumn.AllowFocus = i == 0;
  }

    private void ShowWaitOverlay()
  {
    this.waitOverlayHandle = WaitOverlayControl.Show((Control) this, 200);
  }

    private void HideWaitOverlay()
  {
    // Passed by ref so the call can clear the field that IsBusy checks.
    WaitOverlayControl.Close(ref this.waitOverlayHandle);
  }

    /// <summary>
    /// async void, so every failure is caught and reported here. A call made while a load runs only
    /// records its owner in checkingObject. A later call overwrites it, so only the newest request
    /// is kept.
    /// </summary>
    private async void LoadDbObjectsAsync(IDbObject owner)
  {
    DestinationTableControl tableControl = this;
    if (tableControl.isLoadObjectsRunning)
    {
      tableControl.checkingObject = owner;
      return;
    }
    tableControl.isLoadObjectsRunning = true;
    // A schema owner updates the provider's RequestedSchema and notifies listeners before loading.
    if (owner.ObjectType == "Schema" && tableControl.DestinationProvider is IDestinationSchemaObjectProvider destinationProvider)
    {
      destinationProvider.RequestedSchema = owner.Name;
      tableControl.RaiseBindablePropertyChanged(DestinationProperty.Schema);
    }
    tableControl.ShowWaitOverlay();
    try
    {
      // ConfigureAwait(true) resumes on the UI thread, which the grid and combo updates below
      // require.
      tableControl.presenter = await tableControl.DestinationProvider.GetObjectsAsync(owner).ConfigureAwait(true);
      // Returning here skips the queued-owner check below, though the finally block still hides
      // the overlay and clears the flag.
      if (tableControl.IsDisposed)
        return;
      // Only a database-level load refills the schema combo; a schema-level load keeps the current
      // list.
      if (owner.ObjectType == "Database" && tableControl.presenter is IDestinationSchemaObjectPresenter presenter)
        tableControl.FillDatabaseObjects(presenter);
      tableControl.BindGrid();
    }
    catch (Exception ex)
    {
      Tracer.WriteException(ex);
      ServiceManager.HandleException((object) tableControl, ex);
    }
    finally
    {
      tableControl.HideWaitOverlay();
      tableControl.isLoadObjectsRunning = false;
    }
    // Runs the queued request, unless it asks for the owner just loaded.
    IDbObject owner1 = tableControl.checkingObject;
    tableControl.checkingObject = (IDbObject) null;
    if (owner1 != null && owner1 != owner)
      tableControl.LoadDbObjectsAsync(owner1);
  }

    private void FillDatabaseObjects(IDestinationSchemaObjectPresenter presenter)
  {
    // Without this flag, setting SelectedItem would fire the combo handler and queue a second load
    // of the same schema.
    this.doNotNotifyDestinationChanges = true;
    this.cbSchema.Properties.Items.BeginUpdate();
    try
    {
      this.cbSchema.Properties.Items.Clear();
      this.cbSchema.Properties.Items.AddRange((ICollection) presenter.SchemaList);
      this.cbSchema.SelectedItem = (object) presenter.CurrentSchema;
    }
    finally
    {
      this.cbSchema.Properties.Items.EndUpdate();
      this.doNotNotifyDestinationChanges = false;
    }
  }

    /// <summary>
    /// Skipped during init or before any presenter exists; deferredValue covers those cases.
    /// </summary>
    private void SelectExistingObject(IDbObject dbObject)
  {
    if (this.beginUpdateCount > 0 || this.presenter == null)
      return;
    this.SelectObjectByName(dbObject.Name, this.presenter.FindItemIndex(dbObject));
  }

    /// <summary>
    /// Binding, column setup and enabling happen inside one grid update. A deferred selection is
    /// applied only after the data is present. The change is announced even when nothing is
    /// selected.
    /// </summary>
    private void BindGrid()
  {
    this.objectsGrid.BeginUpdate();
    try
    {
      this.objectsGrid.DataSource = (object) this.presenter.DataSource;
      this.ConfigureGrid();
      this.UpdateUI();
    }
    finally
    {
      this.objectsGrid.EndUpdate();
    }
    if (this.deferredValue != null)
    {
      this.SetInitialObject(this.deferredValue);
      this.deferredValue = (object) null;
    }
    this.MakeSelectedVisible();
    this.RaiseBindablePropertyChanged(DestinationProperty.SelectedObjects);
  }

    /// <summary>
    /// Mirrors the queueing in LoadDbObjectsAsync, so a schema picked mid-load is loaded
    /// afterwards.
    /// </summary>
    private void SchemaHaschanged()
  {
    IDbObject selectedSchema = this.GetSelectedSchema();
    if (this.isLoadObjectsRunning)
      this.checkingObject = selectedSchema;
    else
      this.LoadDbObjectsAsync(selectedSchema);
  }

    /// <summary>
    /// When the grid is empty or init is open, the value is kept for BindGrid but selection is
    /// still tried now. A string selects by name and a collection selects several objects. Any
    /// other value is cast to IDbObject, and the cast throws for other types.
    /// </summary>
    private void SetInitialObject(object value)
  {
    if (value == null)
      return;
    this.deferredValue = (object) null;
    if (this.objectsGrid.DataSource == null || this.beginUpdateCount > 0)
      this.deferredValue = value;
    switch (value)
    {
      case string objectName:
        this.SelectObjectByName(objectName);
        break;
      case ICollection multi:
        this.SelectObjects(multi);
        break;
      default:
        this.SelectObject((IDbObject) value);
        break;
    }
  }

    private void SelectObjectByName(string objectName)
  {
    if (this.presenter == null)
      return;
    this.SelectObjectByName(objectName, this.presenter.FindItemIndex(objectName, false));
  }

    /// <summary>
    /// A match checks the existing radio and selects that row. When creation is allowed, the name
    /// box also gets a unique name based on objectName, and a failed match switches to new mode.
    /// isDataChanging keeps this from raising NewObjectNameChanged.
    /// </summary>
    private void SelectObjectByName(string objectName, int foundIndex)
  {
    if (foundIndex >= 0)
    {
      this.rbExistingTable.Checked = true;
      this.SelectRow(foundIndex);
      this.RaiseBindablePropertyChanged(DestinationProperty.SelectedObjects);
    }
    if (!this.AllowCreatingObjects)
      return;
    if (foundIndex < 0)
      this.rbNewTable.Checked = true;
    this.isDataChanging = true;
    try
    {
      this.edNewTableName.Text = this.CreateUniqueName(objectName);
    }
    finally
    {
      this.isDataChanging = false;
    }
  }

    /// <summary>
    /// A transient object is not stored yet, so its name goes to the new-name path through
    /// ObjectName. A stored object first sets its database and schema, then selects itself in the
    /// current list.
    /// </summary>
    private void SelectObject(IDbObject schemaObject)
  {
    if (schemaObject.ObjectState == DbObjectState.Transient)
    {
      this.rbNewTable.Checked = true;
      this.ObjectName = schemaObject.Name;
    }
    else
    {
      this.SetProperty(DestinationProperty.Database, (object) schemaObject.Owner);
      this.SetProperty(DestinationProperty.Schema, (object) schemaObject.SchemaName);
      this.SelectExistingObject(schemaObject);
    }
  }

    /// <summary>
    /// A dictionary is read as groups of names; its keys are ignored and each name is looked up.
    /// Otherwise only IDbTable elements are matched and other items are skipped. When nothing
    /// matches, the radio buttons and selection events stay untouched.
    /// </summary>
    private void SelectObjects(ICollection multi)
  {
    if (!this.MultiSelect)
      throw new InvalidOperationException("Cannot select several objects in Single Select mode");
    this.multiView.ClearSelection();
    if (this.objectsGrid.DataSource == null)
      return;
    List<int> intList = new List<int>();
    if (multi is IDictionary<string, IList<string>> dictionary)
    {
      foreach (KeyValuePair<string, IList<string>> pair in dictionary)
      {
        foreach (string objectName in pair.Value)
        {
          int index = this.presenter.FindItemIndex(objectName, true);
          if (index > -1)
            intList.Add(index);
        }
      }
    }
    else
    {
      foreach (object obj in multi)
      {
        if (obj is IDbTable schemaObject)
        {
          int index = this.presenter.FindItemIndex((IDbObject) schemaObject);
          if (index >= 0)
            intList.Add(index);
        }
      }
    }
    if (intList.Count <= 0)
      return;
    this.rbExistingTable.Checked = true;
    foreach (int num in intList)
    {
      // Found indexes are data-source positions and must be turned into row handles before
      // checking.
      int rowIndex = this.multiView.GetRowHandle(num);
      this.multiView.SetCellCheckState(this.GetCheckedColumn(), rowIndex, CheckState.Checked);
    }
    this.RaiseBindablePropertyChanged(DestinationProperty.SelectedObjects);
  }

    /// <summary>
    /// rowIndex is a data-source index. In multi select the row's box is checked in addition to any
    /// already checked; single select moves focus to it.
    /// </summary>
    private void SelectRow(int rowIndex)
  {
    GridView gridView = this.GetGridView();
    this.GetGridView().ClearSelection();
    int rowHandle = gridView.GetRowHandle(rowIndex);
    if (this.MultiSelect)
      this.multiView.SetCellCheckState(this.GetCheckedColumn(), rowHandle, CheckState.Checked);
    else
      this.singleView.FocusedRowHandle = rowHandle;
  }

    /// <summary>
    /// With no data, everything is disabled. Otherwise the name box follows the new-table radio and
    /// the grid follows the existing-table radio. The filter edit is enabled only with the grid.
    /// </summary>
    private void UpdateUI()
  {
    if (this.objectsGrid.DataSource == null)
    {
      this.rbNewTable.Enabled = this.edNewTableName.Enabled = false;
      this.rbExistingTable.Enabled = this.objectsGrid.Enabled = false;
    }
    else
    {
      this.rbNewTable.Enabled = this.AllowCreatingObjects;
      this.edNewTableName.Enabled = this.rbNewTable.Checked;
      this.rbExistingTable.Enabled = true;
      this.objectsGrid.Enabled = this.rbExistingTable.Checked;
    }
    this.edFilter.Enabled = this.objectsGrid.Enabled;
    this.edFilter.UpdateFilter();
  }

    private void cbSchema_SelectedValueChanged(object sender, EventArgs e)
  {
    if (this.doNotNotifyDestinationChanges)
      return;
    this.SchemaHaschanged();
  }

    private void multiView_BeforeGroupCheckToggle(
    object sender,
    GroupCheckToggledEventArgs e)
  {
    this.ignoreGridMultiCheckChange = true;
  }

    private void multiView_CheckChanged(object sender, CheckChangedEventArgs e)
  {
    if (this.ignoreGridMultiCheckChange)
      return;
    this.RaiseBindablePropertyChanged(DestinationProperty.SelectedObjects);
  }

    private void multiView_GroupCheckToggled(
    object sender,
    GroupCheckToggledEventArgs e)
  {
    this.ignoreGridMultiCheckChange = false;
    this.RaiseBindablePropertyChanged(DestinationProperty.SelectedObjects);
  }

    private void rbFromDropDown_CheckedChanged(object sender, EventArgs e) => this.UpdateUI();

    private void databaseControl_BindablePropertyChanged(
    object sender,
    PropertyChangedEventArgs<DestinationProperty> e)
  {
    // Only connection and database changes require reloading the object list.
    if (e.PropertyId != DestinationProperty.Connection && e.PropertyId != DestinationProperty.Database)
      return;
    this.RefreshObjects(true);
  }

    private void edFilter_ApplyFilter(object sender, ApplyFilterEventArgs e)
  {
    FilterControlUtils.ApplyGridFilter(this.GetGridView(), e, false);
  }

    private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
  {
    // Only ImagedValue cells are custom drawn. The icon sits at the top-left and the text starts
    // after it plus a scaled 8-pixel gap. Example: a 16-pixel icon at 100% scaling puts the text
    // 24 pixels right and 24 pixels narrower. A negative ImageID leaves only the gap.
    if (e.CellValue is ImagedValue cellValue)
    {
      Image image = cellValue.ImageID < 0 ? (Image) null : ServiceManager.Images.GetImage(cellValue.ImageID, SkinColors.All);
      int num = 0;
      if (image != null)
      {
        e.Graphics.DrawImage(image, new Point(e.Bounds.Left, e.Bounds.Top));
        num = image.Width;
      }
      Rectangle bounds = e.Bounds with { X = e.Bounds.X + num + WinUtils.Scale(8) };
      bounds.Width -= num + WinUtils.Scale(8);
      bool flag = false;
      GridView view = (GridView) sender;
      // With find text present, the matching parts are highlighted; plain ellipsis-trimmed text is
      // drawn if that drawing did not happen.
      if (!string.IsNullOrEmpty(view.FindFilterText))
        flag = FilterControlUtils.DrawColorEntrances(cellValue.Value, view.FindFilterText, (CustomDrawEventArgs) e, bounds, e.Appearance.GetStringFormat(), true, false, true);
      if (!flag)
      {
        e.DisplayText = cellValue.Value;
        e.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
        e.Appearance.DrawString(e.Cache, cellValue.Value, bounds);
      }
      // Handled stops the grid from drawing the raw value over the custom output.
      e.Handled = true;
    }
  }

    private void view_CalcRowHeight(object sender, RowHeightEventArgs e)
  {
    // Every row gets a fixed 18-pixel height, whatever its content.
    e.RowHeight = 18;
  }

    private void view_ColumnFilterChanged(object sender, EventArgs e)
  {
    // Keeps the first checked or selected row in view after the filter changes.
    this.MakeSelectedVisible();
  }

    private void edNewTableName_TextChanged(object sender, EventArgs e)
  {
    if (this.isDataChanging)
      return;
    EventHandler objectNameChanged = this.newObjectNameChanged;
    if (objectNameChanged == null)
      return;
    objectNameChanged((object) this, e);
  }

    /// <summary>
    /// Turns a visible row index into a handle and then into the underlying data-source row index.
    /// </summary>
    private int GetDataSourceRowIndex(int visibleIndex)
  {
    return this.singleView.GetDataSourceRowIndex(this.singleView.GetVisibleRowHandle(visibleIndex));
  }
}
