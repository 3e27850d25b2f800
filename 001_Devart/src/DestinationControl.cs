/*
 * Hosts a connection picker (a combo box with New and Edit buttons and a server-version label) and
 * implements IDestination over it. The chosen connection, a provider-id filter and the Edit
 * button's bottom edge are exposed as destination properties. The current IDataConnection is held
 * in connection. SetProperty changes it through SetConnection, which suspends event handling. A
 * user choice in the combo box changes it and raises a DatabaseMetadataProvider change. A
 * StateChange handler on the connection's support keeps the version label current. Handlers on the
 * data connection service, attached once that service exists, refill or prune the combo box when
 * connections are added or deleted.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

public class DestinationControl : ScalableControl, IDestination
{
  private IContainer components;
  /// <summary>
  /// Provider filter for the combo box list, read and written as the IsMetadataActual property;
  /// Guid.Empty until set.
  /// </summary>
  private Guid providerId;
  private bool shown;
  /// <summary>
  /// Last value given to SetEnabledState; the Edit button is enabled only when this is true and a
  /// connection is selected.
  /// </summary>
  private bool enabledState;
  private bool disposed;
  /// <summary>
  /// True only while btEdit_Click reports a login change; during that window NeedChangeProvider
  /// returns true.
  /// </summary>
  private bool changingConnection;
  private bool stateChangeSubscribed;
  /// <summary>
  /// Nesting counter shared with subclasses; any value above zero makes the edit-value handlers
  /// ignore changes.
  /// </summary>
  private int suspendCount;
  private IDataConnection connection;
  private ConnectionComboBox cbConnection;
  private LabelControl lbConnection;
  private SimpleButton btNew;
  private SimpleButton btEdit;
  private LabelControl lbServerVersion;

  private event EventHandler<Devart.Shell.PropertyChangedEventArgs<DestinationProperty>> propertyChanged;

  /// <summary>
  /// Raised only after an edit that changed a connection's login or encoding.
  /// </summary>
  private event EventHandler<NodeEventArgs> nodeChanged;

  public DestinationControl() : base()
  {
    this.providerId = Guid.Empty;
    this.shown = true;
    this.enabledState = true;
    this.components = (IContainer) null;
    this.InitializeComponent();
    this.ApplyResources();
    // Subscription is deferred until the service exists; Dispose detaches these handlers.
    MiscUtils.DoWhenServiceCreated<IDataConnectionService>(new Action<IDataConnectionService>(this.OnDataConnectionServiceCreated));
  }

  public void AddNodeHandler(EventHandler<NodeEventArgs> handler)
  {
    this.nodeChanged += handler;
  }

  public void RemoveNodeHandler(EventHandler<NodeEventArgs> handler)
  {
    this.nodeChanged -= handler;
  }

  public virtual bool IsShown()
  {
    return this.shown;
  }

  public virtual void SetShown(bool value)
  {
    this.shown = value;
    if (this.lbServerVersion != null)
      this.lbServerVersion.Visible = this.shown;
  }

  protected override void Dispose(bool disposing)
  {
    // Cleanup runs once and only on explicit disposal. SetConnection(null) also detaches the
    // StateChange handler from the current support.
    bool flag = this.disposed || !disposing;
    if (!flag)
    {
      flag = this.components == null;
      if (!flag)
        this.components.Dispose();
      IDataConnectionService dataConnectionService = ServiceManager.TryGetService<IDataConnectionService>();
      flag = dataConnectionService == null;
      if (!flag)
      {
        ((IHierarchy) dataConnectionService).NodeAdded -= new EventHandler<NodeAddedEventArgs>(this.DataConnectionService_NodeAdded);
        ((IHierarchy) dataConnectionService).NodeDeleted -= new EventHandler<NodeEventArgs>(this.DataConnectionService_NodeDeleted);
      }
      this.SetConnection((IDataConnection) null);
      this.disposed = true;
    }
    base.Dispose(disposing);
  }

  StorageTypes IDestination.Type
  {
    get
    {
      return StorageTypes.DatabaseMetadataProvider;
    }
  }

  public virtual bool IsValid
  {
    get
    {
      return this.connection != null && this.connection.ConnectionSupport != null;
    }
  }

  bool IDestination.CanCopy
  {
    get
    {
      return true;
    }
  }

  event EventHandler<Devart.Shell.PropertyChangedEventArgs<DestinationProperty>> IDestination.PropertyChanged
  {
    add
    {
      this.propertyChanged += value;
    }
    remove
    {
      this.propertyChanged -= value;
    }
  }

  public bool IsChangingConnection()
  {
    return this.changingConnection;
  }

  public virtual bool IsPropertySupported(DestinationProperty property)
  {
    switch (property)
    {
      // Schema and ConnectionEnabled are accepted by SetProperty but are not listed here, and
      // GetProperty throws NotSupportedException for them.
      case DestinationProperty.IsMetadataActual:
      case DestinationProperty.DatabaseMetadataProvider:
      case DestinationProperty.ContentBottom:
        return true;
      default:
        return false;
    }
  }

  public virtual object GetProperty(DestinationProperty property)
  {
    switch (property)
    {
      case DestinationProperty.IsMetadataActual:
        return (object) this.providerId;
      case DestinationProperty.DatabaseMetadataProvider:
        return (object) this.connection;
      case DestinationProperty.ContentBottom:
        // Lets a host place content below the buttons; with the designer layout this is 48 + 23 =
        // 71.
        return (object) this.btEdit.Bottom;
      default:
        throw new NotSupportedException();
    }
  }

  public virtual void SetProperty(DestinationProperty property, object value)
  {
    bool flag1 = false;
    switch (property)
    {
      case DestinationProperty.IsMetadataActual:
        // A new provider id refilters the list, clears content, drops the connection and raises a
        // single IsMetadataActual event. The same id does nothing.
        if (this.providerId != (Guid) value)
        {
          this.providerId = (Guid) value;
          this.cbConnection.SetProviderFilter(this.providerId);
          this.ClearContent();
          this.SetConnection((IDataConnection) null);
          flag1 = true;
          break;
        }
        break;
      case DestinationProperty.DatabaseMetadataProvider:
        // Compares references before SetConnection replaces the field; an event is raised only
        // when the connection actually changes.
        flag1 = this.connection != value;
        this.SetConnection((IDataConnection) value);
        break;
      case DestinationProperty.Schema:
        // Accepted but ignored at this level; the subclass stores and raises it.
        break;
      case DestinationProperty.ConnectionEnabled:
        // Changing the enabled state never raises PropertyChanged.
        this.SetEnabledState((bool) value);
        break;
      default:
        throw new NotSupportedException();
    }
    bool flag2 = !flag1;
    if (flag2)
      return;
    this.RaisePropertyChanged(new DestinationPropertyEventArgs(property));
  }

  public virtual void UpdateProperty(DestinationProperty property)
  {
    // Only the connection property is refreshed here, and only the combo box text when a
    // connection exists; other properties are ignored.
    bool flag = property != DestinationProperty.DatabaseMetadataProvider;
    if (!flag)
    {
      flag = this.connection == null;
      if (!flag)
        this.cbConnection.RefreshText();
    }
  }

  public void SetEnabledState(bool value)
  {
    this.enabledState = this.btNew.Enabled = value;
    // The combo box follows the state, so enabling turns it back on.
    this.cbConnection.IsActive = value;
    // Edit stays disabled without a connection, whatever value is passed.
    this.btEdit.Enabled = this.connection == null ? false : value;
  }

  protected IDataConnection GetConnection()
  {
    return this.connection;
  }

  protected ComboBoxWithActiveItem GetConnectionComboBox()
  {
    return this.cbConnection;
  }

  protected bool IsSuspended()
  {
    return this.suspendCount > 0;
  }

  protected IDataConnectionSupport GetConnectionSupport()
  {
    return this.connection == null ? (IDataConnectionSupport) null : this.connection.ConnectionSupport;
  }

  protected internal virtual void RaisePropertyChanged(DestinationPropertyEventArgs e)
  {
    // With no subscribers, neither the label enabling nor the event happens.
    if (this.propertyChanged == null)
      return;
    this.lbServerVersion.Enabled = true;
    this.propertyChanged((object) this, e);
  }

  protected void BeginSuspend()
  {
    // Calls must be paired with EndSuspend; callers do this in finally blocks so the count returns
    // to its prior value even on exceptions.
    ++this.suspendCount;
  }

  protected virtual void EndSuspend()
  {
    --this.suspendCount;
  }

  protected virtual void ClearContent()
  {
    this.cbConnection.Clear();
    this.UpdateServerVersionLabel();
  }

  protected virtual void RefreshServerInfo()
  {
    this.UpdateServerVersionLabel();
  }

  protected virtual void ShowConnection(IDataConnection dataConnection)
  {
    this.cbConnection.FillItems();
    this.cbConnection.SelectedItem = (object) dataConnection;
    this.UpdateServerVersionLabel();
  }

  protected virtual void ClearConnection()
  {
    this.cbConnection.SelectedItem = (object) null;
    this.SetConnection((IDataConnection) null);
    this.UpdateServerVersionLabel();
  }

  private void SetConnection(IDataConnection dataConnection)
  {
    // Assigning the same reference is a no-op. Otherwise the handler is detached from the old
    // support before the field changes, and then attached to the new one. No PropertyChanged is
    // raised here; callers decide that.
    bool flag1 = this.connection == dataConnection;
    if (!flag1)
    {
      flag1 = this.GetConnectionSupport() == null;
      if (!flag1)
        this.GetConnectionSupport().StateChange -= new EventHandler(this.ConnectionSupport_StateChange);
      this.connection = dataConnection;
      this.BeginSuspend();
      try
      {
        // Suspension stops cbConnection_EditValueChanged from treating this programmatic selection
        // as a user choice.
        this.cbConnection.SetValue((object) this.connection);
        this.stateChangeSubscribed = true;
        flag1 = this.GetConnectionSupport() == null;
        if (!flag1)
          this.GetConnectionSupport().StateChange += new EventHandler(this.ConnectionSupport_StateChange);
        this.RefreshServerInfo();
      }
      finally
      {
        this.EndSuspend();
      }
      this.btEdit.Enabled = this.connection != null && this.enabledState;
    }
  }

  private void OnNodeChanged(NodeEventArgs e)
  {
    if (this.nodeChanged == null)
      return;
    this.nodeChanged((object) this, e);
  }

  private void UpdateServerVersionLabel()
  {
    // The formatted version is shown only for an open connection that reports a non-empty version;
    // every other case shows the default text.
    if (this.connection != null && this.connection.IsOpen && !string.IsNullOrEmpty(this.GetConnectionSupport().ServerInformation.ServerVersion))
      this.lbServerVersion.Text = string.Format((IFormatProvider) CultureInfo.CurrentCulture, DbStringsRes.ServerVersion, (object) this.GetConnectionSupport().ServerInformation.ServerVersion);
    else
      this.lbServerVersion.Text = CommonRes.DestinationControl_lbServerVersion_Text;
  }

  private void InitializeComponent()
  {
    this.cbConnection = new ConnectionComboBox();
    this.lbConnection = new LabelControl();
    this.btNew = new SimpleButton();
    this.btEdit = new SimpleButton();
    this.lbServerVersion = new LabelControl();
    ((ISupportInitialize) ((ComboBoxEdit) this.cbConnection).Properties).BeginInit();
    this.SuspendLayout();
    this.cbConnection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    this.cbConnection.Enabled = true;
    this.cbConnection.Location = new System.Drawing.Point(0, 17);
    this.cbConnection.Name = "cbConnection";
    this.cbConnection.Size = new System.Drawing.Size(214, 21);
    this.cbConnection.TabIndex = 2;
    ((RepositoryItem) ((ComboBoxEdit) this.cbConnection).Properties).BorderStyle = BorderStyles.Default;
    ((RepositoryItemButtonEdit) ((ComboBoxEdit) this.cbConnection).Properties).Buttons.AddRange(new EditorButton[1]{ new EditorButton(ButtonPredefines.Combo) });
    ((RepositoryItemButtonEdit) ((ComboBoxEdit) this.cbConnection).Properties).TextEditStyle = TextEditStyles.HideTextEditor;
    ((BaseEdit) this.cbConnection).EditValueChanged += new EventHandler(this.cbConnection_EditValueChanged);
    this.lbConnection.AutoSizeMode = LabelAutoSizeMode.Horizontal;
    this.lbConnection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    this.lbConnection.Location = new System.Drawing.Point(0, 0);
    this.lbConnection.Name = "lbConnection";
    this.lbConnection.TabIndex = 1;
    this.lbConnection.Text = "Connect&ion:";
    this.btNew.Anchor = AnchorStyles.Top | AnchorStyles.Left;
    this.btNew.Location = new System.Drawing.Point(83, 48);
    this.btNew.Name = "btNew";
    this.btNew.Size = new System.Drawing.Size(75, 23);
    this.btNew.TabIndex = 4;
    this.btNew.Click += new EventHandler(this.btNew_Click);
    this.btNew.Text = "Ne&w...";
    this.btEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left;
    this.btEdit.Enabled = false;
    this.btEdit.Location = new System.Drawing.Point(0, 48);
    this.btEdit.Name = "btEdit";
    this.btEdit.Size = new System.Drawing.Size(75, 23);
    this.btEdit.TabIndex = 3;
    this.btEdit.Click += new EventHandler(this.btEdit_Click);
    this.btEdit.Text = "&Edit...";
    this.lbServerVersion.AutoSizeMode = LabelAutoSizeMode.Horizontal;
    this.lbServerVersion.Anchor = AnchorStyles.Top | AnchorStyles.Left;
    this.lbServerVersion.Enabled = false;
    this.lbServerVersion.Location = new System.Drawing.Point(0, 80);
    this.lbServerVersion.Name = "lbServerVersion";
    this.lbServerVersion.TabIndex = 5;
    this.lbServerVersion.Text = "Serv&er Version: not available";
    this.Controls.Add((Control) this.cbConnection);
    this.Controls.Add((Control) this.lbConnection);
    this.Controls.Add((Control) this.btNew);
    this.Controls.Add((Control) this.btEdit);
    this.Controls.Add((Control) this.lbServerVersion);
    ((ISupportInitialize) ((ComboBoxEdit) this.cbConnection).Properties).EndInit();
    this.Name = "DestinationControl";
    this.Size = new System.Drawing.Size(214, 130);
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  private void ApplyResources()
  {
    this.lbConnection.Text = CommonRes.DestinationControl_lbConnection_Text;
    this.btNew.Text = CommonRes.DestinationControl_btNew_Text;
    this.btEdit.Text = CommonRes.DestinationControl_btEdit_Text;
    this.lbServerVersion.Text = CommonRes.DestinationControl_lbServerVersion_Text;
  }

  private void cbConnection_EditValueChanged(object sender, EventArgs e)
  {
    // Programmatic selections made under suspension are ignored; only user choices continue.
    if (this.IsSuspended())
      return;
    // `as` turns a selected item that is not a connection into null, which disables Edit.
    this.connection = ((ComboBoxEdit) this.cbConnection).SelectedItem as IDataConnection;
    this.btEdit.Enabled = this.connection != null && this.enabledState;
    // Detaching before raising and attaching after leaves a single StateChange handler on the
    // newly selected support, even if one was already attached.
    if (this.stateChangeSubscribed && this.GetConnectionSupport() != null)
      this.GetConnectionSupport().StateChange -= new EventHandler(this.ConnectionSupport_StateChange);
    this.RaisePropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.DatabaseMetadataProvider));
    if (this.GetConnectionSupport() != null)
    {
      this.GetConnectionSupport().StateChange += new EventHandler(this.ConnectionSupport_StateChange);
      this.stateChangeSubscribed = true;
    }
    this.RefreshServerInfo();
  }

  private void ConnectionSupport_StateChange(object sender, EventArgs e)
  {
    this.UpdateServerVersionLabel();
  }

  private void btEdit_Click(object sender, EventArgs e)
  {
    if (this.connection != null)
    {
      IDataConnectionSupport dataConnectionSupport = this.connection.ConnectionSupport;
      // A busy connection is not edited; the user is told to wait instead.
      if (dataConnectionSupport.IsBusy)
      {
        ServiceManager.Messages.ShowMessage((IWin32Window) this, string.Format((IFormatProvider) CultureInfo.CurrentCulture, DbStringsRes.WaitConnectionOpen, new object[1]{ (object) this.connection.Name }));
      }
      else
      {
        // Encoding, name and connection string are captured before the modify dialog so that the
        // effect of the edit can be classified afterwards.
        Encoding encoding = (Encoding) dataConnectionSupport.GetProperty("Encoding");
        string str = this.connection.Name;
        string connectionString = dataConnectionSupport.ConnectionString;
        ServiceManager.GetService<IDataConnectionService>().ModifyConnection(this.connection);
        // True when the encoding is unchanged and the new login is equivalent to the old
        // connection string.
        bool flag = (Encoding) dataConnectionSupport.GetProperty("Encoding") == encoding && dataConnectionSupport.LoginEquivalentTo(connectionString);
        this.cbConnection.FillItems();
        ((ComboBoxEdit) this.cbConnection).SelectedItem = (object) this.connection;
        this.cbConnection.Refresh();
        if (!flag)
        {
          // A login or encoding change is announced as a node change and a provider change, with
          // changingConnection set so that listeners replace their provider.
          this.changingConnection = true;
          this.OnNodeChanged(new NodeEventArgs(((INode) this.connection).ParentHierarchy, (INode) this.connection));
          this.RaisePropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.DatabaseMetadataProvider));
          this.RefreshServerInfo();
          this.changingConnection = false;
        }
        else
        {
          // With the same login, a provider change is raised only if the name changed, so that
          // displays show the new name; otherwise nothing is raised.
          if (!(str != this.connection.Name))
            return;
          this.RaisePropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.DatabaseMetadataProvider));
        }
      }
    }
  }

  private void btNew_Click(object sender, EventArgs e)
  {
    // NodeAdded is detached during the prompt so this control does not refill for its own new
    // connection. It is reattached in finally even if the prompt throws, and ShowConnection then
    // selects the new connection. A null result means nothing was added.
    IDataConnection dataConnection = (IDataConnection) null;
    ((IHierarchy) ServiceManager.GetService<IDataConnectionService>()).NodeAdded -= new EventHandler<NodeAddedEventArgs>(this.DataConnectionService_NodeAdded);
    try
    {
      dataConnection = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(Guid.Empty, false);
    }
    finally
    {
      ((IHierarchy) ServiceManager.GetService<IDataConnectionService>()).NodeAdded += new EventHandler<NodeAddedEventArgs>(this.DataConnectionService_NodeAdded);
    }
    if (dataConnection == null)
      return;
    this.ShowConnection(dataConnection);
  }

  private void DataConnectionService_NodeAdded(object sender, NodeAddedEventArgs e)
  {
    // An uninitialized combo box loads its items later, so there is nothing to refresh yet.
    if (!this.cbConnection.Initialized)
      return;
    ((ComboBoxEdit) this.cbConnection).Properties.Items.BeginUpdate();
    this.BeginSuspend();
    try
    {
      this.cbConnection.FillItems();
      ((ComboBoxEdit) this.cbConnection).SelectedItem = (object) this.connection;
    }
    finally
    {
      this.EndSuspend();
      ((ComboBoxEdit) this.cbConnection).Properties.Items.EndUpdate();
    }
  }

  private void DataConnectionService_NodeDeleted(object sender, NodeEventArgs e)
  {
    INode node = e.Node;
    if (this.cbConnection.Initialized)
    {
      ((ComboBoxEdit) this.cbConnection).Properties.Items.BeginUpdate();
      this.BeginSuspend();
      try
      {
        // A return inside try still runs finally, so EndSuspend and EndUpdate always pair with the
        // calls above.
        if (((ComboBoxEdit) this.cbConnection).Properties.Items.Contains((object) node))
          ((ComboBoxEdit) this.cbConnection).Properties.Items.Remove((object) node);
        // Only the deletion of the current connection clears the selection and the connection.
        if ((object) this.connection != (object) node)
          return;
        ((ComboBoxEdit) this.cbConnection).SelectedItem = (object) null;
        this.SetConnection((IDataConnection) null);
      }
      finally
      {
        this.EndSuspend();
        ((ComboBoxEdit) this.cbConnection).Properties.Items.EndUpdate();
      }
    }
    else
    {
      // Without loaded items, only the deletion of the current connection matters; ClearConnection
      // is virtual so subclasses can reset their own content too.
      if ((object) this.connection != (object) node)
        return;
      this.ClearConnection();
    }
  }

  bool IDestination.IsBusy
  {
    get
    {
      return false;
    }
  }

  public virtual bool NeedChangeProvider(IMetadataProvider provider)
  {
    // Other provider types always need replacing; a database provider needs replacing when its
    // support differs from this connection's, or while an edit is being reported.
    if (provider == null || provider.Type != StorageTypes.DatabaseMetadataProvider)
      return true;
    IDatabaseMetadataProvider metadataProvider = (IDatabaseMetadataProvider) provider;
    IDataConnectionSupport connectionSupport = this.connection != null ? this.connection.ConnectionSupport : (IDataConnectionSupport) null;
    return this.changingConnection || metadataProvider.ConnectionSupport != connectionSupport;
  }

  public virtual bool ContentEquals(IDestination destination)
  {
    // Connections are compared by reference.
    return this.connection == (IDataConnection) destination.GetProperty(DestinationProperty.DatabaseMetadataProvider);
  }

  public virtual void SetupContent(IDestination destination)
  {
    // Goes through SetProperty, so an event is raised only when the copied connection differs.
    this.SetProperty(DestinationProperty.DatabaseMetadataProvider, destination.GetProperty(DestinationProperty.DatabaseMetadataProvider));
  }

  private void OnDataConnectionServiceCreated(IDataConnectionService service)
  {
    ((IHierarchy) service).NodeAdded += new EventHandler<NodeAddedEventArgs>(this.DataConnectionService_NodeAdded);
    ((IHierarchy) service).NodeDeleted += new EventHandler<NodeEventArgs>(this.DataConnectionService_NodeDeleted);
  }
}
