/*
 * Wraps a pooled Salesforce data connection and exposes its settings (credentials, server,
 * timeout, system objects, proxy and header options) as getter/setter methods that rewrite single
 * connection-string parameters. Setters read the parsed settings through GetOptions, compare, and
 * when the value differs usually close the connection and write the new value through
 * SetConnectionParameter, which reassigns ConnectionString. Every ConnectionString assignment
 * drops the cached proxy settings, so the proxy paths save and restore that cache around the
 * write. Metadata, schema info and record-id queries open the connection and cast its inner
 * connection to ISalesforceClient. Cached header and proxy objects report edits back through
 * change handlers that rewrite the matching parameters.
 */
using Devart.Common;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;
using LocalizedDescriptionAttribute = global::Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescriptionAttribute;

namespace Devart.Data.Salesforce
{
  [DesignerSerializer("Devart.Data.Salesforce.Design.SalesforceConnectionSerializer, Devart.Data.Salesforce.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ToolboxItem(true)]
  [Designer("Devart.Data.Salesforce.Design.SalesforceConnectionDesigner, Devart.Data.Salesforce.Design")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [LocalizedDescription("SalesforceConnection_Description")]
  [ToolboxBitmap(typeof(SalesforceConnection2), "Images.SalesforceConnection.bmp")]
  [DesignTimeVisible(true)]
	internal partial class SalesforceConnection2 : DataConnection, IDbConnection, IDisposable, ICloneable
	{
    /// <summary>
    /// Lazily built from the open inner client by GetMetadataProvider and dropped on Close, so it
    /// never outlives the session it wraps.
    /// </summary>
    private SalesforceMetadataProvider metadataProvider;
    /// <summary>
    /// Cached proxy view of the connection string; set to null by every ConnectionString assignment
    /// and rebuilt on the next GetProxySettings.
    /// </summary>
    private CommonConstants proxySettings;
    /// <summary>
    /// Lazily built by GetEventHandlers; its change handler is detached in Dispose.
    /// </summary>
    private HeaderOptions headerOptions;

    public SalesforceConnection2()
      : base(ServiceFactory.GetInstance())
		{
		}

    public SalesforceConnection2(string connectionString)
      : this()
    {
      ConnectionString = connectionString;
    }

    internal SalesforceConnection2(SalesforceConnection2 connection)
			: base(connection)
		{
		}

    #region Open/Close

    /// <summary>
    /// Calling Open on an open connection does nothing; a failed open is retried once through
    /// Reconnect, and the original exception is rethrown with its stack only when Reconnect returns
    /// false.
    /// </summary>
    public override void Open()
    {
      if (State == ConnectionState.Open)
        return;

      try
      {
        base.Open();
      }
      catch (System.Exception)
      {
        if (!Reconnect())
          throw;
      }
    }

    public override void Close()
    {
      base.Close();

      this.metadataProvider = null;
    }

    #endregion

		#region IClonable implementation

    /// <summary>
    /// Uses the copy constructor, which hands the source connection to the base class; the cached
    /// provider, proxy and header objects are not set on the clone.
    /// </summary>
    public SalesforceConnection2 CloneConnection()
		{
			return new SalesforceConnection2(this);
		}

		object ICloneable.Clone()
		{
			return CloneConnection();
		}

		#endregion

    #region CreateCommand

    public SalesforceCommand CreateTypedCommand()
    {
      return (SalesforceCommand) CreateDbCommand();
    }

    #endregion

    #region GetSchemaInfo

    public UserSessionInfo GetSchemaInfo()
    {
      // The cast throws InvalidCastException if the opened inner connection is not an
      // ISalesforceClient; the same holds for the other methods that open the connection.
      return ((ISalesforceClient)OpenConnection().GetInnerConnection()).GetSettings();
    }
    #endregion

    #region GetObjectInfos

    public EnumFieldInfo[] GetObjectInfos(string sobjectType)
    {
      ISalesforceClient session = (ISalesforceClient)OpenConnection().GetInnerConnection();
      IMetadataProvider metadata = (IMetadataProvider)session.Connection;

      return metadata.GetMetadataTypes(sobjectType);
    }

    #endregion

		#region GetUpdatedRecordIds

		public string[] GetUpdatedRecordIds(string arg_schemaName, DateTime arg_start, DateTime arg_end)
		{
      ISalesforceClient session = (ISalesforceClient) OpenConnection().GetInnerConnection();
      // Resolves the given name to the name the client uses before querying; GetColumn's result
      // must not be null.
      string name = session.Connection.GetColumn(arg_schemaName).Name;

      DateTime latestDateCovered;
      // The out value for the latest covered date is discarded; only the id array is returned.
      return session.GetDeletedIds(name, arg_start, arg_end, out latestDateCovered);
		}
		#endregion

		#region GetDeletedRecordIds

		public string[] GetDeletedRecordIds(string arg_schemaName, DateTime arg_start, DateTime arg_end)
		{
      ISalesforceClient session = (ISalesforceClient) OpenConnection().GetInnerConnection();
      string name = session.Connection.GetColumn(arg_schemaName).Name;

      DateTime latestDateCovered;
      return session.GetUpdatedIds(name, arg_start, arg_end, out latestDateCovered);
		}
		#endregion

    #region DbProviderFactory

    protected override DbProviderFactory DbProviderFactory
    {
      get { return SalesforceProviderFactory.Instance; }
    }
    #endregion

    #region HeaderOptions

    public HeaderOptions GetEventHandlers()
    {
      // The first call clones the header store from the parsed settings, or creates empty options
      // when the settings are not Salesforce settings, and then hooks HeaderOptionChanged so later
      // edits reach the connection string.
      if (this.headerOptions == null)
      {
        SalesforceConnectionSettings options = GetOptions() as SalesforceConnectionSettings;

        if (options != null)
          this.headerOptions = (HeaderOptions)options.GetParameterStore().Clone();
        else
          this.headerOptions = new HeaderOptions();

        this.headerOptions.AddChangeHandler(new LogEventHandler(this.HeaderOptionChanged));
      }

      return this.headerOptions;
    }

    #endregion

    #region ConnectionString

    public override string ConnectionString
    {
      get
      {
        return base.ConnectionString;
      }
      set
      {
        base.ConnectionString = value;
        // SetConnectionParameter also ends here, so any parameter write drops the cached proxy
        // object; OptionsModified and ChangeConnectionParameter restore it afterwards.
        this.proxySettings = null;
      }
    }

    #endregion

    #region State

    public new ConnectionState State
    {
      get
      {
        return base.State;
      }
    }
    #endregion

    #region StatePriv
    public new void SetState(ConnectionState state)
    {
      // Any state other than Closed, such as Connecting or Broken, opens the connection.
      if (state == ConnectionState.Closed) Close(); else Open();
    }
    #endregion

    #region ServerVersion

    public string GetServerVersion()
    {
      return base.ServerVersion;
    }
    #endregion

    #region ConnectionTimeout

    public new int ConnectionTimeout
    {
      get
      {
        return base.ConnectionTimeout;
      }
    }
    #endregion

    #region ConnectionTimeoutPriv

    /// <summary>
    /// Unlike the credential setters, this does not close the connection first, and it writes
    /// nothing when the value is unchanged.
    /// </summary>
    public void SetConnectionTimeout(int connectionTimeout)
    {
      if (this.ConnectionTimeout != connectionTimeout)
        SetConnectionParameter("Connection Timeout", connectionTimeout);
    }
    #endregion

    #region DefaultConnectionTimeoutPriv
    protected int GetDefaultTimeout()
    {
      SalesforceConnectionSettings options = GetOptions() as SalesforceConnectionSettings;
      // Falls back to 15 when the parsed options are not Salesforce settings.
      if (options == null)
        return 15;
      return options.ConnectionTimeout;
    }
    #endregion

    #region Server

    public string GetServer()
    {
      return GetServerName();
    }

    public void SetServer(string servers)
    {
      SetServerName(servers);
    }
    #endregion

    #region UserId

    public string GetUserId()
    {
      SalesforceConnectionSettings options = GetOptions() as SalesforceConnectionSettings;
      if (options == null)
        return string.Empty;
      return options.GetUserId();
    }

    /// <summary>
    /// An unchanged value leaves the connection open; a new one closes it before the parameter is
    /// rewritten. The same pattern is used for password, security token and system objects.
    /// </summary>
    public void SetUserId(string value)
    {
      if (GetUserId() != value)
      {
        Close();

        this.SetConnectionParameter("User Id", value);
      }
    }

    #endregion

    #region Password
    public string GetPassword()
    {
      SalesforceConnectionSettings options = GetOptions() as SalesforceConnectionSettings;
      if (options == null)
        return string.Empty;
      return options.GetPassword();
    }

    public void SetPassword(string value)
    {
      if (GetPassword() != value)
      {
        Close();

        this.SetConnectionParameter("Password", value);
      }
    }
    #endregion

    #region SecurityToken

    public string GetSecurityToken()
    {
      SalesforceConnectionSettings options = GetOptions() as SalesforceConnectionSettings;
      if (options == null)
        return string.Empty;
      return options.GetSecurityToken();
    }

    public void SetSecurityToken(string value)
    {
      if (GetSecurityToken() != value)
      {
        Close();

        this.SetConnectionParameter("Security Token", value);
      }
    }
    #endregion

    #region SystemObjects
    public bool GetSystemObjects()
    {
      SalesforceConnectionSettings options = GetOptions() as SalesforceConnectionSettings;
      if (options == null)
        return false;
      return options.GetSystemObjects();
    }

    public void SetSystemObjects(bool value)
    {
      if (GetSystemObjects() != value)
      {
        Close();
        this.SetConnectionParameter("System Objects", value);
      }
    }
    #endregion

    #region ProxySettings

    public CommonConstants GetProxySettings()
    {
      if (this.proxySettings == null)
      {
        SalesforceConnectionSettings options = GetOptions() as SalesforceConnectionSettings;
        if (options != null)
          this.proxySettings = new CommonConstants(options.InitializationCommand, options.ProxyPort, options.ProxyUser, options.ProxyPassword);
        else
          this.proxySettings = new CommonConstants();

        // Edits to the returned object call OptionsModified, which writes them back as Proxy Host,
        // Port, User and Password.
        this.proxySettings.AddChangeHandler(new ProxyChangeHandler(this.OptionsModified));
      }

      return this.proxySettings;
    }

    public void SetProxySettings(CommonConstants value)
    {
      // Compared by reference: assigning the same instance does nothing, while an equal but
      // different instance moves the handler and rewrites the parameters.
      if (this.proxySettings != value)
      {
        if (this.proxySettings != null)
          this.proxySettings.RemoveChangeHandler(new ProxyChangeHandler(this.OptionsModified));
        if (value != null)
          value.AddChangeHandler(new ProxyChangeHandler(this.OptionsModified));
        this.proxySettings = value;

        // Notify that options were changed
        this.OptionsModified();
      }
    }

    #endregion

    #region MetadataProvider
    public SalesforceMetadataProvider GetMetadataProvider()
    {
      // Building the provider opens the connection if needed; the instance is reused until Close
      // clears it.
      if (this.metadataProvider == null)
        this.metadataProvider = new SalesforceMetadataProvider((ISalesforceClient)OpenConnection().GetInnerConnection());
      return this.metadataProvider;
    }
    #endregion

    #region Static Methods

		public static void DisablePooling()
		{
			SetPooling(false);
		}

		public static void SetPooling(bool value)
		{
			ServiceFactory.GetInstance().SetPooling(value);
		}

		public static void ReleaseConnection(SalesforceConnection2 connection)
		{
			// Clears every pool of the shared factory instance, whatever connection is passed.
			ServiceFactory.GetInstance().ClearAllPools();
		}
    #endregion

    protected override void Dispose(bool disposing)
		{
      // Only the header handler is detached here, and only when disposing managed state.
      if (disposing && this.headerOptions != null)
        this.headerOptions.RemoveChangeHandler(new LogEventHandler(this.HeaderOptionChanged));

			base.Dispose(disposing);
		}

    #region Overrides

    #region GetServerPriv
    protected string GetServerName()
    {
      SalesforceConnectionSettings options = GetOptions() as SalesforceConnectionSettings;
      if (options == null)
        return string.Empty;
      return options.GetServer();
    }
    #endregion

    #region SetServerPriv
    /// <summary>
    /// An open connection is closed, updated and reopened, so it stays open on the new server; a
    /// closed one is only updated.
    /// </summary>
    protected void SetServerName(string arg_server)
    {
      if (this.GetServer() != arg_server)
      {
        if (this.State == System.Data.ConnectionState.Open)
        {
          this.Close();
          this.SetConnectionParameter("Server", arg_server);
          this.Open();
        }
        else
          this.SetConnectionParameter("Server", arg_server);
      }
    }
    #endregion
    #endregion

    #region Privates
    
    #region OptionsModified
    /// <summary>
    /// Closes, then writes all four proxy parameters. A null proxy object writes empty strings and
    /// port 3128. Because each write clears the cache through ConnectionString, the object saved in
    /// localOptions is put back afterwards, or dropped and unhooked when IsValid is false.
    /// </summary>
    private void OptionsModified()
    {
      Close();
      CommonConstants localOptions = this.proxySettings;

      this.SetConnectionParameter("Proxy Host", localOptions == null ?  string.Empty : localOptions.Host);
      this.SetConnectionParameter("Proxy Port", localOptions == null? 3128 : localOptions.Port);
      this.SetConnectionParameter("Proxy User", localOptions == null ? string.Empty : localOptions.UserId);
      this.SetConnectionParameter("Proxy Password", localOptions == null ? string.Empty : localOptions.Password);

      if (localOptions == null || localOptions.IsValid)
      {
        this.proxySettings = localOptions;
      }
      else
      {
        this.proxySettings = null;
        localOptions.RemoveChangeHandler(new ProxyChangeHandler(this.OptionsModified));
      }
    }

	  /// <summary>
	  /// Same save-and-restore of the proxy cache as OptionsModified, but for one arbitrary
	  /// parameter.
	  /// </summary>
	  private void ChangeConnectionParameter(string arg_paramName, object arg_paramValue)
	  {
		  Close();
		  CommonConstants localOptions = this.proxySettings;

		  this.SetConnectionParameter(arg_paramName, arg_paramValue);

		  if (localOptions == null || localOptions.IsValid)
		  {
			  this.proxySettings = localOptions;
		  }
		  else
		  {
			  this.proxySettings = null;
			  localOptions.RemoveChangeHandler(new ProxyChangeHandler(this.OptionsModified));
		  }
	  }
    #endregion

    private void ResetConnectionOptions()
    {
      this.proxySettings = null;
      // With the cache already null, OptionsModified writes the empty defaults (port 3128) into
      // the connection string.
      this.OptionsModified();
    }
    private bool IsValidConnectionOptions()
    {
      if (this.proxySettings != null)
        return this.proxySettings.IsValid;
      // A missing proxy object counts as invalid.
      return false;
    }

    /// <summary>
    /// Round-trips the whole connection string through the builder so that only one key changes;
    /// the ConnectionString setter then clears the proxy cache.
    /// </summary>
    private void SetConnectionParameter(string arg_paramName, object arg_paramValue)
    {
      SalesforceConnectionStringBuilder builder = new SalesforceConnectionStringBuilder(ConnectionString);
      builder[arg_paramName] = arg_paramValue;
      ConnectionString = builder.ConnectionString;
    }

    private void HeaderOptionChanged(string arg_paramName, object arg_paramValue)
    {
      // The parameter is written to the connection string first; if a wrapped session is live, the
      // complete header options are also pushed to its client, so the change applies without
      // reopening.
      SetConnectionParameter(arg_paramName, arg_paramValue);
      WrappedConnection session = InternalConnection as WrappedConnection;
      if (session != null)
          ((ISalesforceClient)session.GetInnerConnection()).SetOptions(this.headerOptions);
    }
    #endregion
	}
}
