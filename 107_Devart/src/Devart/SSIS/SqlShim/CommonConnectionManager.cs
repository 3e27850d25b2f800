/*
 * Base for SSIS connection managers that keep their settings in a DbConnectionStringBuilder
 * supplied by the subclass. The ConnectionString property and the persistence methods hand the
 * service-specific work to abstract members: producing and parsing text, validating, and loading,
 * saving or adding credentials. AcquireConnection checks the product license, copies credentials
 * into the builder, then creates and opens a connection from the builder's text; ReleaseConnection
 * closes it. SaveToXML and LoadFromXML write and read one element named by PersistElementName,
 * holding the connection string followed by any credential nodes.
 */
using System;
using System.Xml;
using System.Data;
using System.Net;
using System.Data.Common;
using System.ComponentModel;

using Microsoft.SqlServer.Dts.Runtime;

using Devart.SSIS.Common;
using Devart.SSIS.Attributes;
using Devart.li;

namespace Devart.SSIS.SqlShim {
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    private const string ConnectionStringElement = "ConnectionString";
    /// <summary>
    /// Shared with subclasses. The constructor rejects null, so it starts out set.
    /// </summary>
    protected DbConnectionStringBuilder builder;
    /// <summary>
    /// Cached result of GetLicense, null until first requested.
    /// </summary>
    private Devart.li.LicenseManager license;

    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      if (builder == null) throw new ArgumentNullException("builder");
      
      this.builder = builder;
    }

    protected abstract string PersistElementName { get; }

    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    protected abstract IDbConnection CreateConnection(string connectionString);

    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);

    protected abstract void UpdateConnectionString(string value);
    protected abstract string GetConnectionString();

    protected abstract void AddSecurityInfoToConnectionStringBuilder();

    protected abstract void LoadSecurityInfoFromXml(XmlElement root);

    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // A null or empty message means valid. Any other text is reported through FireError and
      // makes the result Failure.
      string error = ValidateConnectionString(builder);
      if (!String.IsNullOrEmpty(error))
      {
        infoEvents.FireError(0, string.Empty, error, string.Empty, 0);
        return DTSExecResult.Failure;
      }

      return DTSExecResult.Success;
    }

    public override object AcquireConnection(object txn)
    {
      // The license check runs first, so an unactivated product fails before any connection is
      // created.
      EnsureProductActivated();

      AddSecurityInfoToConnectionStringBuilder();

      // The builder's text is read after credentials are added, so the new connection receives
      // them.
      IDbConnection conn = CreateConnection(builder.ConnectionString);
      try
      {
        conn.Open();
      }
      catch
      {
        // A connection that fails to open is disposed before the exception is rethrown unchanged,
        // so the caller never holds an unopened object.
        conn.Dispose();
        throw;
      }
      
      return conn;
    }

    public override void ReleaseConnection(object connection)
    {
      // A null argument passes the cast and is ignored. A connection that is already closed is
      // left alone.
      IDbConnection conn = (IDbConnection)connection;
      if ((conn != null) && (conn.State != ConnectionState.Closed))
        conn.Close();
    }

    internal string GetBuilderConnectionString() {
      return builder.ConnectionString;
    }

    protected void UpdateProperty(string propertyName, object value) {
      builder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName) {
      return builder[propertyName];
    }

    internal Devart.li.LicenseManager GetLicense(bool forceCheckState = false) {
      // The license object is created once and reused, unless forceCheckState asks for a fresh
      // one.
      if (this.license == null || forceCheckState)
        this.license = Devart.li.LicenseManager.a(Helper);

      return this.license;
    }

    internal void EnsureProductActivated() {
      this.license = GetLicense();
      this.license.l();
      // Activated, Expired and Trial let the call return. NotInstalled, TrialExpired, Incompatible
      // and any other state throw InvalidOperationException naming the service from Helper.
      switch(license.d())
      {
      default:
        throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", license.d(), Helper.ServiceName()));
      case ProductState.Activated:
      case ProductState.Expired:
      case ProductState.Trial:
        break;
      case ProductState.NotInstalled:
        throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.ServiceName()));
      case ProductState.TrialExpired:
        throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.ServiceName()));
      case ProductState.Incompatible:
        throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.ServiceName(), this.license.k().Value.Date.ToShortDateString()));
      }
    }

    internal abstract SsisHelper Helper { get; }

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      // Rejects an element whose name differs from PersistElementName. The connection string is
      // applied before the credentials, so credential nodes are read after the text is parsed. A
      // missing ConnectionString node leaves the current text unchanged.
      if (root.Name != PersistElementName)
        throw new Exception(ResourceStrings.a("Persisted element is not of type {0}.", PersistElementName));

      XmlNode connectionStringNode = root.SelectSingleNode(ConnectionStringElement);
      if (connectionStringNode != null)
        this.ConnectionString = connectionStringNode.InnerText;

      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      // The element is built in full, with the connection string first and credential nodes after
      // it, before being appended to doc.
      XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);

      XmlNode connectionStringNode = doc.CreateNode(XmlNodeType.Element, ConnectionStringElement, string.Empty);
      connectionStringNode.InnerText = this.ConnectionString;
      root.AppendChild(connectionStringNode);

      SaveSecurityInfoToXml(doc, root);

      doc.AppendChild(root);
    }

    protected XmlNode CreateSecurityXmlNode (XmlDocument doc, string nodeName, string text) {
      // Marks the element with Sensitive="1" so SSIS treats its text as sensitive under the
      // package protection level.
      XmlAttribute attr = doc.CreateAttribute("Sensitive");
      attr.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(attr);
      node.InnerText = text;

      return node;
    }

    protected void EnableTls12()
    {
      try
      {
        // Adds TLS 1.2 to whatever protocols are already enabled. If the assignment throws, the
        // error is ignored and the setting stays as it was.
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
        // Replaces the process-wide protocol set with exactly TLS 1.0, 1.1 and 1.2, dropping any
        // others that were enabled. Errors are ignored.
        SecurityProtocolType securityProtocol = SecurityProtocolType.Tls;
        securityProtocol |= SecurityProtocolType.Tls11;
        securityProtocol |= SecurityProtocolType.Tls12;
        ServicePointManager.SecurityProtocol = securityProtocol;
      }
      catch
      {
      }
    }
  }
}
