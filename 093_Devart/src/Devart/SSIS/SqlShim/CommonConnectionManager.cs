/*
 * Base for SSIS connection managers whose settings live in a DbConnectionStringBuilder supplied by
 * the subclass. Subclasses define how the string is read, written and validated, how connections
 * are created, and how credentials are saved to and loaded from package XML. AcquireConnection
 * checks the license state, merges credentials into the builder and then opens a new connection.
 * SaveToXML and LoadFromXML wrap the connection string in an element named by PersistElementName.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.SqlShim
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    /// <summary>
    /// Set by the constructor and shared with subclasses, which cast it to their own builder type.
    /// </summary>
    protected DbConnectionStringBuilder builder;
    private Devart.li.ProductLicense productActivator;

    private const string ConnectionStringElementName = "ConnectionString";

    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      if (builder == null)
        throw new ArgumentNullException("builder");
      this.builder = builder;
    }

    protected abstract string PersistElementName
    {
      get;
    }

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
      // Any non-empty message is raised as one error event and fails validation; null or empty
      // passes.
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
      // The license check comes first, so an unlicensed state throws before any connection is
      // built. The connection is disposed if Open throws, so the caller only ever receives an open
      // connection.
      EnsureProductLicensed();

      AddSecurityInfoToConnectionStringBuilder();

      var conn = CreateConnection(builder.ConnectionString);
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

    public override void ReleaseConnection(object connection)
    {
      // Closes a non-null connection that is not already closed, without disposing it; an object
      // that is not an IDbConnection makes the cast throw.
      var conn = (IDbConnection)connection;
      if (conn != null && conn.State != ConnectionState.Closed)
        conn.Close();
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

    internal abstract Devart.SSIS.Common.SsisComponentBase Helper { get; }

    internal Devart.li.ProductLicense GetProductLicense(bool force = false)
    {
      // Keeps the first result and reuses it until force is true, which replaces it.
      if (productActivator == null || force)
        productActivator = li.ProductLicense.a(Helper);

      return productActivator;
    }

    /// <summary>
    /// Expired, Activated and Trial pass. NotInstalled, TrialExpired, Incompatible and every other
    /// value throw InvalidOperationException naming the Helper's component caption. The default
    /// label sits before the accepted cases, but switch order does not affect matching.
    /// </summary>
    internal void EnsureProductLicensed()
    {
      productActivator = GetProductLicense();

      productActivator.l();

      // this code throws exceptions instead of returning results
      // because IDtsConnection.AcquireConnection can throw exceptions only
      switch (productActivator.d())
      {
        case li.ProductState.NotInstalled:
          throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.ComponentCaption()));
        case li.ProductState.TrialExpired:
          throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.ComponentCaption()));
        case li.ProductState.Incompatible:
          throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.ComponentCaption(), productActivator.k().Value.Date.ToShortDateString()));
        default:
          throw new InvalidOperationException(String.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", productActivator.d(), Helper.ComponentCaption()));
        case li.ProductState.Expired:
        case li.ProductState.Activated:
        case li.ProductState.Trial:
          break;
      }
    }

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      // The root must carry the subclass's element name or loading throws. A missing
      // ConnectionString child leaves the current settings. Credentials load afterwards, so they
      // override those in the string.
      if (root.Name != PersistElementName)
        throw new Exception(String.Format("Persisted element is not of type {0}.", PersistElementName));

      XmlNode node = root.SelectSingleNode(ConnectionStringElementName);
      if (node != null)
        this.ConnectionString = node.InnerText;

      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement rootNode = doc.CreateElement(String.Empty, PersistElementName, String.Empty);

      XmlNode cnNode = doc.CreateNode(XmlNodeType.Element, ConnectionStringElementName, String.Empty);
      cnNode.InnerText = this.ConnectionString;
      rootNode.AppendChild(cnNode);

      SaveSecurityInfoToXml(doc, rootNode);

      // The root element is appended to the document itself, so the document passed in must not
      // already have a root element.
      doc.AppendChild(rootNode);
    }

    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      XmlAttribute att = doc.CreateAttribute("Sensitive");
      att.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(att);
      node.InnerText = text;

      return node;
    }

    protected void EnableTls12()
    {
      try
      {
        // Adds TLS 1.2 to the process-wide protocols without removing others; any exception is
        // swallowed and leaves the setting unchanged.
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
        // Unlike EnableTls12, this replaces the setting with exactly TLS 1.0, 1.1 and 1.2,
        // dropping any other protocol already enabled; failures are ignored.
        SecurityProtocolType tls = SecurityProtocolType.Tls;
        tls |= SecurityProtocolType.Tls11;
        tls |= SecurityProtocolType.Tls12;
        ServicePointManager.SecurityProtocol = tls;
      }
      catch
      {
      }
    }
  }
}
