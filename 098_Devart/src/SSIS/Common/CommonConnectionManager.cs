/*
 * Base class for SSIS connection managers that keep their settings in a DbConnectionStringBuilder
 * supplied by a subclass, hand out connections only when the license state allows it, and persist
 * themselves as XML. Reads and writes of ConnectionString go through the virtual
 * GetConnectionString and UpdateConnectionString, so each subclass decides which keywords are
 * exposed. AcquireConnection runs the license check before asking the subclass for a connection,
 * and ReleaseConnection closes whatever connection it is given. Saving writes the exposed
 * connection string and then lets the subclass add secret values as separate nodes; loading reads
 * them back in the same order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;
using Devart.li;
using Microsoft.SqlServer.Dts.Runtime;
using LicenseManager = Devart.li.LicenseManager;

namespace Devart.SSIS.Common
{
  public abstract class CommonConnectionManager: ConnectionManagerBase, IDTSComponentPersist
  {
    private const String CONN_STR_ATTR = "ConnectionString";
    /// <summary>
    /// Each subclass constructor creates this builder. Every helper here reads or writes it without
    /// a null check, so it must be set before any property is used.
    /// </summary>
    protected DbConnectionStringBuilder connStrBuilder;
    private LicenseManager licenseManager;

    #region Properties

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

    protected virtual string PersisitElement
    {
      get
      {
        return "DbConnectionManager";
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// The txn argument is ignored. Each call runs the license check and then returns whatever
    /// InitializeConnection builds.
    /// </summary>
    public override object AcquireConnection(object txn)
    {
      EnsureLicensed();
      return InitializeConnection();
    }

    /// <summary>
    /// Accepts any IDbConnection and closes it unless it is already closed. A null argument passes
    /// the cast and does nothing.
    /// </summary>
    public override void ReleaseConnection(object connection)
    {
      IDbConnection aseConnection = (IDbConnection)connection;

      if (aseConnection != null)
      {
        if (aseConnection.State != ConnectionState.Closed)
          aseConnection.Close();

        aseConnection = null;
      }
    }

    /// <summary>
    /// With Persist Security Info true, the raw builder string is returned with any passwords it
    /// holds. Otherwise the result comes from GetConnectionString, which a subclass may strip of
    /// secrets.
    /// </summary>
    internal string GetPersistableConnectionString()
    {
      if ((bool) (connStrBuilder["Persist Security Info"]))
      {
        // Persist Security Info = true, simply save the builder string.
        return connStrBuilder.ConnectionString;
      }

      return GetConnectionString();
    }

    protected abstract IDbConnection InitializeConnection();

    /// <summary>
    /// A root whose name differs from PersisitElement throws, and a missing connection string node
    /// leaves the builder unchanged. Secrets are applied last because a subclass that assigns the
    /// builder's ConnectionString replaces all of its keywords, which would wipe secrets loaded
    /// earlier.
    /// </summary>
    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      if (root.Name != PersisitElement)
      {
        throw new Exception(ProviderHelperBase.GetMessage("Persisted element is not of type {0}.", PersisitElement));
      }

      XmlNode node = root.SelectSingleNode(CONN_STR_ATTR);
      if (node != null)
        ConnectionString = node.InnerText;

      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(String.Empty, PersisitElement, String.Empty);
      XmlNode node = doc.CreateNode(XmlNodeType.Element, CONN_STR_ATTR, String.Empty);
      node.InnerText = ConnectionString;
      root.AppendChild(node);

      SaveSecurityInfoToXml(doc, root);
      // An XmlDocument allows only one document element, so this throws if the document already
      // has a root.
      doc.AppendChild(root);
    }

    protected virtual void UpdateConnectionString(string value)
    {
    }

    protected virtual string GetConnectionString()
    {
      return String.Empty;
    }

    protected virtual void AddSecurityInfoToConnStrBuilder()
    {
    }

    protected virtual void LoadSecurityInfoFromXml(XmlElement root)
    {
    }

    protected virtual void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
    }

    protected void UpdateProperty(String propertyName, Object value)
    {
      this.connStrBuilder[propertyName] = value;
    }

    protected Object GetPropertyValue(string propertyName)
    {
      return this.connStrBuilder[propertyName];
    }

    /// <summary>
    /// The Sensitive attribute set to 1 marks the node as secret for SSIS package protection.
    /// Passwords therefore go through this helper instead of the plain connection string node.
    /// </summary>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, String nodeName, String text)
    {
      XmlAttribute attrib = doc.CreateAttribute("Sensitive");
      attrib.Value = "1";
      XmlNode xml = doc.CreateNode(XmlNodeType.Element, nodeName, String.Empty);
      xml.Attributes.Append(attrib);
      xml.InnerText = text;
      return xml;
    }

    /// <summary>
    /// Caches one license manager per instance. forceNew discards the cached manager and fetches a
    /// new one from LicenseManager.GetInstance.
    /// </summary>
    internal LicenseManager GetLicenseManager(bool forceNew = false)
    {
      if (licenseManager == null || forceNew)
      {
        licenseManager = LicenseManager.GetInstance(Helper);
      }
      return licenseManager;
    }
    #endregion

    internal abstract ProviderHelperBase Helper { get; }

    internal void EnsureLicensed()
    {
      if (licenseManager == null)
      {
        licenseManager = LicenseManager.GetInstance(Helper);
      }

      // Activated, Expired and Trial all pass. The not-installed, expired-trial and incompatible
      // states each throw with the target system name, and any other state throws as unexpected.
      switch (licenseManager.GetProductState())
      {
        case ProductState.NotInstalled:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetTargetSystemName()));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetTargetSystemName()));
        case ProductState.Incompatible:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.GetTargetSystemName(), licenseManager.GetCurrentVersionExpirationDate().Value.Date.ToShortDateString()));
        case ProductState.Activated:
        case ProductState.Expired:
        case ProductState.Trial:
          return;
        default:
          throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", licenseManager.GetProductState(), Helper.GetTargetSystemName()));
      }
    }
  }
}
