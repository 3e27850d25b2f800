/*
 * An abstract document base that ties an editor document to a database connection-support object
 * and keeps event subscriptions and category observation in step with it. The constructor picks a
 * provider and container, then registers handlers for the new-connection and connection-list
 * commands in a shared command helper, which UpdateCommand and InvokeCommand route into. Every
 * connection change runs through the ConnectionSupport setter: it asks CheckIfCanChangeConnection
 * first, then AssignConnectionSupport swaps handlers and notifies subclasses through
 * OnConnectionChanged. The combo's update handler fills connectionsList and its invoke handler
 * indexes into that same list, so an update must precede any invoke.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor
{
  public abstract class ConnectableDocument : Document, IConnectable, ICommandTarget, IPropertyProvider
  {
    protected const string ServerParameterName = "server";
    protected const string DatabaseParameterName = "database";
    protected const string IntegratedSecurityParameterName = "Integrated Security";
    private IDataConnectionSupport _connectionSupport;
    protected IIocContainer container;
    private DocumentCategoryObserver categoryObserver;
    private CommandTargetHelper commandTargetHelper = new CommandTargetHelper();
    /// <summary>
    /// Holds the last generated tooltip suffix, keyed by connection string plus database name, so
    /// GetProperty rebuilds it only when either part changes.
    /// </summary>
    private (string ConnectionString, string TooltipSuffix) cachedConnectionInfo;
    /// <summary>
    /// Filled by ConnectionCombo_Update in the same order as the combo items, so a combo index maps
    /// straight back to a connection.
    /// </summary>
    private IEnumerable<IDataConnectionSupport> connectionsList;
    private Guid provider;

    protected ConnectableDocument(IIocContainer container, IHierarchy hierarchy, INode item, string initialView)
      : base(hierarchy, item, initialView)
    {
      // The provider comes from the container id; with no container, or an empty id, the first
      // registered database provider is used, and the container is then looked up for that
      // provider.
      this.Provider = container?.Id ?? Guid.Empty;
      if (this.Provider == Guid.Empty)
      {
        this.Provider = ServiceManager.GetService<IDatabaseProviderService>()[0].Guid;
      }
      this.container = container ?? ServiceManager.GetContainer(this.Provider);
      this.categoryObserver = new DocumentCategoryObserver(this);
      this.RegisterCommandHandlers("NewConnection", "SytaTor", this.NewConnection_Invoke, this.NewConnection_Update);
      this.RegisterCommandHandlers("NewConnectionNew", "SytaTor", this.NewConnection_Invoke, this.NewConnection_Update);
      this.RegisterCommandHandlers("ConnectionList", "Document", this.ConnectionCombo_Invoke, this.ConnectionCombo_Update);
    }

    #region Document
    protected override void Dispose(bool disposing)
    {
      // On explicit disposal the state-change handler and the category observer are released
      // first. The connection is cleared after base disposal through the public setter, so
      // CheckIfCanChangeConnection and OnConnectionChanged still take part.
      if (disposing)
      {
        this.IsDisposing = true;
        this.commandTargetHelper.Dispose();
        if (this._connectionSupport != null)
          this._connectionSupport.StateChange -= new EventHandler(this.ConnectionSupport_StateChange);
        this.categoryObserver.Dispose();
      }
      base.Dispose(disposing);
      if (this._connectionSupport == null)
        return;
      this.ConnectionSupport = (IDataConnectionSupport) null;
    }

    public override Guid CategoryId
    {
      get
      {
        // The data connection's category wins; with no connection or no data connection the base
        // category is returned.
        Guid? nullable = this._connectionSupport?.DataConnection?.CategoryId;
        if (!nullable.HasValue)
          return base.CategoryId;
        return nullable.GetValueOrDefault();
      }
    }

    /// <summary>
    /// The "Connected" context is appended to the base contexts whether or not a connection is
    /// currently set.
    /// </summary>
    public override IEnumerable<string> DocumentContexts => MiscUtils.ConcatArgs<string>((IEnumerable<string>) base.DocumentContexts, "Connected");

    public override void OnActivate()
    {
      // Only the first activation, tracked by a static flag shared by all documents, whose
      // container resolves a product info that is also license info validates the license; that
      // path returns without running base activation.
      if (Document.firstActivate && this.container != null)
      {
        IProductInfo requiredService = this.container.Resolve<IProductInfo>();
        if (requiredService != null)
        {
          ILicenseInfo licenseInfo = requiredService as ILicenseInfo;
          if (licenseInfo != null)
          {
            Document.firstActivate = false;
            licenseInfo.ValidateLicense(true);
            return;
          }
        }
      }
      base.OnActivate();
    }
    #endregion
    #region Connection Support
    protected virtual bool CheckIfCanChangeConnection(IDataConnectionSupport newConnectionSupport, bool force) => true;

    protected virtual void AssignConnectionSupport(IDataConnectionSupport value, bool force)
    {
      // The handler is detached from the old connection before replacement so it stops calling
      // into this document; the old value is kept to pass to OnConnectionChanged.
      if (this._connectionSupport != null)
        this._connectionSupport.StateChange -= new EventHandler(this.ConnectionSupport_StateChange);
      IDataConnectionSupport connectionSupport1 = this._connectionSupport;
      this._connectionSupport = value;
      // A null connection unsubscribes the observer; otherwise it follows the new data connection
      // so CategoryId changes are seen.
      if (this._connectionSupport == null)
        this.categoryObserver.Unsubscribe();
      else
        this.categoryObserver.Subscribe(this._connectionSupport.DataConnection);
      if (this._connectionSupport != null)
        this._connectionSupport.StateChange += new EventHandler(this.ConnectionSupport_StateChange);
      this.OnConnectionChanged(connectionSupport1);
      this.Window?.OnDocumentStateChanged();
    }

    protected virtual void OnConnectionSupportStateChange()
    {
    }

    /// <summary>
    /// A document that is an item of a database project uses the project's connection; otherwise
    /// the connection service's default for this provider is used, and null results if neither
    /// exists.
    /// </summary>
    protected IDataConnectionSupport DetermineDefaultConnection()
    {
      IDataConnection dataConnection = (IDataConnection) null;
      IDbProject parent = this.Hierarchy as IDbProject;
      if (parent != null && this.Item is IProjectItem)
        dataConnection = parent.Connection;
      if (dataConnection == null)
        dataConnection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(this.Provider);
      return dataConnection == null ? (IDataConnectionSupport) null : dataConnection.ConnectionSupport;
    }

    private void ConnectionSupport_StateChange(object sender, EventArgs e) => this.OnConnectionSupportStateChange();

    /// <summary>
    /// The connection's factory supplies a provider-specific connection string builder, which the
    /// private overload parses together with the server information.
    /// </summary>
    protected virtual string GenerateTooltip(IDataConnectionSupport connectionSupport, string currentDatabase) => this.GenerateTooltip((DbConnectionStringBuilder) ((IFactory) connectionSupport.Factory).CreateObject("ConnectionString"), connectionSupport.ConnectionString, currentDatabase, connectionSupport.ServerInformation);

    private string GenerateTooltip(
      DbConnectionStringBuilder connectionStringBuilder,
      string connectionString,
      string dBName,
      IServerInformation serverInfo)
    {
      // Builds "server.database (login)"; for example server "srv", database "db" and uid "sa"
      // give "srv.db (sa)". Any ArgumentException while parsing or reading keys is traced and the
      // text built so far is returned.
      StringBuilder stringBuilder = new StringBuilder();
      try
      {
        connectionStringBuilder.ConnectionString = connectionString;
        string str1 = connectionStringBuilder[ConnectableDocument.ServerParameterName] as string;
        if (!string.IsNullOrEmpty(str1))
          stringBuilder.Append(str1);
        // An explicit database name passed in wins; the connection string's database key is only a
        // fallback.
        if (string.IsNullOrEmpty(dBName) && connectionStringBuilder.ContainsKey(ConnectableDocument.DatabaseParameterName))
          dBName = connectionStringBuilder[ConnectableDocument.DatabaseParameterName] as string;
        if (!string.IsNullOrEmpty(dBName))
        {
          if (stringBuilder.Length > 0)
            stringBuilder.Append(".");
          stringBuilder.Append(dBName);
        }
        // A login is appended only when server or database text exists, so a login alone never
        // forms a suffix.
        if (stringBuilder.Length > 0)
        {
          string str2 = connectionStringBuilder["uid"] as string;
          // Without a uid key value, the login is taken from the server information when it
          // supports a "Login" property.
          if (string.IsNullOrEmpty(str2) && ((IPropertyProvider) serverInfo).IsPropertySupported("Login"))
            str2 = (string) serverInfo.GetProperty("Login");
          if (!string.IsNullOrEmpty(str2))
            stringBuilder.Append(" (").Append(str2).Append(')');
        }
      }
      catch (ArgumentException ex)
      {
        Tracer.WriteException((Exception) ex);
      }
      return stringBuilder.ToString();
    }

    public virtual bool AllowChangeConnection => false;

    public virtual string DatabaseName
    {
      get => this.ConnectionSupport?.Database;
      // Always throws here; derived documents may override to allow setting.
      set => throw new InvalidOperationException();
    }

    public virtual bool ConnectOnActivate => false;

    public IDataConnectionSupport ConnectionSupport
    {
      get => this._connectionSupport;
      set
      {
        // Assigning the same reference does nothing, and a veto from CheckIfCanChangeConnection
        // leaves the current connection in place.
        if (this.ConnectionSupport == value || !this.CheckIfCanChangeConnection(value, false))
          return;
        this.AssignConnectionSupport(value, false);
      }
    }

    public Guid Provider
    {
      get => this.provider;
      private set => this.provider = value;
    }
    #endregion
    #region Connection state
    protected virtual void OnConnectionChanged(IDataConnectionSupport oldConnection)
    {
    }
    #endregion
    #region Handlers
    private void NewConnection_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // A cancelled prompt yields null and keeps the current connection.
      IDataConnection connectionAndAdd = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(Guid.Empty, false);
      if (connectionAndAdd == null)
        return;
      this.ConnectionSupport = connectionAndAdd.ConnectionSupport;
    }

    private void NewConnection_Update(ICommand command, ref CommandStatus status, object instance) => command.Enabled = this.AllowChangeConnection;
    #region - Connection Combo -
    protected virtual void ConnectionCombo_Update(
      ICommand command,
      ref CommandStatus status,
      object instance)
    {
      IListCommand list = (IListCommand) command;
      command.Enabled = this.AllowChangeConnection;
      // Selection, text, items and images are reset before each refill so stale entries never
      // survive.
      list.SelectedIndex = -1;
      list.HighlightItem = (string) null;
      ((ICommand) list).Text = string.Empty;
      list.Clear();
      list.ImageList = (IImageCollection) null;
      this.connectionsList = ((IEnumerable<IDataConnection>) ServiceManager.GetService<IDataConnectionService>().GetConnectionList((IConnectable) this)).Select(c => c.ConnectionSupport);
      // Any() is checked before the current connection is appended, so a connection missing from
      // the service's list cannot alone enable the combo.
      command.Enabled &= this.connectionsList.Any();
      // For example, two listed connections plus a current one not among them give three items,
      // with the current one selected at index 2.
      if (this.ConnectionSupport != null && !this.connectionsList.Contains(this.ConnectionSupport))
        this.connectionsList = MiscUtils.ConcatArgs<IDataConnectionSupport>(this.connectionsList, this.ConnectionSupport);
      foreach (IDataConnectionSupport connectionSupport in this.connectionsList)
      {
        IDataConnectionSupport connectionSupport1 = connectionSupport;
        Guid? categoryId = connectionSupport1.DataConnection?.CategoryId;
        Guid empty = Guid.Empty;
        var provider = connectionSupport1.Provider;
        (string Name, Image Image, int Index, IImageCollection ImagesCollection) viewInfo = SytaTorUtils.GetCategoryViewInfo(categoryId.GetValueOrDefault(empty), provider);
        // The first item's image collection becomes the list's image source.
        if (list.ImageList == null)
          list.ImageList = viewInfo.ImagesCollection;
        // Unnamed or detached connections fall back to their default name.
        list.AddItem((connectionSupport1.DataConnection?.Name ?? connectionSupport1.GetDefaultName()), viewInfo.Index);
        if (this.ConnectionSupport == connectionSupport1)
        {
          list.SelectedIndex = list.Items.Length - 1;
          ((ICommand) list).Text = list.Items[list.SelectedIndex].Text;
        }
      }
      // The highlight marks the application's current connection by name, which may differ from
      // this document's selection.
      list.HighlightItem = SytaTorUtils.GetCurrentConnection(false)?.Name;
    }

    protected virtual void ConnectionCombo_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      IListCommand listCommand = (IListCommand) command;
      // Ignored when changing is not allowed or nothing is selected (index -1).
      if (!this.AllowChangeConnection || listCommand.SelectedIndex <= -1)
        return;
      this.ConnectionSupport = this.connectionsList.ElementAt<IDataConnectionSupport>(listCommand.SelectedIndex);
    }
    #endregion
    #endregion
    #region Command
    /// <summary>
    /// Empty when there is no window or no active view.
    /// </summary>
    public virtual string ShortcutContext => this.Window == null || this.Window.ActiveView == null ? string.Empty : ((DocumentView) this.Window.ActiveView).ShortcutContext;

    public void RegisterCommandHandlers(
      string commandName,
      string commandGroup,
      CommandHandler invoke,
      CommandHandler update)
    {
      this.commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
    }

    public CommandStatus UpdateCommand(ICommand command, object instance) => this.commandTargetHelper.UpdateCommand(command, instance);

    public CommandStatus InvokeCommand(ICommand command, object instance) => this.commandTargetHelper.InvokeCommand(command, instance);
    #endregion
    #region IPropertyProvider
    public virtual object GetProperty(string propertyName)
    {
      if (propertyName == "DocumentTooltipSuffix")
      {
        if (this.ConnectionSupport == null)
          return (object) string.Empty;
        string dBName = this.DatabaseName;
        // Concatenating the database name means switching databases on the same connection string
        // still regenerates the suffix.
        string str1 = this.ConnectionSupport.ConnectionString + dBName;
        if (this.cachedConnectionInfo.ConnectionString != str1)
        {
          this.cachedConnectionInfo.ConnectionString = str1;
          this.cachedConnectionInfo.TooltipSuffix = this.GenerateTooltip(this.ConnectionSupport, dBName);
        }
        return this.cachedConnectionInfo.TooltipSuffix;
      }
      // Only "DocumentTooltipSuffix" is readable, matching IsPropertySupported; any other name
      // throws.
      throw new ArgumentException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", nameof (propertyName), nameof (GetProperty)));
    }

    public virtual bool IsPropertySupported(string propertyName) => propertyName == "DocumentTooltipSuffix";

    /// <summary>
    /// No property is writable, so every call throws.
    /// </summary>
    public virtual void SetProperty(string propertyName, object value) => throw new ArgumentException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", nameof (propertyName), nameof (SetProperty)));
    #endregion
  }
}
