/*
 * Shows a resizable dialog that lists data connections from the connection service, optionally
 * only those of one provider, and returns the chosen one through SelectedConnection. From the list
 * the user can add, rename in place, edit and delete connections. On load LoadConnections fills
 * the list box and adds a category image for a connection when a category service is registered.
 * Then either the connection passed in or the first item is selected. Selection changes keep
 * _selectedConnection and the connection-string preview in step, and UpdateStates sets which
 * buttons are enabled. Adding and deleting rebuild the whole list; editing rebuilds it only when
 * something changed. Category notifications only set a flag that forces the next edit to rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
    public class ConnectionManagerForm : SizeableDialog
    {
        private IContainer components;
        private LabelControl lbConnections;
        private EditableImageListBox lbxConnections;
        private ColumnHeader colConnection;
        private GroupControl lbProperties;
        private LabelControl lbConnStr;
        private MemoEdit txtConnStr;
        private SimpleButton btnNew;
        private SimpleButton btnEdit;
        private SimpleButton btnDelete;
        private SimpleButton btnClose;
        private ToolTipController toolTipController;
        private ImageList imageList;

        /// <summary>
        /// Backs SelectedConnection; set to null whenever no item or more than one item is
        /// selected.
        /// </summary>
        private IDataConnection _selectedConnection;
        /// <summary>
        /// Guid.Empty means no provider filter: every connection from the service is listed and new
        /// connections are not tied to a provider.
        /// </summary>
        private Guid _providerId;
        /// <summary>
        /// Chooses what a double-click does: open the edit dialog when true, accept the dialog with
        /// OK when false.
        /// </summary>
        private bool editConnections;
        private ICategoryService _categoryService;
        /// <summary>
        /// Set by CategoryChanged and cleared after the next edit's reload, so category changes
        /// made during an edit force a reload even if the connection itself is unchanged.
        /// </summary>
        private bool _servicesChanged;

        public ConnectionManagerForm(Guid providerId, IDataConnection selectedConnection, bool editConnections)
        {
            InitializeComponent();

            SetStrings();

            lbConnStr.Font = WinUtils.FontTahomaBold;

            LayoutInfo = Devart.Shell.Common.Utils.LayoutInfo.Position | Devart.Shell.Common.Utils.LayoutInfo.Size;
            HelpKeyword = DbHelpKeywords.ConnectionManager;

            this._providerId = providerId;
            this.editConnections = editConnections;

            // With a provider filter, a connection of another provider (or null) is dropped,
            // leaving _selectedConnection null so the Load handler falls back to the first listed
            // item.
            if (providerId == Guid.Empty || (selectedConnection != null && selectedConnection.Provider == providerId))
            {
                _selectedConnection = selectedConnection;
            }

            // The category service is optional; without it no images are shown. The subscription
            // made here is removed in Dispose.
            if (ServiceManager.IsServiceRegistered<ICategoryService>())
            {
                _categoryService = ServiceManager.GetService<ICategoryService>();
                _categoryService.CategoryChanged += CategoryChanged;
            }
        }

        public IDataConnection SelectedConnection
        {
            get { return _selectedConnection; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (_categoryService != null)
                {
                    // Unsubscribes so the long-lived service no longer references and calls into a
                    // disposed form.
                    _categoryService.CategoryChanged -= CategoryChanged;
                    _categoryService = null;
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Escape cancels the dialog only when no in-place rename is active, so escaping out of
            // a rename does not also close the form.
            if (e.KeyCode == Keys.Escape && !lbxConnections.IsEditing)
                DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.lbConnections = new LabelControl();
            this.lbxConnections = new EditableImageListBox();
            this.colConnection = new ColumnHeader();
            this.lbProperties = new GroupControl();
            this.lbConnStr = new LabelControl();
            this.txtConnStr = new MemoEdit();
            this.btnNew = new SimpleButton();
            this.btnEdit = new SimpleButton();
            this.btnDelete = new SimpleButton();
            this.btnClose = new SimpleButton();
            this.toolTipController = new ToolTipController(this.components);
            this.imageList = new ImageList();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new Size(16, 16);
            // 
            // toolTipController
            // 
            this.toolTipController.Active = true;
            this.toolTipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController_GetActiveObjectInfo);
            // 
            // lbConnections
            // 
            this.lbConnections.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lbConnections.Location = new Point(5, 8);
            this.lbConnections.Name = "lbConnections";
            this.lbConnections.Size = new Size(267, 13);
            this.lbConnections.TabIndex = 0;
            this.lbConnections.Text = "C&onnections:";
            // 
            // lbxConnections
            // 
            this.lbxConnections.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbxConnections.Location = new Point(8, 24);
            this.lbxConnections.MinimumSize = new Size(100, 100);
            this.lbxConnections.SelectionMode = SelectionMode.MultiExtended;
            this.lbxConnections.Name = "lbxConnections";
            this.lbxConnections.Size = new Size(267, 170);
            this.lbxConnections.TabIndex = 1;
            this.lbxConnections.ShowToolTips = true;
            this.lbxConnections.ToolTipController = this.toolTipController;
            this.lbxConnections.SelectedIndexChanged += new EventHandler(this.lbxConnections_SelectedIndexChanged);
            this.lbxConnections.KeyDown += new KeyEventHandler(this.ConnectionManagerForm_KeyDown);
            this.lbxConnections.MouseDoubleClick += new MouseEventHandler(this.lbxConnections_MouseDoubleClick);
            this.lbxConnections.BeginEditItem += new CancelEventHandler(this.lbxConnections_BeginEditItem);
            this.lbxConnections.EndEditItem += new EventHandler<EndEditItemEventArgs>(this.lbxConnections_EndEditItem);
            // 
            // lbProperties
            // 
            this.lbProperties.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbProperties.Location = new Point(8, 200);
            this.lbProperties.Name = "lbProperties";
            this.lbProperties.Size = new Size(267, 80);
            this.lbProperties.TabIndex = 2;
            this.lbProperties.ShowCaption = false;
            this.lbProperties.Controls.Add(this.txtConnStr);
            this.lbProperties.Controls.Add(this.lbConnStr);
            // 
            // lbConnStr
            // 
            this.lbConnStr.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbConnStr.Location = new Point(8, 10);
            this.lbConnStr.Name = "lbConnStr";
            this.lbConnStr.Size = new Size(250, 13);
            this.lbConnStr.TabIndex = 0;
            this.lbConnStr.Text = "Connection string";
            this.lbConnStr.AutoSizeMode = LabelAutoSizeMode.Vertical;
            // 
            // txtConnStr
            // 
            this.txtConnStr.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtConnStr.Properties.BorderStyle = BorderStyles.NoBorder;
            this.txtConnStr.Location = new Point(8, 29);
            this.txtConnStr.Name = "textBox1";
            this.txtConnStr.Properties.ReadOnly = true;
            this.txtConnStr.Properties.ScrollBars = ScrollBars.None;
            this.txtConnStr.Size = new Size(250, 47);
            this.txtConnStr.TabIndex = 1;
            // 
            // btnNew
            // 
            this.btnNew.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnNew.Location = new Point(286, 24);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new Size(91, 25);
            this.btnNew.TabIndex = 3;
            this.btnNew.Click += new EventHandler(this.btnNew_Click);
            this.btnNew.Text = "&New";
            // 
            // btnEdit
            // 
            this.btnEdit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnEdit.Enabled = false;
            this.btnEdit.Location = new Point(286, 55);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new Size(91, 25);
            this.btnEdit.TabIndex = 2;
            this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
            this.btnEdit.Text = "&Edit";
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new Point(286, 86);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(91, 25);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnDelete.Text = "&Delete";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Location = new Point(286, 254);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(91, 25);
            this.btnClose.TabIndex = 5;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.btnClose.Text = "&OK";
            // 
            // ConnectionManagerForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.lbConnections);
            this.Controls.Add(this.lbProperties);
            this.Controls.Add(this.lbxConnections);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnNew);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(365, 250);
            this.ClientSize = new Size(386, 286);
            this.AcceptButton = this.btnClose;
            this.Name = "ConnectionManagerForm";
            this.Text = "Connection Manager";
            this.ShowIcon = false;
            this.KeyPreview = true;
            this.Load += new EventHandler(this.ConnectionManagerForm_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the designer's default captions with resource strings; it runs after
        /// InitializeComponent so these texts are the ones shown.
        /// </summary>
        private void SetStrings()
        {
            lbConnections.Text = CommonServicesRes.ConnectionManagerForm_lbConnections_Text;
            lbConnStr.Text = CommonServicesRes.ConnectionManagerForm_lbConnStr_Text;
            btnNew.Text = CommonServicesRes.ConnectionManagerForm_btnNew_Text;
            btnEdit.Text = CommonServicesRes.ConnectionManagerForm_btnEdit_Text;
            btnDelete.Text = CommonServicesRes.ConnectionManagerForm_btnDelete_Text;
            btnClose.Text = CommonServicesRes.ConnectionManagerForm_btnOk_Text;
            Text = CommonServicesRes.ConnectionManagerForm_this_Text;
        }

        private void ConnectionManagerForm_Load(object sender, EventArgs e)
        {
            LoadConnections();

            // When nothing was preselected, or the preselected connection is not in the filtered
            // list, the first item becomes both the result and the visible selection.
            if (_selectedConnection == null && lbxConnections.Items.Count > 0)
            {
                this._selectedConnection = (IDataConnection)this.lbxConnections.GetItemValue(0);
                this.lbxConnections.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch. One image is added per connection whose category is
        /// found, so each item's image index is its position in imageList. Example: A
        /// (categorised), B (no category), C (categorised) give A index 0, B -1 and C 1.
        /// </summary>
        private void LoadConnections()
        {
            IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();

            this.imageList.Images.Clear();
            lbxConnections.Items.Clear();
            // The image list is attached only once at least one image has been added, so a list
            // without categories has no image list.
            lbxConnections.ImageList = null;

            for (int i = 0; i < service.Count; i++)
            {
                IDataConnection connection = service[i];
                if (_providerId == Guid.Empty || connection.Provider == _providerId)
                {
                    int imageIndex = -1;
                    if (connection.CategoryId != Guid.Empty && _categoryService != null)
                    {
                        ICategoryImageProvider imageProvider = _categoryService.GetCategoryImageProvider(connection.Provider);
                        ICategory category = _categoryService.GetCategoryProvider(connection.Provider).GetCategory(connection.CategoryId);
                        if (category != null)
                        {
                            imageList.Images.Add(imageProvider.GetImage(category));
                            imageIndex = imageList.Images.Count - 1;
                        }
                    }
                    if (imageList.Images.Count > 0)
                    {
                        lbxConnections.ImageList = imageList;
                    }
                    lbxConnections.Items.Add(connection, imageIndex);
                    // Restores the selection by reference identity, which is how new and edited
                    // connections are reselected after a reload.
                    if (this._selectedConnection != null && connection == this._selectedConnection)
                    {
                        this.lbxConnections.SelectedItem = connection;
                    }
                }
            }
            this.colConnection.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Edit needs exactly one selected item, Delete needs at least one, and all three buttons
        /// are disabled while an item is being renamed.
        /// </summary>
        private void UpdateStates()
        {
            this.btnEdit.Enabled = !this.lbxConnections.IsEditing && this.lbxConnections.SelectedItems.Count == 1;
            this.btnDelete.Enabled = !this.lbxConnections.IsEditing && this.lbxConnections.SelectedItems.Count > 0;
            this.btnNew.Enabled = !this.lbxConnections.IsEditing;
        }

        private void RenewConnectionInfo()
        {
            if (btnEdit.Enabled)
                UpdateStates();
        }

        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // IndexFromPoint gives -1 when the mouse is not over an item, and then no tooltip is
            // set.
            int index = lbxConnections.IndexFromPoint(e.ControlMousePosition);
            if (index > -1)
            {
                ImageListBoxItem item = (ImageListBoxItem)lbxConnections.GetItem(index);
                IDataConnection connection = (IDataConnection)item.Value;
                // The tooltip shows the display connection string, the connection name as title
                // and the item's category image when it has one.
                e.Info = new ToolTipControlInfo(item, connection.DisplayConnectionString);
                e.Info.Title = connection.Name;
                if (item.ImageIndex > -1)
                {
                    e.Info.ToolTipImage = ((ImageList)item.Images).Images[item.ImageIndex];
                }
            }
        }

        private void lbxConnections_BeginEditItem(object sender, CancelEventArgs e)
        {
            // In-place rename is allowed only when Edit is enabled, that is, exactly one item
            // selected and no rename already running.
            if (!btnEdit.Enabled)
            {
                e.Cancel = true;
                return;
            }
            UpdateStates();
        }

        private void lbxConnections_EndEditItem(object sender, EndEditItemEventArgs e)
        {
            UpdateStates();
            // A cancelled rename or empty text leaves the name unchanged. Otherwise the selected
            // connection is renamed directly, without reloading the list.
            if (e.Canceled || String.IsNullOrEmpty(e.NewText))
                return;
            IDataConnection connection = lbxConnections.SelectedValue as IDataConnection;
            if (connection != null)
            {
                connection.Name = e.NewText;
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            IDataConnectionService connectionService = ServiceManager.GetService<IDataConnectionService>();

            IList<IDataConnection> connections = GetSelectedConnections();
            if (connections != null)
            {
                // One item is confirmed by the connection's own ConfirmRemove. Several items are
                // confirmed by a single question, after which each is deleted without further
                // prompts.
                bool deleteSingle = connections.Count == 1;
                if (deleteSingle || ServiceManager.Messages.AskQuestion(this, CommonServicesSR.AskConnectionsDelete))
                {
                    // Cleared so the reload below cannot reselect a deleted connection.
                    this._selectedConnection = null;
                    // The first selected index is remembered so a neighbour can be selected
                    // afterwards. Example: five items with index 4 deleted leave four items, and
                    // the index is clamped to 3.
                    int index = lbxConnections.SelectedIndices[0];
                    // DeleteNode is only reachable on the concrete DataConnectionService, hence
                    // the cast.
                    DataConnectionService dataConnectionService = (DataConnectionService)connectionService;
                    for (int i = 0; i < connections.Count; i++)
                    {
                        if (!deleteSingle || ((DataConnection)connections[i]).ConfirmRemove(this))
                            dataConnectionService.DeleteNode(connections[i]);
                    }

                    LoadConnections();

                    UpdateStates();

                    if (lbxConnections.Items.Count > 0)
                    {
                        if (index >= lbxConnections.Items.Count)
                            index = lbxConnections.Items.Count - 1;

                        lbxConnections.SelectedIndex = index;
                    }
                }
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            // Edit works on exactly one selected connection; with none or several it does nothing.
            IList<IDataConnection> connections = GetSelectedConnections();
            int index = lbxConnections.SelectedIndex;
            IDataConnection connection = connections != null && connections.Count == 1 ? connections[0] : null;
            if (connection != null)
            {
                IDataConnectionSupport connectionSupport = connection.ConnectionSupport;
                // A connection that is busy is not edited; the user is told to wait instead.
                if (connectionSupport.IsBusy)
                {
                    ServiceManager.Messages.ShowMessage(this, String.Format(System.Globalization.CultureInfo.CurrentCulture, DbStringsRes.WaitConnectionOpen, connection.Name));
                    return;
                }

                // The login string, name and category are captured before the modal edit so they
                // can be compared afterwards and an unneeded reload skipped.
                string connectionString = connectionSupport.ConnectionString;
                string name = connection.Name;
                Guid categoryId = connection.CategoryId;

                ServiceManager.GetService<IDataConnectionService>().ModifyConnection(connection, this);

                if (!connectionSupport.LoginEquivalentTo(connectionString) ||
                    String.Compare(connection.Name, name, StringComparison.Ordinal) != 0 ||
                    connection.CategoryId != categoryId ||
                    _servicesChanged)
                {
                    // The finally block resets the flag and restores the previous index even if
                    // the reload throws.
                    try
                    {
                        LoadConnections();
                    }
                    finally
                    {
                        _servicesChanged = false;
                        lbxConnections.SelectedIndex = index;
                    }
                }
            }
        }

        private void CategoryChanged(object sender, EventArgs<ICategory> e)
        {
            // Only records the change; the reload happens at the end of the next edit.
            _servicesChanged = true;
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing is selected; every caller checks for null
        /// first.
        /// </summary>
        private IList<IDataConnection> GetSelectedConnections()
        {
            BaseListBoxControl.SelectedItemCollection items = lbxConnections.SelectedItems;
            if (items.Count > 0)
            {
                List<IDataConnection> connections = new List<IDataConnection>(items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    connections.Add((IDataConnection)((ListBoxItem)items[i]).Value);
                }
                return connections;
            }
            return null;
        }

        private void lbxConnections_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (editConnections)
            {
                // Handlers are called directly with null event args, which they do not read.
                btnEdit_Click(btnClose, null);
            }
            else
            {
                btnClose_Click(btnClose, null);
            }
        }

        private void lbxConnections_SelectedIndexChanged(object sender, EventArgs e)
        {
            IList<IDataConnection> connections = GetSelectedConnections();
            if (connections != null && connections.Count == 1)
            {
                // Puts a space after every semicolon and trims the ends for readability. Example:
                // "a=1;b=2;" becomes "a=1; b=2; " and then "a=1; b=2;".
                this.txtConnStr.Text = connections[0].DisplayConnectionString.Replace(";", "; ").Trim(' ');
                this._selectedConnection = connections[0];
            }
            else
            {
                this.txtConnStr.Text = string.Empty;
                this._selectedConnection = null;
            }
            UpdateStates();
        }

        private void ConnectionManagerForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts are ignored during an in-place rename so its keys, such as Delete, reach
            // the editor instead.
            if (lbxConnections.IsEditing)
                return;
            
            // Keys.Add is the numeric keypad plus key.
            if (e.KeyCode == Keys.Add)
                btnNew_Click(btnNew, null);
            else if (e.KeyCode == Keys.Delete)
                btnDelete_Click(btnDelete, null);
            else if (e.KeyCode == Keys.Return)
                btnEdit_Click(btnEdit, null);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // OK is refused while an item is being renamed.
            if (!lbxConnections.IsEditing)
                DialogResult = DialogResult.OK;
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            // The prompt is limited to the current provider filter. A returned connection is made
            // the selection, and the reload reselects it by reference.
            IDataConnection connection = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(_providerId, true);

            if (connection != null)
            {
                this._selectedConnection = connection;
                LoadConnections();
            }

            // Runs even when the prompt was cancelled, so button states always match the current
            // selection.
            UpdateStates();
        }
    }
}
