/*
 * SSIS connection manager for Zoho that keeps its settings in a ZohoConnectionStringBuilder held
 * by the base class. Its public properties read and write builder keys through GetPropertyValue
 * and UpdateProperty. The credential properties have setters only and are read back internally
 * through the Local* getters. Credentials are saved to and loaded from the package XML separately.
 * GetConnectionString hands out a masked copy, while UpdateConnectionString and
 * AddSecurityInfoToConnectionStringBuilder put back credentials that a new or bare connection
 * string left empty.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Devart.Data.Zoho;
using Devart.SSIS.Attributes;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Zoho
{
  /// <summary>
  /// Registers the manager with SSIS under the DevartZoho type name, with the display text, icon
  /// resource and design-time UI type given here. The attribute reads the const fields below, which
  /// is why they must stay compile-time constants.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DtsConnection(
    ConnectionType = ZohoConnectionManager.ConnectionTypeName,
    DisplayName    = ZohoConnectionManager.DisplayText,
    Description    = ZohoConnectionManager.DescriptionText,
    IconResource   = ZohoConnectionManager.IconResourcePath,
    UITypeName     = "Devart.SSIS.Zoho.Design.ZohoConnectionManagerUI, Devart.SSIS.Zoho.120, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(ZohoConnectionManager),
    ConnectionContact = "Devart")
  ]
  public class ZohoConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
  {
    internal const string PersistName = "ZohoConnectionManager";
    internal const string ConnectionTypeName = "DevartZoho";
    internal const string DisplayText = "Devart Zoho Connection Manager";
    internal const string DescriptionText = "Devart Connection Manager for Zoho connections";
    internal const string IconResourcePath = "Devart.SSIS.Zoho.Images.ConnectionManager.ico";

    /// <summary>
    /// These strings match the XML element names used in LoadSecurityInfoFromXml and
    /// SaveSecurityInfoToXml.
    /// </summary>
    internal const string ClientIdKey = "ClientId";
    internal const string ClientSecretKey = "ClientSecret";
    internal const string RefreshTokenKey = "RefreshToken";
    internal const string SecurityTokenKey = "SecurityToken";

    public ZohoConnectionManager() : base(new ZohoConnectionStringBuilder())
    {
    }

    [ResDescription("ZohoConnectionString_Domain")]
    [DisplayName("Domain")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [DefaultValue("crm.zoho.com")]
    public string Domain
    {
      get => (string) GetPropertyValue("Domain");
      set => UpdateProperty("Domain", value);
    }

    /// <summary>
    /// Has no getter, and code in this class reads the value back through LocalSecurityToken.
    /// </summary>
    [DisplayName("Security Token")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_SecurityToken")]
    [Category("Login")]
    [PasswordPropertyText(true)]
    public string SecurityToken
    {
      set => UpdateProperty(ZohoConnectionManager.SecurityTokenKey, value);
    }

    [Category("Initialization")]
    [ResDescription("ZohoConnectionString_ZohoTimeZone")]
    [DisplayName("Zoho Time Zone")]
    [RefreshProperties(RefreshProperties.All)]
    public string ZohoTimeZone
    {
      get => (string) GetPropertyValue("Zoho Time Zone");
      set => UpdateProperty("Zoho Time Zone", value);
    }

    [Category("Behavior")]
    [ResDescription("ZohoConnectionString_TriggerWorkflow")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Trigger Workflow")]
    public bool TriggerWorkflow
    {
      get => (bool) GetPropertyValue("Trigger Workflow");
      set => UpdateProperty("Trigger Workflow", value);
    }

    [ResDescription("ZohoConnectionString_APIVersion")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("API Version")]
    public ZohoAPIVersion APIVersion
    {
      get => (ZohoAPIVersion) GetPropertyValue("API Version");
      set => UpdateProperty("APIVersion", value);
    }

    [PasswordPropertyText(true)]
    [Category("Login")]
    [ResDescription("ZohoConnectionString_RefreshToken")]
    [DisplayName("Refresh Token")]
    [RefreshProperties(RefreshProperties.All)]
    public string RefreshToken
    {
      set => UpdateProperty(RefreshTokenKey, value);
    }

    [ResDescription("ZohoConnectionString_ClientId")]
    [PasswordPropertyText(true)]
    [DisplayName("Client Id")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    public string ClientId
    {
      set => UpdateProperty("ClientId", value);
    }

    [ResDescription("ZohoConnectionString_ClientSecret")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DisplayName("Client Secret")]
    public string ClientSecret
    {
      set => UpdateProperty("ClientSecret", value);
    }

    protected override string PersistElementName
    {
      get { return "ZohoConnectionManager"; }
    }

    private string LocalSecurityToken => (string) GetPropertyValue(ZohoConnectionManager.SecurityTokenKey);

    private string LocalRefreshToken => (string) GetPropertyValue("RefreshToken");

    private string LocalClientId => (string) GetPropertyValue("ClientId");

    private string LocalClientSecret => (string) GetPropertyValue("ClientSecret");

    /// <summary>
    /// Returns the message for the first missing credential, or null when everything needed is
    /// present. API v2 needs a refresh token, client id and client secret, checked in that order,
    /// and any other version needs only a security token. Example: v2 with a refresh token but an
    /// empty client id returns "No client id specified."
    /// </summary>
    protected override string ValidateConnectionString(System.Data.Common.DbConnectionStringBuilder builder)
    {
      if (this.APIVersion == ZohoAPIVersion.v2)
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

    protected override System.Data.IDbConnection CreateConnection(string connectionString)
    {
      return new ZohoConnection2(connectionString);
    }

    /// <summary>
    /// Reads the four credentials before the builder is overwritten, because assigning a new
    /// connection string replaces them. A credential is restored only when the new string leaves it
    /// as an empty string and the old value was non-empty. Example: an old refresh token "x" and a
    /// new string without one ends with the refresh token set to "x" again.
    /// </summary>
    protected override void UpdateConnectionString(string value)
    {
      string securityToken = this.LocalSecurityToken;
      string refreshToken = this.LocalRefreshToken;
      string clientId = this.LocalClientId;
      string clientSecret = this.LocalClientSecret;
      this.ConnectionStringBuilder.ConnectionString = value;
      if (this.ConnectionStringBuilder.SecurityToken == string.Empty && !string.IsNullOrEmpty(securityToken))
        this.SecurityToken = securityToken;
      if (this.ConnectionStringBuilder.RefreshToken == string.Empty && !string.IsNullOrEmpty(refreshToken))
        this.RefreshToken = refreshToken;
      if (this.ConnectionStringBuilder.ClientId == string.Empty && !string.IsNullOrEmpty(clientId))
        this.ClientId = clientId;
      if (this.ConnectionStringBuilder.ClientSecret == string.Empty && !string.IsNullOrEmpty(clientSecret))
        this.ClientSecret = clientSecret;
    }

    /// <summary>
    /// Masks a copy built from the current string, so the live builder keeps the real credential
    /// values.
    /// </summary>
    protected override string GetConnectionString()
    {
      ZohoConnectionStringBuilder connectionStringBuilder = new ZohoConnectionStringBuilder(this.ConnectionStringBuilder.ConnectionString);
      ZohoConnectionManagerInfo.Instance.MaskSensitiveFields(connectionStringBuilder, false);
      return connectionStringBuilder.ConnectionString;
    }

    /// <summary>
    /// Fills each credential that is an empty string in the builder with its Local* value and
    /// leaves credentials that are already set alone.
    /// </summary>
    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      if (this.ConnectionStringBuilder.SecurityToken == string.Empty)
        this.ConnectionStringBuilder.SecurityToken = this.LocalSecurityToken;
      if (this.ConnectionStringBuilder.RefreshToken == string.Empty)
        this.ConnectionStringBuilder.RefreshToken = this.LocalRefreshToken;
      if (this.ConnectionStringBuilder.ClientId == string.Empty)
        this.ConnectionStringBuilder.ClientId = this.LocalClientId;
      if (this.ConnectionStringBuilder.ClientSecret == string.Empty)
        this.ConnectionStringBuilder.ClientSecret = this.LocalClientSecret;
    }

    /// <summary>
    /// Each element is optional, and a missing one leaves the current value in place. Every value
    /// found goes through the matching property setter and so through UpdateProperty.
    /// </summary>
    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      XmlNode node = root.SelectSingleNode("RefreshToken");
      if (node != null)
        this.RefreshToken = node.InnerText;
      node = root.SelectSingleNode("ClientId");
      if (node != null)
        this.ClientId = node.InnerText;
      node = root.SelectSingleNode("ClientSecret");
      if (node != null)
        this.ClientSecret = node.InnerText;
      node = root.SelectSingleNode("SecurityToken");
      if (node == null)
        return;
      this.SecurityToken = node.InnerText;
    }

    /// <summary>
    /// Writes only credentials that are non-empty. An empty credential is therefore absent from the
    /// XML and is left untouched by LoadSecurityInfoFromXml.
    /// </summary>
    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode element = (XmlNode) null;
      if (!string.IsNullOrEmpty(this.LocalRefreshToken))
      {
        element = this.CreateSecurityXmlNode(doc, "RefreshToken", this.LocalRefreshToken);
        root.AppendChild(element);
      }
      if (!string.IsNullOrEmpty(this.LocalClientId))
      {
        element = this.CreateSecurityXmlNode(doc, "ClientId", this.LocalClientId);
        root.AppendChild(element);
      }
      if (!string.IsNullOrEmpty(this.LocalClientSecret))
      {
        element = this.CreateSecurityXmlNode(doc, "ClientSecret", this.LocalClientSecret);
        root.AppendChild(element);
      }
      if (string.IsNullOrEmpty(this.LocalSecurityToken))
        return;
      element = this.CreateSecurityXmlNode(doc, "SecurityToken", this.LocalSecurityToken);
      root.AppendChild(element);
    }

    /// <summary>
    /// The cast holds because the constructor passes a ZohoConnectionStringBuilder to the base.
    /// </summary>
    internal ZohoConnectionStringBuilder ConnectionStringBuilder
    {
      get { return (ZohoConnectionStringBuilder) this.builder; }
    }

    /// <summary>
    /// Returns the same shared ZohoConnectionManagerInfo instance that GetConnectionString uses for
    /// masking.
    /// </summary>
    internal override Common.SsisHelper Helper
    {
      get { return ZohoConnectionManagerInfo.Instance; }
    }
  }
};
