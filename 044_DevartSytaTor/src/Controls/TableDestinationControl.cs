/*
 * Lets the user choose a destination among database objects in a grid or type the name of a new
 * table, and exchanges that choice with the host through GetProperty and SetProperty keyed by
 * DestinationProperty. When the destination connection or database name changes, RefreshContents
 * looks up the database and InitDataSource asks the presenter for the object list asynchronously.
 * FillTables then builds the grid columns and reapplies any TableName value that arrived while
 * loading. Single-select mode works with the focused and selected rows, while multi-select mode
 * uses a check column. A timer shows the wait indicator only when the presenter stays busy for 300
 * ms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Interfaces;
using Devart.SytaTor.Data;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.UI;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// Represents a destination control for database table or view.
  /// </summary>
  public class TableDestinationControl : DatabaseDestinationControl, ISupportInitialize
  {
    /// <summary>
    /// Holds the same object as DestinationPresenter, typed as ITableDestinationPresenter so
    /// list-specific calls need no cast.
    /// </summary>
    protected ITableDestinationPresenter tableDestinationPresenter;

    protected CheckEdit rbTable;
    private CheckEdit rbNewTable;
    private GridView gridView;
    private GridControl gridControl;
    private FilterGridControl filteredGridControl;
    private TextEdit edNewTableName;
    private WaitControl waitControl;
    private System.Windows.Forms.Timer waitTimer;

    /// <summary>
    /// A flags value that InitDataSource tests flag by flag. The ListContentType setter accepts
    /// only Table, View, Table|View and Function|Procedure.
    /// </summary>
    private ListContentTypes listContentType = ListContentTypes.Table;
    /// <summary>
    /// Set by every OnPropertyChanged and by silent name edits. It makes the next TableName read in
    /// new-table mode ask the presenter for a fresh table object, and the flag is cleared
    /// afterwards.
    /// </summary>
    private bool needCreateNewTable;
    /// <summary>
    /// The new-table object returned for TableName while the new-table radio is checked. It is
    /// either built by the presenter or passed in through SetProperty.
    /// </summary>
    private IDbObject dbTable;

    private bool allowCreation = false;
    /// <summary>
    /// True only while SetNewTableNameSilent writes the name editor, so the TextChanged handler
    /// raises no property change.
    /// </summary>
    private bool autoTextChange;
    /// <summary>
    /// Whether the last RefreshContents found a database. When false, UpdateControls disables every
    /// input and clears the grid.
    /// </summary>
    private bool databaseSelected;
    /// <summary>
    /// Set when RefreshContents is called during an update batch, so EndUpdate runs the refresh
    /// later. While it is set, SetTableProperty stores its value instead of applying it.
    /// </summary>
    private bool refreshRequestsed;
    /// <summary>
    /// A TableName value kept until the list has loaded. FillTables reapplies it and then clears
    /// it.
    /// </summary>
    private object tablePropertyValue;
    private MethodInvoker onDoubleClick;
    private TableLayoutPanel tlpTables;

    private bool forceLoadObjects;
    /// <summary>
    /// False while InitDataSource is awaiting the presenter. An existing IDbObject passed as
    /// TableName during that time is deferred.
    /// </summary>
    private bool operationCompleted = true;
    /// <summary>
    /// Non-null while a load loop runs. A later InitDataSource call only replaces it, and the
    /// running loop reloads for the newest database.
    /// </summary>
    private IDatabase databaseToUpdate;
    private GridColumn checkColumn;
    /// <summary>
    /// Set before a header check toggle so the per-row CheckChanged events raise nothing, leaving
    /// one TableName notification for the toggle itself.
    /// </summary>
    private bool headerCheckToggled;
    private bool showConnections = true;
    /// <summary>
    /// Maps each content type to the key and image id that InitDataSource passes to the presenter.
    /// </summary>
    private Dictionary<ListContentTypes, KeyValuePair<string, int>> typeInfos;

    #region Constructors
    public TableDestinationControl(bool multiSelectMode = false)
    {
      allowCreation = true;
      // The grid view and control must exist before InitializeComponent, which wires them into the
      // layout and attaches handlers to them.
      InitializeGrid(multiSelectMode);
      InitializeComponent();
      InitializeStrings();

      this.ShowServerVersion = false;
      this.databaseToUpdate = null;

      typeInfos = new Dictionary<ListContentTypes, KeyValuePair<string, int>>();
      var mngr = ServiceManager.GetService<IImageRepository>();
      if (mngr != null)
      {
        filteredGridControl.CellImageSize = mngr.GetImage((int)ImageID.Table212).Size;
        typeInfos.Add(ListContentTypes.Table, new KeyValuePair<string, int>("Table", (int)ImageID.Table212));
        typeInfos.Add(ListContentTypes.View, new KeyValuePair<string, int>("View", (int)ImageID.SelectView212));
        typeInfos.Add(ListContentTypes.Procedure, new KeyValuePair<string, int>("Procedure", (int)ImageID.SelectProcedure212));
        typeInfos.Add(ListContentTypes.Function, new KeyValuePair<string, int>("Function", (int)ImageID.ScalarFunction212));

        // InitDataSource looks up every flag set in ListContentType here, so each enum value needs
        // an entry.
        if (typeInfos.Count != Enum.GetValues(typeof(ListContentTypes)).Length)
        {
          throw new NotImplementedException("New ListContentType wasn't implemented");
        }
      }
    }

    private void InitializeGrid(bool multiSelectMode)
    {
      // Multi-select uses CheckColumnGridView, whose check events drive the TableName
      // notifications. Single-select uses a plain GridView.
      if (multiSelectMode)
      {
        var iGridView = new CheckColumnGridView();
        iGridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
        iGridView.CheckChanged += GridView_CheckChanged;
        iGridView.HeaderCheckToggled += GridView_HeaderCheckToggled;
        iGridView.BeforeHeaderCheckToggle += GridView_BeforeHeaderCheckToggle;
        gridView = iGridView;
        gridControl = new CustomGridControl();
      }
      else
      {
        gridView = new GridView();
        gridControl = new GridControl();
      }
      // Rows are two pixels taller than the images that gridView_CustomDrawCell draws at each
      // cell's top-left.
      gridView.RowHeight = ServiceManager.Images.ImageSize.Height + 2;
      gridView.OptionsSelection.MultiSelect = multiSelectMode;      
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.dbTable = null;
        if (this.tableDestinationPresenter != null)
        {
          // Cancels any load still running in the presenter before the control goes away.
          this.tableDestinationPresenter.Cancel();
        }
        this.waitTimer.Dispose();
      }

      base.Dispose(disposing);
    }

    public override IDestinationPresenter DestinationPresenter
    {
      get
      {
        return tableDestinationPresenter;
      }
      set
      {
        base.DestinationPresenter = value;
        // A direct cast, so assigning a presenter that is not an ITableDestinationPresenter throws
        // InvalidCastException.
        tableDestinationPresenter = (ITableDestinationPresenter)value;
      }
    }

    /// <summary>
    /// Controls types of the database objects list contents.
    /// </summary>
    public ListContentTypes ListContentType
    {
      get
      {
        return listContentType;
      }
      set
      {
        // Only the caption changes here. The new content set takes effect on the next
        // InitDataSource call.
        listContentType = value;
        if(listContentType == ListContentTypes.Table)
        {
          rbTable.Text = UIRes.TableDestinationControl_rbTable_Properties_Caption;
        }
        else if(listContentType == ListContentTypes.View)
        {
          rbTable.Text = UIRes.TableDestinationControl_ExistingViews;
        }
        else if(listContentType == (ListContentTypes.Table|ListContentTypes.View))
        {
          rbTable.Text = UIRes.TableDestinationControl_ExistingTablesAndViews;
        }
        else if (listContentType == (ListContentTypes.Function|ListContentTypes.Procedure))
        {
          rbTable.Text = String.Empty;
        }
        else
        {
          throw new NotImplementedException("New ListContentType wasn't implemented");
        }
      }
    }

    /// <summary>
    /// Filter of the database objects for the main grid is applied if it is not null.
    /// </summary>
    /// <remarks>
    /// This filter does not affect the number of records and applies immediately.
    /// </remarks>
    public Predicate<IDbObject> DbObjectsFilter { get; set; }

    /// <summary>
    /// Do edits allow creating a new table in destination database with table name.
    /// The source of the table name depends on the source database like query or grid columns from user data browser 
    /// Default=true
    /// </summary>
    public bool AllowCreation {
      get
      {
        return allowCreation;
      }

      set
      {
        // Hiding the radios and the name editor also removes the grid's 12-pixel left indent,
        // which only lines the grid up under the radio buttons.
        if (allowCreation != value)
        {
          allowCreation = value;
          rbTable.Visible = rbNewTable.Visible = edNewTableName.Visible = allowCreation;
          gridControl.Margin = allowCreation ? new System.Windows.Forms.Padding(12, 4, 0, 8) : new System.Windows.Forms.Padding(0, 4, 0, 8);
          filteredGridControl.Margin = allowCreation ? new System.Windows.Forms.Padding(12, 0, 0, 0) : new System.Windows.Forms.Padding(0, 0, 0, 0);
          this.UpdateControls();
        }
      }
    }

    public int SelectedCount
    {
      get
      {
        // In single mode this counts selected grid rows. In multi mode it counts checked cells in
        // the check column.
        if (!MultiSelect)
          return gridView.SelectedRowsCount;
        return (int)((CheckColumnGridView) gridView).GetCheckedCount(checkColumn, true);
      }
    }

    public string FirstSelectedName
    {
      get 
      {
        int[] selectedRows = GetSelectedRows();
        if (selectedRows == null || selectedRows.Length == 0)
          return string.Empty;

        // selectedRows holds data-source indexes, not grid row handles, which is what the
        // presenter expects.
        return tableDestinationPresenter.GetItemName(selectedRows[0]);
      }
    }

    /// <summary>
    /// The state sufficient for operations.
    /// </summary>
    public bool IsReady
    {
      get
      {
        // Unlike IsValid, this checks neither base validity nor the focused row, only the
        // selection count or the name text.
        if (this.rbTable.Checked)
          return SelectedCount > 0;
        else
          return edNewTableName.Text.Length > 0;
      }
    }

    /// <summary>
    /// Do the object list allow selecting multiple objects(IDbTable collection).
    /// </summary>
    public bool MultiSelect
    {
      get
      {
        return gridView.OptionsSelection.MultiSelect;
      }
    }

    public bool ShowConnections
    {
      get
      {
        return showConnections;
      }
      set
      {
        showConnections = value;

        // Shows or hides the control in column 0 of each of the first four rows of the inherited
        // tlpLayout.
        for (int i = 0; i < 4; i++)
        {
          tlpLayout.GetControlFromPosition(0, i).Visible = showConnections;
        }
      }
    }

    #region Updates
    /// <summary>
    /// Need for ISupportInitialize realisation in child classes.
    /// Shadows original BeginInit method with virtual call.
    /// </summary>
    public void BeginInit()
    {
      this.BeginUpdate();
    }

    /// <summary>
    /// Need for ISupportInitialize realisation in child classes.
    /// Shadows original EndInit method with virtual call.
    /// </summary>
    public void EndInit()
    {
      this.EndUpdate();
    }

    protected override void EndUpdate()
    {
      base.EndUpdate();
      // A refresh requested during the batch runs here once the batch is no longer inner-changing.
      if (!IsInnerChanging && refreshRequestsed)
        this.RefreshContents();
    }
    #endregion

    public override object GetProperty(DestinationProperty property)
    {
      switch (property)
      {
        case DestinationProperty.ForceLoadObjects:
          return this.forceLoadObjects;

        case DestinationProperty.OnDoubleClick:
          return this.onDoubleClick;
          
        case DestinationProperty.ListContentType:
          return this.ListContentType;
          
        case DestinationProperty.AllowCreation:
          return this.AllowCreation;

        case DestinationProperty.DatabaseSchemaName:
          return null;

        // In existing mode, multi-select returns a list of IDbObject, which may be empty.
        // Single-select returns the first object or null. In new mode, a cached table object is
        // returned and is rebuilt only after a change has set needCreateNewTable.
        case DestinationProperty.TableName:
          if (rbTable.Checked)
          {
            List<IDbObject> tables = new List<IDbObject>();
            foreach(int rowHandle in GetSelectedRows())
            {
              IDbObject obj = tableDestinationPresenter.GetDbObject(rowHandle);
              if(obj != null)
                tables.Add(obj);
            }
            return MultiSelect ? (object)tables : (tables.Count > 0 ? tables[0] : null);
          }
          else
          {
            if (needCreateNewTable)
            {
              // Lazy creation means typing a name does not build an object until someone reads
              // TableName.
              dbTable = this.tableDestinationPresenter.СreateTable(this.edNewTableName.Text);
              needCreateNewTable = false;
            }
            return dbTable;
          }
      }
      return base.GetProperty(property);
    }

    public override void SetProperty(DestinationProperty property, object value)
    {
      // Only the TableName path can set this flag. The other cases raise their own notifications
      // through their setters or the base class.
      bool propertyChanged = false;

      try
      {
        switch(property)
        {
          case DestinationProperty.OnDoubleClick:
              this.onDoubleClick = (MethodInvoker)value;
              break;

          case DestinationProperty.ListContentType:
              this.ListContentType = (ListContentTypes)value;
              break;

          case DestinationProperty.AllowCreation:
              this.AllowCreation = (bool)value;
              break;

          case DestinationProperty.TableName:
            SetTableProperty(value, ref propertyChanged);
            break;

          case DestinationProperty.DbObjectNameToCreate:
            SetNewTableNameSilent(value as string);
            break;

          case DestinationProperty.ForceLoadObjects:
            this.forceLoadObjects = Convert.ToBoolean(value);
            break;

          case DestinationProperty.DatabaseSchemaName:
            // The schema name is ignored by this control, and GetProperty returns null for it.
            break;

          case DestinationProperty.SourceConnection:
          case DestinationProperty.SourceConnectionName:
          case DestinationProperty.DestinationConnection:
          case DestinationProperty.DestinationConnectionName:
          default:
            base.SetProperty(property, value);
            break;
        }
        if (propertyChanged)
          OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(property));
      }
      catch (Exception ex)
      {
        // A failed set drops any pending refresh request before the exception is rethrown.
        refreshRequestsed = false;
        throw ex;
      }
    }

    public override bool IsValid
    {
      get
      {
        // Single-select mode requires a focused row, meaning a handle other than Int32.MinValue.
        // Multi-select mode requires at least one checked row.
        if (rbTable.Checked)
          return base.IsValid && (MultiSelect && SelectedCount > 0 || !MultiSelect && !(gridView.FocusedRowHandle == Int32.MinValue));

        return base.IsValid && !string.IsNullOrEmpty(edNewTableName.Text);
      }
    }

    public void MakeSelectedVisible()
    {
      if(SelectedCount > 0)
      {
        int[] selectedRows = GetSelectedRows();

        if (selectedRows != null && selectedRows.Length > 0)
        {
          // Only the first selected row with a valid handle is scrolled into view and reselected
          // or focused. Rows without a valid handle are skipped.
          foreach (int selectedRow in selectedRows)
          {
            int handle = gridView.GetRowHandle(selectedRow);
            if (gridView.IsValidRowHandle(handle))
            {
              gridView.MakeRowVisible(handle);
              if (MultiSelect)
                gridView.SelectRow(handle);
              else
                gridView.FocusedRowHandle = handle;
              break;
            }
          }
        }
      }
    }
    protected override void InitDestinationPresenter(Guid provider)
    {
      // The presenter is resolved once, from the provider's container. An empty provider id leaves
      // it unset.
      if (this.DestinationPresenter != null || provider == Guid.Empty)
        return;
      this.DestinationPresenter = ServiceManager.GetContainer(provider).Resolve<ITableDestinationPresenter>();
    }
    #region GridView
    private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
    {
        // Only ImagedValue cells are drawn here. Other cells use default drawing because e.Handled
        // stays false.
        ImagedValue iValue = e.CellValue as ImagedValue;
        if (iValue != null)
        {
            // A negative ImageID means no image, so the text starts 4 pixels from the cell's left
            // edge.
            Image img = iValue.ImageID >= 0 ? ServiceManager.Images.GetImage(iValue.ImageID, SkinColors.LightColor) : null;
            int offset = 0;
            if (img != null)
            {
                e.Graphics.DrawImage(img, new Point(e.Bounds.Left, e.Bounds.Top));
                offset = img.Width;
            }
            e.DisplayText = iValue.Value;
            e.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
            // Example: a 16-pixel image in a cell at left 0 and width 200 gives a text rectangle
            // from x=20 with width 180.
            e.Appearance.DrawString(e.Cache, iValue.Value, new Rectangle(e.Bounds.Left + offset + 4, e.Bounds.Top, e.Bounds.Width - offset - 4, e.Bounds.Height));
            e.Handled = true;
        }
    }
    #endregion GridView

    #region Updates
    private void SetTableProperty(object value, ref bool propertyChanged)
    {
      // Before the list is loaded or a presenter exists, the value is kept for FillTables to
      // apply.
      if (refreshRequestsed || tableDestinationPresenter == null)
      {
        this.tablePropertyValue = value;
        return;
      }

      if (value == null)
        return;

      // A name that exists is selected in existing mode. An unknown name switches to new-table
      // mode when creation is allowed. In both cases the name editor receives a unique variant,
      // which for a found name carries a numeric suffix.
      if (value is string)// set Table to SampleName
      {
          string text = value.ToString();
          int index = tableDestinationPresenter.FindItemIndex(text, false);
          if (index >= 0)
          {
            rbTable.Checked = true;
            gridView.ClearSelection();
            if (MultiSelect)
            {
              int handle = gridView.GetRowHandle(index);
              ((CheckColumnGridView)gridView).SetCellCheckState(checkColumn, handle, CheckState.Checked);
            }
            else
            {
              gridView.FocusedRowHandle = gridView.GetRowHandle(index);
            }
            propertyChanged = true;
          }
          else if (AllowCreation)
            rbNewTable.Checked = true;

          SetNewTableNameSilent(text);
      }
      else if (value is ICollection) // set ListBox selected indexes to serialized objects
      {
        if (!MultiSelect)
          throw new InvalidOperationException("Cannot select several objects in Single Select mode");

        // A dictionary is read as groups of table names. Any other collection is scanned for
        // IDbTable items, and items of other types are skipped.
        IDictionary<string, IList<string>> tablePartsMap = value as IDictionary<string, IList<string>>;

        this.needCreateNewTable = false;
        gridView.ClearSelection();

        // Without a loaded list there is nothing to match, so the method stops after clearing the
        // selection.
        if (gridControl.DataSource == null)
          return;

        List<int> indexes = new List<int>();

        if (tablePartsMap != null)
        {
          foreach (var tablesGroup in tablePartsMap)
          {
            foreach (string tableName in tablesGroup.Value)
            {
              int index = tableDestinationPresenter.FindItemIndex(tableName, true);
              if (index > -1)
                indexes.Add(index);
            }
          }
        }
        else // IEnumerable<IDbObject>
        {
          foreach (var item in (IEnumerable)value)
          {
            IDbTable table = item as IDbTable;
            if (table != null)
            {
              int index = tableDestinationPresenter.FindItemIndex(table);
              if ( index >= 0)
                indexes.Add(index);
            }
          }
        }

        // When nothing matches, the mode is left as it was and no change is raised.
        if (indexes.Count > 0)
        {
          rbTable.Checked = true;
          propertyChanged = true;

          foreach (int i in indexes)
          {
            int handle = gridView.GetRowHandle(i);
            ((CheckColumnGridView)gridView).SetCellCheckState(checkColumn, handle, CheckState.Checked);
          }
        }
      }
      else // IDbObject
      {
        IDbObject table = (IDbObject)value;
        // A table not yet created switches to new-table mode and becomes the cached dbTable, so
        // GetProperty returns it without calling the presenter.
        if (table.ObjectState == DbObjectState.New)
        {
          this.rbNewTable.Checked = true;
          SetNewTableNameSilent(table.Name);
          this.dbTable = table;
          this.needCreateNewTable = false;
        }
        else
        {
          // These calls go through SetProperty and may start a reload of the list, in which case
          // the value is deferred by the check below.
          SetProperty(DestinationProperty.SourceConnectionName, table.Owner);
          SetProperty(DestinationProperty.DatabaseSchemaName, table.SchemaName);
          if (refreshRequestsed || !operationCompleted)
          {
            this.tablePropertyValue = value;
            return;
          }
          int index = tableDestinationPresenter.FindItemIndex(table);
          if (index >= 0)
          {
            rbTable.Checked = true;
            int handle = gridView.GetRowHandle(index);
            if (MultiSelect)
            {
              gridView.ClearSelection();
              ((CheckColumnGridView)gridView).SetCellCheckState(checkColumn, handle, CheckState.Checked);
            }
            else
              gridView.FocusedRowHandle = handle;
            propertyChanged = true;
          }
        }
      }
    }

    #region Overrides
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      // Forces a resize once a handle exists, so the wait indicator is positioned from the real
      // grid bounds.
      this.OnResize(EventArgs.Empty);
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      if (gridControl != null)
      {
        this.UpdateWaitControlPosition();
      }
    }

    protected internal override void OnPropertyChanged(PropertyChangedEventArgs<DestinationProperty> e)
    {
      // The batch means a RefreshContents triggered inside either runs at once or is deferred to
      // EndUpdate, depending on IsInnerChanging.
      BeginUpdate();
      try
      {
        base.OnPropertyChanged(e);
        // Any change can alter the target, so the next TableName read in new-table mode builds a
        // new table object.
        this.needCreateNewTable = true;
        if (e.PropertyId == DestinationProperty.SourceConnectionName || e.PropertyId == DestinationProperty.DestinationConnection)
        {
          this.RefreshContents();
        }
      }
      finally
      {
        EndUpdate();
      }
    }
    #endregion
    
    protected virtual void RefreshContents()
    {
      // Inside a batch, the refresh is only recorded, and EndUpdate replays it.
      if (IsInnerChanging == true)
      {
        this.refreshRequestsed = true;
        return;
      }
      this.refreshRequestsed = false;

      IDataConnection connection = (IDataConnection)GetProperty(DestinationProperty.DestinationConnection);
      string database = (string)this.GetProperty(DestinationProperty.SourceConnectionName);

      IDatabase db = null;
      try
      {
        if (!String.IsNullOrEmpty(database) && connection != null)
        {
          try
          {
            // A cancelled lookup leaves db null, which shows as no database selected.
            db = (IDatabase)connection.ConnectionSupport.FindDatabase(database, null);
          }
          catch (OperationCanceledException)
          { // do nothing
          }
        }
      }
      finally
      {
        // This runs even when the lookup throws, so the grid and controls always match the outcome
        // before any other exception propagates.
        this.databaseSelected = db != null;
        this.InitDataSource(db);
        UpdateControls();
      }
    }

    protected override void UpdateControls()
    {
      base.UpdateControls();
      if (!this.databaseSelected)
      {
        // With no database, both modes are disabled and the grid is emptied with headers hidden.
        rbTable.Enabled = rbNewTable.Enabled = gridControl.Enabled = edNewTableName.Enabled = false;
        gridControl.DataSource = null;
        gridView.OptionsView.ShowColumnHeaders = false;
      }
      else
      {
        rbTable.Enabled = rbNewTable.Enabled = true;
        // The grid is enabled only in existing mode, and the name editor only in new mode.
        gridControl.Enabled = rbTable.Checked;
        edNewTableName.Enabled = rbNewTable.Checked;
      }
      filteredGridControl.Enabled = gridControl.Enabled;
      filteredGridControl.UpdateFilter();

      if (tableDestinationPresenter != null && tableDestinationPresenter.IsBusy)
      {
        // The timer delays the wait indicator by 300 ms, so short loads never show it.
        waitTimer.Start();
      }
      else
      {
        waitTimer.Stop();
        waitControl.Visible = false;
      }
    }
    #endregion
    
    #region Wait operations
    private void waitTimer_Tick(object sender, EventArgs e)
    {
      // One-shot: the indicator appears only if the presenter is still busy when the timer fires.
      waitTimer.Stop();
      if (tableDestinationPresenter.IsBusy)
      {
        this.UpdateWaitControlPosition();
        waitControl.Visible = true;
      }
    }
    #endregion

    #region Event handlers
    private void lbxTables_ListDoubleClick(object sender, EventArgs e)
    {
      if (onDoubleClick != null)
        onDoubleClick();
    }

    private void rbTable_CheckedChanged(object sender, EventArgs e)
    {
      this.UpdateControls();
    }

    private void edNewTableName_TextChanged(object sender, System.EventArgs e)
    {
      if (!autoTextChange)
      {
        // User typing raises DbObjectNameToCreate. OnPropertyChanged then also sets
        // needCreateNewTable.
        OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.DbObjectNameToCreate));
      }
      else
      {
        needCreateNewTable = true;
      }
    }
    
    private void GridView_CheckChanged(object sender, CheckChangedEventArgs e)
    {
      // Row check changes raise TableName one by one, except during a header toggle.
      if (!headerCheckToggled)
      {
        OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.TableName));
      }
    }

    private void GridView_BeforeHeaderCheckToggle(object sender, HeaderCheckToggledEventArgs e)
    {
      headerCheckToggled = true;
    }

    private void GridView_HeaderCheckToggled(object sender, HeaderCheckToggledEventArgs e)
    {
      // After a header toggle, all row changes are reported as a single TableName change.
      headerCheckToggled = false;
      OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.TableName));
    }
    #endregion

    #region Private Methods

    private string GetUniqueTableName(string tableName)
    {
      int i = 1;
      string s = tableName;

      // Suffixes start again from the original name on each attempt. Example: if "Orders" and
      // "Orders1" exist, the result is "Orders2".
      while (tableDestinationPresenter.FindItemIndex(s, false) >= 0)
      {
        s = tableName + i.ToString(CultureInfo.CurrentCulture);
        i ++;
      }

      return s;
    }

    private void SetNewTableNameSilent(string text)
    {
      autoTextChange = true;
      try
      {
        // The unique name is written with autoTextChange set, so TextChanged only flags
        // needCreateNewTable.
        this.edNewTableName.Text = GetUniqueTableName(text);
      }
      finally
      {
        autoTextChange = false;
      }
    }

    /// <summary>
    /// Fills list with tables names.
    /// </summary>
    private void FillTables()
    {
      gridControl.BeginUpdate();
      try
      {
        // Columns are regenerated from the current data source on every load, so the check column
        // and captions are set up again each time.
        gridView.PopulateColumns();
        // Headers are shown only when creation is disallowed, which is also when the radio
        // captions are hidden.
        gridView.OptionsView.ShowColumnHeaders = AllowCreation ? false : true;

        if (MultiSelect)
        {
          // In multi mode the first data column becomes the check column, and all other columns
          // are made read-only.
          checkColumn = gridView.Columns[0];
          ((CheckColumnGridView) gridView).AddCheckColumn(checkColumn);
          checkColumn.Width = 32;
          checkColumn.OptionsColumn.AllowSize = false;

          checkColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
          checkColumn.OptionsColumn.FixedWidth = true;
          checkColumn.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
          checkColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
          checkColumn.OptionsFilter.AllowFilter = false;

          for (int i = 1; i < gridView.Columns.Count; i ++)
            gridView.Columns[i].OptionsColumn.AllowEdit = false;
        }
        else
        {
          gridView.OptionsBehavior.Editable = false;
          // In single mode a Boolean first column, the same column multi mode uses for checks, is
          // hidden.
          if (gridView.Columns.Count > 0 && gridView.Columns[0].ColumnType == typeof(Boolean))
            gridView.Columns[0].Visible = false;
        }
        int i_local = 0;
        foreach (GridColumn column in gridView.Columns)
        {
          // Captions come from the presenter by column position, including any hidden first
          // column.
          column.Caption = tableDestinationPresenter.GetColumnCaption(i_local++);
        }
        filteredGridControl.ExcludeColumnNames = this.tableDestinationPresenter.ExcludeColumnNames;
        gridView.BestFitColumns();
        

        // Applies a TableName value that arrived while the list was loading.
        if (tablePropertyValue != null)
          SetProperty(DestinationProperty.TableName, tablePropertyValue);

      }
      finally
      {
        gridControl.EndUpdate();
        // Runs even if reapplying fails, then clears the deferred value so it is applied at most
        // once.
        this.MakeSelectedVisible();
        tablePropertyValue = null;
      }
    }

    private int[] GetSelectedRows()
    {
      if (MultiSelect)
      {
        // Multi mode scans every data-source row, including rows hidden by a filter, and returns
        // the indexes whose check cell is true.
        ICollection collection = gridView.DataSource as ICollection;
        int length = collection != null ? collection.Count : 0;
        var indexes = new List<int>(length);

        for (int i = 0; i < length; i ++)
        {
          if ((bool)gridView.GetListSourceRowCellValue(i, checkColumn))
            indexes.Add(i);
        }
        return indexes.ToArray();
      }

      int[] rows = gridView.GetSelectedRows();
      // Single mode converts grid row handles to data-source indexes in place.
      for (int i = 0; i < rows.Length; i++)
        rows[i] = gridView.GetDataSourceRowIndex(rows[i]);
      return rows;
    }

    private async void InitDataSource(IDatabase database)
    {
      if (database == null)
      {
        // A null database clears the grid at once, even while a load is still running.
        gridControl.DataSource = null;
        return;
      }
      Dictionary<string, int> listContents = new Dictionary<string, int>();

      foreach (ListContentTypes fl in Enum.GetValues(typeof(ListContentTypes)))
      {
        // Example: Table|View adds the entries keyed "Table" and "View" with their image ids.
        if ((listContentType & fl) == fl)
        {
          listContents.Add(typeInfos[fl].Key, typeInfos[fl].Value);
        }
      }

      // When a load is already running, only the target is replaced. The running loop sees the
      // change after its await and loads again.
      if (databaseToUpdate != null)
      {
        databaseToUpdate = database;
        return;
      }
      databaseToUpdate = database;
      operationCompleted = false;
      while (databaseToUpdate != null)
      {
        IDatabase updatingDatabase = databaseToUpdate;
        gridControl.DataSource = null;
        gridControl.DataSource = await tableDestinationPresenter.GetDataSourceAsync(updatingDatabase, listContents, forceLoadObjects, this.DbObjectsFilter);
        // Example: a load for A is running and B arrives. After A's await, A differs from B, so
        // the loop loads B and then ends.
        if (updatingDatabase == databaseToUpdate)
        {
          databaseToUpdate = null;
        }
      }

      operationCompleted = true;

      // Columns and deferred selections are built only after the last requested database has
      // loaded.
      this.FillTables();

      OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.TableName));

      // While the presenter is still busy, the wait state is left to the timer started earlier.
      if (!tableDestinationPresenter.IsBusy)
        UpdateControls();
    }
    #endregion
    
    #region Initialization
    /// <summary>
    /// Position rebuilding
    /// </summary>
    void UpdateWaitControlPosition()
    {
      // Example: grid left 12, width 528, and wait width 148 give 12+264-74=202. Grid top 99,
      // height 227, and wait height 57 give 99+75-19-6=149.
      waitControl.Left = (gridControl.Left + gridControl.Width / 2) - waitControl.Width / 2;
      waitControl.Top = gridControl.Top + gridControl.Height / 3 - waitControl.Height / 3 - 6;
    }
    
    private void InitializeComponent()
    {
      rbTable = new CheckEdit();
      rbNewTable = new CheckEdit();
      edNewTableName = new TextEdit();
      waitControl = new WaitControl();
      waitTimer = new System.Windows.Forms.Timer();
      tlpTables = new TableLayoutPanel();
      filteredGridControl = new FilterGridControl();
      ((ISupportInitialize)(rbTable)).BeginInit();
      ((ISupportInitialize)(rbTable.Properties)).BeginInit();
      ((ISupportInitialize)(rbNewTable)).BeginInit();
      ((ISupportInitialize)(rbNewTable.Properties)).BeginInit();
      ((ISupportInitialize)(edNewTableName)).BeginInit();
      ((ISupportInitialize)(edNewTableName.Properties)).BeginInit();
      tlpTables.SuspendLayout();
      this.SuspendLayout();
      // 
      // rbTable
      // 
      rbTable.EditValue = true;
      rbTable.Enabled = false;
      rbTable.Location = new System.Drawing.Point(0, 76);
      rbTable.Margin = new System.Windows.Forms.Padding(0, 8, 0, 4);
      rbTable.Name = "rbTable";
      rbTable.Properties.AutoWidth = true;
      rbTable.Properties.Caption = "E&xisting table";
      rbTable.Properties.CheckStyle = (CheckStyles)(-1);
      rbTable.Properties.RadioGroupIndex = 0;
      rbTable.Size = new System.Drawing.Size(86, 19);
      rbTable.TabIndex = 11;
      rbTable.CheckedChanged += new System.EventHandler(this.rbTable_CheckedChanged);
      // 
      // filteredGridControl
      // 
      this.filteredGridControl.View = this.gridView;
      this.filteredGridControl.Visible = true;
      this.filteredGridControl.Enabled = true;
      this.filteredGridControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right));
      this.filteredGridControl.Margin = new System.Windows.Forms.Padding(12, 0, 0, 0);

      // 
      // gridView
      // 
      gridView.FocusRectStyle = DrawFocusRectStyle.CellFocus;
      gridView.OptionsBehavior.KeepFocusedRowOnUpdate = true;
      gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
      gridView.OptionsBehavior.CopyToClipboardWithColumnHeaders = false;
      gridView.OptionsCustomization.AllowColumnMoving = false;
      gridView.OptionsCustomization.AllowGroup = false;
      gridView.OptionsCustomization.AllowColumnResizing = true;
      gridView.OptionsCustomization.AllowFilter = false;
      gridView.OptionsHint.ShowCellHints = true;
      gridView.OptionsMenu.EnableColumnMenu = false;
      gridView.OptionsMenu.EnableFooterMenu = false;
      gridView.OptionsMenu.EnableGroupPanelMenu = false;
      gridView.OptionsView.ShowGroupPanel = false;
      gridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
      gridView.OptionsView.ColumnAutoWidth = true;
      gridView.OptionsView.ShowIndicator = false;
      gridView.CustomDrawCell += new RowCellCustomDrawEventHandler(this.gridView_CustomDrawCell);
      gridView.ColumnFilterChanged += GridView_ColumnFilterChanged;
      gridView.DoubleClick += new System.EventHandler(this.lbxTables_ListDoubleClick);
      // 
      // gridControl
      // 
      gridControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      gridControl.Enabled = true;
      gridControl.Location = new System.Drawing.Point(12, 99);
      gridControl.Margin = new System.Windows.Forms.Padding(12, 4, 0, 8);
      gridControl.MinimumSize = new System.Drawing.Size(50, 100);
      gridControl.Name = "gridControl";
      gridControl.Size = new System.Drawing.Size(528, 227);
      gridControl.TabIndex = 13;
      gridControl.MainView = gridView;
      this.gridControl.UseEmbeddedNavigator = false;
      gridControl.Visible = true;
      gridControl.ViewCollection.AddRange(new BaseView[] {
            this.gridView});
      // 
      // rbNewTable
      // 
      rbNewTable.Enabled = false;
      rbNewTable.Location = new System.Drawing.Point(0, 25);
      rbNewTable.Margin = new System.Windows.Forms.Padding(0, 8, 0, 4);
      rbNewTable.Name = "rbNewTable";
      rbNewTable.Properties.AutoWidth = true;
      rbNewTable.Properties.Caption = "New &table";
      rbNewTable.Properties.CheckStyle = (CheckStyles)(-1);
      rbNewTable.Properties.RadioGroupIndex = 0;
      rbNewTable.Size = new System.Drawing.Size(70, 19);
      rbNewTable.TabIndex = 12;
      rbNewTable.TabStop = false;
      rbNewTable.CheckedChanged += new System.EventHandler(this.rbTable_CheckedChanged);
      // 
      // edNewTableName
      // 
      edNewTableName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                  | System.Windows.Forms.AnchorStyles.Right)));
      edNewTableName.Enabled = false;
      edNewTableName.Location = new System.Drawing.Point(12, 48);
      edNewTableName.Margin = new System.Windows.Forms.Padding(12, 0, 0, 0);
      edNewTableName.Name = "edNewTableName";
      edNewTableName.Size = new System.Drawing.Size(528, 20);
      edNewTableName.TabIndex = 15;
      edNewTableName.TextChanged += new System.EventHandler(this.edNewTableName_TextChanged);
      // 
      // waitControl
      // 
      waitControl.Active = false;
      waitControl.AutoSize = true;
      waitControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      waitControl.Cursor = System.Windows.Forms.Cursors.WaitCursor;
      waitControl.Description = "Getting objects list...";
      waitControl.DrawBorder = true;
      waitControl.Location = new System.Drawing.Point(0, 0);
      waitControl.Margin = new System.Windows.Forms.Padding(0);
      waitControl.Name = "waitControl";
      waitControl.Padding = new System.Windows.Forms.Padding(1);
      waitControl.Size = new System.Drawing.Size(148, 57);
      waitControl.TabIndex = 0;
      waitControl.Visible = false;
      // 
      // waitTimer
      // 
      waitTimer.Interval = 300;
      waitTimer.Tick += new System.EventHandler(this.waitTimer_Tick);
      // 
      // tlpTables
      //
      tlpTables.ColumnCount = 1;
      tlpTables.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tlpTables.Controls.Add(this.rbNewTable, 0, 0);
      tlpTables.Controls.Add(this.edNewTableName, 0, 1);
      tlpTables.Controls.Add(this.rbTable, 0, 2);
      tlpTables.Controls.Add(this.gridControl, 0, 3);
      tlpTables.Controls.Add(this.filteredGridControl, 0, 4);
      tlpTables.Dock = System.Windows.Forms.DockStyle.Fill;
      tlpTables.Location = new System.Drawing.Point(0, 134);
      tlpTables.Margin = new System.Windows.Forms.Padding(0);
      tlpTables.Name = "tlpTables";
      tlpTables.RowCount = 5;
      tlpTables.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.AutoSize));
      tlpTables.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.AutoSize));
      tlpTables.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.AutoSize));
      tlpTables.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tlpTables.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.AutoSize));
      tlpTables.Size = new System.Drawing.Size(540, 326);
      tlpTables.TabIndex = 1;
      // 
      // TableDestinationControl
      // 
      this.AutoHeight = false;
      this.Controls.Add(this.tlpTables);
      this.Name = "TableDestinationControl";
      this.Size = new System.Drawing.Size(540, 460);
      this.Controls.SetChildIndex(this.tlpTables, 0);
      ((ISupportInitialize)(rbTable.Properties)).EndInit();
      ((ISupportInitialize)(rbTable)).EndInit();
      ((ISupportInitialize)(rbNewTable.Properties)).EndInit();
      ((ISupportInitialize)(rbNewTable)).EndInit();
      ((ISupportInitialize)(edNewTableName.Properties)).EndInit();
      ((ISupportInitialize)(edNewTableName)).EndInit();
      tlpTables.ResumeLayout(false);
      tlpTables.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private void InitializeStrings()
    {
      // Replaces the designer's literal captions and description with resource strings, so it must
      // run after InitializeComponent.
      waitControl.Description = UIRes.TableDestinationControl_waitControl_Description;
      rbTable.Properties.Caption = UIRes.TableDestinationControl_rbTable_Properties_Caption;
      rbNewTable.Properties.Caption = UIRes.TableDestinationControl_rbNewTable_Properties_Caption;
    }
    #endregion

    private void GridView_ColumnFilterChanged(object sender, EventArgs e)
    {
      // Scrolls back to the selection after a column filter change.
      MakeSelectedVisible();
    }
  }
}
