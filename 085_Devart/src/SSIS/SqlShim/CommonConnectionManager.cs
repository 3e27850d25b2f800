#region Using Directives

using System;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.Data.Common;
using System.Net;

using Microsoft.SqlServer.Dts.Runtime;

using Devart.SSIS.Common;
using Devart.li;
#endregion // Using Directives

namespace Devart.SSIS.SqlShim
{
  /// <summary>
  /// Base definition of the connection managers.
  /// </summary>
  public abstract class CommonConnectionManager: ConnectionManagerBase, IDTSComponentPersist
  {
    private const string ConnectionStringNodeName = "ConnectionString";

    /// <summary>
    /// A builder of the connection string.
    /// </summary>
    protected DbConnectionStringBuilder builder;

    private ProductLicense license;

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the CommonConnectionManager class.
    /// </summary>
    /// <param name="builder">
    ///		A builder of a connection string.
    /// </param>
    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      // Every property access goes through this builder, so a null one is rejected at construction
      // rather than on first use.
      if (builder == null)
        throw new ArgumentNullException("builder");
      this.builder = builder;
    }
    #endregion	// Constructor

    /// <summary>
    /// Gets and sets the connection string of the connection manager.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    /// <summary>
    /// Checks the validity of the connection string for the specified builder.
    /// </summary>
    /// <param name="infoEvents">
    ///		The events to fire aboit an error found.
    /// </param>
    /// <returns>
    ///   <see cref="Microsoft.SqlServer.Dts.Runtime.DTSExecResult"/>.Success if the connection string is valid; otherwise, <see cref="Microsoft.SqlServer.Dts.Runtime.DTSExecResult"/>.Faliure.
    /// </returns>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // Validation checks the live builder, which may hold secrets that the masked
      // ConnectionString property does not show.
      string errorMessage = ValidateConnectionString(builder);
      if (!String.IsNullOrEmpty(errorMessage))
      {
        // Error code 0 and empty source and help fields; only the message carries information.
        infoEvents.FireError(0, String.Empty, errorMessage, String.Empty, 0);
        return DTSExecResult.Failure;
      }
      return DTSExecResult.Success;
    }

    /// <summary>
    /// Opens and returns a new connection object.
    /// </summary>
    /// <param name="txn">
    ///	This parameter on the SDK is deprecated. The Connection Manager must open a new connection.
    /// </param>
    /// <returns>
    /// Connection to the database <see cref="System.Data.IDbConnection"/>
    /// </returns>
    public override object AcquireConnection(Object txn)
    {
      // The licence is checked before any secrets are added or a network connection is made, so an
      // unlicensed product fails without contacting the service.
      EnsureProductActivated();

      // Secrets must be put back into the builder before its connection string is read, or the
      // connection would open without credentials.
      AddSecurityInfoToConnectionStringBuilder();
      IDbConnection conn = CreateConnection(builder.ConnectionString);
      try
      {
        conn.Open();
      }
      catch
      {
        conn.Dispose();
        throw;
      }

      return conn;
    }

    /// <summary>
    /// Performs closing the specified connection.
    /// </summary>
    /// <param name="connection">
    ///		The current database connection.
    /// </param>
    public override void ReleaseConnection(Object connection)
    {
      IDbConnection conn = (IDbConnection)connection;
      // A null connection or one that is already closed is ignored, so releasing twice is
      // harmless.
      if (conn != null && conn.State != ConnectionState.Closed)
        conn.Close();
    }

    #region Class internal methods

    internal string BuildConnectionString()
    {
      return builder.ConnectionString;
    }

    /// <summary>
    /// Gets the product license, loading it when needed.
    /// </summary>
    internal ProductLicense LoadLicense(bool reload = false)
    {
      // The licence is created once and cached; pass reload to force a new instance.
      if (license == null || reload)
        license = ProductLicense.Create(Helper);
      return license;
    }

    /// <summary>
    /// Checks that the product can be used.
    /// </summary>
    internal void EnsureProductActivated()
    {
      license = LoadLicense(false);
      // Refresh runs on every acquire, so a licence state change is picked up without recreating
      // the manager.
      license.Refresh();
      switch (license.GetState())
      {
        case ProductState.Activated:
        // Expired still allows use; only TrialExpired, Incompatible, NotInstalled and unknown
        // states block connecting.
        case ProductState.Expired:
        case ProductState.Trial:
          return;
        case ProductState.NotInstalled:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetShortName()));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetShortName()));
        case ProductState.Incompatible:
          // This message reads the subscription expiration Value directly, so that state relies on
          // the licence supplying a date.
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} subscription was expired. You can use Devart SSIS versions released before {1}.",
            Helper.GetShortName(), license.GetSubscriptionExpiration().Value.Date.ToShortDateString()));
        default:
          throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", license.GetState(), Helper.GetShortName()));
      }
    }

    #endregion // Class internal methods

    #region Abstract members

    /// <summary>
    /// Abstract member to get the element name of the XML element where the connection manager should be serialized.
    /// </summary>
    protected abstract string PersistElementName { get; }

    /// <summary>
    /// Creates the specific connection object.
    /// </summary>
    protected abstract IDbConnection CreateConnection(string connectionString);

    /// <summary>
    /// Checks the specified connection builder for missing connection properties.
    /// </summary>
    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);

    /// <summary>
    /// Defines a property value of the connection string builder.
    /// </summary>
    /// <param name="propertyName">A name of a property to set.</param>
    /// <param name="value">A value to set.</param>
    protected void UpdateProperty(string propertyName, object value)
    {
      // Every property passes through the builder indexer, so the connection string is the single
      // store for all settings.
      builder[propertyName] = value;
    }

    /// <summary>
    /// Gets the property value from the connection string builder.
    /// </summary>
    /// <param name="propertyName">A name of a property to get.</param>
    /// <returns>The value as <see cref="System.Object"/></returns>
    protected object GetPropertyValue(string propertyName)
    {
      return builder[propertyName];
    }

    /// <summary>
    /// Validates a string to be a valid connection string and performs an appropriate action.
    /// </summary>
    /// <param name="value">A string to validate.</param>
    protected abstract void UpdateConnectionString(string value);

    /// <summary>
    /// Gets a valid connection string for the current connection manager.
    /// </summary>
    protected abstract string GetConnectionString();

    /// <summary>
    /// An optional call to add the password to the connection builder.
    /// </summary>
    protected abstract void AddSecurityInfoToConnectionStringBuilder();

    /// <summary>
    /// Performs connection manager specific persistance.
    /// </summary>
    /// <param name="root">An XML element containing connection manager data.</param>
    protected abstract void LoadSecurityInfoFromXml(XmlElement root);

    /// <summary>
    /// Performs connection manager specific persistance.
    /// </summary>
    /// <param name="doc">A document to serialize to.</param>
    /// <param name="root">A root element of the serialized connection manager.</param>
    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    /// <value>
    ///	Gets helper class instance which contains all product specific stuff
    /// </value>
    internal abstract SsisComponentBase Helper { get; }
    #endregion // Abstract members

    #region IDTSComponentPersist members
    /// <summary>
    /// Loads the connection manager from an XML element.
    /// </summary>
    /// <param name="root ">An XML element containing the serialized class. </param>
    /// <param name="infoEvents">The events to fire.</param>
    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      // Loading is refused when the element name does not match this manager type, which stops XML
      // of another manager from being read in.
      if (root.Name != PersistElementName)
      {
        throw new Exception(ComponentStrings.FormatMessage("Persisted element is not of type {0}.", PersistElementName));
      }

      XmlNode node = root.SelectSingleNode(ConnectionStringNodeName);
      if (node != null)
      {
        // Assigning through the ConnectionString property calls the derived
        // UpdateConnectionString, which may keep secrets that the string lacks.
        ConnectionString = node.InnerText;
      }
      // Secrets are loaded after the connection string so the Sensitive entries override any
      // masked values taken from the string.
      LoadSecurityInfoFromXml(root);
    }

    /// <summary>
    /// Saves the connection manager to an XML element.
    /// </summary>
    /// <param name="doc">The document that contains the connection manager.</param>
    /// <param name="infoEvents">The events to fire.</param>
    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);
      XmlNode node = doc.CreateNode(XmlNodeType.Element, ConnectionStringNodeName, string.Empty);

      // The getter returns the derived GetConnectionString output, which is where secrets are
      // masked before they reach the plain node.
      node.InnerText = ConnectionString;

      root.AppendChild(node);

      // Secrets go into their own child elements so they can be flagged as sensitive rather than
      // stored inside the connection string.
      SaveSecurityInfoToXml(doc, root);

      doc.AppendChild(root);
    }
    #endregion

    #region Protected methods for implementing IDTSComponentPersist

    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      // The Sensitive="1" attribute marks the node as a secret entry so the package protection
      // level applies to it.
      XmlAttribute xa = doc.CreateAttribute("Sensitive");
      xa.Value = "1";
      
      XmlNode xn = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      xn.Attributes.Append(xa);
      xn.InnerText = text;
      return xn;
    }
    #endregion

    protected void EnableTls12()
    {
      try
      {
        // OR-ing keeps the protocols already enabled in the process and adds TLS 1.2.
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
      }
      catch
      {

      }
    }

    protected void EnableTls11And12()
    {
      try
      {
        var protocol = SecurityProtocolType.Tls
          | SecurityProtocolType.Tls11
          | SecurityProtocolType.Tls12;

        // Unlike EnableTls12, this replaces the whole process-wide setting with exactly TLS 1.0,
        // 1.1 and 1.2.
        ServicePointManager.SecurityProtocol = protocol;
      }
      catch 
      {

      }
    }
  }
}
