/*
 * Base class for SSIS connection managers that keep their settings in a DbConnectionStringBuilder
 * supplied by the subclass. Subclasses provide the hooks for reading, writing and validating the
 * connection string, for creating the connection, and for handling security values; this class
 * calls those hooks in order. AcquireConnection first checks the product's license state, then
 * merges security info into the builder, creates a connection from the builder's string and opens
 * it, disposing the connection if Open throws. LoadFromXML and SaveToXML persist the connection
 * string as one child element, plus whatever security nodes the subclass reads or writes.
 */
namespace Devart.SSIS.SqlShim
{
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Xml;
  using Microsoft.SqlServer.Dts.Runtime;
  using System.Net;
  using Devart.SSIS.Common;
  using Devart.li;

  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    private const string CONNECTION_STRING = "ConnectionString";
    /// <summary>
    /// Set once by the constructor and shared with subclasses; AcquireConnection and the property
    /// helpers all work on this same builder.
    /// </summary>
    protected DbConnectionStringBuilder builder;
    /// <summary>
    /// License manager cached by GetLicenseManager, looked up on first use or whenever a redetect
    /// is requested.
    /// </summary>
    private LicenseManager _package;

    protected abstract string PersistElementName { get; }

    protected abstract IDbConnection CreateConnection(string connectionString);

    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);

    protected abstract void UpdateConnectionString(string value);

    protected abstract string GetConnectionString();

    protected abstract void AddSecurityInfoToConnectionStringBuilder();

    protected abstract void LoadSecurityInfoFromXml(XmlElement root);

    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    internal abstract ConnectionManagerBase3 Helper { get; }

    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      // A null builder is rejected here, so the other members use builder without checking it
      // again.
      if (builder == null)
        throw new ArgumentNullException("builder");

      this.builder = builder;
    }

    [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    public override string ConnectionString
    {
      get
      {
        // Both directions go through subclass hooks, while AcquireConnection and
        // GetConnectionStringFromBuilder read builder.ConnectionString directly.
        return GetConnectionString();
      }
      set
      {
        UpdateConnectionString(value);
      }
    }

    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // A null or empty message means the string is valid; any other text is raised as one error
      // event with code 0, and the result becomes Failure.
      string validationErrorMessage = this.ValidateConnectionString(this.builder);
      if (!string.IsNullOrEmpty(validationErrorMessage))
      {
        infoEvents.FireError(0, string.Empty, validationErrorMessage, string.Empty, 0);
        return DTSExecResult.Failure;
      }

      return DTSExecResult.Success;
    }

    public override object AcquireConnection(object txn)
    {
      // The license check runs before any connection object is created, so a blocked state throws
      // with nothing to clean up.
      EnsureProductActivated();

      // Security values are merged into the builder first, so the string passed to
      // CreateConnection includes them.
      AddSecurityInfoToConnectionStringBuilder();

      IDbConnection nativeConnection = CreateConnection(builder.ConnectionString);

      try
      {
        nativeConnection.Open();
      }
      catch
      {
        // The unopened connection is disposed, and throw; rethrows the original exception with its
        // stack trace intact, so callers never receive a connection that failed to open.
        nativeConnection.Dispose();
        throw;
      }

      return nativeConnection;
    }

    public override void ReleaseConnection(object connection)
    {
      // The cast throws InvalidCastException for any object that is not an IDbConnection. A null
      // passes the cast and is ignored, and a connection that is already closed is left alone.
      IDbConnection nativeConnection = (IDbConnection)connection;
      if (nativeConnection != null)
        if (!(nativeConnection.State == ConnectionState.Closed))
          nativeConnection.Close();
    }

    internal string GetConnectionStringFromBuilder()
    {
      return builder.ConnectionString;
    }

    protected void UpdateProperty(string propertyName, object value)
    {
      builder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return builder[propertyName];
    }

    internal LicenseManager GetLicenseManager(bool redetectPackage = false)
    {
      // Looks the manager up through Helper only when nothing is cached or redetectPackage is
      // true; otherwise the cached one is reused.
      if (this._package == null || redetectPackage)
        this._package = LicenseManager.Find(Helper);
      return this._package;
    }

    internal void EnsureProductActivated()
    {
      this._package = this.GetLicenseManager(false);
      // Check is called on every activation test, even when the manager came from the cache.
      this._package.Check();
      // Activated, Expired and Trial let the call return. NotInstalled, TrialExpired and
      // Incompatible throw InvalidOperationException with a message naming Helper.ShortName(), and
      // any other state throws as unexpected.
      switch (this._package.State)
      {
        case ProductState.NotInstalled:
          throw new System.InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", (object) this.Helper.ShortName()));
        case ProductState.TrialExpired:
          throw new System.InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", (object) this.Helper.ShortName()));
        case ProductState.Incompatible:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", (object)this.Helper.ShortName(), (object)this._package.ExpirationDate.Value.Date.ToShortDateString()));
        case ProductState.Activated:
        case ProductState.Expired:
        case ProductState.Trial:
          return;
        default:
          throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", (object)this._package.State, (object)this.Helper.ShortName()));
      }
    }

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      // The element name must equal PersistElementName; otherwise a plain Exception is thrown
      // before anything is loaded.
      if (root.Name != this.PersistElementName)
        throw new System.Exception(ComponentStrings.FormatMessage("Persisted element is not of type {0}.", this.PersistElementName));

      XmlNode connStrNode = root.SelectSingleNode(CONNECTION_STRING);
      // If the ConnectionString child is missing, the current settings stay as they are; if it is
      // present, its text goes through the ConnectionString setter and so through
      // UpdateConnectionString.
      if (connStrNode != null)
        this.ConnectionString = connStrNode.InnerText;
      // Security info is read after the connection string has been applied.
      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, this.PersistElementName, string.Empty);

      XmlNode connStr = doc.CreateNode(XmlNodeType.Element, CONNECTION_STRING, string.Empty);
      connStr.InnerText = this.ConnectionString;
      root.AppendChild(connStr);

      SaveSecurityInfoToXml(doc, root);

      // The root is appended to the document itself, and XmlDocument allows only one document
      // element, so doc must not already have one.
      doc.AppendChild(root);
    }

    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      // The Sensitive="1" attribute marks the node's text as a sensitive value for the SSIS
      // package protection handling.
      XmlAttribute securityAttribute = doc.CreateAttribute("Sensitive");
      securityAttribute.Value = "1";

      XmlNode result = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      result.Attributes.Append(securityAttribute);
      result.InnerText = text;
      return result;
    }

    protected void EnableTls12()
    {
      try
      {
        // ORs TLS 1.2 into the current protocol set, keeping the protocols already enabled; any
        // exception is swallowed and the setting stays as it was.
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
      }
      catch { }
    }
    
    protected void EnableTls11And12()
    {
      try
      {
        // Replaces the whole set with TLS 1.0, 1.1 and 1.2, dropping any other protocol enabled
        // before; a failure is ignored in the same way.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                               | SecurityProtocolType.Tls11
                                               | SecurityProtocolType.Tls12;
      }
      catch { }
    }
  }
}
