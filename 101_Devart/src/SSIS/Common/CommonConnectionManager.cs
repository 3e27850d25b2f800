/*
 * Base for connection managers that keep their settings in a DbConnectionStringBuilder, which a
 * subclass must create and assign to connStrBuilder before any property is touched.
 * AcquireConnection checks the product license, then asks the subclass for a new IDbConnection,
 * and ReleaseConnection closes that connection. The ConnectionString property and the XML
 * persistence go through virtual hooks that do nothing here, so a subclass must supply the string
 * filtering and the handling of secrets. Saving writes a root element named by PersisitElement
 * with a ConnectionString child. Loading requires the same root name, restores the string, and
 * then restores the security values.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;

namespace Devart.SSIS.Common
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    internal abstract ComponentHelper Helper { get; }

    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    protected DbConnectionStringBuilder connStrBuilder;
    protected virtual string PersisitElement
    {
      get { return "DbConnectionManager"; }
    }

    private const string connStrAttrection = "ConnectionString";
    /// <summary>
    /// Created on first use by CheckLicense or GetLicense and reused after that.
    /// </summary>
    private Devart.li.LicenseManager license = null;

    #region Methods
    /// <summary>
    /// The license is checked first, so a bad product state throws InvalidOperationException before
    /// any connection object is made. txn is not used.
    /// </summary>
    public override object AcquireConnection(object txn)
    {
      this.CheckLicense();
      return InitializeConnection();
    }

    public override void ReleaseConnection(object connection)
    {
      IDbConnection conn = (IDbConnection)connection;
      if (conn != null)
      {
        if (conn.State != ConnectionState.Closed)
          conn.Close();
        conn = null;
      }
    }

    /// <summary>
    /// When Persist Security Info is true this returns the full builder string with its secrets.
    /// Otherwise it returns the filtered string from GetConnectionString. The key must hold a bool,
    /// or the cast throws.
    /// </summary>
    internal string GetPersistableConnectionString()
    {
      if ((bool)connStrBuilder["Persist Security Info"] == true)
        return connStrBuilder.ConnectionString;
      else
        return GetConnectionString();
    }

    protected abstract IDbConnection InitializeConnection();

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      if (root.Name != PersisitElement)
        throw new Exception(ComponentHelper.SingleParamFormat("Persisted element is not of type {0}.", PersisitElement));

      // The string is assigned through the property, so the subclass's UpdateConnectionString runs
      // before LoadSecurityInfoFromXml, and values applied there override any in the string.
      XmlNode node = root.SelectSingleNode(connStrAttrection);
      if (node != null)
        this.ConnectionString = node.InnerText;

      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, this.PersisitElement, string.Empty);
      XmlNode node = doc.CreateNode(XmlNodeType.Element, connStrAttrection, string.Empty);
      node.InnerText = this.ConnectionString;
      root.AppendChild(node);
      SaveSecurityInfoToXml(doc, root);
      // An XmlDocument takes only one document element, so doc must not already have one, or
      // AppendChild throws.
      doc.AppendChild(root);
    }

    protected virtual void UpdateConnectionString(string value)
    { }

    protected virtual string GetConnectionString()
    {
      return string.Empty;
   }

    protected virtual void AddSecurityInfoToConnStrBuilder()
    { }

    protected virtual void LoadSecurityInfoFromXml(XmlElement root)
    { }

    protected virtual void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    { }

    protected void UpdateProperty(string propertyName, object value)
    {
      connStrBuilder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return connStrBuilder[propertyName];
    }

    /// <summary>
    /// The node is returned without a parent, so the caller must append it.
    /// </summary>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      XmlAttribute sensitive = doc.CreateAttribute("Sensitive");
      sensitive.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(sensitive);
      node.InnerText = text;
      return node;
    }

    internal Devart.li.LicenseManager GetLicense(bool reestablishConnection = false)
    {
      // Passing true replaces the cached manager with a new one; otherwise the existing one is
      // reused.
      if (license == null || reestablishConnection)
        license = Devart.li.LicenseManager.Create(this.Helper);
      return license;
    }

    internal void CheckLicense()
    {
      if (license == null)
        license = Devart.li.LicenseManager.Create(this.Helper);
      // Activated, Expired and Trial pass. NotInstalled, TrialExpired and Incompatible each throw
      // with their own text, and any other state throws a generic message. The Incompatible
      // message reads the subscription date's Value, so that date must be set. GetState is called
      // again for each comparison.
      if (license.GetState() == Devart.li.ProductState.NotInstalled)
        throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetProviderName()));
      else if (license.GetState() == Devart.li.ProductState.TrialExpired)
        throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetProviderName()));
      else if (license.GetState() == Devart.li.ProductState.Incompatible)
        throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} subscription was expired. You can use Devart SSIS versions released before {1}.",
          Helper.GetProviderName(), license.GetSubscriptionExpirationDate().Value.Date.ToShortDateString()));
      else if (license.GetState() != Devart.li.ProductState.Activated && license.GetState() != Devart.li.ProductState.Expired && license.GetState() != Devart.li.ProductState.Trial)
        throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", license.GetState(), Helper.GetProviderName()));
    }
    #endregion
  }
}
