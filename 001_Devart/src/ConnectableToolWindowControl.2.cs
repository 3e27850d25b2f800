using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
/// <summary>
/// Base class for <see cref="System.Windows.Forms.Control"/> implementation of tool windows which are <see cref="Devart.SytaTor.IConnectable"/> services.
/// </summary>
public partial class ConnectableToolWindowControl : ToolWindowControlBase,
	IConnectable
{
	private IContainer components;
	private BarManager barManager;
	private ConnectionBarController barController;
	private BarDockControl dockControl;
	private Bar toolBar;
	private BarEditItem connectionListItem;
	private RepositoryItemComboBox connectionListEdit;
	private System.Windows.Forms.Timer refreshTimer;
	private bool opening;
	private bool connectOnActivate;
	private IDataConnectionSupport connectionSupport;
	private bool refreshNeeded;
	private bool refreshing;
	private bool deferConnect;
	private bool connectPending;
	private bool refreshQueued;
	private bool promptingConnection;
	private Font editFont;
	private bool commandsInitialized;
	private bool busy;
	private bool unloaded;

	/// Constructor.
    public ConnectableToolWindowControl()
	{
		components = null;

		InitializeComponent();

		// Must be true before the first ScheduleRefresh, or the footer update is never queued.
		refreshQueued = true;

		connectionListItem.Caption = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Caption;
		connectionListItem.Hint = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Hint;

		MonikerHelper.DoWhenServiceCreated<IDataConnectionService>(SubscribeConnectionService);
		ServiceManager.Shell.ModulesUnloading += ShellModulesUnloading;
		ServiceManager.VisualStyle.StyleChanged += OnStyleChanged;

		refreshNeeded = true;
		connectPending = true;
		// Captures the regular font before the dropdown gets a bold copy; CbItemDrawItem uses it
		// to draw entries other than the current connection.
		editFont = connectionListEdit.Appearance.Font;

		VisualStyleHelper.LoadSettings();
		connectionListEdit.AppearanceDropDown.Font = new Font(
				connectionListEdit.Appearance.Font.FontFamily,
				connectionListEdit.Appearance.Font.Size,
				FontStyle.Bold);
		connectionListEdit.DrawItem += CbItemDrawItem;
	}

	/// Releases unmanaged and managed resources.
	/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(
		bool disposing)
	{
		if (disposing && !IsDisposed)
		{
			// disconnect from events
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualStyleService != null)
				visualStyleService.StyleChanged -= OnStyleChanged;

			ServiceManager.Shell.ModulesUnloading -= ShellModulesUnloading;

			// disconnect from events
			IDataConnectionService cms = ServiceManager.TryGetService<IDataConnectionService>();
			if (cms != null)
			{
				cms.ConnectionAdded -= CmsConnectionAdded;
				cms.ConnectionRemoved -= CmsConnectionRemoved;
				cms.NodeMoved -= CmsNodeMoved;
				cms.NodeChanged -= CmsNodeChanged;
			}

			if (refreshTimer != null)
			{
				refreshTimer.Tick -= refreshTimer_Tick;
				refreshTimer.Stop();
				refreshTimer = null;
			}

			if (connectionListEdit != null)
			{
				connectionListEdit.Dispose();
				connectionListEdit = null;
			}

			if (barManager != null)
			{
				barManager.Dispose();
				barManager = null;
			}

			if (components != null)
				components.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Subscribes the item to the command with the specified name and category.
	/// </summary>
	/// <param name="item"> Bar item</param>
	/// <param name="name"> Command name</param>
	/// <param name="category"> Command category</param>
	/// <param name="setCaption"> Set caption of item</param>
	/// <param name="setHint"> Set hint of item</param>
	/// <seealso cref="Devart.Shell.ICommand.ToolTip"/>
    protected void ConfigureBarItem(
		BarItem item,
		string name,
		string category,
		bool setCaption,
		bool setHint)
	{
		ICommand command = ServiceManager.Commands.FindCommand(name, category);
		item.Tag = command;
		if (setCaption)
			item.Caption = command.Text.Replace("&", "");
		if (setHint)
			item.Hint = command.ToolTip;
		item.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
		// The connection list is driven by SelectedIndexChanged, so it gets no click handler and
		// is never disabled from the command state.
		if (command.Name != "ConnectionList")
		{
			item.Enabled = command.Enabled;
			item.ItemClick += delegate(object sender, ItemClickEventArgs e)
				{
					ServiceManager.Commands.InvokeCommand(command, null, new ICommandTarget[] { this });
				};
		}
		BarCheckItem checkItem = item as BarCheckItem;
		if (checkItem != null)
			checkItem.Checked = command.Checked;
	}

	/// <summary>
	/// Gets the combo box used to select a connection, or null to use the toolbar item.
	/// </summary>
    protected virtual ComboBoxEdit ConnectionComboBox
    {
        get
        {
            return null;
        }
    }

	/// <summary>
	/// Executed when the view becomes active.
	/// </summary>
    public override void OnActivated()
	{
		base.OnActivated();

		if (unloaded)
			return;

        busy = true;
		try
		{
			// A connection change deferred while inactive, or a self-activation, resyncs from the
			// factory's current connection, which also refreshes the list.
			if (deferConnect || IsSelfActivate())
			{
				deferConnect = false;
				connectPending = false;
				ApplyConnection(true);
			}

			if (refreshNeeded)
			{
				if (ConnectionSupport == null)
				{
					IDataConnection connection = ConnectionFactory.GetCurrentConnection(true);
					if (connection != null)
						SetConnectionSupport(connection.ConnectionSupport, true);
				}
	
				// Checked again because SetConnectionSupport may already have refilled the list
				// and cleared the flag.
				if (refreshNeeded)
					FillConnectionList();
			}

			// connectPending is true only before the first activation, so an already open
			// connection is applied once and is not reapplied on later activations.
			if (connectPending && ConnectionSupport != null && ConnectionSupport.IsOpen)
				ApplyConnection(false);

			connectPending = false;
        }
        finally
        {
            busy = false;
        }
    }

	/// <summary>
	/// Executed when the view becomes inactive.
	/// </summary>
    public override void OnDeactivated()
	{
		base.OnDeactivated();
		deferConnect = true;
	}

	/// <summary>
	/// Creates the controls used by this component.
	/// </summary>
	protected override void OnCreateControl()
	{
		base.OnCreateControl();

		// Runs once, and only after the command and image services exist; if they are missing now,
		// a later control creation retries.
		if (!commandsInitialized
			&& ServiceManager.IsServiceRegistered<ICommandService>()
			&& ServiceManager.IsServiceRegistered<IImageRepository>())
		{
			InitializeCommands();
			ScheduleRefresh();
			OnRefreshed();
			commandsInitialized = true;
		}
	}

	/// <summary>
	/// Initializes the bar manager images and subscribes the bar items to commands.
	/// </summary>
	protected virtual void InitializeCommands()
	{
		barManager.Images = ServiceManager.Images.ImageList;

        ConfigureBarItem(connectionListItem, "ConnectionList", "SytaTor", false, false);
	}

	/// <summary>
	/// Sets the connection support object, detects whether it has changed,
	/// and updates the connection list.
	/// </summary>
	/// <param name="connectionSupport">IDataConnectionSupport object</param>
	/// <param name="updateConnectionList">True to update the list before setting the connection; otherwise, false.</param>
	protected virtual void SetConnectionSupport(IDataConnectionSupport connectionSupport, bool updateConnectionList)
	{
        // Uses |= so a refill that is already pending is not cancelled when the same object is
        // assigned again.
        refreshNeeded |= (this.connectionSupport != connectionSupport);

		this.connectionSupport = connectionSupport;

		ScheduleRefresh();
		UpdateConnectionListToCurrent();
	}

	/// <summary>
	/// Synchronizes a list of connections with the current connection.
	/// </summary>
	/// <param name="updateConnectionList">True to update the connection list; otherwise, false.</param>
	protected void ApplyConnection(bool updateConnectionList)
	{
		if (updateConnectionList)
		{  
			IDataConnection connection = ConnectionFactory.GetCurrentConnection(true);
			IDataConnectionSupport connectionSupport = ConnectionSupport;
			// The factory's current connection wins. Otherwise the existing support is kept only
			// while it still has a DataConnection, so a removed connection is dropped from the
			// selection.
			if (connection != null)
				connectionSupport = connection.ConnectionSupport;
			else if (connectionSupport != null)
			{
				if (connectionSupport.DataConnection == null)
					connectionSupport = null;
			}
			SetConnectionSupport(connectionSupport, false);
		}
		RefreshIfNeeded();
	}

	/// <summary>
	/// Fills the connection list if it has changed.
	/// </summary>
	protected virtual void RefreshIfNeeded()
	{
		if (refreshNeeded)
			FillConnectionList();        
	}

	protected virtual void OpenConnection()
	{
		if (ConnectionSupport == null)
			throw new InvalidOperationException("ConnectionSupport == null");

		if (ConnectionSupport.IsOpen)
			return;

		opening = true;
		try
        {
            ConnectionSupport.Open();
        }
        catch
        {
            // A failed open clears auto-connect so later activations do not keep retrying the same
            // open.
            connectOnActivate = false;
            throw;
        }
        finally
		{
			opening = false;
		}
	}

	/// <summary>
	/// Queues an update of the bar items' state.
	/// </summary>
	protected virtual void ScheduleRefresh()
	{
		// Only one footer update is queued at a time; UpdateMenuFooter sets the flag again in its
		// finally block, even when it throws.
		if (refreshQueued)
		{
			refreshQueued = false;
			ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(UpdateMenuFooter), null);
		}
	}

	/// <summary>
	/// Executed after the bar items have been initialized or the visual style has changed.
	/// </summary>
	protected virtual void OnRefreshed()
	{
	}

	/// <summary>
	/// Finds shortcuts table entry in current scheme.
	/// </summary>
	/// <param name="manager">ShortcutManager</param>
	/// <param name="context">Name of context to find shortcut</param>
	/// <param name="command">Command to find</param>
	/// <returns>The table entry.</returns>
	private IShortcutTableEntry FindShortcut(IShortcutManager manager, string context, ICommand command)
	{
		IShortcutContext shortcutContext = manager.Contexts[context];
		if (shortcutContext == null)
			return null;
		IShortcutTable table = manager.ActiveScheme.ShortcutTables[shortcutContext.Name];
		if (table == null)
			return null;

		return table.FindEntry(command);
	}

	/// <summary>
	/// Prompts for a new connection or selects the chosen connection.
	/// </summary>
    protected void PromptOrSelectConnection()
	{
        if (promptingConnection)
            return;

        // ConnectionComboBox takes precedence; otherwise the toolbar item's in-place editor is
        // used, so this path assumes that editor is active while the selection changes.
        ComboBoxEdit comboBox = ConnectionComboBox ?? (ComboBoxEdit)connectionListItem.Manager.ActiveEditor;
        int selectedIndex = comboBox.SelectedIndex;

        // New Connection Item
        if (AllowNewConnection && selectedIndex == 0)
        {
            IDataConnection newConnection;

            try
            {
                // Setting the flag before the prompt blocks re-entry, since filling or changing
                // the list during the dialog raises SelectedIndexChanged again.
                promptingConnection = true;
                newConnection = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(Provider);

                if (newConnection != null)
                    ConnectionSupport = newConnection.ConnectionSupport;
                else
                    UpdateConnectionList();
            }
            finally
            {
                promptingConnection = false;
            }
        }
        else
        {
            // Shifts past the "New Connection" entry so the index matches the command's list, for
            // example combo index 3 becomes command index 2. An index of -1 (no selection) stays
            // -1 and no command is invoked.
            if (AllowNewConnection && selectedIndex > 0)
                selectedIndex--;

            IListCommand commandList = ServiceManager.Commands.FindCommand("ConnectionList", "SytaTor") as IListCommand;

            try
            {
                // The command is updated before its SelectedIndex is set so its list reflects the
                // current connections. The list is always refilled afterwards, even when the
                // invoke throws, so the combo box does not stay on a stale entry.
                ServiceManager.Commands.UpdateCommand(commandList, null);
                commandList.SelectedIndex = selectedIndex;

                if (selectedIndex >= 0)
                    ServiceManager.Commands.InvokeCommand(commandList, null);
            }
            finally
            {
                FillConnectionList();
            }
        }
    }

	/// <summary>
	/// Fills the list of connections.
	/// </summary>
	private void FillConnectionList()
	{
		// The refreshing flag prevents recursion: UpdateConnectionListToCurrent calls back here
		// while refreshNeeded is set, and clearing the items raises selection events.
		if (!base.IsDisposed && !Disposing && !ServiceManager.IsUnloading && !refreshing)
		{
            // refreshNeeded is cleared before filling, so the UpdateConnectionListToCurrent call
            // below selects the current entry instead of recursing.
            refreshNeeded = false;
			refreshing = true;
			try
			{
				IList<IDataConnection> connections = ServiceManager.GetService<IDataConnectionService>().GetConnectionList(this);
				RepositoryItemComboBox properties = (ConnectionComboBox == null ? connectionListEdit : ConnectionComboBox.Properties);

				properties.Items.Clear();
				// The "New Connection" entry must stay first; PromptOrSelectConnection and
				// CbItemDrawItem both treat index 0 as that entry.
				if (AllowNewConnection)
					properties.Items.Add(DbStringsRes.ConnectionNewItem);
				foreach (IDataConnection connection in connections)
					properties.Items.Add(connection.Name);
                UpdateConnectionListToCurrent();
			}
			finally
			{
				refreshing = false;
			}
		}
	}

	/// <summary>
	/// Selects the current connection in the connection list.
	/// </summary>
    private void UpdateConnectionListToCurrent()
	{
        // A pending refill takes priority; FillConnectionList selects the current entry itself
        // after refilling.
        if (refreshNeeded)
        {
            FillConnectionList();
            return;
        }

		// With no connection, an empty edit value leaves no entry shown as selected.
		string connectionName = String.Empty;
		if (ConnectionSupport != null && ConnectionSupport.DataConnection != null)
			connectionName = ConnectionSupport.DataConnection.Name;

		if (ConnectionComboBox == null)
			connectionListItem.EditValue = connectionName;
		else
			ConnectionComboBox.EditValue = connectionName;
	}

	/// <summary>
	/// Executes when the selected item of the connection list changes.
	/// </summary>
    void ConnectionListClick(object sender, EventArgs e)
	{
		PromptOrSelectConnection();
	}

	/// <summary>
	/// Restarts the refresh timer, or marks the connection list as changed.
	/// </summary>
    private void UpdateConnectionList()
	{
		// While the window is active, bursts of connection service events are merged into a single
		// refill 200 ms after the last one. Otherwise the refill waits until the next activation
		// or dropdown.
		if (refreshTimer != null && IsCusFormActive())
		{
			refreshTimer.Stop();
			refreshTimer.Start();
		}
		else
			refreshNeeded = true;
	}

	#region IConnectable Members

	/// <summary>
	/// Gets a value indicating whether to show the "New Connection" 
	/// item and prompts the user to select or create a new connection.
	/// </summary>
    bool IConnectable.AllowChangeConnection
	{
		get
		{
			return true;
		}
	}

    bool IConnectable.ConnectOnActivate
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

	/// <summary>
	/// Gets or sets the connection object used by connectable component.
	/// </summary>
	IDataConnectionSupport IConnectable.ConnectionSupport
	{
		get
		{
			return connectionSupport;
		}
		set
		{
			// While inactive and outside OnActivated, the change is only recorded; OnActivated
			// then picks up the current connection itself.
			if (!IsCusFormActive() && !busy)
			{
				deferConnect = true;
			}
			else
			{
				// Assigning the same object is ignored, so repeated assignments do not refill the
				// list.
				if (connectionSupport != value)
				{
					SetConnectionSupport(value, false);

					ApplyConnection(false);
				}
			}
		}
	}

	/// <summary>
	/// Gets the unique identifier of the provider associated with the connectable connection.
	/// </summary>
	Guid IConnectable.Provider
	{
		get
		{
            if (ConnectionSupport != null)
                return ConnectionSupport.Provider;

            return Guid.Empty;
		}
	}

	#endregion IConnectable Members

	/// <summary>
	/// Fires when the current connection is changing.
	/// </summary>
	/// <param name="connectionChanging">ConnectionChanging</param>
	public virtual void OnConnectionChanging(bool connectionChanging)
	{
        // Assumes the timer still exists; after Dispose it is null.
        if (connectionChanging)
            refreshTimer.Stop();
	}

	public virtual void OnClosing()
	{
		if (refreshTimer != null)
			refreshTimer.Stop();
	}

	#region InitializeComponent

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
        this.refreshTimer = new System.Windows.Forms.Timer();
        this.barManager = new DevExpress.XtraBars.BarManager();
        this.toolBar = new DevExpress.XtraBars.Bar();
        this.connectionListItem = new DevExpress.XtraBars.BarEditItem();
        this.connectionListEdit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
        this.barController = new ConnectionBarController(this.components);
        this.dockControl = new DevExpress.XtraBars.BarDockControl();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.barController)).BeginInit();
        this.SuspendLayout();
        // 
        // barManager
        // 
        this.barManager.AllowQuickCustomization = false;
        this.barManager.AllowCustomization = false;
        this.barManager.AllowShowToolbarsPopup = false;
        this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar});
        this.barManager.Controller = this.barController;
        this.barManager.DockControls.Add(this.dockControl);
        this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.connectionListItem});
        this.barManager.MaxItemId = 1;
        this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.Unfold;
        this.barManager.ShowScreenTipsInToolbars = true;
        this.barController.PropertiesBar.AllowLinkLighting = false;
        this.barController.PropertiesBar.ScaleIcons = false;
        // 
        // toolBar
        // 
        this.toolBar.BarName = "toolBar";
        this.toolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
        this.toolBar.DockCol = 0;
        this.toolBar.DockRow = 0;
        this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
        this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.connectionListItem)});
        this.toolBar.OptionsBar.AllowQuickCustomization = false;
        this.toolBar.OptionsBar.DisableClose = true;
        this.toolBar.OptionsBar.DisableCustomization = true;
        this.toolBar.OptionsBar.DrawDragBorder = false;
        this.toolBar.OptionsBar.UseWholeRow = true;
        this.toolBar.Text = "";
        // 
        // connectionListItem
        // 
        this.connectionListItem.Id = 1;
        this.connectionListItem.Name = "cbConnectionList";
        this.connectionListItem.Edit = this.connectionListEdit;
        this.connectionListItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
        this.connectionListItem.Width = 150;
        // 
        // connectionListEdit
        // 
        this.connectionListEdit.AutoComplete = false;
        this.connectionListEdit.AllowFocused = true;
        this.connectionListEdit.TextEditStyle = TextEditStyles.HideTextEditor;
        this.connectionListEdit.SelectedIndexChanged += new System.EventHandler(this.ConnectionListClick);
        this.connectionListEdit.QueryPopUp += new CancelEventHandler(RepositoryItemCBQueryPopUp);
        // 
        // refreshTimer
        // 
        this.refreshTimer.Interval = 200;
        this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
        // 
        // ConnectableToolWindowControl
        // 
        this.Name = "ConnectableToolWindowControl";
        ((System.ComponentModel.ISupportInitialize)(this.barController)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
        this.ResumeLayout(false);

	}
	#endregion InitializeComponent

	#region Event Handlers

    /// <summary>
	/// Executes when the refresh timer elapses.
	/// </summary>
	private void refreshTimer_Tick(object sender, EventArgs e)
	{
		refreshTimer.Stop();
        FillConnectionList();
	}

	/// <summary>
	/// Executes when the item's dropdown list is opened.
	/// </summary>
	private void RepositoryItemCBQueryPopUp(object sender, CancelEventArgs e)
	{
        // Refills when a timer refill is pending or the list is marked stale, so the dropdown
        // never shows outdated entries.
        if (!(!refreshTimer.Enabled && !refreshNeeded))
        {
            refreshTimer.Stop();
            FillConnectionList();
        }
	}

	/// <summary>
	/// Executes when the connection list changed.
	/// </summary>
	private void CmsNodeMoved(object sender, NodeAddedEventArgs e)
	{
		UpdateConnectionList();
	}

	/// <summary>
	/// Executes when the connection list changed.
	/// </summary>
	private void CmsNodeChanged(object sender, NodeEventArgs e)
	{
		UpdateConnectionList();
	}

	/// <summary>
	/// Executes when new connection adds to Server Explorer.
	/// </summary>
	private void CmsConnectionAdded(object sender, IDataConnection e)
	{
		UpdateConnectionList();
	}

	/// <summary>
	/// Executes when the connection list changed.
	/// </summary>
	private void CmsConnectionRemoved(object sender, IDataConnection e)
	{
		UpdateConnectionList();
	}

	/// <summary>
	/// Executes when the visual style changing.
	/// </summary>
	private void OnStyleChanged(object sender, EventArgs e)
	{
		OnRefreshed();
	}

	/// <summary>
	/// Executes when the shell modules are unloading.
	/// </summary>
	private void ShellModulesUnloading()
	{
		ServiceManager.Shell.ModulesUnloading -= ShellModulesUnloading;
		unloaded = true;
	}

	/// <summary>
	/// Draws the list box items other than the current connection with the regular font.
	/// </summary>
	private void CbItemDrawItem(object sender, ListBoxDrawItemEventArgs e)
	{
		IDataConnection currentConnection = ConnectionFactory.GetCurrentConnection(false);
		string currentConnectionName = currentConnection == null ? null : currentConnection.Name;
		// Returning without setting Handled leaves default drawing, which uses the bold dropdown
		// font, for the current connection's entry.
		if (currentConnectionName != null
			&& (!AllowNewConnection || e.Index != 0)
			&& (e.Item == null || e.Item.ToString() == currentConnectionName))
			return;

		Brush brush;
		Brush textBrush;
		if ((e.State & DrawItemState.Selected) != 0)
		{
			brush = SystemBrushes.Highlight;
			textBrush = SystemBrushes.HighlightText;
		}
		else
		{
			brush = SystemBrushes.Window;
			textBrush = SystemBrushes.WindowText;
		}
		e.Graphics.FillRectangle(brush, e.Bounds);
		// The 2-pixel offset moves the text down within the item bounds.
		e.Graphics.DrawString(e.Item.ToString(), editFont, textBrush, e.Bounds.Left, e.Bounds.Top + 2);
		e.Handled = true;
	}

	/// <summary>
	/// Subscribes to the events of the connection service once it has been created.
	/// </summary>
	private void SubscribeConnectionService(IDataConnectionService cms)
	{
		cms.ConnectionAdded += CmsConnectionAdded;
		cms.ConnectionRemoved += CmsConnectionRemoved;
		cms.NodeMoved += CmsNodeMoved;
		cms.NodeChanged += CmsNodeChanged;
	}

	#endregion Event Handlers

	#region MenuFooter

	private void UpdateMenuFooter()
	{
		try
		{
			if (IsDisposed)
				return;

			IShortcutManager shortcutService = ServiceManager.TryGetService<IShortcutManager>();
			foreach (BarItem item in barManager.Items)
			{
				ICommand command = item.Tag as ICommand;
				if (command == null)
					continue;

				bool commandEnabled = false, commandChecked = false;
				if (ServiceManager.Commands.UpdateCommand(command, null, new ICommandTarget[] { this }) == CommandStatus.Success)
				{
					commandEnabled = command.Enabled;
					commandChecked = command.Checked;
				}

                // Command states only apply after a successful update; a failed update disables
                // the item and clears its check.
                item.Enabled = command.Name == "ConnectionList" || commandEnabled;
				BarCheckItem checkItem = item as BarCheckItem;
				if (checkItem != null)
					checkItem.Checked = commandChecked;

				if (shortcutService == null)
					continue;
				// A window-context shortcut takes precedence over the global one.
				IShortcutTableEntry entry = FindShortcut(shortcutService, KeysContext, command);
				if (entry == null)
					entry = FindShortcut(shortcutService, "Global", command);
				if (entry != null)
					item.Hint = String.Format(
						CultureInfo.CurrentCulture, "{0} ({1})", command.ToolTip,
						new DevExpress.XtraBars.BarShortcut((Keys)entry.FirstKey, (Keys)entry.SecondKey));
			}
		}
		finally
		{
			refreshQueued = true;
		}
	}
	#endregion MenuFooter
}
