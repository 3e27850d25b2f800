/*
 * Provides a WinForms user control, built with DevExpress editors, for choosing a database
 * connection as a destination. It stacks a label, a connection combo, Edit and New buttons and a
 * server-version label in a table layout. The current connection lives in a presenter that is
 * resolved once per provider GUID. The control copies combo selections into that presenter and
 * raises PropertyChanged. It also follows the data connection service's add, delete, modifying and
 * modified events, which are hooked when the service appears and released in Dispose. The
 * innerChanging counter (BeginUpdate/EndUpdate) makes the combo's change handler ignore edits the
 * control makes itself, so programmatic updates are not reported again as user choices.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell;
using Devart.Shell.Controls;
using WinFormsEvents = System.EventArgs;
using ServiceManager = Devart.Shell.ServiceManager;
using Label = System.Windows.Forms.Label;
using ComboBox = System.Windows.Forms.ComboBox;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// A database-type IDestination whose validity, content comparison, content copy and
  /// provider-change checks are all handed to the presenter.
  /// </summary>
  [ToolboxItem(false)]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class DestinationControl : ScalableControl, IDestination, IBindablePropertyProvider<DestinationProperty>
  {
    #region Fields

    /// <summary>
    /// Assign only through DestinationPresenter so the ConnectionSupportStateChanged subscription
    /// moves with the presenter; it stays null until a provider is known.
    /// </summary>
    private IDestinationPresenter destinationPresenter;

    protected TableLayoutPanel tlpLayout;
    private TableLayoutPanel tlpButtons;
    private ConnectionComboBox cbConnection;
    private LabelControl lbConnection;
    private SimpleButton btNew;
    private SimpleButton btEdit;
    private LabelControl lbServerVersion;

    /// <summary>
    /// Nesting depth of BeginUpdate calls; any value above zero means the combo is being changed
    /// from code.
    /// </summary>
    private int innerChanging;
    private bool disposed;
    private IContainer components;

    [NonSerialized]
    protected Guid provider = Guid.Empty;

    private bool showServerVersion = true;
    private bool allowEditConnections = true;

    #endregion

    #region .ctor

    public DestinationControl()
    {
      InitializeComponent();
      InitializeStrings();

      AutoHeight = true;

      // The second action undoes the first one handler by handler; the returned handle is kept and
      // disposed in Dispose.
      connectionServiceHandle = ServiceManager.DoWhenServiceCreated<IDataConnectionService>(service =>
      {
        ((IHierarchy)service).NodeAdded += Connections_NodeAdded;
        ((IHierarchy)service).NodeDeleted += Connections_NodeDeleted;
        service.ConnectionModifying += service_ConnectionModifying;
        service.ConnectionModified += service_ConnectionModified;
      }, 
      service =>
      {
        ((IHierarchy)service).NodeAdded -= Connections_NodeAdded;
        ((IHierarchy)service).NodeDeleted -= Connections_NodeDeleted;
        service.ConnectionModifying -= service_ConnectionModifying;
        service.ConnectionModified -= service_ConnectionModified; 
      });

      // Lets a presenter be created from the combo's loaded items before any connection has been
      // set.
      cbConnection.PropertiesChanged += CbConnection_PropertiesChanged;
    }

    public virtual IDestinationPresenter DestinationPresenter
    {
      get { return destinationPresenter; }
      // Moves the state-changed subscription from the old presenter to the new one, so a replaced
      // presenter no longer refreshes the server-version label.
      set
      {
        if (destinationPresenter != null)
          destinationPresenter.ConnectionSupportStateChanged -= ConnectionSupport_StateChange;

        destinationPresenter = value;

        if (destinationPresenter != null)
          destinationPresenter.ConnectionSupportStateChanged += ConnectionSupport_StateChange;
      }
    }

    public string ConnectionLabel
    {
      set { lbConnection.Text = value; }
      get { return lbConnection.Text; }
    }

    protected override void OnLoad(WinFormsEvents e)
    {
      base.OnLoad(e);

      // Inside Visual Studio the New and Edit buttons are hidden, and the layout is recomputed so
      // AutoHeight can shrink the control to the remaining rows.
      if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
      {
        ShowConnectionButtons = false;
        OnLayoutPanelSizeChanged();
      }
    }
    
    #endregion

    #region Methods

    protected override void Dispose(bool disposing)
    {
      // The disposed flag keeps this teardown from running twice; SetConnection(null) clears the
      // presenter's connection, and only when a presenter exists.
      if (!disposed & disposing)
      {
        if (components != null)
          components.Dispose();

        connectionServiceHandle.TryDispose();

        cbConnection.EditValueChanged -= cbConnection_EditValueChanged;

        SetConnection(null);

        disposed = true;
      }
      base.Dispose(disposing);
    } 

    #endregion

    #region IDestination Members

    public bool AutoHeight { get; set; }

    [Browsable(false)]
    public StorageTypes Type
    {
      get { return StorageTypes.Database; }
    }
    
    [Browsable(false)]
    public virtual bool IsValid
    {
      get { return DestinationPresenter.IsValid; }
    }

    [Browsable(false)]
    public bool CanCopy
    {
      get { return true; }
    }

    [Browsable(false)]
    public bool ConnectionModified
    {
      get { return connectionModified; }
    }
    private bool connectionModified = false;

    /// <summary>
    /// Only Provider, Connection and Height are reported as supported, even though SetProperty also
    /// accepts AllowEditConnections and AllowSQLConnections.
    /// </summary>
    public virtual bool IsPropertySupported(DestinationProperty property)
    {
      switch (property)
      {
        case DestinationProperty.Provider:
        case DestinationProperty.Connection:
        case DestinationProperty.Height:
          return true;
        default: return false;
      }
    }

    public virtual object GetProperty(DestinationProperty property)
    {
      switch (property)
      {
        case DestinationProperty.Provider:
          return provider;
        case DestinationProperty.Connection:
          return DestinationPresenter != null ? DestinationPresenter.Connection : null;
        case DestinationProperty.Height:
          return btEdit.Bottom;
      }
      throw new NotSupportedException();
    }

    /// <summary>
    /// A Provider change creates a presenter only if none exists, points the combo at the provider,
    /// clears it and drops the connection; PropertyChanged is raised only when Provider or
    /// Connection actually changed.
    /// </summary>
    public virtual void SetProperty(DestinationProperty property, object value)
    {
      var changed = false;

      switch (property)
      {
        case DestinationProperty.Provider:
          if (provider != (Guid)value)
          {
            provider = (Guid)value;
            InitDestinationPresenter(provider);
            cbConnection.Provider = provider;
            ClearControls();
            SetConnection(null);
            changed = true;
          }
          break;
        case DestinationProperty.Connection:
          var conn = (IDataConnection)value;
          if (conn != null)
            InitDestinationPresenter(conn.Provider);
          // This must be computed before SetConnection, because afterwards the presenter's
          // connection already equals conn and the comparison would always be false.
          changed = DestinationPresenter != null && DestinationPresenter.Connection != conn;
          SetConnection(conn);
          break;
        case DestinationProperty.AllowEditConnections:
          AllowEditConnections = (bool)value;
          break;
        default:
          throw new NotSupportedException();
        // Accepted and ignored; its place after default does not matter in a C# switch.
        case DestinationProperty.AllowSQLConnections:
          break;
      }

      if (changed)
        OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(property));
    }

    /// <summary>
    /// Only a Connection update with a connection set redraws the combo text, for example after the
    /// connection is renamed.
    /// </summary>
    public virtual void UpdateProperty(DestinationProperty destinationProperty)
    {
      if (destinationProperty == DestinationProperty.Connection)
        if(DestinationPresenter.Connection != null)
          cbConnection.RefreshText();
    }

    [Browsable(false)]
    [DefaultValue(true)]
    public virtual bool ShowServerVersion
    {
      get { return showServerVersion; }

      set
      {
        showServerVersion = value;

        if (lbServerVersion != null)
          lbServerVersion.Visible = showServerVersion;
      }
    }

    [DefaultValue(true)]
    public bool AllowEditConnections
    {
      set
      {
        // The chained assignment gives the field and the New button the same value.
        allowEditConnections = btNew.Enabled = value;
        // The combo follows the setting, so passing true later turns it back on.
        cbConnection.Properties.IsActive = value;
        // Edit stays disabled while no connection is chosen, even when editing is allowed.
        btEdit.Enabled = DestinationPresenter.Connection != null & value;
      }
    }
    
    public bool ShowConnectionButtons
    {
      get { return tlpButtons.Visible; }
      set { tlpButtons.Visible = value; }
    }

    #endregion

    #region Protected

    protected ComboBoxEdit ConnectionControl
    {
      get { return cbConnection; }
    }

    protected bool IsInnerChanging
    {
      get { return innerChanging > 0; }
    }

    /// <summary>
    /// On a Connection change the server-version label is enabled only when there is a listener; a
    /// later UpdateLabelText call sets it again from the connection's IsOpen.
    /// </summary>
    protected internal virtual void OnPropertyChanged(PropertyChangedEventArgs<DestinationProperty> e)
    {
      if (PropertyChanged != null)
      {
        if (e.PropertyId == DestinationProperty.Connection)
        {
          lbServerVersion.Enabled = true;
        }
        PropertyChanged(this, e);
      }
    }

    public void InitializeConnections()
    {
      cbConnection.InitializeConnections();
    }

    /// <summary>
    /// Each call must be matched by EndUpdate; the callers here pair them in finally blocks so the
    /// counter returns to zero even if an exception is thrown.
    /// </summary>
    protected void BeginUpdate()
    {
      innerChanging++;
    }

    protected virtual void EndUpdate()
    {
      innerChanging--;
    }

    protected virtual void ClearControls()
    {
      cbConnection.Clear();
      UpdateLabelText();
    }

    protected virtual void UpdateControls()
    {
      UpdateLabelText();
    }

    /// <summary>
    /// The list is reloaded first so the new connection is among the items before it is selected;
    /// EditValue is set outside BeginUpdate, so the change handler runs ConnectionChanged and the
    /// presenter takes the connection.
    /// </summary>
    protected virtual void OnConnectionInitialized(IDataConnection connection)
    {
      cbConnection.InitializeConnections();

      cbConnection.EditValue = connection;

      UpdateLabelText();
    }

    /// <summary>
    /// Clears both the combo selection and the presenter's connection, then refreshes the version
    /// label.
    /// </summary>
    protected virtual void OnConnectionDeleted()
    {
      cbConnection.SelectedItem = null;

      SetConnection(null);

      UpdateLabelText();
    }


    /// <summary>
    /// With AutoHeight on, the height is the layout height plus vertical padding, e.g. an 89-pixel
    /// layout with zero padding gives 89. CalcBestSize keeps the localized button captions from
    /// being clipped.
    /// </summary>
    protected virtual void OnLayoutPanelSizeChanged()
    {
      if (AutoHeight)
        Height = tlpLayout.Height + Padding.Top + Padding.Bottom;


      btNew.MinimumSize = btNew.CalcBestSize();
      btEdit.MinimumSize = btEdit.CalcBestSize();

    }

    /// <summary>
    /// The presenter is resolved once from the provider's container; later provider values do not
    /// replace an existing presenter.
    /// </summary>
    protected virtual void InitDestinationPresenter(Guid provider)
    {
      if (DestinationPresenter != null || provider == Guid.Empty)
        return;
      DestinationPresenter = ServiceManager.GetContainer(provider).Resolve<IDestinationPresenter>();
    }

    protected override void OnResize(WinFormsEvents e)
    {
      OnLayoutPanelSizeChanged();

      base.OnResize(e);
    }

    #endregion

    #region Private

    /// <summary>
    /// Does nothing without a presenter or when the connection is unchanged. The combo is set
    /// inside BeginUpdate so its change handler does not call ConnectionChanged, and callers decide
    /// whether to raise PropertyChanged.
    /// </summary>
    private void SetConnection(IDataConnection conn)
    {
      if (DestinationPresenter != null && DestinationPresenter.Connection != conn)
      {
        DestinationPresenter.Connection = conn;

        BeginUpdate();
        try
        {
          cbConnection.SetValue(DestinationPresenter.Connection);
          UpdateControls();
        }
        finally
        {
          EndUpdate();
        }

        btEdit.Enabled = DestinationPresenter.Connection != null && allowEditConnections;
      }

    }

    private void OnConnectionPropertyChanged(NodeEventArgs e)
    {
      if (ConnectionPropertyChanged != null)
        ConnectionPropertyChanged(this, e);
    }

    /// <summary>
    /// The text is refreshed only when a presenter exists; the label is enabled only while the
    /// current connection is open.
    /// </summary>
    private void UpdateLabelText()
    {
      if (DestinationPresenter != null)
        lbServerVersion.Text = DestinationPresenter.ServerVersionText;

      lbServerVersion.Enabled = destinationPresenter != null && destinationPresenter.Connection != null && destinationPresenter.Connection.IsOpen;
    }

    /// <summary>
    /// The last item's provider is used to create the presenter while none exists; an item that is
    /// not an IDataConnection is skipped.
    /// </summary>
    private void CbConnection_PropertiesChanged(object sender, WinFormsEvents e)
    {
      if (DestinationPresenter == null && cbConnection.Properties.Items.Count > 0)
      {
        var widestConn = cbConnection.Properties.Items[cbConnection.Properties.Items.Count - 1].Value as IDataConnection;
        if (widestConn != null)
          InitDestinationPresenter(widestConn.Provider);
      }
    }

    #endregion

    #region Initializing UI Current Controls

    /// <summary>
    /// EditValueChanged is wired here and unwired in Dispose.
    /// </summary>
    private void InitializeComponent()
    {
      cbConnection = new ConnectionComboBox();
      lbConnection = new LabelControl();
      btNew = new SimpleButton();
      btEdit = new SimpleButton();
      lbServerVersion = new LabelControl();
      tlpLayout = new TableLayoutPanel();
      tlpButtons = new TableLayoutPanel();
      ((ISupportInitialize)(cbConnection)).BeginInit();
      tlpLayout.SuspendLayout();
      tlpButtons.SuspendLayout();
      SuspendLayout();
      // 
      // cbConnection
      // 
      cbConnection.CanBeEmpty = false;
      cbConnection.Dock = DockStyle.Fill;
      cbConnection.ForceRefresh = true;
      cbConnection.Initialized = false;
      cbConnection.Location = new Point(0, 17);
      cbConnection.Margin = new Padding(0, 4, 0, 0);
      cbConnection.Name = "cbConnection";
      cbConnection.ObjectsGetter = null;
      cbConnection.Provider = new Guid("00000000-0000-0000-0000-000000000000");
      cbConnection.Size = new Size(314, 20);
      cbConnection.TabIndex = 2;
      cbConnection.EditValueChanged += cbConnection_EditValueChanged;
      // 
      // lbConnection
      // 
      lbConnection.AutoSizeMode = LabelAutoSizeMode.Vertical;
      lbConnection.Dock = DockStyle.Fill;
      lbConnection.Location = new Point(0, 0);
      lbConnection.Margin = new Padding(0);
      lbConnection.Name = "lbConnection";
      lbConnection.Size = new Size(58, 13);
      lbConnection.TabIndex = 1;
      lbConnection.Text = "Connect&ion:";
      // 
      // btNew
      // 
      btNew.Location = new Point(83, 0);
      btNew.Margin = new Padding(8, 0, 0, 0);
      btNew.Name = "btNew";
      btNew.Size = new Size(75, 23);
      btNew.TabIndex = 5;
      btNew.Text = "Ne&w...";
      btNew.Click += btNew_Click;
      // 
      // btEdit
      // 
      btEdit.Enabled = false;
      btEdit.Location = new Point(0, 0);
      btEdit.Margin = new Padding(0);
      btEdit.Name = "btEdit";
      btEdit.Size = new Size(75, 23);
      btEdit.TabIndex = 4;
      btEdit.Text = "&Edit...";
      btEdit.Click += btEdit_Click;
      // 
      // lbServerVersion
      // 
      lbServerVersion.AutoSizeMode = LabelAutoSizeMode.Vertical;
      lbServerVersion.Dock = DockStyle.Fill;
      lbServerVersion.Enabled = false;
      lbServerVersion.Location = new Point(0, 76);
      lbServerVersion.Margin = new Padding(0, 8, 0, 0);
      lbServerVersion.Name = "lbServerVersion";
      lbServerVersion.Size = new Size(138, 13);
      lbServerVersion.TabIndex = 5;
      lbServerVersion.Text = "Server Version: not available";
      //
      // tlpLayout
      //
      tlpLayout.AutoSize = true;
      tlpLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tlpLayout.ColumnCount = 1;
      tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      tlpLayout.Controls.Add(lbConnection, 0, 0);
      tlpLayout.Controls.Add(cbConnection, 0, 1);
      tlpLayout.Controls.Add(tlpButtons, 0, 2);
      tlpLayout.Controls.Add(lbServerVersion, 0, 3);
      tlpLayout.Dock = DockStyle.Top;
      tlpLayout.Location = new Point(0, 0);
      tlpLayout.Margin = new Padding(0);
      tlpLayout.Name = "tlpLayout";
      tlpLayout.RowCount = 4;
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.Size = new Size(314, 89);
      tlpLayout.TabIndex = 0;
      //
      // tlpButtons
      //
      tlpButtons.AutoSize = true;
      tlpButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tlpButtons.ColumnCount = 3;
      tlpButtons.ColumnStyles.Add(new ColumnStyle());
      tlpButtons.ColumnStyles.Add(new ColumnStyle());
      tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      tlpButtons.Controls.Add(btEdit, 0, 0);
      tlpButtons.Controls.Add(btNew, 1, 0);
      tlpButtons.Dock = DockStyle.Fill;
      tlpButtons.Location = new Point(0, 45);
      tlpButtons.Margin = new Padding(0, 8, 0, 0);
      tlpButtons.Name = "tlpButtons";
      tlpButtons.RowCount = 1;
      tlpButtons.RowStyles.Add(new RowStyle());
      tlpButtons.Size = new Size(314, 23);
      tlpButtons.TabIndex = 3;
      // 
      // DestinationControl
      // 
      Controls.Add(tlpLayout);
      Margin = new Padding(0);
      Name = "DestinationControl";
      Size = new Size(314, 89);
      ((ISupportInitialize)(cbConnection)).EndInit();
      tlpLayout.ResumeLayout(false);
      tlpLayout.PerformLayout();
      tlpButtons.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();
    }

    /// <summary>
    /// Replaces the captions set in InitializeComponent with resource strings.
    /// </summary>
    private void InitializeStrings()
    {
      lbConnection.Text = UIRes.DestinationControl_lbConnection_Text;
      btNew.Text = UIRes.DestinationControl_btNew_Text;
      btEdit.Text = UIRes.DestinationControl_btEdit_Text;
      lbServerVersion.Text = UIRes.DestinationControl_lbServerVersion_Text;
    }

    #endregion

    /// <summary>
    /// Requires a presenter. A selected item that is not an IDataConnection becomes null. The
    /// presenter is updated before the event is raised, so listeners that call GetProperty see the
    /// new connection.
    /// </summary>
    protected virtual void ConnectionChanged()
    {
      DestinationPresenter.Connection = cbConnection.SelectedItem as IDataConnection;
      btEdit.Enabled = DestinationPresenter.Connection != null && allowEditConnections;
      OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.Connection));

      UpdateControls();
    }

    private void cbConnection_EditValueChanged(object sender, EventArgs e)
    {
      if (IsInnerChanging)
        return;

      ConnectionChanged();
    }

    private void ConnectionSupport_StateChange(object sender, WinFormsEvents e)
    {
      UpdateLabelText();
    }

    private void btEdit_Click(object sender, EventArgs e)
    {
      DestinationPresenter.ModifyConnection(this, ParentForm);
    }

    /// <summary>
    /// NodeAdded is detached while the dialog adds the connection, so Connections_NodeAdded does
    /// not reselect the old one. It is reattached in finally even if the prompt throws, and then
    /// OnConnectionInitialized selects the new connection.
    /// </summary>
    private void btNew_Click(object sender, EventArgs e)
    {
      IDataConnection newConn = null;
      ((IHierarchy)ServiceManager.GetService<IDataConnectionService>()).NodeAdded -= Connections_NodeAdded;
      try
      {
        newConn = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(provider, false);
      }
      finally
      {
        ((IHierarchy)ServiceManager.GetService<IDataConnectionService>()).NodeAdded += Connections_NodeAdded;
      }
      if (newConn != null)
        OnConnectionInitialized(newConn);
    }

    /// <summary>
    /// Runs only after the combo has loaded its list. With no presenter, SetProperty creates one
    /// from the new node's provider and selects that node. Otherwise the presenter's current
    /// connection is reselected, so reloading the list does not change the choice.
    /// </summary>
    private void Connections_NodeAdded(object sender, NodeAddedEventArgs e)
    {
      if (cbConnection.Initialized)
      {
        cbConnection.Properties.Items.BeginUpdate();
        BeginUpdate();
        try
        {
          cbConnection.InitializeConnections();
          if (DestinationPresenter == null)
            SetProperty(DestinationProperty.Connection, e.NewNode);
          cbConnection.SelectedItem = DestinationPresenter.Connection;
        }
        finally
        {
          EndUpdate();
          cbConnection.Properties.Items.EndUpdate();
        }
      }
    }

    /// <summary>
    /// Removes the item and clears the selection if it was the current connection.
    /// ConnectionChanged runs in finally after EndUpdate, so the presenter is resynced and
    /// PropertyChanged fires even when another connection was deleted. Before the combo has loaded,
    /// only the presenter is cleared.
    /// </summary>
    private void Connections_NodeDeleted(object sender, NodeEventArgs e)
    {
      var deletedConnection = e.Node;

      if (cbConnection.Initialized)
      {
        cbConnection.Properties.Items.BeginUpdate();
        BeginUpdate();

        try
        {
          var nameIdx = cbConnection.Properties.Items.IndexOf(deletedConnection);
          if (nameIdx >= 0)
            cbConnection.Properties.Items.RemoveAt(nameIdx);

          if (DestinationPresenter.Connection == deletedConnection)
            OnConnectionDeleted();
        }
        finally
        {
          EndUpdate();
          cbConnection.Properties.Items.EndUpdate();
          ConnectionChanged();
        }
      }
      else if (DestinationPresenter != null && DestinationPresenter.Connection == deletedConnection)
        OnConnectionDeleted();
    }

    private string oldConnectionName;
    private string oldConnectionString;
    private Encoding oldConnectionCharset;
    private Guid oldConnectionCategory;
    private IDisposable connectionServiceHandle;

    /// <summary>
    /// Snapshots the connection before the edit; service_ConnectionModified compares against these
    /// fields, so this handler must run before it for the same connection.
    /// </summary>
    void service_ConnectionModifying(object sender, ConnectionCancelEventArgs e)
    {
      oldConnectionName = e.Connection.Name;
      oldConnectionString = e.Connection.ConnectionSupport.ConnectionString;
      oldConnectionCharset = (Encoding)e.Connection.ConnectionSupport.GetProperty("Encoding");
      oldConnectionCategory = e.Connection.CategoryId;
    }

    /// <summary>
    /// Any other connection only refreshes the list. wasModified is true when category, encoding
    /// and login all match the snapshot, so the false branch below handles a significant change.
    /// </summary>
    void service_ConnectionModified(object sender, IDataConnection dataConnection)
    {
      var curConn = cbConnection.SelectedItem as IDataConnection;

      if (curConn == null || dataConnection.Id != curConn.Id)
      {
        cbConnection.InitializeConnections();
        cbConnection.Refresh();
        return;
      }

      var wasModified = dataConnection.CategoryId == oldConnectionCategory
        && (Encoding)dataConnection.ConnectionSupport.GetProperty("Encoding") == oldConnectionCharset
        && dataConnection.ConnectionSupport.LoginEquivalentTo(oldConnectionString);

      cbConnection.InitializeConnections();
      cbConnection.SelectedItem = dataConnection;
      cbConnection.Refresh();

      if (!wasModified)
      {
        // The flag is true only while these notifications run, so NeedChangeProvider returns true
        // for listeners that ask during them.
        connectionModified = true;
        OnConnectionPropertyChanged(new NodeEventArgs(dataConnection.ParentHierarchy, dataConnection));
        OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.Connection));
        UpdateControls();
        connectionModified = false;
      }
      else
      {
        // When only the name changed, Connection is still reported so displays can show the new
        // name.
        if (oldConnectionName != dataConnection.Name)
          OnPropertyChanged(new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.Connection));
      }
    }

    [Browsable(false)]
    public bool IsBusy
    {
      get { return false; }
    }

    /// <summary>
    /// A null or non-database provider always needs changing; otherwise the answer comes from a
    /// pending modification or the presenter.
    /// </summary>
    public virtual bool NeedChangeProvider(IMetadataProvider provider)
    {
      if (provider == null || provider.Type != StorageTypes.Database)
        return true;

      return connectionModified || DestinationPresenter.NeedChangeProvider(provider);
    }

    public virtual bool ContentEquals(IDestination target)
    {
      return DestinationPresenter.ContentEquals(target);
    }

    public void SetupContent(IDestination source)
    {
      destinationPresenter.SetupContent(this, source);
    }

    public event EventHandler<PropertyChangedEventArgs<DestinationProperty>> PropertyChanged;

    /// <summary>
    /// Forwards subscriptions to the combo's ManagerShow event.
    /// </summary>
    public event EventHandler<EventArgs<bool>> ConnectionManagerShow
    {
      add { cbConnection.ManagerShow += value; }
      remove { cbConnection.ManagerShow -= value; }
    }

    public event EventHandler<NodeEventArgs> ConnectionPropertyChanged;
  }
}
