/*
 * Provides a tool window base whose toolbar combo box lists data connections, lets the user pick
 * one or create a new one, and keeps the window's connection support in step with that choice. The
 * constructor subscribes to the data connection service. Add, remove, move and change events only
 * schedule a list rebuild, either through a 200 ms timer or by setting a dirty flag when the
 * window is off screen. Activation, reload, popup and selection paths then rebuild the list when
 * that flag is set. Selecting an entry either prompts for a new connection or runs the shared
 * "ConnectionList" command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

using Devart.Shell;
using Devart.Shell.Controls;

using Devart.SytaTor;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// Subclasses can override ConnectionListComboBox to host the list in their own editor instead of
  /// the toolbar item, and MultypleProvidersSupported to list every connection instead of the
  /// service's filtered list.
  /// </summary>
  public class ConnectableToolWindowControl : ToolWindowControlWithToolbar, IConnectable
  {
    /// <summary>
    /// Guid.Empty means no fixed provider; the Provider getter then falls back to the provider of
    /// the current connection support.
    /// </summary>
    private Guid provider;
    /// <summary>
    /// Debounces refresh requests: each request restarts it, and Tick stops it, so a burst of
    /// events yields one rebuild.
    /// </summary>
    private Timer updateTimer;

    protected BarEditItem cbConnectionList;
    private Container components;
    private RepositoryItemImageComboBoxEx cbConnectionListEdit;

    /// <summary>
    /// True only while OpenConnection is inside ConnectionSupport.Open; it is reset in a finally
    /// block.
    /// </summary>
    protected bool connectionOpening = false;
    /// <summary>
    /// When set, every activation reloads with a connection-support change; a failed open clears
    /// it.
    /// </summary>
    private bool connectOnActivate = false;
    private ImageList ilCategories;
    private IDataConnectionSupport connectionSupport;
    /// <summary>
    /// Dirty flag for the combo items. It is set when the connection support instance changes or
    /// when a refresh is requested while the timer cannot run, and cleared at the start of
    /// UpdateConnectionList.
    /// </summary>
    private bool shouldRefreshConnectionList;
    /// <summary>
    /// Reentrancy guard: UpdateConnectionList returns at once while a rebuild is already running.
    /// </summary>
    private bool internalUpdatingConnections = false;
    /// <summary>
    /// Set on close, or when ConnectionSupport is assigned while the window is hidden; the next
    /// activation then reloads from the current connection.
    /// </summary>
    private bool wasClosed = false;
    private bool firstActivation;
    /// <summary>
    /// Keeps selection events raised during the new-connection prompt from starting a second prompt
    /// or command.
    /// </summary>
    private bool creatingConnection = false;
    /// <summary>
    /// True during OnToolWindowActivated, so the ConnectionSupport setter accepts assignments
    /// before the window is visible.
    /// </summary>
    private bool activating;
    /// <summary>
    /// Set once modules unload; after that, activation does nothing beyond the base call.
    /// </summary>
    private bool ideWasClosed;
    private IDisposable connectionServiceHandle;

    /// <summary>
    /// False while a posted UpdateControls call is pending, so repeated requests collapse into one
    /// queued call.
    /// </summary>
    protected bool canUpdateCommands = true;

    public ConnectableToolWindowControl(Guid provider)
    {
      InitializeComponent();

      this.provider = provider;
      cbConnectionList.Caption = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Caption;
      cbConnectionList.Hint = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Hint;

      // The second callback removes the same handlers; this works because delegates compare equal
      // by target and method. The returned handle is disposed in Dispose.
      connectionServiceHandle = ServiceManager.DoWhenServiceCreated<IDataConnectionService>(
        service =>
          {
            service.ConnectionAdded += new ConnectionEventHandler(dataConnectionService_ConnectionHandler);
            service.ConnectionRemoved += new ConnectionEventHandler(dataConnectionService_ConnectionHandler);
            service.NodeMoved += new EventHandler<NodeAddedEventArgs>(dataConnectionService__NodeMoved);
            service.NodeChanged += new EventHandler<NodeEventArgs>(dataConnectionService__NodeChanged);
            service.ConnectionModifying += new EventHandler<ConnectionCancelEventArgs>(service_ConnectionModifying);
            service.ConnectionRemoving += new EventHandler<ConnectionsCancelEventArgs>(service_ConnectionRemoving);
          },
        service =>
          {
            service.ConnectionAdded -= new ConnectionEventHandler(dataConnectionService_ConnectionHandler);
            service.ConnectionRemoved -= new ConnectionEventHandler(dataConnectionService_ConnectionHandler);
            service.NodeMoved -= new EventHandler<NodeAddedEventArgs>(dataConnectionService__NodeMoved);
            service.NodeChanged -= new EventHandler<NodeEventArgs>(dataConnectionService__NodeChanged);
            service.ConnectionModifying -= new EventHandler<ConnectionCancelEventArgs>(service_ConnectionModifying);
            service.ConnectionRemoving -= new EventHandler<ConnectionsCancelEventArgs>(service_ConnectionRemoving);
          });

      if (ServiceManager.Shell != null)
        ServiceManager.Shell.ModulesUnloading += new ModulesUnloadingEventHandler(Shell_ModulesUnloading);

      // Forces the first activation to build the list.
      shouldRefreshConnectionList = true;
      firstActivation = true;

      cbConnectionListEdit.AppearanceDropDown.Font = VisualStyleConstants.FontUIBold;
      // The drop-down font is bold by default; GetItemFont switches every item back to the normal
      // font except the current connection.
      cbConnectionListEdit.DrawItem += new ListBoxDrawItemEventHandler(comboBox_DrawItem);

      // Allow new connection by default and disable it if need.
      AllowNewConnection = true;
    }

    protected override void Dispose(bool disposing)
    {
      // The IsDisposed test skips cleanup on a repeated Dispose. The timer's Tick handler is
      // detached before it is stopped and dropped.
      if (disposing && !IsDisposed)
      {
        connectionServiceHandle.TryDispose();
        if (ServiceManager.Shell != null)
          ServiceManager.Shell.ModulesUnloading -= new ModulesUnloadingEventHandler(Shell_ModulesUnloading);

        if (updateTimer != null)
        {
          updateTimer.Tick -= new EventHandler(updateTimer_Tick);
          updateTimer.Stop();
          updateTimer = null;
        }

        if (cbConnectionListEdit != null)
        {
          cbConnectionListEdit.Dispose();
          cbConnectionListEdit = null;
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
    /// Null means the toolbar item cbConnectionList is used; the list, selection and new-entry
    /// logic all choose the editor by this test.
    /// </summary>
    virtual protected DevExpress.XtraEditors.ComboBoxEdit ConnectionListComboBox
    {
      get { return null; }
    }

    virtual protected bool MultypleProvidersSupported
    {
      get { return false; }
    }
    
    protected bool IsFirstActivation
    {
      get { return firstActivation; }
    }

    protected bool WasClosed
    {
      get { return wasClosed; }
    }

    /// <summary>
    /// Order matters here. A closed window or ConnectOnActivate reloads with a new support first
    /// and clears firstActivation, so the later first-activation reload is skipped. The list is
    /// refreshed only when the service has connections, so the flag stays set otherwise. On a true
    /// first activation with an already open connection, content reloads without changing the
    /// support.
    /// </summary>
    public override void OnToolWindowActivated()
    {
      base.OnToolWindowActivated();

      if (ideWasClosed)
        return;

      activating = true;
      try
      {
        if (wasClosed || ConnectOnActivate)
        {
          wasClosed = false;
          firstActivation = false;
          Reload(true);
        }
        if (shouldRefreshConnectionList && ServiceManager.GetService<IDataConnectionService>().Count > 0)
        {
          if (ConnectionSupport == null)
            UpdateConnectionSupport();

          // Rechecked because UpdateConnectionSupport can already have rebuilt the list through
          // SetConnectionSupport and UpdateSelectedConnection.
          if (shouldRefreshConnectionList)
            UpdateConnectionList();
        }
        if (firstActivation && ConnectionSupport != null && ConnectionSupport.IsOpen)
          Reload(false);
        firstActivation = false;
      }
      finally
      {
        activating = false;
      }
    }

    public override void OnToolWindowClosed()
    {
      base.OnToolWindowClosed();

      wasClosed = true;
    }

    /// <summary>
    /// Uses the current connection. If this window is tied to a provider and that connection
    /// belongs to another one, the provider's default connection is used instead. With no
    /// connection found, the support is left unchanged.
    /// </summary>
    protected void UpdateConnectionSupport()
    {
      IDataConnection currentConnection = SytaTorUtils.GetCurrentConnection(true);

      if (Provider != Guid.Empty && currentConnection != null && currentConnection.Provider != Provider)
        currentConnection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(Provider);

      if (currentConnection != null)
        SetConnectionSupport(currentConnection == null ? null : currentConnection.ConnectionSupport, true);
    }

    protected override void InitializeToolbar()
    {
      base.InitializeToolbar();

      barManager.Images = ServiceManager.Images.ImageList;
      BindButton(cbConnectionList, "ConnectionList", "SytaTor", false, false);
    }

    #region Connection support

    /// <summary>
    /// The list is marked dirty only when the instance differs. UpdateSelectedConnection then
    /// either rebuilds the list or just sets the selected name.
    /// </summary>
    protected virtual void SetConnectionSupport(IDataConnectionSupport newConnectionSupport, bool silent)
    {
      shouldRefreshConnectionList |= (connectionSupport != newConnectionSupport);
      connectionSupport = newConnectionSupport;
      UpdateControls();
      UpdateSelectedConnection();
    }

    /// <summary>
    /// With true, support comes from the current connection. Without one, the existing support is
    /// kept unless its DataConnection is gone, in which case it becomes null. InternalReload runs
    /// in both cases.
    /// </summary>
    protected void Reload(bool changeConnectionSupport)
    {
      if (changeConnectionSupport)
      {
        IDataConnection currentConnection = SytaTorUtils.GetCurrentConnection(true);

        IDataConnectionSupport connSupport = ConnectionSupport;
        if (currentConnection != null)
          connSupport = currentConnection.ConnectionSupport;
        else if (connSupport != null && connSupport.DataConnection == null)
          connSupport = null;

        SetConnectionSupport(connSupport, false);
      }

      InternalReload();
    }

    /// <summary>
    /// The base only rebuilds a dirty list; overrides extend it to reload the window's content.
    /// </summary>
    virtual protected void InternalReload()
    {
      if (shouldRefreshConnectionList)
        UpdateConnectionList();
    }

    /// <summary>
    /// Throws when no support is set and returns when it is already open. On failure
    /// ConnectOnActivate is cleared so activation does not retry, and the exception is rethrown.
    /// </summary>
    virtual protected void OpenConnection()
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

    #endregion

    /// <summary>
    /// The update is posted through SyncInvoke rather than run inline. The IsDisposed check covers
    /// a control disposed before the posted call runs, and the finally resets the flag even on that
    /// early return.
    /// </summary>
    protected override void UpdateControls()
    {
      if (canUpdateCommands)
      {
        canUpdateCommands = false;
        ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(() =>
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
        }), null);
      }
    }

    #region Connection List & combobox

    /// <summary>
    /// When AllowNewConnection is set, index 0 is the leading new-connection entry. Example: items
    /// [New, A, B]; picking B gives index 2, shifted to 1 before it is passed to the command.
    /// </summary>
    virtual protected void OnConnectionListSelectedIndexChanged()
    {
      if (AllowChangeConnection && !creatingConnection)
      {
        int selIndex = (ConnectionListComboBox ?? (DevExpress.XtraEditors.ComboBoxEdit)cbConnectionList.Manager.ActiveEditor).SelectedIndex;
        if (AllowNewConnection && selIndex == 0)
        {
          try
          {
            creatingConnection = true;
            var newConnection = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(Provider, true);
            // A cancelled prompt returns null; the list is then scheduled for a rebuild.
            if (newConnection != null)
              ConnectionSupport = newConnection.ConnectionSupport;
            else
              StartUpdateConnectionList();
          }
          finally
          {
            creatingConnection = false;
          }
        }
        else
        {
          if (selIndex > 0 && AllowNewConnection)
            selIndex--;

          IListCommand command = ServiceManager.Commands.FindCommand("ConnectionList", "SytaTor") as IListCommand;
          try
          {
            // The command is updated before its index is set. A negative index (no selection)
            // skips the invoke, and the finally rebuilds the list even if the command throws.
            ServiceManager.Commands.UpdateCommand(command, this);
            command.SelectedIndex = selIndex;
            if (selIndex >= 0)
              ServiceManager.Commands.InvokeCommand(command, this);
          }
          finally
          {
            UpdateConnectionList();
          }
        }
      }
    }

    private void UpdateConnectionList()
    {
      // Skipped while disposing, while modules unload or while a rebuild is running. The flag is
      // cleared before rebuilding, so the closing UpdateSelectedConnection call does not loop back
      // here.
      if (IsDisposed || Disposing || ServiceManager.IsUnloading || internalUpdatingConnections)
        return;

      shouldRefreshConnectionList = false;

      internalUpdatingConnections = true;
      try
      {
        IList<IDataConnection> connectionList = null;
        IDataConnectionService dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
        // With multiple providers, every connection in the service is copied. Otherwise the
        // service builds the list for this IConnectable.
        if (MultypleProvidersSupported)
        {
          connectionList = new List<IDataConnection>(dataConnectionService.Count);
          foreach (IDataConnection connection in dataConnectionService)
          {
            connectionList.Add(connection);
          }
        }
        else
          connectionList = ServiceManager.GetService<IDataConnectionService>().GetConnectionList(MultypleProvidersSupported ? null : this);

        RepositoryItemComboBox comboBox = ConnectionListComboBox == null ? cbConnectionListEdit as RepositoryItemComboBox : ConnectionListComboBox.Properties;
        RepositoryItemImageComboBox imageComboBox = comboBox as RepositoryItemImageComboBox;

        // The image list is detached and emptied together with the items, so image indices are
        // rebuilt from zero.
        if (imageComboBox != null)
          imageComboBox.SmallImages = null;
        ilCategories.Images.Clear();

        comboBox.Items.Clear();

        // Added first, which is what the index shift in OnConnectionListSelectedIndexChanged
        // relies on.
        if (AllowNewConnection && AllowChangeConnection)
          CreateComboBoxItem(comboBox, DbStringsRes.ConnectionNewItem);

        foreach (IDataConnection connection in connectionList)
          CreateComboBoxItem(comboBox, connection);

        UpdateSelectedConnection();
      }
      finally
      {
        internalUpdatingConnections = false;
      }
    }

    /// <summary>
    /// A plain combo gets the connection name. An image combo gets the category image stored under
    /// the CategoryId key; IndexOfKey gives -1 when no image was stored, so the item then shows
    /// none.
    /// </summary>
    private void CreateComboBoxItem(RepositoryItemComboBox comboBox, IDataConnection dataConnection)
    {
      RepositoryItemImageComboBox imageComboBox = comboBox as RepositoryItemImageComboBox;
      if (imageComboBox == null)
      {        
          comboBox.Items.Add(dataConnection.Name);        
      }
      else
      {
        ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
        if (categoryService != null)
        {
          Image categoryImg = categoryService.GetCategoryImageProvider(dataConnection.Provider).GetImage(dataConnection.CategoryId);
          if (categoryImg != null)
          {
            imageComboBox.SmallImages = ilCategories;
            ilCategories.Images.Add(dataConnection.CategoryId.ToString(), categoryImg);
          }

          imageComboBox.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(dataConnection.Name,
            ilCategories.Images.IndexOfKey(dataConnection.CategoryId.ToString())));
        }
        else
          imageComboBox.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(dataConnection.Name));
      }
    }

    private void CreateComboBoxItem(RepositoryItemComboBox comboBox, string item)
    {
      RepositoryItemImageComboBox imageComboBox = comboBox as RepositoryItemImageComboBox;
      if (imageComboBox == null)
        comboBox.Items.Add(item);
      else
      {
        imageComboBox.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(item));
      }
    }

    /// <summary>
    /// If the list is dirty it is rebuilt, and that rebuild calls back here with the flag cleared.
    /// Selection is by connection name, or an empty string when there is no connection.
    /// </summary>
    private void UpdateSelectedConnection()
    {
      if (shouldRefreshConnectionList)
      {
        UpdateConnectionList();
        return;
      }

      string selectedValue = string.Empty;
      if (ConnectionSupport != null && ConnectionSupport.DataConnection != null)
        selectedValue = ConnectionSupport.DataConnection.Name;

      if (ConnectionListComboBox == null)
        cbConnectionList.EditValue = (object) selectedValue;
      else
        ConnectionListComboBox.EditValue = selectedValue;
    }

    #endregion

    void updateTimer_Tick(object sender, EventArgs e)
    {
      // Stopping first makes the timer one-shot per request.
      updateTimer.Stop();
      UpdateConnectionList();
    }

    /// <summary>
    /// While off screen or without a timer, the refresh is deferred to the dirty flag. Otherwise a
    /// restart pushes the rebuild 200 ms past the latest event.
    /// </summary>
    private void StartUpdateConnectionList()
    {
      if (updateTimer == null || !IsOnScreen)
      {
        shouldRefreshConnectionList = true;
        return;
      }

      updateTimer.Stop();
      updateTimer.Start();
    }

    #region IConnectable Members

    public virtual bool AllowChangeConnection
    {
      get { return true; }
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
      get { return connectionSupport; }
      set
      {
        // While hidden and not activating, the assignment is dropped and wasClosed is set, so the
        // next activation calls Reload(true) instead.
        if (!IsOnScreen && !Window.Visible && !activating)
        {
          wasClosed = true;
          return;
        }
        // A changed value notifies subclasses first, then sets the support and reloads without
        // picking a new support.
        if (connectionSupport != value)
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
        if (provider == Guid.Empty && ConnectionSupport != null)
          return ConnectionSupport.Provider;

        return provider;
      }
      protected set
      {
        provider = value;
      }
    }

    /// <summary>
    /// Read from the current connection support; the setter always throws.
    /// </summary>
    public virtual string DatabaseName
    {
      get { return ConnectionSupport.Database; }
      set { throw new InvalidOperationException(); }
    }

    /// <summary>
    /// The base only cancels a pending refresh when deleting. Overrides may throw
    /// OperationCanceledException to veto, and the service handlers turn that into a cancelled
    /// event.
    /// </summary>
    public virtual void OnConnectionChanging(bool deleting)
    {
      if (deleting)
        updateTimer.Stop();
    }

    #endregion

    /// <summary>
    /// An OperationCanceledException from OnClosing keeps the window open by returning false.
    /// </summary>
    public override bool OnToolWindowClosing()
    {
      try
      {
        OnClosing();
      }
      catch (OperationCanceledException)
      {
        return false;
      }
      return base.OnToolWindowClosing();
    }

    virtual public void OnClosing()
    {
      if (updateTimer != null)
        updateTimer.Stop();
    }

    /// <summary>
    /// Controls both the leading new-connection entry and the one-step index shift on selection.
    /// </summary>
    protected bool AllowNewConnection { get; set; }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.updateTimer = new System.Windows.Forms.Timer();
      this.cbConnectionList = new DevExpress.XtraBars.BarEditItem();
      this.cbConnectionListEdit = new Devart.Shell.Controls.RepositoryItemImageComboBoxEx();
      this.ilCategories = new System.Windows.Forms.ImageList();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
      this.SuspendLayout();
      // 
      // barManager
      // 
      this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.cbConnectionList});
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
      // ilCategories
      //
      this.ilCategories.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      // 
      // cbConnectionListEdit
      // 
      this.cbConnectionListEdit.AutoComplete = false;
      this.cbConnectionListEdit.AllowFocused = true;
      this.cbConnectionListEdit.DropDownRows = 25;
      this.cbConnectionListEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.cbConnectionListEdit.SelectedIndexChanged += new System.EventHandler(this.cbConnectionListEdit_SelectedIndexChanged);
      this.cbConnectionListEdit.QueryPopUp += new CancelEventHandler(cbConnectionListEdit_QueryPopUp);
      // 
      // updateTimer
      // 
      this.updateTimer.Interval = 200;
      this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
      // 
      // components
      // 
      components.Add(updateTimer);
      components.Add(ilCategories);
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

    /// <summary>
    /// A pending or deferred refresh is flushed before the drop-down opens, so the user sees a
    /// current list.
    /// </summary>
    private void cbConnectionListEdit_QueryPopUp(object sender, CancelEventArgs e)
    {
      if (updateTimer.Enabled || shouldRefreshConnectionList)
      {
        updateTimer.Stop();
        UpdateConnectionList();
      }
    }

    #region Fonts

    /// <summary>
    /// Bold only for the item whose text equals the current connection's name, and never for the
    /// new-connection entry. Example: current "Dev" with items [New, Dev, Test] makes only index 1
    /// bold.
    /// </summary>
    private Font GetItemFont(object item, int itemIndex)
    {
      string connName = SytaTorUtils.GetCurrentConnection(false)?.Name;
      if (connName == null || AllowChangeConnection && AllowNewConnection && itemIndex == 0 || (item != null && item.ToString() != connName))
        return VisualStyleConstants.FontUI;
      else
        return cbConnectionListEdit.AppearanceDropDown.Font;
    }

    #endregion

    #region Event handlers

    void dataConnectionService__NodeMoved(object sender, NodeAddedEventArgs e)
    {
      StartUpdateConnectionList();
    }

    void dataConnectionService__NodeChanged(object sender, NodeEventArgs e)
    {
      StartUpdateConnectionList();
    }

    void dataConnectionService_ConnectionHandler(object sender, IDataConnection dataConnection)
    {
      StartUpdateConnectionList();
    }

    private void Shell_ModulesUnloading()
    {
      // Unsubscribes itself, so the flag is set once and Dispose's later removal has nothing left
      // to detach.
      ServiceManager.Shell.ModulesUnloading -= new ModulesUnloadingEventHandler(Shell_ModulesUnloading);
      ideWasClosed = true;
    }

    private void comboBox_DrawItem(object sender, ListBoxDrawItemEventArgs e)
    {
      e.Appearance.Font = GetItemFont(e.Item, e.Index);
    }

    void service_ConnectionRemoving(object sender, ConnectionsCancelEventArgs e)
    {
      // Reacts only to a removal not yet cancelled that includes this window's connection.
      if (!e.Cancel && ConnectionSupport != null && e.Connections.Contains(ConnectionSupport.DataConnection))
        try
        {
          OnConnectionChanging(true);
        }
        catch (OperationCanceledException)
        {
          e.Cancel = true;
        }
    }

    void service_ConnectionModifying(object sender, ConnectionCancelEventArgs e)
    {
      // Same pattern for a modification of this window's connection, passing deleting as false.
      if (!e.Cancel && ConnectionSupport != null && ConnectionSupport.DataConnection == e.Connection)
        try
        {
          OnConnectionChanging(false);
        }
        catch (OperationCanceledException)
        {
          e.Cancel = true;
        }
    }

    #endregion
  }
}
