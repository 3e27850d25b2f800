/*
 * Keeps a toolbar combo of data connections in step with the connection support this tool window
 * is bound to. Connection service events, window activation and closing set flags
 * (reloadConnectionList, serverFormClosed, connectOnFirstActivation) that decide when the list is
 * rebuilt and when the current connection is applied again. Rebuilds are batched: ReloadOnShow
 * restarts a 200 ms timer, or only sets a flag while the window is off screen. Choosing an item
 * either prompts for a new connection or passes the shifted index to the ConnectionList command.
 * Control updates are posted through the shell's sync invoker, with at most one call pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

/// <summary>
///  A base for dockable control, bound with connection.
/// </summary>
[ToolboxItem(false)]
public partial class ConnectableToolWindowControl : ToolWindowControlWithToolbar, IConnectable
{
  /// <summary>
  ///  Creates a new ConnectableToolWindowControl.
  /// </summary>
  public ConnectableToolWindowControl()
  {
    // InitializeComponent creates the container assigned here.
    this.components = null;
    this.updateControlsInProgress = false;
    
    this.InitializeComponent();
    
    this.cbConnectionList.Caption = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Caption;
    this.cbConnectionList.Hint = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Hint;

    // The service event handlers are attached through InitializeService once the service exists.
    MiscUtils.DoWhenServiceCreated<IDataConnectionService>(InitializeService);
    ServiceManager.Shell.ModulesUnloading += new ModulesUnloadingEventHandler(Shell_ModulesUnloading);

    this.reloadConnectionList = true;
    this.connectOnFirstActivation = true;      
    // The regular font is saved before the drop-down font is made bold; the DrawItem handler
    // paints every row except the current connection's with this saved font, so only the current
    // connection is left to default drawing in bold.
    this.oldCbConnectionListEditFont = this.cbConnectionListEdit.Appearance.Font;
    WinUtils.FixFPU();
    this.cbConnectionListEdit.AppearanceDropDown.Font = new Font(this.cbConnectionListEdit.Appearance.Font.FontFamily,
      this.cbConnectionListEdit.Appearance.Font.Size, FontStyle.Bold);
    this.cbConnectionListEdit.DrawItem += new ListBoxDrawItemEventHandler(cbConnectionListEdit_DrawItem);
  }

  private void InitializeService(IDataConnectionService service)
  {
    service.ConnectionAdded += new ConnectionEventHandler(Service_ConnectionAdded);
    service.ConnectionRemoved += new ConnectionEventHandler(Service_ConnectionRemoved);
    service.NodeMoved += new EventHandler<NodeAddedEventArgs>(Service_NodeMoved);
    service.NodeChanged += new EventHandler<NodeEventArgs>(Service_SubNodeChanged);
  }

  /// <summary>Releases all resources used by the System.ComponentModel.Component.</summary>
  protected override void Dispose(bool disposing)
  {
    // The IsDisposed check keeps a second Dispose call from unsubscribing and disposing twice.
    if (disposing && !this.IsDisposed)
    {
      IDataConnectionService service = ServiceManager.TryGetService<IDataConnectionService>();
      if (service != null)
      {
        // New delegate instances can remove the handlers because delegates compare equal by target
        // and method.
        service.ConnectionAdded -= new ConnectionEventHandler(Service_ConnectionAdded);
        service.ConnectionRemoved -= new ConnectionEventHandler(Service_ConnectionRemoved);
        service.NodeMoved -= new EventHandler<NodeAddedEventArgs>(Service_NodeMoved);
        service.NodeChanged -= new EventHandler<NodeEventArgs>(Service_SubNodeChanged);
      }

      ServiceManager.Shell.ModulesUnloading -= new ModulesUnloadingEventHandler(Shell_ModulesUnloading);

      // With the timer nulled, ReloadOnShow falls back to setting reloadConnectionList.
      if (this.timer != null)
      {
        this.timer.Tick -= new EventHandler(this.timer_Tick);
        this.timer.Stop();
        this.timer = null;
      }

      if (this.cbConnectionListEdit != null)
      {
        this.cbConnectionListEdit.Dispose();
        this.cbConnectionListEdit = null;
      }

      if (this.barManager != null)
      {
        this.barManager.Dispose();
        this.barManager = null;
      }
      
      if (this.components != null)
        this.components.Dispose();
    }
    base.Dispose(disposing);
  }

  #region Properties

  /// <summary>
  ///  Gets the combo box that lists the connections instead of the toolbar item. Override to supply one.
  /// </summary>
  protected virtual ComboBoxEdit GetConnectionCombo { get { return null; } }

  protected bool IsConnectPending { get { return connectOnFirstActivation; } }

  protected bool IsToolWindowClosed { get { return serverFormClosed; } }
  #endregion
  
  #region Event handlers

  public override void OnToolWindowActivated()
  {
    base.OnToolWindowActivated();

    // Once the shell's modules start unloading, activation does no more work.
    if (this.modulesUnloading)
      return;

    // While set, the IConnectable.ConnectionSupport setter applies a new value even if the window
    // is not on screen.
    this.isHandlingFormActivation = true;
    try
    {
      // A window closed and reopened takes the current connection instead of its old binding.
      if (this.serverFormClosed || NeedsReconnect)
      {
        this.serverFormClosed = false;
        // Cleared so the first-activation apply at the end does not run again.
        this.connectOnFirstActivation = false;
        ApplyConnection(true);
      }


      if (this.reloadConnectionList)
      {
        if (ConnectionSupport == null)
        {
          IDataConnection connection = DataConnectionManager.GetCurrentConnection(true);
          if (connection != null)
            SetConnectionSupport(connection == null ? null : connection.ConnectionSupport, true);
        }

        // Checked again because SetConnectionSupport may already have rebuilt the list and cleared
        // the flag.
        if (this.reloadConnectionList)
          UpdateConnectionSupportList();
      }
      // Only on the first activation, and only when the bound connection is already open.
      if ((connectOnFirstActivation) && (this.ConnectionSupport != null) && this.ConnectionSupport.IsOpen)
        ApplyConnection(false);
      // The flag is set only in the constructor, so IsConnectPending is true until the first
      // activation.
      connectOnFirstActivation = false;
    }    
    finally
    {
      this.isHandlingFormActivation = false;
    }
  }

  public override void OnToolWindowClosed()
  {
    base.OnToolWindowClosed();
    // Makes the next activation call ApplyConnection(true).
    this.serverFormClosed = true;
  }
  #endregion

  protected override void InitializeToolbar()
  {
    base.InitializeToolbar();

    barManager.Images = ServiceManager.Images.ImageList;

    // Binds the combo to the same ConnectionList command that HandleConnectionSelection invokes.
    BindButton(cbConnectionList, "ConnectionList", "SytaTor", false, false);
  }

  protected virtual void SetConnectionSupport(IDataConnectionSupport connectionSupport, bool forServer)
  {
    // Changing to a different support marks the list stale; setting the same support leaves the
    // flag as it was.
    this.reloadConnectionList |= (this.connectionSupport != connectionSupport);
    this.connectionSupport = connectionSupport;

    UpdateControls();
    UpdateConnectionSupportName();
  }

  /// <summary>
  /// With true, the current connection's support wins; without one, the old support is kept only if
  /// it is still bound to a connection.
  /// </summary>
  protected void ApplyConnection(bool isToolWindowFormClosed)
  {
    if (isToolWindowFormClosed)
    {
      IDataConnection connection = DataConnectionManager.GetCurrentConnection(true);
      IDataConnectionSupport connectionSupport = ConnectionSupport;
      if (connection != null)
        connectionSupport = connection.ConnectionSupport;
      else if ((connectionSupport != null) && (connectionSupport.DataConnection == null))
        // When no connection bound to connection support, we can't restore it.
        connectionSupport = null;
      SetConnectionSupport(connectionSupport, false);
    }

    RefreshIfNeeded();
  }

  protected virtual void RefreshIfNeeded()
  {
    if (reloadConnectionList)
      UpdateConnectionSupportList();
  }

  /// <summary>
  /// Throws when no support is bound, does nothing if it is already open, and reports a failed Open
  /// before rethrowing.
  /// </summary>
  protected virtual void OpenConnection()
  {
    if (ConnectionSupport == null)
      throw new InvalidOperationException("ConnectionSupport == null");

    if (ConnectionSupport.IsOpen)
      return;

    reconnectingConnectionSupportInProgress = true;
    try
    {
      ConnectionSupport.Open();
    }
    catch
    {
      OnCbConnectionListEdit_ConnectionAuthorizationUnsuccessful(false);
      throw;
    }
    finally { reconnectingConnectionSupportInProgress = false; }
  }

  /// <summary>
  /// Calls made before the posted InvokeUpdateControls runs are dropped, so a burst of calls gives
  /// one update.
  /// </summary>
  protected override void UpdateControls()
  {
    if (!updateControlsInProgress)
    {
      updateControlsInProgress = true;
      ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(InvokeUpdateControls), null);
    }
  }

  #region Selection processing

  protected void HandleConnectionSelection()
  {
    // sckSelectedIndexChanged blocks re-entry while the add-connection prompt is open and the list
    // may change under it.
    if (!SytaTorCommandsEnable || sckSelectedIndexChanged)
      return;
    // The override combo is used if present, else the toolbar's active editor.
    ComboBoxEdit editor = GetConnectionCombo ?? (ComboBoxEdit)cbConnectionList.Manager.ActiveEditor;
    int newSelectedIndex = editor.SelectedIndex;
    // Index 0 is the "new connection" item, which exists only when SytaTorCommandsEnable is true,
    // and that is checked above.
    if (newSelectedIndex == 0)
    {
      try
      {
        sckSelectedIndexChanged = true;
        // Add connection..
        IDataConnection connection = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(OldFormatNames, true);
        if (connection != null)
          this.SetConnectionSupport(connection.ConnectionSupport);
        else
          this.ReloadOnShow();
      }
      finally { sckSelectedIndexChanged = false; }
    }
    else
    {
      // Skips the "new connection" item: with items "new", "A", "B", choosing B (index 2) sends
      // index 1; index -1 stays -1 and the command is not invoked.
      if (newSelectedIndex > 0)
        newSelectedIndex--;

      IListCommand command = ServiceManager.Commands.FindCommand("ConnectionList", "SytaTor") as IListCommand;
      try
      {
        ServiceManager.Commands.UpdateCommand(command, null);
        command.SelectedIndex = newSelectedIndex;

        if (newSelectedIndex >= 0)
          ServiceManager.Commands.InvokeCommand(command, null);
      }
      finally
      { UpdateConnectionSupportList(); }
    }
  }

  private void UpdateConnectionSupportList()
  {
    // The in-progress flag keeps the nested UpdateConnectionSupportName call from rebuilding the
    // list again.
    if (!IsDisposed && !Disposing && !ServiceManager.IsUnloading && !modificationConnectionSupportListInProgress)
    {
      // Cleared before the rebuild so UpdateConnectionSupportName at the end sets the shown name
      // instead of calling back here.
      this.reloadConnectionList = false;
      this.modificationConnectionSupportListInProgress = true;
      try
      {
        IList<IDataConnection> connections = ServiceManager.GetService<IDataConnectionService>().GetConnectionList(this);

        RepositoryItemComboBox cbConnectionListEdit = this.GetConnectionCombo == null
          ? this.cbConnectionListEdit : this.GetConnectionCombo.Properties;

        cbConnectionListEdit.Items.Clear();

        // The "new connection" item comes first, which is why HandleConnectionSelection subtracts
        // one from the index.
        if (this.SytaTorCommandsEnable)
          cbConnectionListEdit.Items.Add(DbStringsRes.ConnectionNewItem);

        foreach (IDataConnection connection in connections)
          cbConnectionListEdit.Items.Add(connection.Name);

        UpdateConnectionSupportName();
      }
      finally { modificationConnectionSupportListInProgress = false; }
    }
  }

  private void UpdateConnectionSupportName()
  {
    if (reloadConnectionList)
      UpdateConnectionSupportList();
    else
    {
      // An unbound or missing support shows an empty name.
      string connectionName = string.Empty;
      if ((ConnectionSupport != null) && (ConnectionSupport.DataConnection != null))
        connectionName = ConnectionSupport.DataConnection.Name;
      if (GetConnectionCombo == null)
        cbConnectionList.EditValue = connectionName;
      else
        GetConnectionCombo.EditValue = connectionName;
    }
  }
  #endregion
  #region Options timer

  private void ReloadOnShow()
  {
    // Off screen, the rebuild waits for the next activation or drop-down opening; on screen,
    // restarting the 200 ms timer merges a burst of service events into one rebuild in timer_Tick.
    if (this.timer == null || !IsOnScreen)
      this.reloadConnectionList = true;
    else
    {
      timer.Stop();
      timer.Start();
    }
  }


  #endregion
  #region IConnectable members: properties support

  bool IConnectable.AllowChangeConnection { get { return true; } }

  bool IConnectable.ConnectOnActivate { get { return connectOnActivate; } set { connectOnActivate = value; } }

  IDataConnectionSupport IConnectable.ConnectionSupport
  {
    get { return this.connectionSupport; }
    set
    {
      // Off screen the value is not stored; the window is marked closed so the next activation
      // takes the current connection.
      if (!IsOnScreen && !isHandlingFormActivation)
        serverFormClosed = true;
      else if (this.connectionSupport != value)
      {
        SetConnectionSupport(value, false);
        ApplyConnection(false);
      }    
    }
  }

  Guid IConnectable.Provider
  {
    // Guid.Empty when no support is bound.
    get { return ConnectionSupport != null ? ConnectionSupport.Provider : Guid.Empty; }
  }

  #region handlers

  public virtual void OnConnectionChanging(bool add)
  {
    // Stops a pending timed rebuild only when a connection is being added.
    if (add && timer != null)
      timer.Stop();
  }

  public virtual void OnClosing()
  {
    if (timer != null)
      timer.Stop();
  }
  #endregion

  #endregion

  /// <summary>
  /// Runs later on the sync invoker and resets updateControlsInProgress even if the base update
  /// throws.
  /// </summary>
  private void InvokeUpdateControls()
  {
    try
    {
      // The control may be disposed before the scheduled call runs.
      if (IsDisposed)
        return;
      base.UpdateControls();
      this.cbConnectionList.Enabled = true;

    }
    finally
    {
      this.updateControlsInProgress = false;
    }
  }

  #region Fields

  private bool updateControlsInProgress;
  /// <summary>
  /// Set when the combo items are stale; cleared at the start of UpdateConnectionSupportList.
  /// </summary>
  private bool reloadConnectionList;
  private bool connectOnFirstActivation;
  private bool connectOnActivate;
  private IDataConnectionSupport connectionSupport;
  private bool modificationConnectionSupportListInProgress;
  /// <summary>
  /// Set on close or an off-screen ConnectionSupport assignment; cleared on activation after
  /// applying the connection.
  /// </summary>
  private bool serverFormClosed;
  private bool reconnectingConnectionSupportInProgress;
  private bool sckSelectedIndexChanged;
  /// <summary>
  /// Regular font used when DrawItem paints rows itself.
  /// </summary>
  private Font oldCbConnectionListEditFont;
  private bool isHandlingFormActivation;
  /// <summary>
  /// Set by the ModulesUnloading handler, which also unsubscribes itself.
  /// </summary>
  private bool modulesUnloading;

  #endregion
}
