/*
 * Shows stored data connections in a read-only DevExpress grid, one row per connection, with
 * columns for name, server, database, user and provider. The constructor reads the provider filter
 * from the IoC container, builds an image list and a DataTable, fills the table from the data
 * connection service, binds it and sets up the columns, then focuses the provider's default
 * connection. Each row adds one image in CreateRow and one image combo item in
 * AddImageToImageCollection, in the same order, so combo item N shows image N in the Name column.
 * Focus changes, double clicks on cells and key releases are passed on through the control's own
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.UI.XtraBars;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ComboBoxItem = DevExpress.XtraEditors.Controls.ImageComboBoxItem;

#pragma warning disable
namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// Represents a control for displaying on Connection Manager  dialog.
    /// </summary>
    public class ConnectionsGridControl : UserControl
    {

        #region Fields

        /// <summary>
        /// Provider id used to filter the list; Guid.Empty, kept when no container is given, means
        /// no provider filter is applied.
        /// </summary>
        private Guid selectedProviderGuid;
        private IIocContainer container;
        private DataTable dataTable;
        /// <summary>
        /// Shared by CreateRow, which adds one image per row, and providerCombo, which points at
        /// these images by index.
        /// </summary>
        private ImageCollection images;
        /// <summary>
        /// Null until InitializeGridColumns runs, so the first UpdateConnectionList call from
        /// InitializeDataSource adds no combo items.
        /// </summary>
        private RepositoryItemImageComboBox providerCombo;
        private IDatabaseProviderService databaseProviderService;
        /// <summary>
        /// Handler lists for the public events below, held directly and built with Delegate.Combine
        /// and Delegate.Remove.
        /// </summary>
        private EventHandler connectionsSelectedIndexChanged;
        private EventHandler<MouseEventArgs> connectionsMouseDoubleClick;
        private EventHandler<KeyEventArgs> connectionsKeyUp;
        private System.ComponentModel.IContainer components;
        private CustomGridControl gcProfiles;
        private CustomGridView gridView;
        private BitmapBarManager barManager;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of connections on the Connection Manager dialog.
        /// </summary>
        public int ConnectionsCount
        {
            // Counts data rows only, so provider group rows in the grid are not included.
            get { return dataTable.Rows.Count; }
        }

        /// <summary>
        /// Gets or sets the focused connection on the Connection Manager dialog
        /// </summary>
        public IDataConnection SelectedConnection
        {
            get
            {
                int[] selectedRows = gridView.GetSelectedRows();

                // No selection, for example an empty grid, gives null instead of an index error.
                if (selectedRows.Length == 0)
                {
                    return null;
                }

                // With MultiSelect turned off there is at most one selected row, so the first
                // entry is the whole selection.
                return GetRowConnection(selectedRows[0]);
            }
            set
            {
                // Loops over data source indexes and maps each one to a row handle, so the search
                // works whatever order grouping shows the rows in.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // == on an interface type compares references, so the same connection object
                    // is needed, not an equal one; if none matches, focus and selection stay as
                    // they are.
                    if (GetRowConnection(gridView.GetRowHandle(i)) == value)
                    {
                        gridView.FocusedRowHandle = gridView.GetRowHandle(i);
                        gridView.SelectRow(gridView.GetRowHandle(i));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if the Database column should be shown in the connections grid.
        /// False if it is not necessary to show the Database column
        /// </summary>
        protected virtual bool IsVisibleDatabaseColumn
        {
            get { return true; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a ConnectionsGridControl instance.
        /// </summary>
        /// <param name="container">The current IoC container.</param>
        public ConnectionsGridControl(IIocContainer container)
        {
            // Must run first because every later step uses gridView or gcProfiles.
            InitializeComponent();
            this.container = container;
            if (container != null)
            {
                selectedProviderGuid = container.Id;
            }
            // Fetched before InitializeDataSource because CreateRow and InitializeGridColumns read
            // its Count.
            databaseProviderService = ServiceManager.GetService<IDatabaseProviderService>();
            // The image list must exist before rows are built, since CreateRow adds an image for
            // each row.
            InitializeImageCollection();
            InitializeDataSource();
            // Runs last because selecting the default connection needs the rows to be loaded
            // already.
            InitializeDefaultConnection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the connection of the specified grid row.
        /// </summary>
        /// <param name="index">The row handle.</param>
        /// <returns>The connection, or null if the handle is negative.</returns>
        public IDataConnection GetConnection(int index)
        {
            return GetRowConnection(index);
        }

        /// <summary>
        /// Adds a new connection to the grid.
        /// </summary>
        /// <param name="dataConnection">The new connection to add.</param>
        public void AddNewConnection(IDataConnection dataConnection)
        {
            DataRow newRow = CreateRow(dataConnection);
            dataTable.Rows.Add(newRow);

            // Column 1 is Name; this adds the combo item that goes with the image CreateRow just
            // added, keeping the two index lists in step.
            AddImageToImageCollection((string)newRow[1]);

            // The new row is the last data row; GetRowHandle turns its data index into a grid
            // handle, which differs when rows are grouped by provider.
            gridView.FocusedRowHandle = gridView.GetRowHandle(dataTable.Rows.Count - 1);
            gridView.SelectRow(gridView.FocusedRowHandle);

        }

        /// <summary>
        /// Removes the selected connection
        /// </summary>
        public void RemoveSelectedConnection()
        {
            IDataConnectionService dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
            // Removes from the service the connection that SelectedConnection finds, then the row
            // under the focused handle; with single selection these are the same row.
            dataConnectionService.RemoveConnection(SelectedConnection);
            dataTable.Rows.RemoveAt(gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle));
        }

        /// <summary>
        /// Sets a new list of connection for grid control.
        /// </summary>
        public void UpdateConnectionList()
        {
            // BeginDataUpdate holds back grid refreshes while the table is rebuilt; the finally
            // block always ends it, even if the service throws.
            gridView.BeginDataUpdate();
            try
            {
                dataTable.Clear();
                // Images and combo items are cleared together with the rows so their indexes start
                // again from zero and stay aligned.
                images.Images.Clear();
                if (providerCombo != null)
                {
                    providerCombo.Items.Clear();
                }
                IDataConnectionService dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
                List<Guid> connectionTypes = new List<Guid>();
                Guid connectionType = Guid.Empty;
                foreach (IDataConnection connection in dataConnectionService.GetConnections())
                {
                    connectionType = connection.Provider;
                    if (selectedProviderGuid == Guid.Empty)
                    {
                        if (connectionTypes.Contains(connectionType))
                        {
                            continue;
                        }
                    }
                    // An empty selected provider lets connections of any provider pass this test;
                    // a set one keeps only connections of that provider.
                    if (selectedProviderGuid == Guid.Empty || (selectedProviderGuid != Guid.Empty && connectionType == selectedProviderGuid))
                    {
                        dataTable.Rows.Add(CreateRow(connection));
                        if (providerCombo != null)
                        {
                            AddImageToImageCollection(connection.Name);
                        }
                    }
                }
            }
            finally
            {
                gridView.EndDataUpdate();
            }
        }

        /// <summary>
        ///Returns the information necessary for displaying the database column
        /// </summary>
        /// <param name="connectionString">The connetionString of the dataconnection</param>
        /// <returns>The name of database</returns>
        protected virtual object GetDatabaseInfo(DbConnectionStringBuilder connectionString)
        {
            string databaseAlias = String.Empty;
            // Initial Catalog is preferred over Database; when neither key exists the result is an
            // empty string.
            if (connectionString.ContainsKey("Initial Catalog"))
            {
                databaseAlias = (string)connectionString["Initial Catalog"];
            }
            else if (connectionString.ContainsKey("Database"))
            {
                databaseAlias = (string)connectionString["Database"];
            }
            return databaseAlias;
        }

        private DataRow CreateRow(IDataConnection connection)
        {
            // Id holds the connection object itself, hidden later, which GetRowConnection reads
            // back as column 0.
            DataRow row = dataTable.NewRow();
            row["Id"] = connection;
            // The image is keyed by the connection name and added in row order, which
            // AddImageToImageCollection relies on for its ImageIndex.
            images.Images.Add(GetConnectionImageFunct(connection), connection.Name);
            row["Name"] = connection.Name;
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connection.ConnectionSupport.ConnectionString;
            string servername = String.Empty;
            // Server name comes from the first of Data Source, Host or Server that is present.
            if (builder.ContainsKey("Data Source"))
            {
                servername = (string)builder["Data Source"];
            }
            else if (builder.ContainsKey("Host"))
            {
                servername = (string)builder["Host"];
            }
            else if (builder.ContainsKey("Server"))
            {
                servername = (string)builder["Server"];
            }
            // Example: "Host=db1;Port=5432" gives "db1:5432"; an empty Port value leaves "db1"; a
            // Port with no host key gives ":5432".
            if (builder.ContainsKey("Port"))
            {
                string port = (string)builder["Port"];
                if (!String.IsNullOrEmpty(port))
                {
                    servername = String.Format("{0}:{1}", servername, port);
                }
            }
            row["Server"] = servername;
            // When the column is hidden the Database cell is left unset.
            if (IsVisibleDatabaseColumn)
            {
                row["Database"] = GetDatabaseInfo(builder);
            }
            string userName = String.Empty;
            if (builder.ContainsKey("User ID"))
            {
                userName = (string)builder["User ID"];
            }
            row["User"] = userName;
            // Provider names are filled only when more than one provider is registered, since only
            // then is the column shown and grouped.
            if (databaseProviderService.Count > 1)
            {
                row["Provider"] = databaseProviderService[connection.Provider].DisplayName;
            }
            return row;
        }

        private Image GetConnectionImageFunct(IDataConnection connection)
        {
            // Each provider's own container resolves its node presenter, which supplies the image
            // and its index for this connection.
            INodePresenter nodePresenter = ServiceManager.GetContainer(connection.Provider).Resolve<INodePresenter>("DataConnectionSupport");
            Image image = nodePresenter.GetImage(connection);
            int imageIndex = nodePresenter.GetImageIndex(connection);

            // Without a presenter image, or when the connection has no category (Guid.Empty), the
            // shared image at the presenter's index is used, black-skinned and placed on a 32x16
            // canvas.
            if (image == null || CategoryHelper.GetConnectionCategory(connection.ConnectionSupport) == Guid.Empty)
            {
                return ResizeImage(ServiceManager.Images.GetImage(imageIndex, SkinColors.Black));
            }
            else
            {
                return image;
            }
        }

        #endregion

        #region Support methods

        /// <summary>
        /// Initializes grid
        /// </summary>
        void InitializeDataSource()
        {
            // Layout updates are suspended so that rebinding and column setup are drawn once, when
            // EndUpdate runs in the finally block.
            gridView.BeginUpdate();
            try
            {
                // Unbinds first so the grid does not follow the old table while the new one is
                // being built.
                gcProfiles.DataSource = null;

                dataTable = new DataTable();
                dataTable.Locale = CultureInfo.InvariantCulture;
                dataTable.Columns.Add("Id", typeof(IDataConnection));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("Server", typeof(string));
                dataTable.Columns.Add("Database", typeof(string));
                dataTable.Columns.Add("User", typeof(string));
                dataTable.Columns.Add("Provider", typeof(string));

                // Loads rows before binding; providerCombo is still null here, so the combo items
                // are added later in InitializeGridColumns.
                UpdateConnectionList();

                gcProfiles.DataSource = dataTable;

                // PopulateColumns makes one grid column per table column, which
                // InitializeGridColumns then finds by name.
                gridView.PopulateColumns();
                InitializeGridColumns();
            }
            finally
            {
                gridView.EndUpdate();
            }
        }

        /// <summary>
        /// Creates collection of connection images
        /// </summary>
        void InitializeImageCollection()
        {
            images = new ImageCollection(this.components);
            // Sizes scale with the display DPI through WinUtils.Scale, matching the canvas used in
            // ResizeImage.
            images.ImageSize = new Size(WinUtils.Scale(32), WinUtils.Scale(16));
        }

        /// <summary>
        /// Initializes grid columns and rows
        /// </summary>
        void InitializeGridColumns()
        {
            providerCombo = new RepositoryItemImageComboBox();
            providerCombo.SmallImages = images;

            // Adds one combo item per loaded row in table order, matching the images CreateRow
            // added earlier.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                AddImageToImageCollection((string)dataTable.Rows[i].ItemArray[1]);
            }
            // Removing the buttons leaves the read-only Name cells showing only icon and text.
            providerCombo.Buttons.Clear();

            gridView.Columns["Name"].ColumnEdit = providerCombo;

            // Registered with components so Dispose releases it along with the images and bar
            // manager.
            this.components.Add(providerCombo);

            gridView.Columns["Id"].Visible = false;
            gridView.Columns["Name"].Caption = ProviderSR.ConnectionsGridControl_ColumnName;
            gridView.Columns["Name"].Width = WinUtils.Scale(80);
            gridView.Columns["Server"].Caption = ProviderSR.ConnectionsGridControl_ColumnServer;
            gridView.Columns["Server"].Width = WinUtils.Scale(80);
            gridView.Columns["Database"].Caption = ProviderSR.ConnectionsGridControl_ColumnDatabase;
            gridView.Columns["Database"].Visible = IsVisibleDatabaseColumn;
            gridView.Columns["Database"].Width = WinUtils.Scale(40);
            gridView.Columns["User"].Caption = ProviderSR.ConnectionsGridControl_ColumnUser;
            gridView.Columns["User"].Width = WinUtils.Scale(25);
            if (databaseProviderService.Count > 1)
            {
                // In a DevExpress group format, {1} is the grouped value text, so group rows show
                // just the provider's display name.
                gridView.GroupFormat = "{1}";
                gridView.Columns["Provider"].Group();
                // Groups start expanded so every connection row is visible without clicking.
                gridView.ExpandAllGroups();

            }
            else gridView.Columns["Provider"].Visible = false;
        }

        void InitializeDefaultConnection()
        {
            IDataConnection defaultConnection = null;
            // With no provider filter there is no default connection to focus.
            if (selectedProviderGuid != Guid.Empty)
            {
                defaultConnection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(selectedProviderGuid);
            }

            if (defaultConnection != null)
            {
                SelectedConnection = defaultConnection;
            }
        }

        /// <summary>
        /// Resizes image to 32 pixels width, one pixel is transparent
        /// </summary>
        /// <param name="image">the image which must be resized</param>
        /// <returns>the image which was resized</returns>
        Image ResizeImage(Image image)
        {
            // The picture is drawn at its own size at the top-left, not stretched; a smaller icon
            // leaves transparent space on the right and a larger one is clipped.
            Bitmap newimage = new Bitmap(WinUtils.Scale(32), WinUtils.Scale(16), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics gImage = Graphics.FromImage(newimage);
            gImage.SmoothingMode = SmoothingMode.HighQuality;
            gImage.DrawImage(image, new Point(0, 0));
            gImage.Dispose();
            return newimage;

        }

        IDataConnection GetRowConnection(int rowIndex)
        {
            // Negative handles, such as group rows or no focused row, have no data row, so null is
            // returned.
            if (rowIndex < 0)
            {
                return null;
            }

            // Column 0 is Id; the as cast gives null if the cell holds no connection.
            return gridView.GetDataRow(rowIndex)[0] as IDataConnection;
        }

        void AddImageToImageCollection(string imageName)
        {
            ComboBoxItem image = new ComboBoxItem();
            // Value is the connection name, matching the Name cell value, so the editor can find
            // this item and draw its image and text.
            image.Description = imageName;
            image.Value = imageName;
            // The index equals the item count before adding, so the Nth item added points at the
            // Nth image in the shared collection.
            image.ImageIndex = providerCombo.Items.Count;
            providerCombo.Items.Add(image);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Occurs when a different focused connection is selected.
        /// </summary>
        public event EventHandler ConnectionsSelectedIndexChanged
        {
            add { this.connectionsSelectedIndexChanged = (EventHandler)Delegate.Combine(this.connectionsSelectedIndexChanged, value); }
            remove { this.connectionsSelectedIndexChanged = (EventHandler)Delegate.Remove(this.connectionsSelectedIndexChanged, value); }
        }

        /// <summary>
        /// Occurs when the user presses and releases a double-click on the grid.
        /// </summary>
        public event EventHandler<MouseEventArgs> ConnectionsMouseDoubleClick
        {
            add { this.connectionsMouseDoubleClick = (EventHandler<MouseEventArgs>)Delegate.Combine(this.connectionsMouseDoubleClick, value); }
            remove { this.connectionsMouseDoubleClick = (EventHandler<MouseEventArgs>)Delegate.Remove(this.connectionsMouseDoubleClick, value); }
        }

        /// <summary>
        /// Occurs when the user releases a key.
        /// </summary>
        public event EventHandler<KeyEventArgs> ConnectionsKeyUp
        {
            add { this.connectionsKeyUp = (EventHandler<KeyEventArgs>)Delegate.Combine(this.connectionsKeyUp, value); }
            remove { this.connectionsKeyUp = (EventHandler<KeyEventArgs>)Delegate.Remove(this.connectionsKeyUp, value); }
        }

        void profilesView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (connectionsSelectedIndexChanged != null)
            {
                // Passes on the grid view as sender and the grid's FocusedRowChangedEventArgs
                // unchanged.
                connectionsSelectedIndexChanged(sender, e);
            }
        }

        void gcProfiles_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Hit testing limits the event to data cells, so double clicks on headers, group rows
            // or empty space are ignored.
            if (gridView.CalcHitInfo(e.Location).InRowCell && this.connectionsMouseDoubleClick != null)
            {
                this.connectionsMouseDoubleClick(sender, e);
            }
        }

        void profilesView_KeyUp(object sender, KeyEventArgs e)
        {
            // Forwards key releases from the grid view so a host dialog can react to keys such as
            // Delete or Enter.
            if (connectionsKeyUp != null)
            {
                connectionsKeyUp(sender, e);
            }
        }

        #endregion

        #region IDisposable support

        /// <summary>
        /// Releases the unmanaged resources used by the Devart.SytaTor.Controls.ConnectionsGridControl and optionaly releases the managed resource.
        ///</summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resource.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // Disposing components also frees the image collection, the provider combo and
                    // the bar manager added to it.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// Creates, initialises, adds and sets params to the grid components.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gcProfiles = new Devart.Shell.Controls.CustomGridControl();
            this.gridView = new Devart.Shell.Controls.CustomGridView();
            this.barManager = new BitmapBarManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.gcProfiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.SuspendLayout();
            // 
            // gcProfiles
            // 
            this.gcProfiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcProfiles.Margin = new System.Windows.Forms.Padding(0);
            this.gcProfiles.MenuManager = this.barManager;
            this.gcProfiles.MainView = this.gridView;
            this.gcProfiles.Name = "gcProfiles";
            this.gcProfiles.TabIndex = 2;
            this.gcProfiles.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridView });
            this.gcProfiles.MouseDoubleClick += gcProfiles_MouseDoubleClick;
            // 
            // gridView
            // 
            this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView.GridControl = this.gcProfiles;
            this.gridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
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
            this.gridView.FocusedRowChanged += profilesView_FocusedRowChanged;
            this.gridView.KeyUp += profilesView_KeyUp;
            // 
            // ConnectionsGridControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gcProfiles);
            ((System.ComponentModel.ISupportInitialize)(this.gcProfiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
