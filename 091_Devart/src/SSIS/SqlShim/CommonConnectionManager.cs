/*
 * Base for SSIS connection managers that wrap an ADO.NET connection-string builder. The
 * ConnectionString property, validation, connection creation and XML persistence are routed to
 * abstract members that derived classes implement. This class adds the license check in
 * AcquireConnection and a shared XML layout: a root element named by PersistElementName with a
 * ConnectionString child followed by security nodes. The LicenseInfo is loaded through Helper and
 * cached.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Xml;
using Devart.Licensing;
using Devart.SSIS.Common;
using System.Resources;

namespace Devart.SSIS.SqlShim
{
  public abstract class CommonConnectionManager: Microsoft.SqlServer.Dts.Runtime.ConnectionManagerBase, Microsoft.SqlServer.Dts.Runtime.IDTSComponentPersist
  {
    private const string ConnectionStringElementName = "ConnectionString";

    /// <summary>
    /// Never null, because the constructor rejects null and every property accessor indexes it
    /// directly.
    /// </summary>
    protected System.Data.Common.DbConnectionStringBuilder builder;

    private LicenseInfo licenseInfo;

    #region Constructor
    public CommonConnectionManager(System.Data.Common.DbConnectionStringBuilder builder)
      : base()
    {
      if (builder == null)
        throw new ArgumentNullException("builder");
      
      this.builder = builder;
    }
    #endregion

    #region Properties
    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }
    #endregion

    #region Overridings
    public override Microsoft.SqlServer.Dts.Runtime.DTSExecResult Validate(Microsoft.SqlServer.Dts.Runtime.IDTSInfoEvents infoEvents)
    {
      // Any non-empty message is raised as an error event and fails validation; null or empty
      // means success.
      string message = ValidateConnectionString(builder);
      if (!String.IsNullOrEmpty(message))
      {
        infoEvents.FireError(0, String.Empty, message, String.Empty, 0);
        return Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Failure;
      }
      return Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success;
    }

    /// <summary>
    /// The license is checked first, then security details are merged into the builder so that the
    /// connection string used includes them. A connection that fails to open is disposed before the
    /// exception propagates.
    /// </summary>
    public override object AcquireConnection(object txn)
    {
      EnsureLicensed();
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
    /// Only closes the connection; connections that are null or already closed are left alone.
    /// </summary>
    public override void ReleaseConnection(object connection)
    {
      IDbConnection conn = (IDbConnection)connection;

      if (conn != null && conn.State != ConnectionState.Closed)
        conn.Close();
    }
    #endregion

    internal string GetConnectionStringValue()
    {
      return this.builder.ConnectionString;
    }

    #region Common Implementation

    protected void UpdateProperty(string propertyName, object value)
    {
      builder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return builder[propertyName];
    }

    /// <summary>
    /// Loaded on first use or when a reload is forced, and reused otherwise.
    /// </summary>
    internal LicenseInfo GetLicense(bool forceLicenseReload = false)
    {
      if (licenseInfo == null || forceLicenseReload)
        licenseInfo = LicenseInfo.Load(Helper);

      return licenseInfo;
    }

    /// <summary>
    /// Activated, Expired and Trial let the connection proceed, while not installed, trial expired,
    /// incompatible and any unknown state throw InvalidOperationException. The Incompatible message
    /// relies on ExpirationDate, which Load sets for that state.
    /// </summary>
    internal void EnsureLicensed()
    {
      licenseInfo = GetLicense(false);

      this.licenseInfo.GetStatusMessage();
      switch (licenseInfo.State)
      {
        case ProductState.NotInstalled:
          throw new System.InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetConnectionTypeName()));
        case ProductState.TrialExpired:
          throw new System.InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetConnectionTypeName()));
        case ProductState.Incompatible:
          throw new System.InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} subscription was expired. You can use Devart SSIS versions released before {1}.",
            Helper.GetConnectionTypeName(), this.licenseInfo.ExpirationDate.Value.Date.ToShortDateString()));
        case ProductState.Activated:
        case ProductState.Expired:
        case ProductState.Trial:
          break;
        default:
          throw new System.InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", licenseInfo.State, Helper.GetConnectionTypeName()));
      }
    }

    /// <summary>
    /// Security info is loaded after the connection string. A derived UpdateConnectionString that
    /// replaces the builder content therefore runs first and cannot discard the key restored from
    /// XML.
    /// </summary>
    public void LoadFromXML(XmlElement root, Microsoft.SqlServer.Dts.Runtime.IDTSInfoEvents infoEvents)
    {
      if (root.Name != PersistElementName)
        throw new Exception(string.Format("Persisted element is not of type {0}.", PersistElementName));

      XmlNode node = root.SelectSingleNode(ConnectionStringElementName);
      if (node != null)
        this.ConnectionString = node.InnerText;

      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(System.Xml.XmlDocument doc, Microsoft.SqlServer.Dts.Runtime.IDTSInfoEvents infoEvents)
    {
      // The root is appended to the document last, after its children and security nodes are
      // built.
      XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);

      XmlNode node = doc.CreateNode(XmlNodeType.Element, ConnectionStringElementName, string.Empty);
      node.InnerText = this.ConnectionString;
      root.AppendChild(node);

      SaveSecurityInfoToXml(doc, root);

      doc.AppendChild(root);
    }

    /// <summary>
    /// Builds an element that carries the attribute Sensitive="1" and holds the value as its text.
    /// </summary>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      XmlAttribute securityAttribute = doc.CreateAttribute("Sensitive");
      securityAttribute.Value = "1";

      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(securityAttribute);
      node.InnerText = text;

      return node;
    }

    /// <summary>
    /// ORs TLS 1.2 into the process-wide protocol set, keeping the protocols already enabled;
    /// failures are ignored.
    /// </summary>
    protected void EnableTls12()
    {
      try
      {
        System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
      }
      catch
      {
      }
    }

    /// <summary>
    /// Replaces the process-wide protocol set with exactly TLS 1.0, 1.1 and 1.2; failures are
    /// ignored.
    /// </summary>
    protected void EnableTls11And12()
    {
      try
      {
        System.Net.SecurityProtocolType protocol = System.Net.SecurityProtocolType.Tls;
        protocol |= System.Net.SecurityProtocolType.Tls11;
        protocol |= System.Net.SecurityProtocolType.Tls12;

        System.Net.ServicePointManager.SecurityProtocol = protocol;
      }
      catch
      {
      }
    }

    #endregion

    #region Implementations for CommonConnectionManager-derived classes
    /// <summary>
    /// Name of the XML element the connection manager is persisted to
    /// </summary>
    protected abstract string PersistElementName { get; }

    /// <summary>
    /// Creates a connection using the connectionString
    /// </summary>
    /// <returns>connection</returns>
    protected abstract System.Data.IDbConnection CreateConnection(string connectionString);

    /// <summary>
    /// Returns an error message, or null or empty when the settings are acceptable.
    /// </summary>
    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);

    protected abstract void UpdateConnectionString(string value);

    protected abstract string GetConnectionString();

    /// <summary>
    /// Called on every AcquireConnection before the builder's connection string is read.
    /// </summary>
    protected abstract void AddSecurityInfoToConnectionStringBuilder();

    protected abstract void LoadSecurityInfoFromXml(XmlElement root);

    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    /// <summary>
    /// Supplies the names and class id that LicenseInfo.Load uses to find the license and trial key
    /// files.
    /// </summary>
    internal abstract ConnectionManagerBase2 Helper { get; }
#endregion
  }

}
