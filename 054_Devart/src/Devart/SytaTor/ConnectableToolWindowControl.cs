/*
 * Keeps a toolbar combo box of data connections in step with the connection service and tracks
 * which connection support this tool window is bound to. The constructor subscribes to
 * connection-service and shell events. Most service changes call UpdateConnectionListLater. That
 * method marks the list stale when the window is hidden, or restarts a 200 ms timer whose tick
 * rebuilds the list. Activation, opening the drop-down and SetConnectionSupport act on the stale
 * flag. Picking the first item prompts for a new connection, other items are passed to the
 * "ConnectionList" command, and Dispose detaches every handler before releasing the editor, font
 * and bar manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;
using System.ComponentModel;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor
{
    public class ConnectableToolWindowControl : ToolWindowControlWithToolbar, IConnectable
    {
        /// <summary>
        /// Provider id passed to the constructor; when it is Guid.Empty, the Provider property
        /// falls back to the provider of the current connection support.
        /// </summary>
        private Guid provider;
        private System.ComponentModel.Container components;
        private BarEditItem cbConnectionList;
        private ConnectionImageComboBox cbConnectionListEdit;
        /// <summary>
        /// Debounce timer with a 200 ms interval set in InitializeComponent; it is restarted on
        /// each change notification, so a burst of events leads to one rebuild.
        /// </summary>
        private Timer timerUpdateConnectionList;
        /// <summary>
        /// Lets UpdateControls queue only one deferred refresh at a time; the queued delegate sets
        /// it back to true.
        /// </summary>
        protected bool canUpdateCommands = true;
        /// <summary>
        /// True only while OpenConnection is inside ConnectionSupport.Open; protected so derived
        /// classes can check it.
        /// </summary>
        protected bool connectionOpening = false;
        private bool connectOnActivate;
        private IDataConnectionSupport dataConnectionSupport;
        private Font comboBoxFont;
        private Font boldFont;
        private ImageList imageList;
        /// <summary>
        /// Set when the combo contents may be out of date; UpdateConnectionList clears it as its
        /// first real step.
        /// </summary>
        private bool listUpdateIsNeeded;
        /// <summary>
        /// True while the new-connection prompt runs, so selection-changed events raised during
        /// that work are ignored.
        /// </summary>
        private bool updatingList;
        /// <summary>
        /// Set on close and when ConnectionSupport is assigned while hidden; the next activation
        /// then reloads from the current connection.
        /// </summary>
        private bool wasClosed;
        private bool isFirstActivation = true;
        /// <summary>
        /// True only for the duration of OnToolWindowActivated, so the ConnectionSupport setter is
        /// not dropped for a window that is not yet on screen.
        /// </summary>
        private bool settingsLoaded;
        /// <summary>
        /// Reentrancy guard: while a rebuild is running, any nested call to UpdateConnectionList
        /// returns at once.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Set once the shell starts unloading modules; from then on, activation does nothing
        /// beyond the base call.
        /// </summary>
        private bool modulesUnloaded;

        public ConnectableToolWindowControl(Guid provider)
        {
            InitializeComponent();
            this.provider = provider;

            this.cbConnectionList.Caption = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Caption;
            this.cbConnectionList.Hint = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Hint;
            // Subscriptions wait until the connection service exists. ConnectionRemoved uses the
            // same handler as ConnectionAdded, so both only schedule a list refresh.
            MiscUtils.DoWhenServiceCreated<IDataConnectionService>(
                service =>
                    {
                        service.ConnectionAdded += service_ConnectionAdded;
                        service.ConnectionRemoved += service_ConnectionAdded;
                        service.NodeMoved += service_NodeMoved;
                        service.NodeChanged += service_NodeChanged;
                        service.ConnectionModifying += service_ConnectionModifying;
                        service.ConnectionRemoving += service_ConnectionRemoving;
                    }
                );

            ServiceManager.Shell.ModulesUnloading += Shell_ModulesUnloading;

            listUpdateIsNeeded = true;
            isFirstActivation = true;
            // Keeps the normal font, which FontList returns for every item other than the current
            // connection.
            comboBoxFont = cbConnectionListEdit.Appearance.Font;

            WinUtils.FixFPU();

            // The drop-down uses a bold copy of the font, which FontList picks for the item that
            // matches the current connection; this control owns boldFont and disposes it.
            cbConnectionListEdit.AppearanceDropDown.Font = boldFont = new System.Drawing.Font(cbConnectionListEdit.Appearance.Font.FontFamily, cbConnectionListEdit.Appearance.Font.Size, System.Drawing.FontStyle.Bold);
            cbConnectionListEdit.DrawItem += cbConnectionList_DrawItem;
        }

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check keeps a second call from unsubscribing and disposing the
            // members again.
            if (disposing && !IsDisposed)
            {
                IDataConnectionService ds = ServiceManager.TryGetService<IDataConnectionService>();
                if (ds != null)
                {
                    ds.ConnectionAdded -= service_ConnectionAdded;
                    ds.ConnectionRemoved -= service_ConnectionAdded;
                    ds.NodeMoved -= service_NodeMoved;
                    ds.NodeChanged -= service_NodeChanged;
                    ds.ConnectionModifying -= service_ConnectionModifying;
                    ds.ConnectionRemoving -= service_ConnectionRemoving;
                }
                ServiceManager.Shell.ModulesUnloading -= Shell_ModulesUnloading;

                if (timerUpdateConnectionList != null)
                {
                    // Tick is detached before the field is nulled, because
                    // timerUpdateConnectionList_Tick dereferences the field.
                    timerUpdateConnectionList.Tick -= timerUpdateConnectionList_Tick;
                    timerUpdateConnectionList.Stop();
                    timerUpdateConnectionList = null;
                }

                if (cbConnectionListEdit != null)
                {
                    cbConnectionListEdit.Dispose();
                    cbConnectionListEdit = null;
                }
                if (boldFont != null)
                    boldFont.Dispose();

                if (barManager != null)
                {
                    barManager.Dispose();
                    barManager = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Derived classes may return their own combo. When this is null, the toolbar's
        /// cbConnectionList editor is filled, selected and read instead.
        /// </summary>
        protected virtual ComboBoxEdit ConnectionListComboBox
        {
            get { return null; }
        }

        /// <summary>
        /// When true, the list holds every connection in the service; otherwise it is filtered
        /// through GetConnectionList with this control.
        /// </summary>
        protected virtual bool MultypleProvidersSupported
        {
            get
            {
                return false;
            }
        }

        protected bool IsFirstActivation
        {
            get { return isFirstActivation; }
        }

        protected bool WasClosed
        {
            get { return wasClosed; }
        }

        /// <summary>
        /// Steps run in order. First, reload after a close or when ConnectOnActivate is set. Next,
        /// if the list is stale and connections exist, pick a connection when none is bound and
        /// rebuild. Last, on the first activation with an open connection, reload without changing
        /// it. settingsLoaded stays true for the whole body, so ConnectionSupport assignments made
        /// during it take effect.
        /// </summary>
        public override void OnToolWindowActivated()
        {
            base.OnToolWindowActivated();
            if (modulesUnloaded)
                return;
            settingsLoaded = true;

            try
            {
                if (wasClosed || ConnectOnActivate)
                {
                    wasClosed = false;
                    // Cleared before Reload so the first-activation reload further down does not
                    // run a second time.
                    isFirstActivation = false;
                    Reload(true);                    
                }

                if (listUpdateIsNeeded && ServiceManager.GetService<IDataConnectionService>().Count > 0)
                {
                    if (ConnectionSupport == null)
                    {
                        IDataConnection conn = SytaTorUtils.GetCurrentConnection(true);
                        // Example: the window has a fixed provider and the current connection
                        // belongs to another provider; it is replaced by that provider's default
                        // connection, which may be null.
                        if (Provider != Guid.Empty && conn != null && conn.Provider != Provider)
                            conn = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(Provider);
                        if (conn != null)
                            SetConnectionSupport(conn == null ? null : conn.ConnectionSupport, true);
                    }
                    // Checked again because SetConnectionSupport may already have rebuilt the list
                    // through SelectConnectionInList, which clears the flag.
                    if (listUpdateIsNeeded)
                        UpdateConnectionList();
                }

                if (isFirstActivation && ConnectionSupport != null && ConnectionSupport.IsOpen)
                    Reload(false);

                isFirstActivation = false;
            }
            finally
            {
                settingsLoaded = false;
            }
        }

        /// <summary>
        /// Marks the window closed so its next activation reloads from the current connection.
        /// </summary>
        public override void OnToolWindowClosed()
        {
            base.OnToolWindowClosed();
            wasClosed = true;
        }

        protected override void InitializeToolbar()
        {
            base.InitializeToolbar();
            barManager.Images = ServiceManager.Images.ImageList;
            // Binds the combo bar item to the same "ConnectionList" command that
            // OnConnectionListSelectedIndexChanged updates and invokes.
            BindButton(cbConnectionList, "ConnectionList", "SytaTor", false, false);
        }

        /// <summary>
        /// Marks the list stale if the support object changed; the flag is never cleared here. It
        /// then queues a control refresh and selects the connection's name, which rebuilds the list
        /// first when it is stale.
        /// </summary>
        protected virtual void SetConnectionSupport(IDataConnectionSupport newConnectionSupport, bool silent)
        {
            listUpdateIsNeeded = listUpdateIsNeeded || (dataConnectionSupport != newConnectionSupport);
            dataConnectionSupport = newConnectionSupport;
            UpdateControls();
            SelectConnectionInList();
        }

        /// <summary>
        /// With changeConnectionSupport, binds to the current connection's support. If there is no
        /// current connection, it keeps the existing support unless that support's DataConnection
        /// is null, in which case it clears it. It then calls InternalReload, which derived classes
        /// extend.
        /// </summary>
        protected void Reload(bool changeConnectionSupport)
        {
            if (changeConnectionSupport)
            {
                IDataConnection conn = SytaTorUtils.GetCurrentConnection(true);
                IDataConnectionSupport cs = ConnectionSupport;
                if (conn != null)
                    cs = conn.ConnectionSupport;
                else
                    if (cs != null && cs.DataConnection == null)
                        cs = null;

                SetConnectionSupport(cs, false);
            }

            InternalReload();
        }

        protected virtual void InternalReload()
        {
            if (listUpdateIsNeeded)
                UpdateConnectionList();
        }

        /// <summary>
        /// Returns at once if the connection is already open. On failure, ConnectOnActivate is
        /// cleared so the next activation does not retry, and the exception is rethrown;
        /// connectionOpening is reset either way.
        /// </summary>
        protected virtual void OpenConnection()
        {
            if (ConnectionSupport == null)
                throw new InvalidOperationException("ConnectionSupport == null");

            if (ConnectionSupport.IsOpen)
                return;

            connectionOpening = true;
            try
            {
                ConnectionSupport.Open();
            }
            catch
            {
                ConnectOnActivate = false;
                throw;
            }
            finally
            {
                connectionOpening = false;
            }
        }

        protected override void UpdateControls()
        {
            // Coalesces refreshes. The first call queues the base refresh through
            // SyncInvoke.BeginInvoke, and later calls are dropped until that delegate runs and
            // resets the flag. The delegate checks IsDisposed because the control may be disposed
            // before it runs.
            if (canUpdateCommands)
            {
                canUpdateCommands = false;
                ServiceManager.SyncInvoke.BeginInvoke(
                    new MethodInvoker(
                        delegate
                        {
                            try
                            {
                                if (IsDisposed)
                                    return;
                                base.UpdateControls();
                                cbConnectionList.Enabled = true;
                            }
                            finally
                            {
                                canUpdateCommands = true;
                            }
                        }
                    ), null);
            }
        }

        protected void OnConnectionListSelectedIndexChanged()
        {
            // Entering this block requires AllowChangeConnection, so index 0 here is always the
            // new-connection item.
            if (AllowChangeConnection && !updatingList)
            {
                // Reads the derived combo if there is one, otherwise the bar manager's active
                // editor, which is the toolbar combo being edited.
                int id = (ConnectionListComboBox ?? (ComboBoxEdit)cbConnectionList.Manager.ActiveEditor).SelectedIndex;

                if (id == 0)
                {
                    try
                    {
                        updatingList = true;

                        IDataConnection newConn = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(Provider, true);
                        // If the prompt returns null, a deferred rebuild restores the list and its
                        // selection.
                        if (newConn != null)
                            ConnectionSupport = newConn.ConnectionSupport;
                        else
                            UpdateConnectionListLater();
                    }
                    finally
                    {
                        updatingList = false;
                    }
                }
                else
                {
                    // Shifts past the new-connection item. Example: with the list [New, A, B],
                    // selecting B (index 2) gives command index 1. An index of -1 stays -1; it is
                    // set on the command but the command is not invoked.
                    if (id > 0)
                        id--;

                    IListCommand cmd = ServiceManager.Commands.FindCommand("ConnectionList", "SytaTor") as IListCommand;
                    try
                    {
                        // The command state is refreshed with this window as context before its
                        // index is set and it is invoked.
                        ServiceManager.Commands.UpdateCommand(cmd, this);
                        cmd.SelectedIndex = id;
                        if (id >= 0)
                            ServiceManager.Commands.InvokeCommand(cmd, this);
                    }
                    finally 
                    {
                        // The list is rebuilt even if the command throws, so the combo shows the
                        // bound connection again.
                        UpdateConnectionList();
                    }
                }
            }
        }

        void timerUpdateConnectionList_Tick(object sender, EventArgs e)
        {
            timerUpdateConnectionList.Stop();
            UpdateConnectionList();
        }

        void cbConnectionList_QueryPopUp(object sender, CancelEventArgs e)
        {
            // Before the list drops down, a pending timer refresh or a stale flag is handled at
            // once, so the popup never shows an outdated list.
            if (timerUpdateConnectionList.Enabled || listUpdateIsNeeded)
            {
                timerUpdateConnectionList.Stop();
                UpdateConnectionList();
            }
        }

        private void UpdateConnectionList()
        {
            // Skips the rebuild during disposal or shell unload, or when a rebuild is already
            // running.
            if (IsDisposed || Disposing || ServiceManager.IsUnloading || loaded)
                return;

            listUpdateIsNeeded = false;
            loaded = true;
            try
            {
                IList<IDataConnection> connections = null;

                IDataConnectionService dcs = ServiceManager.GetService<IDataConnectionService>();
                if (MultypleProvidersSupported)
                {
                    connections = new List<IDataConnection>(dcs.Count);
                    foreach (IDataConnection conn in dcs)
                        connections.Add(conn);
                }
                else
                    connections = ServiceManager.GetService<IDataConnectionService>().GetConnectionList(MultypleProvidersSupported ? null : this);

                RepositoryItemComboBox combo = ConnectionListComboBox == null ? cbConnectionListEdit : ConnectionListComboBox.Properties;

                // SmallImages is detached before the image list is cleared; AddItem reattaches it
                // only when an image is actually added.
                RepositoryItemImageComboBox imgCombo = combo as RepositoryItemImageComboBox;
                if (imgCombo != null)
                    imgCombo.SmallImages = null;
            
                imageList.Images.Clear();
                combo.Items.Clear();

                // The new-connection entry goes first, which is the index shift
                // OnConnectionListSelectedIndexChanged and FontList depend on.
                if (AllowChangeConnection)
                    AddItem(combo, DbStringsRes.ConnectionNewItem);

                foreach (var conn in connections)
                    AddItem(combo, conn);

                SelectConnectionInList();
            }
            finally
            {
                loaded = false;
            }
        }

        private void AddItem(RepositoryItemComboBox combo, IDataConnection conn)
        {
            // Plain combos get only the name; image combos also get the category image when the
            // category service is available.
            RepositoryItemImageComboBox imgCombo = combo as RepositoryItemImageComboBox;
            if (imgCombo == null)
            {
                combo.Items.Add(conn.Name);
                return;
            }

            ICategoryService cs = ServiceManager.TryGetService<ICategoryService>();
            if (cs != null)
            {
                System.Drawing.Image i = cs.GetCategoryImageProvider(conn.Provider).GetImage(conn.CategoryId);
                if (i != null)
                {
                    imgCombo.SmallImages = imageList;
                    imageList.Images.Add(conn.CategoryId.ToString(), i);
                }
                // The image index is looked up by the category id key; IndexOfKey returns -1 when
                // no image was added, which gives an item without an image.
                imgCombo.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(conn.Name, imageList.Images.IndexOfKey(conn.CategoryId.ToString())));
            }
            else 
                imgCombo.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(conn.Name));
        }

        private void AddItem(RepositoryItemComboBox combo, string conn)
        {
            RepositoryItemImageComboBox imgCombo = combo as RepositoryItemImageComboBox;
            if (imgCombo == null)
            {
                combo.Items.Add(conn);
                return;
            }
            imgCombo.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(conn));
        }

        private void SelectConnectionInList()
        {
            // A rebuild comes first: UpdateConnectionList calls back here after clearing the flag,
            // so this branch does not loop.
            if (listUpdateIsNeeded)
            {
                UpdateConnectionList();
                return;
            }

            // Selects by name, using an empty string when no connection is bound, so no item
            // matches.
            string name = string.Empty;
            if (ConnectionSupport != null && ConnectionSupport.DataConnection != null)
                name = ConnectionSupport.DataConnection.Name;

            if (ConnectionListComboBox == null)
                cbConnectionList.EditValue = name;
            else
                ConnectionListComboBox.EditValue = name;
        }

        private void UpdateConnectionListLater()
        {
            // A hidden window, or one with no timer, only sets the flag, which is acted on at the
            // next activation or popup. A visible window restarts the timer, so each new event
            // pushes the 200 ms wait back.
            if (timerUpdateConnectionList == null || !IsOnScreen)
            {
                listUpdateIsNeeded = true;
                return;
            }
            timerUpdateConnectionList.Stop();
            timerUpdateConnectionList.Start();
        }

        public virtual bool AllowChangeConnection
        {
            get
            {
                return true;
            }
        }

        public bool ConnectOnActivate
        {
            get 
            { 
                return connectOnActivate; 
            }
            set 
            { 
                connectOnActivate = value; 
            }
        }

        public virtual IDataConnectionSupport ConnectionSupport
        {
            get
            {
                return dataConnectionSupport;
            }
            set
            {
                // While hidden and outside activation, the assignment is ignored and the window is
                // marked closed, so the next activation calls Reload(true) and takes the current
                // connection from SytaTorUtils instead.
                if (!IsOnScreen && !settingsLoaded)
                {
                    wasClosed = true;
                    return;
                }

                // OnConnectionChanging runs before the new support is stored; Reload(false) then
                // reloads without re-reading the current connection.
                if (dataConnectionSupport != value)
                {
                    OnConnectionChanging(false);
                    SetConnectionSupport(value, false);
                    Reload(false);
                }
            }
        }

        public virtual Guid Provider 
        {
            get
            {
                // Example: a window constructed with Guid.Empty and bound to a connection reports
                // that connection's provider; with no connection it reports Guid.Empty.
                if (provider == Guid.Empty && ConnectionSupport != null)
                    return ConnectionSupport.Provider;
                else
                    return provider;
            }
            protected set { this.provider = value; }
        }

        /// <summary>
        /// The base version only stops the pending refresh timer when the connection is being
        /// deleted. The service handlers turn an OperationAbortedException thrown by an override
        /// into cancelling the change.
        /// </summary>
        public virtual void OnConnectionChanging(bool deleting)
        {
            if (deleting)
                timerUpdateConnectionList.Stop();
        }

        public override bool OnToolWindowClosing()
        {
            // An OperationAbortedException from OnClosing keeps the window open by returning
            // false.
            try
            {
                OnClosing();
            }
            catch (OperationAbortedException)
            {
                return false;
            }
            return base.OnToolWindowClosing();
        }

        public virtual void OnClosing()
        {
            if (timerUpdateConnectionList != null)
                timerUpdateConnectionList.Stop();
        }

        /// <summary>
        /// Adds the combo to the toolbar, gives the timer a 200 ms interval, and hooks the
        /// selection and popup events. The timer and image list are registered in components, so
        /// Dispose releases them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerUpdateConnectionList = new System.Windows.Forms.Timer();
            this.cbConnectionList = new DevExpress.XtraBars.BarEditItem();
            this.cbConnectionListEdit = new ConnectionImageComboBox();
            this.imageList = new System.Windows.Forms.ImageList();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager
            // 
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.cbConnectionList});
            // 
            // toolBar
            // 
            this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.cbConnectionList)});
            // 
            // cbConnectionList
            // 
            this.cbConnectionList.Edit = this.cbConnectionListEdit;
            this.cbConnectionList.Id = 1;
            this.cbConnectionList.Name = "cbConnectionList";
            this.cbConnectionList.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            this.cbConnectionList.Width = 150;
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            // 
            // timerUpdateConnectionList
            // 
            this.timerUpdateConnectionList.Interval = 200;
            this.timerUpdateConnectionList.Tick += new System.EventHandler(this.timerUpdateConnectionList_Tick);
            // 
            // cbConnectionListEdit
            // 
            this.cbConnectionListEdit.AutoComplete = false;
            this.cbConnectionListEdit.AllowFocused = true;
            this.cbConnectionListEdit.DropDownRows = 25;
            this.cbConnectionListEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbConnectionListEdit.SelectedIndexChanged += new System.EventHandler(this.cbConnectionListEdit_SelectedIndexChanged);
            this.cbConnectionListEdit.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbConnectionList_QueryPopUp);
            this.components.Add(this.timerUpdateConnectionList);
            this.components.Add(this.imageList);
            // 
            // ConnectableToolWindowControl
            // 
            this.Name = "ConnectableToolWindowControl";
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.ResumeLayout(false);
        }

        private void cbConnectionListEdit_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnConnectionListSelectedIndexChanged();
        }

        private Font FontList(object str, int id)
        {
            // Returns the bold drop-down font only when there is a current connection, the item is
            // not the new-connection entry at index 0, and the item's text does not differ from
            // that connection's name. Every other case gets the normal font.
            IDataConnection conn = SytaTorUtils.GetCurrentConnection(false);
            string name = conn == null ? null : conn.Name;
            if ((name == null) || ((AllowChangeConnection && id == 0) || ((str != null) && (str.ToString() != name))))
                return comboBoxFont;
            return cbConnectionListEdit.AppearanceDropDown.Font;
        }

        private void service_NodeMoved(object sender, NodeAddedEventArgs e)
        {
            UpdateConnectionListLater();
        }

        private void service_NodeChanged(object sender, NodeEventArgs e)
        {
            UpdateConnectionListLater();
        }

        private void service_ConnectionAdded(object sender, IDataConnection e)
        {
            UpdateConnectionListLater();
        }

        void Shell_ModulesUnloading()
        {
            // Unsubscribes itself, so the flag is set once.
            ServiceManager.Shell.ModulesUnloading -= Shell_ModulesUnloading;
            modulesUnloaded = true;
        }

        private void cbConnectionList_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
        {
            e.Appearance.Font = FontList(e.Item, e.Index);
        }


        void service_ConnectionRemoving(object sender, ConnectionCancelEventArgs e)
        {
            // Reacts only when the connection being removed is this window's and no earlier
            // handler has cancelled; an OperationAbortedException from OnConnectionChanging
            // cancels the removal.
            if (!e.Cancel && ConnectionSupport != null && ConnectionSupport.DataConnection == e.Connection)
                try
                {
                    OnConnectionChanging(true);
                }
                catch (OperationAbortedException)
                {
                    e.Cancel = true;
                }
        }

        void service_ConnectionModifying(object sender, ConnectionCancelEventArgs e)
        {
            // Same as for removal, but passes deleting as false, so the base OnConnectionChanging
            // leaves the timer running.
            if (!e.Cancel && ConnectionSupport != null && ConnectionSupport.DataConnection == e.Connection)
                try
                {
                    OnConnectionChanging(false);
                }
                catch (OperationAbortedException)
                {
                    e.Cancel = true;
                }
        }


        /// <summary>
        /// An image combo repository item whose CreateViewInfo returns an
        /// ImageComboBoxEditViewInfoEx; the result of the base call is discarded.
        /// </summary>
        private class ConnectionImageComboBox : RepositoryItemImageComboBox
        {
            public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
            {
                base.CreateViewInfo();
                return new ImageComboBoxEditViewInfoEx(this);
            }
        }
    }
}
