/*
 * Abstract base for connection managers that keep their settings in a DbConnectionStringBuilder,
 * expose them through a ConnectionString property and save them as package XML. The
 * ConnectionString property, the XML load and save steps and connection creation all go through
 * protected virtual hooks. Here those hooks return empty values or do nothing, so a subclass
 * supplies the real behaviour. AcquireConnection checks the cached license state before it asks
 * the subclass for a new connection object, and ReleaseConnection closes that object. The subclass
 * constructor must assign the builder before any property or persistence call, because the
 * accessors index it directly.
 */
using Microsoft.SqlServer.Dts.Runtime;
using System;
using System.Xml;
using System.Data;
using System.ComponentModel;
using System.Data.Common;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Attributes;
using Devart.li;

namespace Devart.SSIS.Common
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    internal abstract ComponentHelper Helper { get; }

    private const string cConnectionString = "ConnectionString";

    /// <summary>
    /// Assigned by the derived class and shared by the property accessors, the persistence code and
    /// connection creation.
    /// </summary>
    protected DbConnectionStringBuilder connStrBuilder;
    /// <summary>
    /// Cached license details, loaded the first time EnsureLicense or ValidateLicense needs them
    /// and reused after that.
    /// </summary>
    private LicenseDetails skuProtect;

    #region ConnectionManagerBase members

    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    /// <summary>
    /// Throws InvalidOperationException from ValidateLicense when the license state forbids use.
    /// Otherwise it returns the subclass's InitializeConnection result, and that call throws
    /// NotSupportedException unless a subclass overrides it. The txn argument is not used.
    /// </summary>
    public override object AcquireConnection(object txn)
    {
      ValidateLicense();
      return InitializeConnection();
    }

    public override void ReleaseConnection(object connection)
    {
      // The cast throws InvalidCastException for a non-null object that is not an IDbConnection,
      // while a null argument simply passes through and nothing is closed.
      IDbConnection conn = (IDbConnection)connection;
      if (conn != null)
      {
        if (conn.State != System.Data.ConnectionState.Closed)
          conn.Close();

        conn = null;
      }
    }

    #endregion ConnectionManagerBase members

    /// <summary>
    /// When the builder's Persist Security Info value is true, returns the full builder string with
    /// its secrets. Otherwise it returns GetConnectionString, which a subclass may strip. The cast
    /// expects the builder to return a bool for that key.
    /// </summary>
    internal string GetPersistableConnectionString()
    {
      if ((bool)connStrBuilder["Persist Security Info"])
        return connStrBuilder.ConnectionString;

      return GetConnectionString();
    }

    protected virtual IDbConnection InitializeConnection()
    {
      throw new NotSupportedException();
    }

    #region IDTSComponentPersist members

    protected virtual string PersisitElement
    {
      get { return "DbConnectionManager"; }
    }
    
    #endregion

    #region IDTSComponentPersist members

    /// <summary>
    /// Rejects an element whose name differs from PersisitElement. It then applies the
    /// ConnectionString child through the property setter before the subclass reads the secret
    /// elements, so the secrets land on top of the loaded string instead of being replaced by it.
    /// </summary>
    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      if (root.Name != PersisitElement)
        throw new Exception(MessageFormatter.Format("Persisted element is not of type {0}.", PersisitElement));

      XmlNode connStrNode = root.SelectSingleNode(cConnectionString);
      if (connStrNode != null)
        ConnectionString = connStrNode.InnerText;

      LoadSecurityInfoFromXml(root);
    }

    /// <summary>
    /// Builds one root element holding the ConnectionString child, whose text comes from the
    /// property getter, adds any security nodes from the subclass, then appends the root to the
    /// document.
    /// </summary>
    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, PersisitElement, string.Empty);

      XmlNode connStrNode = doc.CreateNode(XmlNodeType.Element, cConnectionString, string.Empty);
      connStrNode.InnerText = ConnectionString;
      root.AppendChild(connStrNode);

      SaveSecurityInfoToXml(doc, root);

      doc.AppendChild(root);
    }

    #endregion IDTSComponentPersist members

    #region Assistant protected methods

    /// <summary>
    /// Default: an assigned ConnectionString is ignored until a subclass overrides this method.
    /// </summary>
    protected virtual void UpdateConnectionString(string value)
    {
    }

    /// <summary>
    /// Default: reading ConnectionString gives an empty string until a subclass overrides this
    /// method.
    /// </summary>
    protected virtual string GetConnectionString()
    {
      return string.Empty;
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

    #region Assistant 

    /// <summary>
    /// The key names are the builder's own keywords, such as "User Id" or "Persist Security Info".
    /// </summary>
    protected void UpdateProperty(string propertyName, object value)
    {
      connStrBuilder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return connStrBuilder[propertyName];
    }

    /// <summary>
    /// Returns an element carrying the attribute Sensitive="1", which marks its text as sensitive
    /// data for SSIS package persistence.
    /// </summary>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      XmlAttribute sensitiveAttr = doc.CreateAttribute("Sensitive");
      sensitiveAttr.Value = "1";

      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(sensitiveAttr);
      node.InnerText = text;

      return node;
    }

    #endregion Assistant

    #endregion Assistant protected methods

    #region SKU protection
    /// <summary>
    /// Loads the details only when none are cached or when forceRecheck is true, so repeated calls
    /// reuse one object.
    /// </summary>
    internal LicenseDetails EnsureLicense(bool forceRecheck = false)
    {
      if (skuProtect == null || forceRecheck)
        skuProtect = LicenseDetails.Load(this.Helper);
      return skuProtect;
    }

    /// <summary>
    /// Loads the details if they are missing, then checks the state. NotInstalled, TrialExpired and
    /// Incompatible each throw with their own message. Activated, Expired and Trial pass, and any
    /// other state throws as unexpected.
    /// </summary>
    internal void ValidateLicense()
    {
      if (skuProtect == null)
        skuProtect = LicenseDetails.Load(this.Helper);

      switch (skuProtect.GetState())
      {
        case ProductState.NotInstalled:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetProductName()));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetProductName()));
        case ProductState.Incompatible:
          // This message reads the subscription end date through .Value, so it expects that date
          // to be present in the Incompatible state.
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.GetProductName(), skuProtect.GetSubscriptionEndDate().Value.Date.ToShortDateString()));
        default:
          if ((skuProtect.GetState() != ProductState.Activated) && (skuProtect.GetState() != ProductState.Expired) && (skuProtect.GetState() != ProductState.Trial))
            throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", skuProtect.GetState(), Helper.GetProductName()));
          break;
      }
    }
    #endregion
  }
}
