/*
 * Base for SSIS connection managers that keep all settings in one DbConnectionStringBuilder passed
 * to the constructor. Subclasses supply how the connection string is exposed and parsed, how
 * connections are created and validated, and how credentials are persisted. AcquireConnection
 * checks the product state, lets the subclass add credentials to the builder, then creates and
 * opens a connection from the builder's string. SaveToXML and LoadFromXML persist a root element
 * holding a ConnectionString child followed by the subclass security nodes, and loading sets the
 * connection string before reading those nodes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.Common;
using System.Xml;
using System.Net;
using Devart.li;
using Devart.SSIS.Common;

namespace Devart.SSIS.SqlShim
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    /// <summary>
    /// Shared settings store used by UpdateProperty, GetPropertyValue, Validate and
    /// AcquireConnection; the constructor sets it once and rejects null.
    /// </summary>
    protected DbConnectionStringBuilder builder;
    private const string CONNECTION_STRING_ELEMENT_NAME = "ConnectionString";

    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      if (builder == null)
        throw new ArgumentNullException("builder");

      this.builder = builder;
    }

    protected abstract string PersistElementName { get; }


    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    /// <summary>
    /// Writes through the builder indexer by keyword name, so the name must be one the builder
    /// recognizes.
    /// </summary>
    protected void UpdateProperty(string propertyName, object value)
    {
      builder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return builder[propertyName];
    }

    protected abstract IDbConnection CreateConnection(string connectionString);
    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);
    protected abstract void UpdateConnectionString(string value);
    protected abstract string GetConnectionString();

    internal abstract ConnectionManagerHelper Helper { get; }

    /// <summary>
    /// Returns the builder's raw string, unlike the ConnectionString property, which goes through
    /// GetConnectionString.
    /// </summary>
    internal string GetBuilderConnectionString()
    {
      return builder.ConnectionString;
    }

    /// <summary>
    /// A null or empty message from ValidateConnectionString means success. Otherwise the message
    /// is raised as an error with code 0 and Failure is returned.
    /// </summary>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      string err = ValidateConnectionString(builder);
      if (!string.IsNullOrEmpty(err))
      {
        infoEvents.FireError(0, string.Empty, err, string.Empty, 0);
        return DTSExecResult.Failure;
      }
      return DTSExecResult.Success;
    }
    protected abstract void AddSecurityInfoToConnectionStringBuilder();

    /// <summary>
    /// Product state is checked before anything is built, and credentials are added to the builder
    /// before its string is read. If Open throws, the connection is disposed and the original
    /// exception is rethrown with its stack intact.
    /// </summary>
    public override object AcquireConnection(object txn)
    {
      EnsureProductActivated();
      AddSecurityInfoToConnectionStringBuilder();
      IDbConnection aConnection = CreateConnection(builder.ConnectionString);
      try
      {
        aConnection.Open();
      }
      catch
      {
        aConnection.Dispose();
        throw;
      }
      return aConnection;
    }

    /// <summary>
    /// A null or already closed connection is left alone; the connection is closed, not disposed.
    /// </summary>
    public override void ReleaseConnection(object connection)
    {
      IDbConnection aConnection = (IDbConnection)connection;
      if (aConnection != null && aConnection.State != ConnectionState.Closed)
        aConnection.Close();
    }

    private Devart.li.LicenseManager licenseManager;

    /// <summary>
    /// Caches one LicenseManager per instance; refreshNeeded forces a new one to be obtained from
    /// Helper.
    /// </summary>
    internal Devart.li.LicenseManager GetLicenseManager(bool refreshNeeded = false)
    {
      if (licenseManager == null || refreshNeeded)
        licenseManager = Devart.li.LicenseManager.Get(Helper);
      return licenseManager;
    }

    /// <summary>
    /// Returns normally only for Activated, Expired and Trial. Every other state throws
    /// InvalidOperationException, and the default case covers states not listed.
    /// </summary>
    internal void EnsureProductActivated()
    {
      licenseManager = GetLicenseManager();
      licenseManager.Validate();

      switch (licenseManager.GetState())
      {
				case ProductState.NotInstalled:
					throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetVSShortName()));
				case ProductState.TrialExpired:
					throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetVSShortName()));
				case ProductState.Incompatible:
					throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.GetVSShortName(), licenseManager.GetAvailableForProductVersionsToDate().Value.Date.ToShortDateString()));
				default:
					throw new InvalidOperationException(String.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", licenseManager.GetState(), Helper.GetVSShortName()));
				case ProductState.Activated:
				case ProductState.Expired:
				case ProductState.Trial:
					break;
      }
    }

    /// <summary>
    /// Throws if the root element has a different name; a missing ConnectionString child leaves the
    /// current settings in place.
    /// </summary>
    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      if (root.Name != PersistElementName)
        throw new Exception(StrHelper.Format("Persisted element is not of type {0}.", PersistElementName));

      XmlNode aNode = root.SelectSingleNode(CONNECTION_STRING_ELEMENT_NAME);
      if (aNode != null)
        ConnectionString = aNode.InnerText;

      LoadSecurityInfoFromXml(root);
    }

    protected abstract void LoadSecurityInfoFromXml(XmlElement root);

    /// <summary>
    /// Builds a new root element and appends it to doc itself, writing the ConnectionString child
    /// before the security nodes.
    /// </summary>
    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement element = doc.CreateElement(string.Empty, PersistElementName, string.Empty);
      XmlNode aNode = doc.CreateNode(XmlNodeType.Element, CONNECTION_STRING_ELEMENT_NAME, string.Empty);
      aNode.InnerText = ConnectionString;
      element.AppendChild(aNode);

      SaveSecurityInfoToXml(doc, element);

      doc.AppendChild(element);
    }

    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    /// <summary>
    /// Creates an element holding the given text and a Sensitive attribute set to "1".
    /// </summary>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      XmlAttribute attr = doc.CreateAttribute("Sensitive");
      attr.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(attr);
      node.InnerText = text;
      return node;
    }

    /// <summary>
    /// Enables TLS1.2 mode
    /// </summary>
    protected void EnableTls12()
    {
      try
      {
        // ORs TLS 1.2 into the current setting so protocols already enabled stay enabled; if the
        // platform rejects the value, the setting is left as it was.
        ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12;
      }
      catch
      {
        // TLS 1.2 and above are not supported
      }
    }

    /// <summary>
    /// Unlike EnableTls12, replaces the whole setting with exactly TLS 1.0, 1.1 and 1.2, dropping
    /// any other protocol enabled before. Errors are swallowed the same way.
    /// </summary>
    protected void EnableTls11And12()
    {
      try
      {
        var protocols = SecurityProtocolType.Tls;
        protocols |= SecurityProtocolType.Tls11;
        protocols |= SecurityProtocolType.Tls12;
        ServicePointManager.SecurityProtocol = protocols;
      }
      catch
      {
      }
    }
  }
}
