/*
 * Implements the connection-manager lifecycle shared by providers and leaves the provider-specific
 * steps to abstract members. A subclass supplies a connection-string builder that holds all state.
 * The ConnectionString property, validation, AcquireConnection and XML persistence each call into
 * the abstract hooks. AcquireConnection checks the product state, copies secrets into the builder,
 * then creates and opens a connection from the builder's string, while LoadFromXML and SaveToXML
 * keep the connection string in its own element and hand secrets to the subclass.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;


using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common;
using Devart.SSIS.Util;
using Devart.Common;
using Devart.li;

namespace Devart.SSIS.SqlShim
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    #region Constants
    private const string ConnectionStringElement = "ConnectionString";
    #endregion Constants

    #region Fields
    protected DbConnectionStringBuilder builder;
    private ProductLicense license;
    #endregion Fields

    #region CommonConnectionManager

    protected abstract string PersistElementName
    {
      get;
    }

    protected abstract IDbConnection CreateConnection(string connectionString);

    protected abstract string ValidateConnectionString(System.Data.Common.DbConnectionStringBuilder builder);


    protected abstract void UpdateConnectionString(string value);

    protected abstract string GetConnectionString();

    protected abstract void AddSecurityInfoToConnectionStringBuilder();

    protected abstract void LoadSecurityInfoFromXml(XmlElement root);

    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    #endregion CommonConnectionManager

    #region Constructors
    public CommonConnectionManager(System.Data.Common.DbConnectionStringBuilder builder)
    {
      // A null builder is rejected, so the field is set to a non-null builder at construction.
      if (builder == null)
        throw new ArgumentNullException("builder");

      this.builder = builder;
    }
    #endregion Constructors

    #region Overrides

    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      // Both the getter and the setter route through the subclass hooks rather than the builder,
      // so the returned text may differ from what was assigned.
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      string msg = ValidateConnectionString(builder);
      if (!string.IsNullOrEmpty(msg))
      {
        // Any non-empty message fails validation and is reported with error code 0.
        infoEvents.FireError(0, string.Empty, msg, string.Empty, 0);
        return DTSExecResult.Failure;
      }
      return DTSExecResult.Success;
    }

    public override object AcquireConnection(object txn)
    {
      // The product check comes first, so no connection is created when it throws; secrets are
      // added before the builder's string is read, so the opened connection carries them.
      VerifyProductState();
      AddSecurityInfoToConnectionStringBuilder();

      IDbConnection conn = CreateConnection(builder.ConnectionString);
      try
      {
        conn.Open();
      }
      catch
      {
        // A failed Open disposes the connection and rethrows with the original stack.
        conn.Dispose();
        throw;
      }

      return conn;
    }

    public override void ReleaseConnection(object connection)
    {
      // A null argument passes the cast and is skipped; an object that is not an IDbConnection
      // throws InvalidCastException.
      IDbConnection conn = (IDbConnection)connection;

      if (conn != null && conn.State != ConnectionState.Closed)
        conn.Close();
    }
    #endregion Overrides


    #region Other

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

    internal ProductLicense GetProductLicense(bool refresh = false)
    {
      // Created lazily on first use or when refresh is true, then cached in the field.
      if (license == null || refresh)
        license = ProductLicense.Create(Helper);
      return license;
    }


    internal void VerifyProductState()
    {
      license = GetProductLicense(false);

      license.Refresh();

      // Activated, Expired and Trial return normally; NotInstalled, TrialExpired and Incompatible
      // throw with a message, and any other state reaches the final throw.
      switch (license.GetState())
      {
        case ProductState.NotInstalled:
          throw new InvalidOperationException(
            string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.ProductName()));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(
            string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.ProductName()));
        case ProductState.Incompatible:
          throw new InvalidOperationException(
            string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.ProductName(),
              license.GetUpgradeEndDate().Value.Date.ToShortDateString()));
        case ProductState.Activated:
        case ProductState.Expired:
        case ProductState.Trial:
          return;
        default:
          break;
      }

      throw new InvalidOperationException(
        string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", license.GetState(), Helper.ProductName()));
    }


    #endregion Other

    #region IDTSComponentPersist Members

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      // The root element name must equal PersistElementName, otherwise loading throws.
      if (root.Name != PersistElementName)
        throw new Exception(Messages.FormatMessage("Persisted element is not of type {0}.", PersistElementName));

      XmlNode nodeConnectionString = root.SelectSingleNode(ConnectionStringElement);
      if (nodeConnectionString != null)
        ConnectionString = nodeConnectionString.InnerText;

      // Secrets load after the connection string, so the values from their own elements are
      // assigned last.
      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement conn = doc.CreateElement(string.Empty, PersistElementName, string.Empty);

      XmlNode node = doc.CreateNode(XmlNodeType.Element, ConnectionStringElement, string.Empty);
      // The text comes from GetConnectionString through the ConnectionString property, not from
      // the raw builder.
      node.InnerText = this.ConnectionString;
      conn.AppendChild(node);

      SaveSecurityInfoToXml(doc, conn);

      // The element is appended to the document itself, and XmlDocument allows only one root
      // element, so doc must not already have one.
      doc.AppendChild(conn);
    }

    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      // Marks the element with Sensitive="1"; the element name is created in the empty namespace.
      XmlAttribute attr = doc.CreateAttribute("Sensitive");
      attr.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(attr);
      node.InnerText = text;

      return node;
    }
    #endregion IDTSComponentPersist Members

    #region Other
    internal abstract ComponentHelper Helper
    {
      get;
    }


    protected void EnableTls12()
    {
        try
        {
            // Adds TLS 1.2 to the protocols already enabled; any exception is swallowed, leaving
            // the setting unchanged.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
        }
        catch
        { }

    }

    protected void EnableTls11And12()
    {
        try
        {
            // Replaces the protocol set with exactly TLS 1.0, 1.1 and 1.2, dropping any others;
            // failures are swallowed.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
        }
        catch
        { }

    }
    #endregion Other
  }
}
