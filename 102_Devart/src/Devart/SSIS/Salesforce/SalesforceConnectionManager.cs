using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.Data.Salesforce;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Devart.SSIS.Attributes;

namespace Devart.SSIS.Salesforce
{
  /// <summary>
  /// Connection Manager for Salesforce
  /// </summary>
  [DtsConnection(ConnectionType = "QuadeNiaalesforce", DisplayName = "Devart Salesforce Connection Manager",
     Description = "Devart Connection Manager for Salesforce connections",
     IconResource = "Devart.SSIS.Salesforce.Images.ConnectionManager.ico",
     UITypeName = "Devart.SSIS.Salesforce.Design.SalesforceConnectionManagerUI, Devart.SSIS.Salesforce.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
     LocalizationType = typeof(SalesforceConnectionManager), ConnectionContact = "Devart")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class SalesforceConnectionManager : CommonConnectionManager
  {
    /// <summary>
    /// Element name written by SaveToXML and required by LoadFromXML; changing it makes previously
    /// saved packages fail to load with "Persisted element is not of type".
    /// </summary>
    internal const string ManagerTypeName = "SalesforceConnectionManager";

    internal const string ConnectionTypeKey = "QuadeNiaalesforce";
    internal const string DisplayName = "Devart Salesforce Connection Manager";
    internal const string DescriptionText = "Devart Connection Manager for Salesforce connections";
    internal const string IconResourceName = "Devart.SSIS.Salesforce.Images.ConnectionManager.ico";

    /// <summary>
    /// The six keys below name the child elements that carry secrets in the persisted XML; Save and
    /// Load must use the same strings or stored credentials are silently dropped on load.
    /// </summary>
    internal const string PasswordKey = "Password";
    internal const string SecurityTokenKey = "SecurityToken";
    internal const string ProxyPasswordKey = "ProxyPassword";
    internal const string ClientIdKey = "ClientId";
    internal const string ClientSecretKey = "ClientSecret";
    internal const string RefreshTokenKey = "RefreshToken";

    /// <summary>
    /// Initializes a new instance of the SalesforceConnectionManager
    /// </summary>
    public SalesforceConnectionManager() : base(new SalesforceConnectionStringBuilder())
    {
      // Replaces the process-wide protocol set on every construction, so any other protocol choice
      // made in the same process is overwritten when a manager is created.
      EnableTls11And12();
    }

    /// <summary>
    /// Gets or sets a value of host of Salesforce connection
    /// </summary>
    [ResDescription("Login_Host"), Category("Login Information"), RefreshProperties(RefreshProperties.All)]
    public string Host
    {
      // Property names passed to UpdateProperty and GetPropertyValue are builder keywords, not the
      // public property names; for example User is stored under "UserId" and SecurityToken under
      // "Security Token".
      set { UpdateProperty("Host", value); }
      get { return (string)GetPropertyValue("Host"); }
    }

    /// <summary>
    /// Gets or sets a Salesforce user
    /// </summary>
    [ResDescription("Login_User"), Category("Login Information"), RefreshProperties(RefreshProperties.All)]
    public string User
    {
      set { UpdateProperty("UserId", value); }
      get { return (string)GetPropertyValue("UserId"); }
    }

    /// <summary>
    /// Gets or sets a value of password for Salesforce user
    /// </summary>
    [ResDescription("Login_Password"), Category("Login Information")
    , PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
    public string Password
    {
      // Secret properties are write-only so the property grid never reads them back; code reads
      // the stored value through the private Local* getters instead.
      set { UpdateProperty("Password", value); }
    }

    /// <summary>
    /// Gets or sets a value of security token for Salesforce user
    /// </summary>
    [ResDescription("Login_SecurityToken"), Category("Login Information")
    , PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
    public string SecurityToken
    {
      set { UpdateProperty("Security Token", value); }
    }

    /// <summary>
    /// Gets or sets a value of authentication type of Salesforce connection
    /// </summary>
    [ResDescription("SalesforceConnectionString_AuthenticationType"), Category("Login Information")
    , RefreshProperties(RefreshProperties.All)]
    public AuthenticationType Authentication
    {
      // Validation branches on this value: UsernameAndPassword needs user and password, and every
      // other value is treated as the OAuth path needing refresh token and client id.
      get { return (AuthenticationType)GetPropertyValue("Authentication Type"); }
      set { UpdateProperty("Authentication Type", value); }
    }

    /// <summary>
    /// Gets or sets a value of client id of Salesforce connection with OAuth authentication type
    /// </summary>
    [ResDescription("SalesforceConnectionString_ClientId"), Category("Login Information")
    , PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
    public string ClientId
    {
      set { UpdateProperty("Client Id", value); }
    }

    /// <summary>
    /// Gets or sets a value of client secret of Salesforce connection with OAuth authentication type
    /// </summary>
    [ResDescription("SalesforceConnectionString_ClientSecret"), Category("Login Information")
    , PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
    public string ClientSecret
    {
      set { UpdateProperty("Client Secret", value); }
    }

    /// <summary>
    /// Gets or sets a value of refresh token of Salesforce connection with OAuth authentication type
    /// </summary>
    [ResDescription("SalesforceConnectionString_RefreshToken"), Category("Login Information")
    , PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
    public string RefreshToken
    {
      set { UpdateProperty("Refresh Token", value); }
    }

    /// <summary>
    /// Gets or sets a value of proxy host of Salesforce connection
    /// </summary>
    [ResDescription("Proxy_Host"), Category("Proxy Information"), RefreshProperties(RefreshProperties.All)]
    public string ProxyHost
    {
      set { UpdateProperty("Proxy Host", value); }
      get { return (string)GetPropertyValue("Proxy Host"); }
    }

    /// <summary>
    /// Gets or sets a value of proxy port of Salesforce connection
    /// </summary>
    [ResDescription("Proxy_Port"), Category("Proxy Information"), RefreshProperties(RefreshProperties.All)]
    public int ProxyPort
    {
      // The cast assumes the builder always returns a boxed int for "Proxy Port"; a null or other
      // type here would throw InvalidCastException.
      set { UpdateProperty("Proxy Port", value); }
      get { return (int)GetPropertyValue("Proxy Port"); }
    }

    /// <summary>
    /// Gets or sets a value of proxy user of Salesforce connection
    /// </summary>
    [ResDescription("Proxy_User"), Category("Proxy Information"), RefreshProperties(RefreshProperties.All)]
    public string ProxyUser
    {
      set { UpdateProperty("Proxy User", value); }
      get { return (string)GetPropertyValue("Proxy User"); }
    }

    /// <summary>
    /// Gets or sets a value of proxy password of Salesforce connection
    /// </summary>
    [ResDescription("Proxy_Password"), Category("Proxy Information")
    , PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword
    {
      set { UpdateProperty("Proxy Password", value); }
    }

    /// <summary>
    /// Gets a top level element name of the connection manager persisted value
    /// </summary>
    protected override string PersistElementName
    {
      get { return ManagerTypeName; }
    }

    /// <summary>
    /// Private readers for the write-only secret properties, used by validation, persistence and
    /// AcquireConnection; each must use the same keyword as the matching setter.
    /// </summary>
    private string LocalPassword
    {
      get { return (string)this.GetPropertyValue("Password"); }
    }

    private string LocalSecurityToken
    {
      get { return (string)this.GetPropertyValue("Security Token"); }
    }

    private string LocalClientId
    {
      get { return (string)this.GetPropertyValue("Client Id"); }
    }

    private string LocalClientSecret
    {
      get { return (string)this.GetPropertyValue("Client Secret"); }
    }

    private string LocalRefreshToken
    {
      get { return (string)this.GetPropertyValue("Refresh Token"); }
    }

    private string LocalProxyPassword
    {
      get { return (string)this.GetPropertyValue("Proxy Password"); }
    }

    /// <summary>
    /// Simple validation. Checks that the credentials required by the authentication type are not empty.
    /// </summary>
    /// <param name="builder"></param>
    /// <returns></returns>
    protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      // Returns the first missing credential as a message, or null when nothing is missing;
      // Validate treats any non-empty string as failure. The builder argument is not read, only
      // this manager's own properties.
      if (Authentication == AuthenticationType.UsernameAndPassword)
      {
        if (string.IsNullOrEmpty(this.User))
          return "No user name specified.";
        if (string.IsNullOrEmpty(this.LocalPassword))
          return "No login password specified.";
      }
      else
      {
        // The security token and client secret are not required here, so an OAuth setup with only
        // a refresh token and client id passes validation.
        if (string.IsNullOrEmpty(this.LocalRefreshToken))
          return "No refresh token specified.";
        if (string.IsNullOrEmpty(this.LocalClientId))
          return "No client id specified.";
      }
      return null;
    }

    /// <summary>
    /// Creates a connection object based on the specified <paramref name="connectionString"/>.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method is used to create a connection object to allow other methods in the <see cref="CommonConnectionManager"/> base class to manage connections in a generic way.</para>
    /// <param name="connectionString">The connection string.</param>
    /// <returns></returns>
    protected override IDbConnection CreateConnection(string connectionString)
    {
      return new SalesforceConnection(connectionString);
    }

    /// <summary>
    /// Updates the connection string of the connection manager according to the specified parameter.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method makes it possible for subclasses of <see cref="CommonConnectionManager"/> to update the <see cref="ConnectionManagerBase.ConnectionString">ConnectionString</see> property of the connection manager.</para>
    /// <param name="value">The new connection string.</param>
    protected override void UpdateConnectionString(string value)
    {
      // Assigning the whole string first resets every keyword, including secrets; the checks below
      // then store any secrets that string carried.
      this.ConnectionStringBuilder.ConnectionString = value;

      // Only non-empty secrets from the incoming string are copied; an empty value keeps the
      // secret already held rather than clearing it.
      if (this.ConnectionStringBuilder.Password != string.Empty)
        this.Password = this.ConnectionStringBuilder.Password;

      if (this.ConnectionStringBuilder.SecurityToken != string.Empty)
        this.SecurityToken = this.ConnectionStringBuilder.SecurityToken;

      if (this.ConnectionStringBuilder.ProxyPassword != string.Empty)
        this.ProxyPassword = this.ConnectionStringBuilder.ProxyPassword;

      if (this.ConnectionStringBuilder.ClientId != string.Empty)
        this.ClientId = this.ConnectionStringBuilder.ClientId;

      if (this.ConnectionStringBuilder.ClientSecret != string.Empty)
        this.ClientSecret = this.ConnectionStringBuilder.ClientSecret;

      if (this.ConnectionStringBuilder.RefreshToken != string.Empty)
        this.RefreshToken = this.ConnectionStringBuilder.RefreshToken;
    }

    /// <summary>
    /// Retrieves the connection string of the connection manager at design time.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method makes it possible for subclasses of <see cref="CommonConnectionManager"/> to retrieve the <see cref="ConnectionManagerBase.ConnectionString">ConnectionString</see> property of the connection manager.</para>
    /// <returns>
    /// The connection string of the connection manager.
    /// </returns>
    protected override string GetConnectionString()
    {
      // Works on a copy so that changes made by UpdateExtendedBuilder never touch the builder that
      // holds the stored secrets.
      SalesforceConnectionStringBuilder extendedBuilder = new SalesforceConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
      // The false argument is passed to the helper as is; what it controls is decided by
      // SalesforceHelper, not here.
      SalesforceHelper.Instance.UpdateExtendedBuilder(extendedBuilder, false);
      return extendedBuilder.ConnectionString;
    }

    /// <summary>
    /// Adds connection info with passwords to ConnectionStringBuilder
    /// </summary>
    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      // Fills only secrets that are currently empty in the builder, so a value already present is
      // never overwritten; called just before the connection is opened.
      if (this.ConnectionStringBuilder.Password == string.Empty)
        this.ConnectionStringBuilder.Password = this.LocalPassword;

      if (this.ConnectionStringBuilder.SecurityToken == string.Empty)
        this.ConnectionStringBuilder.SecurityToken = this.LocalSecurityToken;

      if (this.ConnectionStringBuilder.ProxyPassword == string.Empty)
        this.ConnectionStringBuilder.ProxyPassword = this.LocalProxyPassword;

      if (this.ConnectionStringBuilder.ClientId == string.Empty)
        this.ConnectionStringBuilder.ClientId = this.LocalClientId;

      if (this.ConnectionStringBuilder.ClientSecret == string.Empty)
        this.ConnectionStringBuilder.ClientSecret = this.LocalClientSecret;

      if (this.ConnectionStringBuilder.RefreshToken == string.Empty)
        this.ConnectionStringBuilder.RefreshToken = this.LocalRefreshToken;
    }

    /// <summary>
    /// Loads connection info with passwords from xml element
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method makes it possible for subclasses of <see cref="CommonConnectionManager"/> to deserialize the connection security information.</para>
    /// <param name="root">The root element of connection manager's xml serialization.</param>
    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      // Each secret is optional: a missing element leaves the current value, while a present but
      // empty element sets it to an empty string.
      XmlNode passwordNode = root.SelectSingleNode(PasswordKey);
      if (passwordNode != null)
        this.Password = passwordNode.InnerText;

      XmlNode securityTokenNode = root.SelectSingleNode(SecurityTokenKey);
      if (securityTokenNode != null)
        this.SecurityToken = securityTokenNode.InnerText;

      XmlNode proxyPasswordNode = root.SelectSingleNode(ProxyPasswordKey);
      if (proxyPasswordNode != null)
        this.ProxyPassword = proxyPasswordNode.InnerText;

      var clientIdNode = root.SelectSingleNode(ClientIdKey);
      if (clientIdNode != null)
        this.ClientId = clientIdNode.InnerText;

      var clientSecretNode = root.SelectSingleNode(ClientSecretKey);
      if (clientSecretNode != null)
        this.ClientSecret = clientSecretNode.InnerText;

      var refreshTokenNode = root.SelectSingleNode(RefreshTokenKey);
      if (refreshTokenNode != null)
        this.RefreshToken = refreshTokenNode.InnerText;
    }

    /// <summary>
    /// Saves connection info with passwords in xml element as sensitive nodes
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method makes it possible for subclasses of <see cref="CommonConnectionManager"/> to serialize the connection security information.</para>
    /// <param name="doc">XmlDocument</param>
    /// <param name="root">The element which connection manager connections will add their values to</param>
    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      // Empty secrets are not written at all, so a round trip keeps empty values as absent
      // elements; the single variable is reused for each node.
      XmlNode securityPasswordNode = null;
      if (!string.IsNullOrEmpty(this.LocalPassword))
      {
        // Written as sensitive nodes so the package protection level, not the plain connection
        // string element, governs how these values are stored.
        securityPasswordNode = CreateSecurityXmlNode(doc, PasswordKey, this.LocalPassword);
        root.AppendChild(securityPasswordNode);
      }

      if (!string.IsNullOrEmpty(this.LocalSecurityToken))
      {
        securityPasswordNode = CreateSecurityXmlNode(doc, SecurityTokenKey, this.LocalSecurityToken);
        root.AppendChild(securityPasswordNode);
      }

      if (!string.IsNullOrEmpty(this.LocalProxyPassword))
      {
        securityPasswordNode = CreateSecurityXmlNode(doc, ProxyPasswordKey, this.LocalProxyPassword);
        root.AppendChild(securityPasswordNode);
      }

      if (!string.IsNullOrEmpty(this.LocalClientId))
      {
        securityPasswordNode = CreateSecurityXmlNode(doc, ClientIdKey, this.LocalClientId);
        root.AppendChild(securityPasswordNode);
      }

      if (!string.IsNullOrEmpty(this.LocalClientSecret))
      {
        securityPasswordNode = CreateSecurityXmlNode(doc, ClientSecretKey, this.LocalClientSecret);
        root.AppendChild(securityPasswordNode);
      }

      if (!string.IsNullOrEmpty(this.LocalRefreshToken))
      {
        securityPasswordNode = CreateSecurityXmlNode(doc, RefreshTokenKey, this.LocalRefreshToken);
        root.AppendChild(securityPasswordNode);
      }
    }

    internal SalesforceConnectionStringBuilder ConnectionStringBuilder
    {
      // Cast is valid because the only constructor passes a SalesforceConnectionStringBuilder to
      // the base.
      get { return (SalesforceConnectionStringBuilder)builder; }
    }

    internal override ConnectionHelper Helper
    {
      get { return SalesforceHelper.Instance; }
    }
  }
}
