using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Controls;

public partial class ConnectionDestination : DestinationControlBase, IDestination
{
  /// <summary>
  /// Identifier of the connection whose list the selector shows; Guid.Empty until
  /// SetProperty(ConnectionId) changes it. Setting a new id reloads the list and drops the current
  /// connection.
  /// </summary>
  private Guid connectionId;
  private bool visible;
  private bool enabled;
  private ErrorProvider FErrorProvider;
  private bool FIsDisposed;
  private bool FStateChangeAttached;
  /// <summary>
  /// True only inside btEdit_Click while the change of an edited connection is reported, so
  /// NeedChangeProvider answers true and the derived panel skips reinitializing its database list.
  /// </summary>
  private bool FConnectionChanged;
  private IDataConnection FConnection;
  /// <summary>
  /// Nesting depth of BeginSuspend/EndSuspend; any value above zero makes the selection handlers
  /// return early, so programmatic selection changes do not raise PropertyChanged again.
  /// </summary>
  private int fLockCount;

  #region Constructor, destructor

  /// <summary>
  /// Creates a new instance of the ConnectionDestination class
  /// </summary>
  public ConnectionDestination() 
    : base()
  {
    connectionId = Guid.Empty;
    visible = true;
    enabled = true;
    FErrorProvider = null;

    InitializeComponent();
    SetupControl();
    // Handlers are attached only once the connection service exists; Dispose detaches them only if
    // the service is loaded, matching this deferred attach.
    MonikerHelper.DoWhenServiceCreated<IDataConnectionService>(
      delegate(IDataConnectionService Param)
      {
        Param.NodeAdded += FHierarchyNodeAdded;
        Param.NodeDeleted += FHierarchyNodeDeleted;
      });
  }

  /// <summary>
  /// Returns whether the server version label is visible
  /// </summary>
  public virtual bool GetVisible()
  {
    return visible;
  }

  /// <summary>
  /// Sets whether the server version label is visible
  /// </summary>
  /// <param name="AValue">True to show the label</param>
  public virtual void SetVisible(bool AValue)
  {
    visible = AValue;
    if (lbServerVersion != null)
      lbServerVersion.Visible = visible;
  }

  /// <summary>
  /// Releases the resources used by this class
  /// </summary>
  /// <param name="disposing"></param>
  protected override void Dispose(bool disposing)
  {  
    if (!FIsDisposed && disposing)
    {
      if (FErrorProvider != null)
        FErrorProvider.Dispose();

      // Checking IsServiceLoaded keeps disposal from creating the service just to unsubscribe.
      if (ServiceManager.IsServiceLoaded<IDataConnectionService>())
      {
        IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();
        service.NodeAdded -= FHierarchyNodeAdded;
        service.NodeDeleted -= FHierarchyNodeDeleted;
      }

      // Clearing the connection detaches the StateChange handler from the current connection
      // support, so the support no longer refers to this disposed panel.
      SetConnection(null);
      FIsDisposed = true;
    }

    // The base call runs on every Dispose; only the cleanup above is guarded by FIsDisposed.
    base.Dispose(disposing);
  }

  #endregion

  #region Abstract Implementation

  #region IDestination Members

  Devart.SytaTor.StorageTypes IDestination.Type
  {
    get 
    { 
      return Devart.SytaTor.StorageTypes.Database;
    }
  }

  bool IDestination.IsValid
  {
    get 
    { 
      // A connection without connection support is not a usable target, so both must be present.
      return (FConnection != null) && (FConnection.ConnectionSupport != null);
    }
  }

  bool IDestination.CanCopy
  {
    get
    {
      return true;
    }
  }

  #endregion

  /// <summary>
  /// Returns true while the changes of the edited connection are being reported
  /// </summary>
  public bool IsChanging()
  {
    return FConnectionChanged;
  }

  /// <summary>
  /// Determines whether the specified property is supported
  /// </summary>
  /// <param name="AProperty">Specified property</param>
  /// <returns>True if property is supported; otherwise False</returns>
  public virtual bool IsPropertySupported(DestinationProperty AProperty)
  {
    return (AProperty == DestinationProperty.ConnectionId) || 
      (AProperty == DestinationProperty.Connection);
  }

  /// <summary>
  /// Returns the specified property
  /// </summary>
  /// <param name="AProperty">Specified property</param>
  /// <returns>Value of specified property</returns>
  public virtual object GetProperty(DestinationProperty AProperty)
  {
    switch (AProperty)
    {
      case DestinationProperty.ConnectionId:
        return connectionId;
      case DestinationProperty.Connection:
        return FConnection;
      default:
        throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Sets the specified property
  /// </summary>
  /// <param name="AProperty">Specified property</param>
  /// <param name="AValue">Value of specified property</param>
  public virtual void SetProperty(DestinationProperty AProperty, object AValue)
  {
    bool LWasChanged = false;
    switch (AProperty)
    {
      case DestinationProperty.ConnectionId:
        // Unboxing throws if AValue is not a Guid; an equal id does nothing and raises no event.
        if (connectionId != (Guid)AValue)
        {
          connectionId = (Guid)AValue;
          cbConnection.SourceConnectionId = connectionId;
          // The list is reloaded before the connection is dropped, so the selector is filled for
          // the new id when the selection is cleared.
          ReloadConnections();
          SetConnection(null);
          LWasChanged = true;
        }
        break;
      case DestinationProperty.Connection:
        // Compared by reference before SetConnection, because SetConnection returns early for the
        // same object and reports nothing itself.
        LWasChanged = (FConnection != (IDataConnection)AValue);
        SetConnection((IDataConnection)AValue);
        break;
      // Accepted and ignored here; the database-aware subclass handles it before calling the base.
      case DestinationProperty.SchemaName:
        break;
      case DestinationProperty.Enabled:
        SetEnabled((bool)AValue);
        break;
      default:
        throw new NotSupportedException();
    }

    if (LWasChanged)
      OnPropertyChanged(new DestinationPropertyEventArgs(AProperty));
  }

  /// <summary>
  /// Updates the specified property
  /// </summary>
  /// <param name="AProperty">Specified property</param>
  public virtual void UpdateProperty(DestinationProperty AProperty)
  {
    if (AProperty == DestinationProperty.Connection && FConnection != null)
      cbConnection.UpdateConnections();
  }

  /// <summary>
  /// Sets a value indicating whether the component is enabled.
  /// </summary>
  public void SetEnabled(bool value)
  {
    // The selector follows the panel state; Edit is enabled only if a connection is chosen, as in
    // SetConnection or a selection.
    enabled = btNew.Enabled = value;
    cbConnection.Enabled = value;
    btEdit.Enabled = (FConnection != null) && value;
  }


  /// <summary>
  /// Returns the current connection
  /// </summary>
  protected IDataConnection GetConnection()
  {
    return FConnection;
  }

  /// <summary>
  /// Returns the connection selector
  /// </summary>
  protected IComboSelector GetConnectionCombo()
  {
    return cbConnection;
  }

  //  Returns the value which indicates whether selection events are suspended
  protected bool IsSuspended()
  {
    return fLockCount > 0;
  }

  /// <summary>
  /// Returns the data connection support for the current connection
  /// </summary>
  protected IDataConnectionSupport GetConnectionSupport()
  {
    return (FConnection == null) ? null : FConnection.ConnectionSupport;
  }

  #endregion

  #region Events

  #region PropertyChanged

  private EventHandler<Devart.Shell.PropertyChangedEventArgs<DestinationProperty>> FPropertyChanged;

  /// <summary>
  /// Occurs when property is changed
  /// </summary>
  event EventHandler<Devart.Shell.PropertyChangedEventArgs<DestinationProperty>> IDestination.PropertyChanged
  {
    // Explicit accessors keep the event on the interface only; subscribers come through
    // IDestination.
    add { FPropertyChanged = (EventHandler<Devart.Shell.PropertyChangedEventArgs<DestinationProperty>>)Delegate.Combine(FPropertyChanged, value); }
    remove { FPropertyChanged = (EventHandler<Devart.Shell.PropertyChangedEventArgs<DestinationProperty>>)Delegate.Remove(FPropertyChanged, value); }
  }

  /// <summary>
  /// Raises the PropertyChanged event
  /// </summary>
  /// <param name="AEventArgs">Specifies the property which has been changed</param>
  protected internal virtual void OnPropertyChanged(DestinationPropertyEventArgs AEventArgs)
  {
    if (FPropertyChanged != null)
    {
      // The version label starts disabled in the designer and becomes enabled on the first
      // reported change, but only when someone listens.
      lbServerVersion.Enabled = true;
      FPropertyChanged(this, AEventArgs);
    }
  }

  #endregion

  #region ChangeEvent

  private EventHandler<NodeEventArgs> FChangeEvent;

  /// <summary>
  /// Adds a handler which is called when the current connection has been modified
  /// </summary>
  [MethodImpl(MethodImplOptions.Synchronized)]
  public void AddNodeListener(EventHandler<NodeEventArgs> AHandler)
  {
    FChangeEvent += AHandler;
  }

  /// <summary>
  /// Removes a handler which is called when the current connection has been modified
  /// </summary>
  [MethodImpl(MethodImplOptions.Synchronized)]
  public void RemoveNodeListener(EventHandler<NodeEventArgs> AHandler)
  {
    FChangeEvent -= AHandler;
  }

  #endregion

  #endregion

  #region Protected

  /// <summary>
  /// Increments the variable that counts the incomplete sync operations 
  /// to prevent execution of related events
  /// </summary>
  protected void BeginSuspend()
  {
    fLockCount++;
  }

  /// <summary>
  /// Decrements the variable that counts the incomplete sync operations 
  /// to enable to execute related events
  /// </summary>
  protected virtual void EndSuspend()
  {
    fLockCount--;
  }

  /// <summary>
  /// Reloads the list of connections
  /// </summary>
  protected virtual void ReloadConnections()
  {
    // The subclass relies on this order: list and label first, then it clears its own database
    // selection.
    cbConnection.UpdateContent();
    UpdateServerVersionLabel();
  }

  protected virtual void RefreshServerInfo()
  {
    UpdateServerVersionLabel();
  }

  /// <summary>
  /// Selects the specified connection in the list
  /// </summary>
  /// <param name="AConnection">Specified connection</param>
  protected virtual void SelectConnection(IDataConnection AConnection)
  {
    cbConnection.LoadConnections();
    cbConnection.SelectedItem = AConnection;
    UpdateServerVersionLabel();
  }

  /// <summary>
  /// Clears the current selection
  /// </summary>
  protected virtual void ClearSelection()
  {
    cbConnection.SelectedItem = null;
    SetConnection(null);
    UpdateServerVersionLabel();
  }

  /// <summary>
  /// Sets the specified connection as the current
  /// </summary>
  /// <param name="AConnection">Specified connection</param>
  private void SetConnection(IDataConnection AConnection)
  {
    // Same reference means no work, so repeated calls neither detach nor reattach the StateChange
    // handler.
    if (FConnection == AConnection)
      return;

    // Detaching happens before FConnection is replaced, because GetConnectionSupport reads the
    // current connection.
    if (this.GetConnectionSupport() != null)
      this.GetConnectionSupport().StateChange -= new EventHandler(Connection_StateChange);
    
    FConnection = AConnection;

    // Suspended while the selector is set so its EditValueChanged handler does not treat this as a
    // user choice and raise PropertyChanged.
    BeginSuspend();
    try
    {
      cbConnection.SetObject(FConnection);
      FStateChangeAttached = true;

      if (this.GetConnectionSupport() != null)
        this.GetConnectionSupport().StateChange += Connection_StateChange;
      RefreshServerInfo();
    }
    finally
    {
      EndSuspend();
    }
    // Edit needs both a connection and the panel being enabled.
    btEdit.Enabled = (FConnection != null) && enabled;
  }

  #endregion

  #region Event Handlers

  private void FHierarchyNodeAdded(object AObject, NodeAddedEventArgs AArgs)
  {
    if (cbConnection.IsLoaded())
    {
      // BeginUpdate batches the list rebuild; EndUpdate runs in finally so the list is never left
      // frozen.
      cbConnection.Properties.Items.BeginUpdate();
      BeginSuspend();
      try
      {
        // Reloading loses the selection, so the current connection is reselected; suspension keeps
        // that from firing a change.
        cbConnection.LoadConnections();
        cbConnection.SelectedItem = FConnection;
      }
      finally
      {
        EndSuspend();
        cbConnection.Properties.Items.EndUpdate();
      }
    }
  }

  private void FHierarchyNodeDeleted(object sender, NodeEventArgs AArgs)
  {
    INode Node = AArgs.Node;
    if (cbConnection.IsLoaded())
    {
      cbConnection.Properties.Items.BeginUpdate();
      BeginSuspend();
      try
      {
        if (cbConnection.Properties.Items.Contains(Node))
          cbConnection.Properties.Items.Remove(Node);

        // Reference comparison: only deleting the node that is the current connection clears the
        // selection.
        if (FConnection == Node)
        {
          cbConnection.SelectedItem = null;
          SetConnection(null);
        }
      }
      finally
      {
        EndSuspend();
        cbConnection.Properties.Items.EndUpdate();
      }
    }
    else
    {
      if (FConnection == Node)
      {
        ClearSelection();
      }
    }
  }

  private void cbConnection_SelectedIndexChanged(object sender, EventArgs e)
  {
    if (IsSuspended())
      return;

    btEdit.Enabled = cbConnection.SelectedItem != null && enabled;

    // The handler is detached from the previous support before FConnection is replaced, mirroring
    // SetConnection.
    if (FStateChangeAttached && GetConnectionSupport() != null)
      GetConnectionSupport().StateChange -= Connection_StateChange;

    FConnection = cbConnection.SelectedItem as IDataConnection;
    // PropertyChanged is raised before the new StateChange handler is attached and the label
    // refreshed.
    OnPropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.Connection));

    if (GetConnectionSupport() != null)
    {
      GetConnectionSupport().StateChange += Connection_StateChange;
      FStateChangeAttached = true;
    }
    RefreshServerInfo();
  }

  private void Connection_StateChange(object sender, EventArgs e)
  {
    UpdateServerVersionLabel();
  }

  private void btEdit_Click(object sender, EventArgs e)
  {
    if (FConnection == null)
      return;
    IDataConnectionSupport Support = FConnection.ConnectionSupport;

    // Encoding and login are captured before the edit dialog so the result can be compared with
    // them.
    Encoding LEncoding = (Encoding)Support.GetProperty("Encoding");
    string LOldName = FConnection.Name;
    string LOldConnectionString = Support.ConnectionString;
    ServiceManager.GetService<IDataConnectionService>().ModifyConnection(FConnection);
    // Encoding is compared by reference; a change of encoding or login details counts as a real
    // change that listeners must rebuild for.
    bool LNotChanged = (((object)((Encoding)Support.GetProperty("Encoding")) == (object)LEncoding) && 
                        Support.LoginEquivalentTo(LOldConnectionString));
    cbConnection.LoadConnections();
    cbConnection.SelectedItem = FConnection;
    cbConnection.Refresh();
    if (!LNotChanged)
    {
      // Set only for the duration of the notifications so NeedChangeProvider and IsChanging report
      // the change while listeners react, then cleared.
      FConnectionChanged = true;
      DoChangeEvent(new NodeEventArgs(((INode)FConnection).ParentHierarchy, (INode)FConnection));
      OnPropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.Connection));
      RefreshServerInfo();
      FConnectionChanged = false;
    }
    else if (LOldName != FConnection.Name)
      OnPropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.Connection));
  }

  private void btNew_Click(object sender, EventArgs e)
  {
    IDataConnection LConnection = null;
    // Detached during the prompt so the service's NodeAdded does not reload the list
    // mid-operation; SelectConnection reloads and selects the new one afterwards. Reattached in
    // finally even if the prompt throws.
    ServiceManager.GetService<IDataConnectionService>().NodeAdded -= FHierarchyNodeAdded;
    try
    {
      LConnection = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(Guid.Empty);
    }
    finally
    {
      ServiceManager.GetService<IDataConnectionService>().NodeAdded += FHierarchyNodeAdded;
    }

    if (LConnection != null)
    {
      SelectConnection(LConnection);
    }

  }

  private void DoChangeEvent(NodeEventArgs AArgs)
  {
    if (FChangeEvent != null)
      FChangeEvent(this, AArgs);
  }

  #endregion

  #region Overridden Methods

  bool IDestination.IsBusy
  {
    get { return false; }
  }

  /// <summary>
  /// Returns whether specified output provider does not correspond to database destination or connections
  /// have different providers
  /// </summary>
  /// <param name="AProvider">Destination output provider</param>
  /// <returns>True if destination does not correspond to database; otherwise false</returns>
  public virtual bool NeedChangeProvider(IMetadataProvider AProvider)
  {
    if (AProvider == null || AProvider.Type != Devart.SytaTor.StorageTypes.Database)
      return true;

    // The cast relies on every Database-typed provider implementing IDatabaseMetadataProvider.
    IDatabaseMetadataProvider LProvider = (IDatabaseMetadataProvider)AProvider;
    IDataConnectionSupport LSupport = (FConnection == null) ? null : FConnection.ConnectionSupport;
    // Providers are compared by their connection support reference; a null current connection
    // matches only a provider with null support.
    return FConnectionChanged || (LProvider.ConnectionSupport != LSupport);
  }

  /// <summary>
  /// Determines whether the specified destination has the same content as this one
  /// </summary>
  /// <param name="ADestination">Destination which should be compared</param>
  public virtual bool ContentEquals(IDestination ADestination)
  {
    return (FConnection == (IDataConnection)ADestination.GetProperty(DestinationProperty.Connection));
  }

  /// <summary>
  /// Copies the content of specified destination into this one
  /// </summary>
  /// <param name="ADestination">Specified destination which will be copied to this one</param>
  public virtual void SetupContent(IDestination ADestination)
  {
    SetProperty(DestinationProperty.Connection, ADestination.GetProperty(DestinationProperty.Connection));
  }

  #endregion

  /// <summary>
  /// Updates the server version label
  /// </summary>
  private void UpdateServerVersionLabel()
  {
    // The version is shown only for an open connection reporting a non-empty version; otherwise
    // the default "not available" text returns.
    if (FConnection != null && FConnection.IsOpen && !String.IsNullOrEmpty(GetConnectionSupport().ServerInformation.ServerVersion))
      lbServerVersion.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture,
        Devart.SytaTor.DbStringsRes.ServerVersion, 
        GetConnectionSupport().ServerInformation.ServerVersion);
    else
      lbServerVersion.Text = Devart.SytaTor.CommonRes.DestinationControl_lbServerVersion_Text;
  }
}
