/*
 * Provides the shared base for connection managers. It holds a connection string builder that
 * derived classes create and fill. It hands out connections only after a license check and closes
 * them on release. It persists settings as XML, with derived classes supplying the connection
 * object, the readable connection string and the storage of secrets through the hooks that
 * SaveToXML and LoadFromXML call.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;
using Devart.li;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common
{
  /// <summary>
  /// Base class of the connection managers.
  /// </summary>
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    private const string connectionStringElement = "ConnectionString";

    /// <summary>
    /// Stays null until a derived constructor assigns it; UpdateProperty, GetPropertyValue and
    /// GetPersistedConnectionString read it directly and depend on that.
    /// </summary>
    protected DbConnectionStringBuilder connStrBuilder;

    /// <summary>
    /// Cached license, created on first use and shared by GetProductLicense and
    /// EnsureProductActivated.
    /// </summary>
    private ProductLicense productLicense;

    protected CommonConnectionManager()
    {
    }

    internal abstract ComponentHelperBase Helper
    {
      get;
    }

    /// <summary>
    /// Gets or sets the connection string.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    protected virtual string PersisitElement
    {
      get { return "DbConnectionManager"; }
    }

    /// <summary>
    /// Checks the product state and creates a connection.
    /// </summary>
    /// <param name="txn">Transaction.</param>
    /// <returns>Initialized connection.</returns>
    public override object AcquireConnection(object txn)
    {
      // The license check runs before any connection object is built, so a failed check throws and
      // no connection is created.
      EnsureProductActivated();
      return InitializeConnection();
    }

    /// <summary>
    /// Closes the connection.
    /// </summary>
    /// <param name="connection">Connection to release.</param>
    public override void ReleaseConnection(object connection)
    {
      // A null argument passes the cast and the check below, so releasing null does nothing; an
      // already closed connection is not closed again.
      IDbConnection dbConnection = (IDbConnection)connection;
      if (dbConnection != null)
      {
        if (dbConnection.State != ConnectionState.Closed)
        {
          dbConnection.Close();
        }
      }
    }

    internal string GetPersistedConnectionString()
    {
      // With Persist Security Info on, the full builder string is returned; otherwise the result
      // comes from GetConnectionString, which in this base returns an empty string.
      if ((bool)connStrBuilder["Persist Security Info"])
      {
        return connStrBuilder.ConnectionString;
      }
      return GetConnectionString();
    }

    /// <summary>
    /// Initializes connection inside connection manager.
    /// </summary>
    /// <returns>Initialized DbConnection object.</returns>
    protected abstract IDbConnection InitializeConnection();

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      if (root.Name != PersisitElement)
      {
        throw new Exception(ComponentHelperBase.FormatMessage("Persisted element is not of type {0}.", PersisitElement));
      }
      XmlNode node = root.SelectSingleNode(connectionStringElement);
      if (node != null)
      {
        // Assigning the property goes through UpdateConnectionString; the security values are
        // loaded after it so they are applied on top of what that setter stored.
        ConnectionString = node.InnerText;
      }
      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, PersisitElement, string.Empty);
      XmlNode node = doc.CreateNode(XmlNodeType.Element, connectionStringElement, string.Empty);
      // The getter calls GetConnectionString, so the text written here is whatever the derived
      // override returns, and secrets go into their own elements below.
      node.InnerText = ConnectionString;
      root.AppendChild(node);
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
      // Each secret is saved as its own element carrying Sensitive="1", which SSIS uses to mark a
      // value as sensitive when a package is saved.
      XmlAttribute attribute = doc.CreateAttribute("Sensitive");
      attribute.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(attribute);
      node.InnerText = text;
      return node;
    }

    internal ProductLicense GetProductLicense(bool reload = false)
    {
      // Passing reload as true replaces the cached license with a newly created one; otherwise the
      // first one created is reused.
      if (productLicense == null || reload)
      {
        productLicense = ProductLicense.Create(Helper);
      }
      return productLicense;
    }

    internal void EnsureProductActivated()
    {
      if (productLicense == null)
      {
        productLicense = ProductLicense.Create(Helper);
      }
      // Activated, Expired and Trial let the caller proceed; NotInstalled, TrialExpired and
      // Incompatible throw with a message naming the database from Helper, and any other state
      // throws too.
      switch (productLicense.GetState())
      {
        case ProductState.NotInstalled:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetDatabaseName()));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetDatabaseName()));
        case ProductState.Incompatible:
          {
            // The message shows only the date part of the expiration, formatted with the current
            // culture's short date pattern.
            DateTime expirationDate = productLicense.GetExpirationDate().Value.Date;
            throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.GetDatabaseName(), expirationDate.ToShortDateString()));
          }
        case ProductState.Activated:
        case ProductState.Expired:
        case ProductState.Trial:
          return;
        default:
          throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", productLicense.GetState(), Helper.GetDatabaseName()));
      }
    }
  }
}
