/*
 * Connection manager for the MailChimp provider that keeps its settings in a
 * MailChimpConnectionStringBuilder held by the base class. The API key and version properties read
 * and write builder entries by name, and the key is also saved as a separate sensitive XML node.
 * Licensing, validation and connection opening run through the base class, with
 * MailChimpConnectionManager2 as the helper that supplies names and connection options.
 */
using System;
using Devart.SSIS.SqlShim;
using Devart.Data.MailChimp;
using System.Data;
using Microsoft.SqlServer.Dts.Runtime;
using System.ComponentModel;
using System.Data.Common;
using System.Xml;
using Devart.SSIS.Attributes;
using Devart.SSIS.Common;
using ResDescriptionAttribute = Devart.SSIS.Attributes.ResDescriptionAttribute;

namespace Devart.SSIS.MailChimp
{
  [DtsConnection(ConnectionType = MailChimpConnectionManager.ConnectionTypeName,
    DisplayName = MailChimpConnectionManager.ConnectionDisplayName,
    Description = MailChimpConnectionManager.ConnectionDescription,
    IconResource = "Devart.SSIS.MailChimp.Images.ConnectionManager.ico",
    UITypeName = "Devart.SSIS.MailChimp.Design.MailChimpConnectionManagerUI, Devart.SSIS.MailChimp.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(MailChimpConnectionManager),
    ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class MailChimpConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
  {
    internal const string ConnectionManagerName = "MailChimpConnectionManager";
    internal const string ConnectionTypeName = "DevartMailChimp";
    internal const string ConnectionDisplayName = "Devart MailChimp Connection Manager";
    internal const string ConnectionDescription = "Devart Connection Manager for MailChimp connections";
    internal const string IconResourcePath = "Devart.SSIS.MailChimp.Images.ConnectionManager.ico";
    internal const string ApiKeyNodeName = "APIKey";

    public MailChimpConnectionManager()
      :base(new MailChimpConnectionStringBuilder())
    {
    }

    internal MailChimpConnectionStringBuilder ConnectionStringBuilder
    {
      get { return (MailChimpConnectionStringBuilder)builder; }
    }

    [DisplayName("API Key")]
    [ResDescription("MailChimpConnectionString_APIKey")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [PasswordPropertyText(true)]
    public string APIKey
    {
      // Reads and writes the builder entry named "API Key", so the key lives in the builder's
      // connection string.
      get { return (string)GetPropertyValue("API Key"); }
      set { UpdateProperty("API Key", value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("API Version")]
    [Category("Behavior")]
    [ResDescription("MailChimpConnectionString_APIVersion")]
    public APIVersion APIVersion
    {
      get { return (APIVersion)GetPropertyValue("API Version"); }
      set { UpdateProperty("APIVersion", value); }
    }

    protected override string PersistElementName
    {
      get { return MailChimpConnectionManager.ConnectionManagerName; }
    }

    internal override ComponentBase Helper
    {
      get { return MailChimpConnectionManager2.Instance; }
    }
    
    /// <summary>
    /// Only the API key property is checked and the builder argument is not inspected; a null or
    /// empty key yields the message that Validate reports as an error.
    /// </summary>
    protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      if (String.IsNullOrEmpty(this.APIKey))
        return "No API key specified.";

      return null;
    }

    protected override IDbConnection CreateConnection(string connectionString)
    {
      return new MailChimpConnection3(connectionString);
    }

    /// <summary>
    /// The current key is captured before the builder is reassigned, so a connection string whose
    /// key entry reads as empty keeps the previous key. The version is then copied back through the
    /// property.
    /// </summary>
    protected override void UpdateConnectionString(string value)
    {
      var apiKey = APIKey;
      ConnectionStringBuilder.ConnectionString = value;

      if (ConnectionStringBuilder.APIKey == string.Empty)
        this.APIKey = apiKey;
      this.APIVersion = ConnectionStringBuilder.APIVersion;
    }

    /// <summary>
    /// Works on a copy, so the options applied by the helper change only the returned string and
    /// not the stored builder.
    /// </summary>
    protected override string GetConnectionString()
    {
      MailChimpConnectionStringBuilder csb = new MailChimpConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);

      MailChimpConnectionManager2.Instance.ApplyConnectionOptions(csb, false);

      return csb.ConnectionString;
    }

    /// <summary>
    /// Called before each connection is created; it fills in the key only when the builder's entry
    /// is empty and always syncs the version.
    /// </summary>
    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      if (this.ConnectionStringBuilder.APIKey == string.Empty)
        this.ConnectionStringBuilder.APIKey = this.APIKey;
      this.ConnectionStringBuilder.APIVersion = this.APIVersion;
    }

    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      XmlNode node = root.SelectSingleNode(ApiKeyNodeName);
      if (node != null)
        this.APIKey = node.InnerText;
    }

    /// <summary>
    /// Nothing is written for an empty key, so loading such XML leaves the key property unchanged.
    /// </summary>
    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode node = null;
      if (!string.IsNullOrEmpty(APIKey))
      {
        node = CreateSecurityXmlNode(doc, ApiKeyNodeName, APIKey);
        root.AppendChild(node);
      }
    }
  }
}
