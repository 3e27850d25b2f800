/*
 * Exposes Zoho connection settings to SSIS as properties backed by the ZohoConnectionStringBuilder
 * held in the base class. Ordinary settings have getters and setters that read and write builder
 * keywords. The four credentials are write-only, and the private Local properties read them back
 * for validation, persistence and connection-string updates. Validation requires a refresh token,
 * client id and client secret for API version v2, and a security token otherwise. On save, only
 * credentials that are set are written as sensitive child elements, and on load they are applied
 * after the connection string.
 */
using System;
using System.Data;
using System.Xml;
using System.Data.Common;
using System.ComponentModel;

using Microsoft.SqlServer.Dts.Runtime;

using Devart.SSIS.Attributes;
using Devart.Data.Zoho;
using Devart.Common;
using Devart.SSIS.SqlShim;
using Devart.SSIS.Common;

namespace Devart.SSIS.Zoho
{
  /// <summary>
  /// The display constants below feed this attribute. UITypeName names the designer class by
  /// assembly-qualified name, so it has to match that assembly's identity.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DtsConnection(
    ConnectionType = ConnectionTypeName,
    DisplayName = ConnectionDisplayName,
    Description = ConnectionDescription,
    IconResource = IconResourceName,
    UITypeName = "Devart.SSIS.Zoho.Design.ZohoConnectionManagerUI, Devart.SSIS.Zoho.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(ZohoConnectionManager),
    ConnectionContact = "Devart"
  )]
  public class ZohoConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
  {
    internal const string ConnectionTypeName = "DevartZoho";
    internal const string ConnectionDisplayName = "Devart Zoho Connection Manager";
    internal const string ConnectionDescription = "Devart Connection Manager for Zoho connections";
    internal const string IconResourceName = "Devart.SSIS.Zoho.Images.ConnectionManager.ico";
    /// <summary>
    /// Root element name written by SaveToXML and checked by LoadFromXML.
    /// </summary>
    internal const string ConnectionManagerElement = "ZohoConnectionManager";

    /// <summary>
    /// Each key is both a builder keyword alias and the XML element name for that credential.
    /// Renaming one changes both what the builder accepts and which element saved packages are read
    /// from.
    /// </summary>
    internal const string ClientIdKey = "ClientId";
    internal const string ClientSecretKey = "ClientSecret";
    internal const string RefreshTokenKey = "RefreshToken";
    internal const string SecurityTokenKey = "SecurityToken";

    /// <summary>
    /// Every instance starts from a builder holding the defaults; the cast in
    /// ConnectionStringBuilder depends on this type.
    /// </summary>
    public ZohoConnectionManager() : base(new ZohoConnectionStringBuilder())
    {
    }

    /// <summary>
    /// Reads the credential back from the builder, since the public property has no getter. The
    /// same applies to the three properties below.
    /// </summary>
    private string LocalSecurityToken
    {
      get { return (string)GetPropertyValue(SecurityTokenKey); }
    }

    private string LocalRefreshToken
    {
      get { return (string)GetPropertyValue(RefreshTokenKey); }
    }

    private string LocalClientId
    {
      get { return (string)GetPropertyValue(ClientIdKey); }
    }

    private string LocalClientSecret
    {
      get { return (string)GetPropertyValue(ClientSecretKey); }
    }

    [Category("Login")]
    [DisplayName("Domain")]
    [DefaultValue("crm.zoho.com")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_Domain")]
    public string Domain
    {
      // Keyword strings here are either canonical builder names or aliases. "SecurityToken" and
      // the other keys above are aliases for the same positions.
      get { return (string)GetPropertyValue("Domain"); }
      set { UpdateProperty("Domain", value); }
    }

    [Category("Login")]
    [DisplayName("Security Token")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_SecurityToken")]
    public string SecurityToken
    {
      set { UpdateProperty(SecurityTokenKey, value); } // Don't share access to encrypted values
    }

    [Category("Login")]
    [DisplayName("Client Id")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_ClientId")]
    public string ClientId
    {
      set { UpdateProperty(ClientIdKey, value); } // Don't share access to encrypted values
    }

    [Category("Login")]
    [DisplayName("Client Secret")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_ClientSecret")]
    public string ClientSecret
    {
      set { UpdateProperty(ClientSecretKey, value); } // Don't share access to encrypted values
    }

    [Category("Login")]
    [DisplayName("Refresh Token")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_RefreshToken")]
    public string RefreshToken
    {
      set { UpdateProperty(RefreshTokenKey, value); } // Don't share access to encrypted values
    }

    [Category("Initialization")]
    [DisplayName("Zoho Time Zone")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_ZohoTimeZone")]
    public string ZohoTimeZone
    {
      get { return (string)GetPropertyValue("Zoho Time Zone"); }
      set { UpdateProperty("Zoho Time Zone", value); }
    }

    [Category("Behavior")]
    [DisplayName("Trigger Workflow")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_TriggerWorkflow")]
    public bool TriggerWorkflow
    {
      // The cast relies on the builder returning a bool for this keyword, as
      // ZohoConnectionStringBuilder.GetAt does.
      get { return (bool)GetPropertyValue("Trigger Workflow"); }
      set { UpdateProperty("Trigger Workflow", value); }
    }

    [Category("Behavior")]
    [DisplayName("API Version")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_APIVersion")]
    public ZohoAPIVersion APIVersion
    {
      get { return (ZohoAPIVersion)GetPropertyValue("API Version"); }
      // The setter uses the "APIVersion" alias and the getter the canonical "API Version"; both
      // map to the same builder position.
      set { UpdateProperty("APIVersion", value); }
    }

    protected override string PersistElementName
    {
      get { return ConnectionManagerElement; }
    }

    protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      // Checks run in order and only the first missing value is reported. For example, v2 with
      // every credential empty reports only the refresh token.
      if (APIVersion == ZohoAPIVersion.v2)
      {
        if (string.IsNullOrEmpty(LocalRefreshToken))
          return "No refresh token specified.";
        if (string.IsNullOrEmpty(LocalClientId))
          return "No client id specified.";
        if (string.IsNullOrEmpty(LocalClientSecret))
          return "No client secret specified.";
      }
      else
      {
        if (string.IsNullOrEmpty(LocalSecurityToken))
          return "No security token specified.";
      }
      return null;
    }

    protected override IDbConnection CreateConnection(string connectionString)
    {
      // Receives the text the base class reads from the builder after credentials have been added.
      return new ZohoConnection2(connectionString);
    }

    /// <summary>
    /// Assigning the text parses every keyword into the builder. A secret that the text leaves
    /// empty keeps the value it had before, so a string without secrets does not wipe them.
    /// </summary>
    protected override void UpdateConnectionString(string value)
    {
      // Secrets are captured before the assignment below replaces the builder's contents. For
      // example, if a refresh token is already set and the new text sets only Domain, RefreshToken
      // is empty after parsing and the captured value is written back.
      string securityToken = LocalSecurityToken;
      string refreshToken = LocalRefreshToken;
      string clientId = LocalClientId;
      string clientSecret = LocalClientSecret;
      ConnectionStringBuilder.ConnectionString = value;

      if (ConnectionStringBuilder.SecurityToken == String.Empty && !String.IsNullOrEmpty(securityToken))
        SecurityToken = securityToken;
        
      if (ConnectionStringBuilder.RefreshToken == String.Empty && !String.IsNullOrEmpty(refreshToken))
        RefreshToken = refreshToken;
        
      if (ConnectionStringBuilder.ClientId == String.Empty && !String.IsNullOrEmpty(clientId))
        ClientId = clientId;
        
      if (ConnectionStringBuilder.ClientSecret == String.Empty && !String.IsNullOrEmpty(clientSecret))
        ClientSecret = clientSecret;
    }

    protected override string GetConnectionString()
    {
      // The options from ZohoConnectionManagerInfo are applied to a copy parsed from the builder's
      // text, not to this manager's builder, so they change only the returned string.
      ZohoConnectionStringBuilder builder = new ZohoConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
      ZohoConnectionManagerInfo.Instance.ApplyConnectionOptions(builder, false);
      return builder.ConnectionString;
    }

    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      if (ConnectionStringBuilder.SecurityToken == String.Empty)
        ConnectionStringBuilder.SecurityToken = LocalSecurityToken;

      if (ConnectionStringBuilder.RefreshToken == String.Empty)
        ConnectionStringBuilder.RefreshToken = LocalRefreshToken;
        
      if (ConnectionStringBuilder.ClientId == String.Empty)
        ConnectionStringBuilder.ClientId = LocalClientId;
        
      if (ConnectionStringBuilder.ClientSecret == String.Empty)
        ConnectionStringBuilder.ClientSecret = LocalClientSecret;
    }

    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      // Each credential node is optional; a missing one leaves the current value. Assigning
      // through the public properties writes into the builder.
      XmlNode securityNode = root.SelectSingleNode(RefreshTokenKey);
      if (securityNode != null)
        RefreshToken = securityNode.InnerText;

      securityNode = root.SelectSingleNode(ClientIdKey);
      if (securityNode != null)
        ClientId = securityNode.InnerText;

      securityNode = root.SelectSingleNode(ClientSecretKey);
      if (securityNode != null)
        ClientSecret = securityNode.InnerText;

      securityNode = root.SelectSingleNode(SecurityTokenKey);
      if (securityNode != null)
        SecurityToken = securityNode.InnerText;
    }

    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode securityNode = null;
      // Empty credentials are omitted, so loading such a package leaves those credentials
      // unchanged. Element names match the keys LoadSecurityInfoFromXml looks up, so each saved
      // credential is read back under the same name.
      if (!string.IsNullOrEmpty(LocalRefreshToken))
      {
        securityNode = CreateSecurityXmlNode(doc, RefreshTokenKey, LocalRefreshToken);
        root.AppendChild(securityNode);
      }
      
      if (!string.IsNullOrEmpty(LocalClientId))
      {
        securityNode = CreateSecurityXmlNode(doc, ClientIdKey, LocalClientId);
        root.AppendChild(securityNode);
      }
      
      if (!string.IsNullOrEmpty(LocalClientSecret))
      {
        securityNode = CreateSecurityXmlNode(doc, ClientSecretKey, LocalClientSecret);
        root.AppendChild(securityNode);
      }
      
      if (!string.IsNullOrEmpty(LocalSecurityToken))
      {
        securityNode = CreateSecurityXmlNode(doc, SecurityTokenKey, LocalSecurityToken);
        root.AppendChild(securityNode);
      }
    }

    internal ZohoConnectionStringBuilder ConnectionStringBuilder
    {
      // The cast holds because the constructor passes a ZohoConnectionStringBuilder to the base
      // class.
      get { return (ZohoConnectionStringBuilder)this.builder; }
    }

    internal override ComponentBase Helper
    {
      // Returns the shared ZohoConnectionManagerInfo instance, the same object GetConnectionString
      // uses to apply connection options.
      get { return ZohoConnectionManagerInfo.Instance; }
    }
  }
}
