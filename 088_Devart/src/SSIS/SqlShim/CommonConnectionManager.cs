/*
 * Provides the base connection manager that the package runtime drives. It holds the one
 * DbConnectionStringBuilder given to its constructor, and abstract hooks let a derived class
 * decide how the connection string is produced and parsed, how credentials move between the
 * builder and package XML, and which connection type is created. AcquireConnection checks license
 * state, fills credentials, creates a connection from the builder's text and opens it;
 * ReleaseConnection closes it. LoadFromXML and SaveToXML persist a ConnectionString child node,
 * followed by whatever the security hooks read or write.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using System.ComponentModel;

using Microsoft.SqlServer.Dts.Runtime;

using Devart.Common;
using Devart.li;

namespace Devart.SSIS.SqlShim
{

  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    private const string connectionString = "ConnectionString";

    /// <summary>
    /// The property helpers and derived classes share this builder. It is never null, because the
    /// constructor rejects null.
    /// </summary>
    protected DbConnectionStringBuilder builder;
    /// <summary>
    /// Cached license object. GetLicense creates it, and EnsureProductActivated stores it again on
    /// every call.
    /// </summary>
    private CommonConnection productInfo;

    protected abstract string PersistElementName { get; }

    protected abstract IDbConnection CreateConnection(string connectionString);
    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);
    protected abstract void UpdateConnectionString(string value);
    protected abstract string GetConnectionString();
    protected abstract void AddSecurityInfoToConnectionStringBuilder();
    protected abstract void LoadSecurityInfoFromXml(XmlElement root);
    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);
    internal abstract Common.ConnectionManagerInfoBase Helper { get; }

    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      if (builder == null)
        throw new ArgumentNullException("builder");
      this.builder = builder;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get
      {
        return GetConnectionString();
      }
      set
      {
        UpdateConnectionString(value);
      }
    }

    /// <summary>
    /// A null or empty message passes. Any other message fires exactly one error and fails
    /// validation.
    /// </summary>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      string msg = ValidateConnectionString(builder);
      if (!String.IsNullOrEmpty(msg))
      {
        infoEvents.FireError(0, String.Empty, msg, String.Empty, 0);
        return DTSExecResult.Failure;
      }

      return DTSExecResult.Success;
    }

    /// <summary>
    /// The order matters. The license check runs first, so an unlicensed product never opens a
    /// connection, and credentials are filled in before builder.ConnectionString is read, so they
    /// are part of it. If Open throws, the connection is disposed and the exception rethrown. On
    /// success the caller owns the open connection and returns it through ReleaseConnection.
    /// </summary>
    public override object AcquireConnection(object txn)
    {
      EnsureProductActivated();

      AddSecurityInfoToConnectionStringBuilder();

      IDbConnection connection = CreateConnection(builder.ConnectionString);

      try
      {
        connection.Open();
      }
      catch
      {
        connection.Dispose();
        throw;
      }

      return connection;
    }

    /// <summary>
    /// A null connection or one already closed is left alone. An object that is not an
    /// IDbConnection makes the cast throw InvalidCastException.
    /// </summary>
    public override void ReleaseConnection(object connection)
    {
      IDbConnection conn = (IDbConnection)connection;
      if (conn != null && conn.State != ConnectionState.Closed)
        conn.Close();
    }


    internal String GetBuilderConnectionString()
    {
      return builder.ConnectionString;
    }

    /// <summary>
    /// The name is a builder keyword such as "Company Name", not a .NET property name.
    /// </summary>
    protected void UpdateProperty(string propertyName, object value)
    {
      builder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return builder[propertyName];
    }

    /// <summary>
    /// Creates the license object on first use or when notCache is true; otherwise returns the
    /// cached instance.
    /// </summary>
    internal CommonConnection GetLicense(bool notCache = false)
    {
      if (productInfo == null || notCache)
        productInfo = CommonConnection.Create(Helper);

      return productInfo;
    }

    /// <summary>
    /// The states Activated, Expired and Trial pass. NotInstalled, TrialExpired and Incompatible
    /// throw InvalidOperationException naming the provider, and any other state also throws.
    /// </summary>
    internal void EnsureProductActivated()
    {
      productInfo = GetLicense();
      productInfo.Localize();
      switch (productInfo.GetState())
      {
        case ProductState.NotInstalled:
          throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.ProviderShortName()));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.ProviderShortName()));
        case ProductState.Incompatible:
          throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.",
            Helper.ProviderShortName(), productInfo.GetAppropriateMaxBuildDate().Value.Date.ToShortDateString()));
        default:
          if (productInfo.GetState() != ProductState.Activated &&
              productInfo.GetState() != ProductState.Expired &&
              productInfo.GetState() != ProductState.Trial)
            throw new InvalidOperationException(String.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.",
              productInfo.GetState(), Helper.ProviderShortName()));
          break;
      }
    }


    /// <summary>
    /// The root's element name must equal PersistElementName, or an Exception is thrown. The
    /// connection string is applied before LoadSecurityInfoFromXml, so credentials read there take
    /// precedence.
    /// </summary>
    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      if (root.Name != PersistElementName)
        throw new Exception(Messages.FormatMessage("Persisted element is not of type {0}.", PersistElementName));

      XmlNode node = root.SelectSingleNode(connectionString);
      if (node != null)
        ConnectionString = node.InnerText;
      
      LoadSecurityInfoFromXml(root);
    }

    /// <summary>
    /// The stored text comes from the ConnectionString getter, that is, from GetConnectionString.
    /// The root is appended to doc only after all its children are added.
    /// </summary>
    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(String.Empty, PersistElementName, String.Empty);

      XmlNode node = doc.CreateNode(XmlNodeType.Element, connectionString, String.Empty);
      node.InnerText = ConnectionString;
      root.AppendChild(node);

      SaveSecurityInfoToXml(doc, root);

      doc.AppendChild(root);
    }

    /// <summary>
    /// The node is returned unattached, so callers must append it themselves.
    /// </summary>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      XmlAttribute att = doc.CreateAttribute("Sensitive"); // No Locatization
      att.Value = "1";

      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, String.Empty);
      node.Attributes.Append(att);

      node.InnerText = text;
      return node;
    }

    protected void EnableTls12()
    {
      try
      {//Until .NET 4.5.2 Tls12 was disabled by default
        // OR keeps every protocol already enabled in the process-wide set; any exception is
        // swallowed.
        System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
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
        // others. Any exception is swallowed.
        System.Net.ServicePointManager.SecurityProtocol =
        System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
      }
      catch
      {
      }
    }
  }

}
