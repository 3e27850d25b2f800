/*
 * Base class for SSIS connection managers that are built on a connection string builder.
 * Subclasses supply connection creation, validation, string conversion and handling of secret
 * fields, and this class uses them to answer the SSIS calls. AcquireConnection checks the product
 * license, merges security info into the builder, then creates and opens a connection, which
 * ReleaseConnection later closes. LoadFromXML and SaveToXML persist the connection string, plus
 * security nodes written by the subclass, under an element named by PersistElementName.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;

using Devart.li;
using Devart.SSIS.Common;

namespace Devart.SSIS.SqlShim
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    private const string ConnectionStringNodeName = "ConnectionString";

    /// <summary>
    /// Shared settings store that subclasses read and write; AcquireConnection builds the
    /// connection from its ConnectionString.
    /// </summary>
    protected DbConnectionStringBuilder builder;
    /// <summary>
    /// Loaded on first use and cached; GetProductLicense(true) reloads it.
    /// </summary>
    private ProductLicense license;

    protected abstract string PersistElementName { get; }

    protected abstract IDbConnection CreateConnection(string connectionString);

    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);

    protected abstract void UpdateConnectionString(string value);

    protected abstract string GetConnectionString();

    protected abstract void AddSecurityInfoToConnectionStringBuilder();

    protected abstract void LoadSecurityInfoFromXml(XmlElement root);

    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    internal abstract ConnectionManagerHelper Helper { get; }

    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      // A null builder is rejected at construction, so later members use it without null checks.
      if (builder == null)
        throw new ArgumentNullException("builder");
      this.builder = builder;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // A null or empty message means the settings are valid. Any other text is reported as a
      // single SSIS error and fails validation.
      string message = ValidateConnectionString(builder);
      if (!string.IsNullOrEmpty(message))
      {
        infoEvents.FireError(0, string.Empty, message, string.Empty, 0);
        return DTSExecResult.Failure;
      }
      return DTSExecResult.Success;
    }

    public override object AcquireConnection(object txn)
    {
      // The license check runs before any connection is created, so an unusable product state
      // never opens a connection.
      EnsureProductActivated();
      AddSecurityInfoToConnectionStringBuilder();
      IDbConnection connection = CreateConnection(builder.ConnectionString);
      try
      {
        // If Open throws, the connection is disposed and the original exception is rethrown
        // unchanged.
        connection.Open();
      }
      catch
      {
        connection.Dispose();
        throw;
      }
      return connection;
    }

    public override void ReleaseConnection(object connection)
    {
      IDbConnection dbConnection = (IDbConnection)connection;
      // A null argument or an already closed connection is skipped.
      if (dbConnection != null && dbConnection.State != ConnectionState.Closed)
        dbConnection.Close();
    }

    internal string GetBuilderConnectionString()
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

    internal ProductLicense GetProductLicense(bool reload = false)
    {
      if (license == null || reload)
        license = ProductLicense.Create(Helper);
      return license;
    }

    internal void EnsureProductActivated()
    {
      license = GetProductLicense(false);
      license.Refresh();
      // Activated, Expired and Trial all allow use; every other state throws
      // InvalidOperationException naming the product.
      switch (license.GetState())
      {
        case ProductState.Activated:
        case ProductState.Expired:
        case ProductState.Trial:
          return;
        case ProductState.NotInstalled:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.ProductName));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.ProductName));
        case ProductState.Incompatible:
          DateTime expirationDate = license.GetSubscriptionExpirationDate().Value.Date;
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.ProductName, expirationDate.ToShortDateString()));
        default:
          throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", license.GetState(), Helper.ProductName));
      }
    }

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      // The root element name must equal PersistElementName, or loading throws before anything is
      // read.
      if (root.Name != PersistElementName)
        throw new Exception(Messages.Format("Persisted element is not of type {0}.", PersistElementName));

      XmlNode node = root.SelectSingleNode(ConnectionStringNodeName);
      // A missing ConnectionString node leaves the current connection string unchanged.
      if (node != null)
        ConnectionString = node.InnerText;

      // Security info is loaded after the connection string, so it applies to the settings just
      // loaded.
      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);
      XmlNode node = doc.CreateNode(XmlNodeType.Element, ConnectionStringNodeName, string.Empty);
      node.InnerText = ConnectionString;
      root.AppendChild(node);
      SaveSecurityInfoToXml(doc, root);
      // The root is appended to the document itself, so the XmlDocument passed in must not already
      // have a root element.
      doc.AppendChild(root);
    }

    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      // The attribute Sensitive="1" marks the node as holding a secret for SSIS package
      // protection.
      XmlAttribute attribute = doc.CreateAttribute("Sensitive");
      attribute.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(attribute);
      node.InnerText = text;
      return node;
    }

    protected void EnableTls12()
    {
      try
      {
        // Adds TLS 1.2 to whatever protocols are already enabled; any failure is ignored.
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
        // Replaces the enabled protocol set with TLS 1.0, 1.1 and 1.2, dropping any others;
        // failures are ignored.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
      }
      catch
      {
      }
    }
  }
}
