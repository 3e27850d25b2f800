/*
 * Shows the available data connections in a read-only DevExpress grid, one row per connection with
 * an icon and name, server (with port), database, user and, when more than one database provider
 * is registered, a provider column used for grouping. The constructor builds the designer
 * components, takes the container's Id as a provider filter, fills a DataTable from the connection
 * service, configures the columns and selects that provider's default connection. Rows, images in
 * imgList and items in columnServerRepository are appended in the same order, so the nth combo
 * item shows the nth image. Focus changes, cell double-clicks and key releases are re-raised as
 * this control's own events.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Controls;

#endregion

namespace Devart.SytaTor.Controls
{
  public class ConnectionsGridControl : UserControl
  {
    #region Events

    /// <summary>
    /// Re-raised from the grid view's FocusedRowChanged, with the view as sender and the original
    /// arguments.
    /// </summary>
    public event EventHandler ConnectionsSelectedIndexChanged;

    /// <summary>
    /// Raised only when the double-click lands inside a row cell, so clicks on column headers,
    /// group rows or empty space are ignored.
    /// </summary>
    public event EventHandler<MouseEventArgs> ConnectionsMouseDoubleClick;

    public event EventHandler<KeyEventArgs> ConnectionsKeyUp;

    #endregion

    #region Fields

    /// <summary>
    /// Guid.Empty means no filter: connections of all providers are considered; otherwise only this
    /// provider's connections are listed and its default connection is preselected.
    /// </summary>
    private Guid providerId;
    private IIocContainer container;

    /// <summary>
    /// Connection-string keys read by CreateDataConnectionRow and GetDatabaseInfo; the server comes
    /// from the first of Data Source, Host or Server that is present.
    /// </summary>
    private const string DataSourceKey = "Data Source";
    private const string HostKey = "Host";
    private const string ServerKey = "Server";
    private const string PortKey = "Port";
    private const string UserIDKey = "User ID";
    private const string InitialCatalogKey = "Initial Catalog";
    private const string DatabaseKey = "Database";

    /// <summary>
    /// DataTable column names; InitializeGrid adds them in the order Id, Name, Server, Database,
    /// User, Provider, and the code that reads ItemArray[0] and ItemArray[1] depends on that order.
    /// </summary>
    private const string columnDataConnection = "Id";
    private const string columnServer = "Server";
    private const string columnDatabase = "Database";
    private const string columnUser = "User";
    private const string columnProvider = "Provider";
    private const string columnName = "Name";

    /// <summary>
    /// Table bound to gridMain; built by InitializeGrid and appended to by AddNewConnection.
    /// </summary>
    private DataTable dataContent;

    /// <summary>
    /// 32x16 images keyed by connection name, owned by components and disposed with them.
    /// </summary>
    private ImageList imgList;
    /// <summary>
    /// Image combo editor that draws the Name column; each item's ImageIndex must equal its image's
    /// position in imgList.
    /// </summary>
    private RepositoryItemImageComboBox columnServerRepository;
    /// <summary>
    /// When it holds more than one provider, each row gets a provider name and the grid groups by
    /// it.
    /// </summary>
    private IDatabaseProviderService providerService;

    private System.ComponentModel.IContainer components;
    private Devart.Shell.Controls.CustomGridControl gridMain;
    private Devart.Shell.Controls.CustomGridView gridView;
    private DevExpress.XtraBars.BarManager barManager;

    #endregion

    #region .ctor

    public ConnectionsGridControl(IIocContainer container) : base()
    {
      // Designer setup comes first because every later step uses gridView, gridMain and
      // components.
      InitializeComponent();

      this.container = container;
      if (container != null)
        this.providerId = container.Id;

      providerService = ServiceManager.GetService<IDatabaseProviderService>();
      
      // The image list must exist before InitializeGrid, since building each row adds that
      // connection's image to it.
      InitializeImageList();
      this.InitializeGrid();
      SelectDefultConnection();
    }

    #endregion

    #region Properties

    public int ConnectionsCount
    {
      get { return dataContent.Rows.Count; }
    }

    public IDataConnection SelectedConnection
    {
      get
      {
        // MultiSelect is off, so this holds at most one handle; a selected group row has a
        // negative handle and yields null.
        int[] selectedRowsArray = gridView.GetSelectedRows();
        if (selectedRowsArray.Length == 0)
          return null;
        return GetDataConnection(selectedRowsArray[0]);
      }
    }

    /// <summary>
    /// Returns connection by index.
    /// </summary>
    /// <param name="index"> Index of connection in dataset.</param>
    /// <returns>Connection </returns>
    public IDataConnection GetConnection(int index)
    {
      // The value is passed straight to GetDataRow as a row handle; negative values return null.
      return GetDataConnection(index);
    }

    /// <summary>
    /// Overrides returning false leave the Database cell unset and hide its column.
    /// </summary>
    protected virtual bool IsVisibleDatabaseColumn
    {
      get { return true; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adds new connection to datastore.
    /// </summary>
    /// <param name="dataConnection"> New connection.</param>
    public void AddNewConnection(IDataConnection dataConnection)
    {
      // CreateDataConnectionRow also appends the connection's image to imgList, so adding the
      // combo item next keeps items and images aligned.
      DataRow newRow = CreateDataConnectionRow(dataConnection);
      dataContent.Rows.Add(newRow);
      // Needs columnServerRepository, which SetupGridColumns creates during construction.
      AddImageToRepository((string) newRow[columnName]);

      //Select new connection
      gridView.FocusedRowHandle = gridView.GetRowHandle(dataContent.Rows.Count - 1);
      // Focus moves to the handle of the last table row, the one just added, and that row is then
      // selected.
      this.gridView.SelectRow(this.gridView.FocusedRowHandle);
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Initial Catalog wins over Database; with neither key the result is an empty string. Example:
    /// "Database=shop" yields "shop".
    /// </summary>
    protected virtual object GetDatabaseInfo(DbConnectionString connectionString)
    {
      string result = string.Empty;
      
      if (connectionString.ContainsKey(InitialCatalogKey))
        result = connectionString[InitialCatalogKey];
      else
        if (connectionString.ContainsKey(DatabaseKey))
          result = connectionString[DatabaseKey];
      
      return result;
    }

    protected override void Dispose(bool disposing)
    {
      // components owns imgList, barManager and the Name column editor, so disposing it releases
      // them as well.
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    #endregion

    #region Private Methods

    private DataRow CreateDataConnectionRow(IDataConnection dataConnection)
    {
      // Example trace: "Host=db1;Port=3306;User ID=sa" gives Server "db1:3306" and User "sa"; a
      // Port with no server key gives ":3306".
      DataRow newRow = dataContent.NewRow();
      newRow[columnDataConnection] = dataConnection;
      // The image key is the connection name; without its own image, the icon at IconIndex is
      // drawn onto a 32x16 bitmap matching imgList.ImageSize.
      this.imgList.Images.Add(
        dataConnection.Name,
        dataConnection.Image != null
        ? dataConnection.Image
        : GetConnectionImageWithoutCategory(ServiceManager.Images.GetImage(dataConnection.IconIndex, SkinColors.StrongColor)));
      newRow[columnName] = dataConnection.Name;

      // Keys missing from the display string leave the Server and User cells as empty strings.
      DbConnectionString connectionString = new DbConnectionString(dataConnection.DisplayConnectionString, null);

      string server = string.Empty;
      if (connectionString.ContainsKey(DataSourceKey))
        server = connectionString[DataSourceKey];
      else
        if (connectionString.ContainsKey(HostKey))
          server = connectionString[HostKey];
      else
          if (connectionString.ContainsKey(ServerKey))
            server = connectionString[ServerKey];

      if (connectionString.ContainsKey(PortKey))
      {
        string port = connectionString[PortKey];
        if (!string.IsNullOrEmpty(port))
          server = string.Format("{0}:{1}", server, port);
      }

      newRow[columnServer] = server;

      // When the column is hidden, the Database cell stays DBNull.
      if (IsVisibleDatabaseColumn)
        newRow[columnDatabase] = GetDatabaseInfo(connectionString);

      string userID = string.Empty;
      if (connectionString.ContainsKey(UserIDKey))
        userID = connectionString[UserIDKey];
      newRow[columnUser] = userID;

      // With a single provider the Provider cell stays DBNull and SetupGridColumns hides that
      // column.
      if (providerService.Count > 1)
        newRow[columnProvider] = providerService[dataConnection.Provider].DisplayName;

      return newRow;
    }

    private void InitializeGrid()
    {
      // BeginUpdate with EndUpdate in finally keeps the view from repainting while it is unbound
      // and rebuilt, and resumes updates even if loading throws.
      gridView.BeginUpdate();
      try
      {
        gridMain.DataSource = null;
        dataContent = new DataTable();
        dataContent.Locale = CultureInfo.InvariantCulture;
        dataContent.Columns.Add(columnDataConnection, typeof(IDataConnection));
        dataContent.Columns.Add(columnName, typeof(string));
        dataContent.Columns.Add(columnServer, typeof(string));
        dataContent.Columns.Add(columnDatabase, typeof(string));
        dataContent.Columns.Add(columnUser, typeof(string));
        dataContent.Columns.Add(columnProvider, typeof(string));

        IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();
        List<Guid> providers = new List<Guid>();
        Guid currentProvider = Guid.Empty;
        foreach (IDataConnection dataConnection in service)
        {
          currentProvider = dataConnection.Provider;
          // With no filter, a provider whose module reports Licensed is put in providers and its
          // connections are not added as rows; once listed, its later connections skip the module
          // lookup.
          if (providerId == Guid.Empty)
          {
            if (providers.Contains(currentProvider))
              continue;
            else
            {
              DatabaseProviderModule module = (DatabaseProviderModule)ServiceManager.Modules.LoadModule(ServiceManager.GetContainer(currentProvider).Resolve<IDatabaseProvider>().ModuleId);
              ILicenseInfo licenseInfo = module.ProductInfo as ILicenseInfo;
              if (licenseInfo != null && licenseInfo.Licensed)
              {
                providers.Add(currentProvider);
                continue;
              }
            }
          }
          // With a filter, only connections whose Provider equals providerId become rows.
          if (providerId == Guid.Empty || (providerId != Guid.Empty && currentProvider == providerId))
            dataContent.Rows.Add(CreateDataConnectionRow(dataConnection));
        }
        // Binding before PopulateColumns lets the view create one column per table column, which
        // SetupGridColumns then configures by name.
        gridMain.DataSource = dataContent;
        gridView.PopulateColumns();
        SetupGridColumns();
      }
      finally
      {
        gridView.EndUpdate();
      }
    }

    private void InitializeImageList()
    {
      // Created with components as owner so that Dispose frees it.
      this.imgList = new ImageList(components);
      this.imgList.ImageSize = new System.Drawing.Size(32, 16);      
    }

    private void SetupGridColumns()
    {
      columnServerRepository = new RepositoryItemImageComboBox();
      columnServerRepository.SmallImages = imgList;
      //Creates image list for the "Name" column.
      for (int i = 0; i < dataContent.Rows.Count; i++)
      {
        // ItemArray[1] is the Name column; one item per row in table order, the same order in
        // which images were added to imgList.
        AddImageToRepository((string)dataContent.Rows[i].ItemArray[1]);
      }

      // Clearing the buttons leaves the Name cell showing only icon and text.
      columnServerRepository.Buttons.Clear();
      gridView.Columns[columnName].ColumnEdit = columnServerRepository;
      components.Add(columnServerRepository);
      
      // Id holds the IDataConnection object itself; it stays hidden and GetDataConnection reads it
      // back.
      gridView.Columns[columnDataConnection].Visible = false; //Setting columns captions, formats, width, etc.
      gridView.Columns[columnName].Caption = ProviderSR.ConnectionsGridControl_ColumnName;
      gridView.Columns[columnName].Width = 80;
      gridView.Columns[columnServer].Caption = ProviderSR.ConnectionsGridControl_ColumnServer;
      gridView.Columns[columnServer].Width = 80;
      gridView.Columns[columnDatabase].Caption = ProviderSR.ConnectionsGridControl_ColumnDatabase;
      gridView.Columns[columnDatabase].Visible = IsVisibleDatabaseColumn;
      gridView.Columns[columnDatabase].Width = 40;
      gridView.Columns[columnUser].Caption = ProviderSR.ConnectionsGridControl_ColumnUser;
      gridView.Columns[columnUser].Width = 25;

      // grouping
      if (providerService.Count > 1)
      {
        // "{1}" makes each group header show only the provider name, without the column caption.
        gridView.GroupFormat = "{1}"; //Grouping by the provider
        gridView.Columns[columnProvider].Group();
        gridView.ExpandAllGroups();
      }
      else
        gridView.Columns[columnProvider].Visible = false;
    }

    /// <summary>
    /// Runs only with a provider filter and a default connection; rows are compared by reference
    /// and the first match is selected.
    /// </summary>
    private void SelectDefultConnection()
    {
      IDataConnection defaultConnection = null;
      if (providerId != Guid.Empty)
      defaultConnection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(providerId);
     
      if (defaultConnection == null)
        return;
      for (int i = 0; i < dataContent.Rows.Count; i++)
      {
        // Each table index is turned into a row handle, so the match is found even when grouping
        // reorders the rows.
        if (this.GetDataConnection(this.gridView.GetRowHandle(i)) == defaultConnection)
        {
          this.gridView.SelectRow(this.gridView.GetRowHandle(i));
          return;
        }
      }
    }

    private Image GetConnectionImageWithoutCategory(Image baseImage)
    {
      // The base image is drawn at the top-left of a transparent 32x16 canvas, so a 16x16 icon
      // fills the left half and the right half stays empty.
      Bitmap image = new System.Drawing.Bitmap(32, 16, PixelFormat.Format32bppArgb);
      Graphics gra = Graphics.FromImage(image);
      gra.SmoothingMode = SmoothingMode.HighQuality;
      gra.DrawImage(baseImage, new Point(0, 0));
      gra.Dispose();
      return image;
    }

    private IDataConnection GetDataConnection(int index)
    {
      // Takes a row handle; negative handles, such as group rows or no row, give null. Column 0 is
      // Id.
      if (index < 0)
        return null;
      return gridView.GetDataRow(index).ItemArray[0] as IDataConnection;
    }

    /// <summary>
    /// Adds image to the list of images.
    /// </summary>
    /// <param name="description">description of the image.</param>
    private void AddImageToRepository(string description)
    {
      ImageComboBoxItem cbImgEntry = new ImageComboBoxItem();
      cbImgEntry.Description = description;
      cbImgEntry.Value = description;
      // ImageIndex is the item's own position, so item n draws image n of imgList.
      cbImgEntry.ImageIndex = columnServerRepository.Items.Count;
      columnServerRepository.Items.Add(cbImgEntry);
    }

    #endregion

    /// <summary>
    /// Handles the focus change.
    /// </summary>
    private void gvCategories_FocusedRowChanged(object sender, EventArgs e)
    {
      if (ConnectionsSelectedIndexChanged != null)
        ConnectionsSelectedIndexChanged(sender, e);
    }

    /// <summary>
    /// Handles the double mouse click.
    /// </summary>
    private void gcCategories_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Hit test at the click point decides whether the click was on a data cell.
      GridHitInfo hitInfo = gridView.CalcHitInfo(e.Location);
      if (hitInfo.InRowCell && ConnectionsMouseDoubleClick != null)
        ConnectionsMouseDoubleClick(sender, e);
    }

    private void gvCategories_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      // Forwarded on every key release, with no filtering.
      if (ConnectionsKeyUp != null)
        ConnectionsKeyUp(sender, e);
    }

    #region Component Designer generated code

    /// <summary>
    /// Designer layout: the grid fills the control and the view is read-only and single-select,
    /// with no user sorting, filtering, grouping, column moving or column menus; provider grouping
    /// is applied in code instead.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.gridMain = new Devart.Shell.Controls.CustomGridControl();
      this.gridView = new Devart.Shell.Controls.CustomGridView();
      this.barManager = new DevExpress.XtraBars.BarManager(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.gridMain)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      this.SuspendLayout();
      // 
      // gridMain
      // 
      this.gridMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridMain.Margin = new System.Windows.Forms.Padding(0);
      this.gridMain.MenuManager = this.barManager;
      this.gridMain.MainView = this.gridView;
      this.gridMain.Name = "gcProfiles";
      this.gridMain.TabIndex = 2;
      this.gridMain.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
      this.gridMain.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.gcCategories_MouseDoubleClick);
      // 
      // gridView
      // 
      this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
      this.gridView.GridControl = this.gridMain;
      this.gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
      this.gridView.Name = "gvCategories";
      this.gridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
      this.gridView.OptionsBehavior.Editable = false;
      this.gridView.OptionsCustomization.AllowColumnMoving = false;
      this.gridView.OptionsCustomization.AllowFilter = false;
      this.gridView.OptionsCustomization.AllowGroup = false;
      this.gridView.OptionsCustomization.AllowSort = false;
      this.gridView.OptionsMenu.EnableColumnMenu = false;
      this.gridView.OptionsMenu.EnableFooterMenu = false;
      this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
      this.gridView.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
      this.gridView.OptionsMenu.ShowGroupSortSummaryItems = false;
      this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.gridView.OptionsSelection.MultiSelect = false;
      this.gridView.OptionsView.ShowGroupPanel = false;
      this.gridView.OptionsView.ShowIndicator = false;
      this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvCategories_FocusedRowChanged);
      this.gridView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gvCategories_KeyUp);
      // 
      // ConnectionsGridControl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.gridMain);
      ((System.ComponentModel.ISupportInitialize)(this.gridMain)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
