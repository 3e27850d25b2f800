/*
 * Provides the shared base for SSIS connection managers whose settings live in a
 * DbConnectionStringBuilder held in connStrBuilder, which a derived class must create before any
 * property is touched. The ConnectionString property, XML load and save, and connection
 * acquisition all go through virtual hooks that derived classes override to parse or mask the
 * string, persist secrets and open provider connections. Saved XML is a root element named by
 * PersisitElement, holding a ConnectionString child followed by any security children.
 * AcquireConnection checks the cached product license state before it opens anything.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Xml;
using Devart.Licensing;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Design;
using Devart.SSIS.Common.Attributes;

namespace Devart.SSIS.Common
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    private const string ConnectionStringElement = "ConnectionString";

    protected DbConnectionStringBuilder connStrBuilder;

    protected virtual string PersisitElement
    {
      get { return "DbConnectionManager"; }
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
    /// When EnsureProductActivated throws InvalidOperationException for a disallowed license state,
    /// no connection is created.
    /// </summary>
    public override object AcquireConnection(object txn)
    {
      EnsureProductActivated();
      return InitializeConnection();
    }

    public override void ReleaseConnection(object connection)
    {
      // A null argument is ignored, and a non-null object that is not an IDbConnection makes the
      // cast throw InvalidCastException.
      IDbConnection conn = (IDbConnection)connection;
      if (conn != null)
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
        conn = null;
      }
    }

    protected virtual IDbConnection InitializeConnection()
    {
      throw new NotSupportedException();
    }

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      if (root.Name != PersisitElement)
      {
        // The root name must match PersisitElement exactly, so XML saved under another element
        // name is rejected.
        throw new Exception(ComponentBase.GetString("Persisted element is not of type {0}.", PersisitElement));
      }
      // Only the first ConnectionString child is read, and when it is absent the builder keeps its
      // current settings.
      XmlNode childNode = root.SelectSingleNode(ConnectionStringElement);
      if (childNode != null)
      {
        ConnectionString = childNode.InnerText;
      }
      // This runs after the ConnectionString assignment because an UpdateConnectionString override
      // may replace every builder key, which would discard secrets loaded earlier.
      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, PersisitElement, string.Empty);

      XmlNode connString = doc.CreateNode(XmlNodeType.Element, ConnectionStringElement, string.Empty);
      // Reads the ConnectionString property, so whatever GetConnectionString returns, such as a
      // string with secrets removed, is what gets stored.
      connString.InnerText = ConnectionString;
      root.AppendChild(connString);

      SaveSecurityInfoToXml(doc, root);

      doc.AppendChild(root);
    }

    protected virtual void UpdateConnectionString(string value)
    {
    }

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

    protected void UpdateProperty(string propertyName, object value)
    {
      connStrBuilder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return connStrBuilder[propertyName];
    }

    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      // The SSIS runtime applies the package protection level to elements marked Sensitive="1".
      XmlAttribute attr = doc.CreateAttribute("Sensitive");
      attr.Value = "1";

      XmlNode child = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      child.Attributes.Append(attr);
      child.InnerText = text;

      return child;
    }

    internal string GetPersistableConnectionString()
    {
      // Assumes the builder holds a bool under this key. When it is true, the full string with
      // secrets is returned, otherwise the masked form from GetConnectionString.
      if ((bool)connStrBuilder["Persist Security Info"])
        return connStrBuilder.ConnectionString;
      else
        return GetConnectionString();
    }

    #region Licensing

    private ProductLicense License = null;

    /// <summary>
    /// Fetches the license on first use and caches it, and forced=true re-reads it even when a
    /// license is already cached.
    /// </summary>
    internal ProductLicense GetProductLicense(bool forced = false)
    {
      if (License == null || forced)
      {
        License = ProductLicense.Get(Helper);
      }
      return License;
    }

    internal void EnsureProductActivated()
    {
      if (License == null)
      {
        License = ProductLicense.Get(Helper);
      }
      // Activated, Trial and Expired let execution continue, while NotInstalled, TrialExpired,
      // Incompatible and any other state throw.
      switch (License.GetState())
      {
        case ProductState.NotInstalled:
          throw new InvalidOperationException(
            string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetComponentName()));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(
            string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetComponentName()));
        case ProductState.Incompatible:
          throw new InvalidOperationException(
            string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.GetComponentName(),
            License.GetExpiration().Value.Date.ToShortDateString()));
        case ProductState.Activated:
        case ProductState.Trial:
        case ProductState.Expired:
          break;
        default:
          throw new InvalidOperationException(
            string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", License.GetState(), Helper.GetComponentName()));
      }
    }

    #endregion

    internal abstract ComponentBase Helper { get; }


    protected CommonConnectionManager()
    {
    }
  }
}
