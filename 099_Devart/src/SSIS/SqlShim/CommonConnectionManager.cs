/*
 * Provides the shared SSIS connection-manager plumbing around a DbConnectionStringBuilder supplied
 * by a derived class. The ConnectionString property, validation, connection acquisition and XML
 * persistence hand their provider-specific steps to abstract members. AcquireConnection checks the
 * license, fills in secrets, then creates and opens the connection. The license object is cached
 * after it is first fetched. Saving writes the connection string and then the derived class's
 * sensitive nodes, and loading follows the same order.
 */
using System;
using System.Xml;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.SqlShim
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    private const string ConnectionStringNodeName = "ConnectionString";
    /// <summary>
    /// Holds the state behind every property; the derived class's typed properties reach it through
    /// UpdateProperty and GetPropertyValue.
    /// </summary>
    protected DbConnectionStringBuilder builder;

    protected abstract string PersistElementName { get; }
    // =========================================
    // IMPLEMENT IN DERIVED CLASSES
    // =========================================
    protected abstract System.Data.IDbConnection CreateConnection(string connectionString);
    // Return an error string if connection string is not valid
    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);
    protected abstract void UpdateConnectionString(string value);
    protected abstract string GetConnectionString();

    protected abstract void AddSecurityInfoToConnectionStringBuilder();
    protected abstract void LoadSecurityInfoFromXml(XmlElement root);
    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    internal abstract Devart.SSIS.Common.ComponentHelper Helper { get; }

    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      // Null is rejected up front, since most members dereference the builder.
      if (builder == null)
        throw new ArgumentNullException("builder");
      this.builder = builder;
    }

    #region Override members of ConnectionManagerBase
    [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // A non-empty message fails validation with one error event; a null or empty one means
      // success.
      string errorText = ValidateConnectionString(builder);
      if (!string.IsNullOrEmpty(errorText))
      {
        infoEvents.FireError(0, string.Empty, errorText, string.Empty, 0);
        return DTSExecResult.Failure;
      }
      return DTSExecResult.Success;
    }
    public override object AcquireConnection(object txn)
    {
      // The license check comes first, so an unlicensed install throws before any connection is
      // created.
      EnsureLicensed();
      AddSecurityInfoToConnectionStringBuilder();
      System.Data.IDbConnection connection = CreateConnection(this.builder.ConnectionString);
      try
      {
        // If Open throws, the connection is disposed before the exception is rethrown, so the
        // caller gets no half-opened object.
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
      // An argument of another type throws InvalidCastException. Null is ignored, and the
      // connection is only closed, not disposed.
      System.Data.IDbConnection conn = (System.Data.IDbConnection)connection;
      if (null != conn)
      {
        if (conn.State != System.Data.ConnectionState.Closed)
        {
          conn.Close();
        }
      }
    }
    #endregion

    #region Methods called from design-time code

    internal string BuilderConnectionString()
    {
      return this.builder.ConnectionString;
    }

    protected void UpdateProperty(string propertyName, object value)
    {
      this.builder[propertyName] = value;
    }
    protected object GetPropertyValue(string propertyName)
    {
      return this.builder[propertyName];
    }
    #endregion

    private Devart.li.ProductLicense licManager = null;
    internal Devart.li.ProductLicense GetProductLicense(bool checkSourceAssembly = false)
    {
      // The license object is created once and reused, unless checkSourceAssembly forces a new
      // lookup.
      if ((null == this.licManager) || checkSourceAssembly)
        this.licManager = Devart.li.ProductLicense.CreateOrGetInstance(Helper);
      return this.licManager;
    }
    #region IDTSComponentPersist Members

    internal void EnsureLicensed()
    {
      licManager = GetProductLicense();
      licManager.Check();
      // Activated, Trial and Expired all pass. Not installed, an expired trial, an incompatible
      // subscription and any other state throw InvalidOperationException.
      switch (licManager.State)
      {
        case Devart.li.ProductState.Activated:
        case Devart.li.ProductState.Trial:
        case Devart.li.ProductState.Expired:
          break;
        case Devart.li.ProductState.NotInstalled:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetProductName()));
        case Devart.li.ProductState.TrialExpired:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetProductName()));
        case Devart.li.ProductState.Incompatible:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. " +
              "You can use Devart SSIS versions released before {1}.", Helper.GetProductName(), licManager.TrialToDate.Value.Date.ToShortDateString()));
        default:
          throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components " +
              "for {1}'.", licManager.State, Helper.GetProductName()));
      }
    }
    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      // XML saved by another kind of connection manager is rejected by comparing the root name.
      if (root.Name != PersistElementName)
        throw new Exception(Messages.FormatMessage("Persisted element is not of type {0}.", PersistElementName));

      XmlNode node = root.SelectSingleNode(ConnectionStringNodeName);
      if (null != node)
      {
        // Assigning through the property runs the derived UpdateConnectionString rather than
        // writing the builder directly.
        this.ConnectionString = node.InnerText;
      }
      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);
      XmlNode connString = doc.CreateNode(XmlNodeType.Element, ConnectionStringNodeName, string.Empty);

      // The text comes from the derived GetConnectionString, not the raw builder string.
      connString.InnerText = ConnectionString;
      root.AppendChild(connString);

      SaveSecurityInfoToXml(doc, root);
      // The root is appended last, after all its children are built.
      doc.AppendChild(root);
    }

    #region security functions
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      // The Sensitive="1" attribute marks the node for SSIS package protection handling.
      XmlAttribute attribute = doc.CreateAttribute("Sensitive");
      attribute.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(attribute);
      node.InnerText = text;
      return node;
    }
    #endregion
    #endregion

    #region EnableTls functions
    /// <summary>
    /// Explicitly sets the TLS version(s) to be used for HTTPS connections to Tls 1.2.
    /// </summary>
    protected void EnableTls12()
    {
      try
      {
        // SecurityProtocol binary value for TLS 1.2
        const int SECURITY_PROTOCOL_TLS12 = 3072;
        // OR-ing keeps the protocols already enabled and adds TLS 1.2. The cast lets this compile
        // where the enum has no named member for it, and any failure is swallowed.
        System.Net.ServicePointManager.SecurityProtocol |= (System.Net.SecurityProtocolType)SECURITY_PROTOCOL_TLS12;
      }
      catch { }
    }

    /// <summary>
    /// Explicitly sets the TLS version(s) to be used for HTTPS connections to Tls 1.1 and Tls 1.2.
    /// </summary>
    protected void EnableTls11And12()
    {
      try
      {
        // SecurityProtocol binary values for TLS 1.1 and TLS 1.2
        const int SECURITY_PROTOCOL_TLS11 = 768;
        const int SECURITY_PROTOCOL_TLS12 = 3072;
        // Unlike EnableTls12, this replaces the whole protocol set with TLS 1.0, 1.1 and 1.2,
        // dropping anything else that was enabled before.
        System.Net.ServicePointManager.SecurityProtocol =
          System.Net.SecurityProtocolType.Tls |
          (System.Net.SecurityProtocolType)SECURITY_PROTOCOL_TLS11 |
          (System.Net.SecurityProtocolType)SECURITY_PROTOCOL_TLS12;
      }
      catch { }
    }
    #endregion EnableTls functions
  }
}
