/*
 * Exposes a FreshBooksConnectionStringBuilder to the SQL Server Integration Services runtime as a
 * connection manager. Each property reads or writes the builder by its keyword through the base
 * class's GetPropertyValue and UpdateProperty. The five credentials (authentication token, access
 * token, refresh token, client id and client secret) can be set publicly but are read only through
 * private Local* properties. The base hooks overridden here move those credentials between the
 * builder, the package XML and the text used to open FreshBooksConnection2. On load, the base sets
 * ConnectionString, which reaches UpdateConnectionString, and then calls LoadSecurityInfoFromXml.
 * Saving writes the connection string and then each non-empty credential as its own node marked
 * sensitive.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using System.ComponentModel;

using Microsoft.SqlServer.Dts.Runtime;

using Devart.Data.FreshBooks;
using Devart.SSIS.Attributes;

namespace Devart.SSIS.FreshBooks
{

  [EditorBrowsable(EditorBrowsableState.Never)]
  [DtsConnection(
    ConnectionType = FreshBooksConnectionManager.ConnectionTypeName,
    DisplayName = FreshBooksConnectionManager.ManagerDisplayName,
    Description = FreshBooksConnectionManager.ManagerDescription,
    IconResource = FreshBooksConnectionManager.IconResourceName,
    UITypeName = "Devart.SSIS.FreshBooks.Design.FreshBooksConnectionManagerUI, Devart.SSIS.FreshBooks.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    LocalizationType = typeof(FreshBooksConnectionManager),
    ConnectionContact = "Devart"
    )]
  public class FreshBooksConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
  {
    internal const string ManagerTypeName = "FreshBooksConnectionManager";
    internal const string ManagerDisplayName = "Devart FreshBooks Connection Manager";
    internal const string ConnectionTypeName = "DevartFreshBooks";
    internal const string ManagerDescription = "Devart Connection Manager for FreshBooks connections";
    internal const string IconResourceName = "Devart.SSIS.FreshBooks.Images.ConnectionManager.ico";
    internal const string AuthenticationTokenKey = "AuthenticationToken";
    internal const string AccessTokenKey = "AccessToken";
    internal const string RefreshTokenKey = "RefreshToken";
    internal const string ClientIdKey = "ClientId";
    internal const string ClientSecretKey = "ClientSecret";

    /// <summary>
    /// Each manager owns a new, empty builder. EnableTls12 adds TLS 1.2 to the static
    /// ServicePointManager protocol set, so it affects every connection in the process, not only
    /// this one.
    /// </summary>
    public FreshBooksConnectionManager()
      : base(new FreshBooksConnectionStringBuilder())
    {
      EnableTls12();
    }

    /// <summary>
    /// The keyword strings passed to GetPropertyValue and UpdateProperty must be ones the builder's
    /// keyword table maps, such as "API Version". A misspelt string is not caught by the compiler.
    /// </summary>
    [DisplayName("API Version")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("FreshbooksConnectionString_APIVersion")]
    [Category("Login")]
    public APIVersion APIVersion
    {
      // The cast relies on the builder returning an APIVersion value for this keyword, which its
      // GetAt does by returning the enum field.
      get { return (APIVersion)GetPropertyValue("API Version"); }
      set { UpdateProperty("API Version", value); }
    }

    [ResDescription("FreshBooksConnectionString_Server")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Server")]
    public String Server
    {
      get { return (String)GetPropertyValue("Server"); }
      set { UpdateProperty("Server", value); }
    }

    /// <summary>
    /// Write-only: the value goes into the builder under "Authentication Token" and is read back
    /// only through LocalAuthenticationToken, for saving and for filling the connection.
    /// </summary>
    [ResDescription("FreshBooksConnectionString_AuthenticationToken")]
    [DisplayName("Authentication Token")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public String AuthenticationToken
    {
      set { UpdateProperty("Authentication Token", value); }
    }

    [ResDescription("FreshBooksConnectionString_CompanyName")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Company Name")]
    public String CompanyName
    {
      get { return (String)GetPropertyValue("Company Name"); }
      set { UpdateProperty("Company Name", value); }
    }

    [ResDescription("FreshBooksConnectionString_AccessToken")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DisplayName("Access Token")]
    [Category("Login")]
    public String AccessToken
    {
      // Write-only like the other credentials; LocalAccessToken reads the same keyword.
      set { UpdateProperty("Access Token", value); }
    }

    [DisplayName("Refresh Token")]
    [PasswordPropertyText(true)]
    [ResDescription("FreshBooksConnectionString_RefreshToken")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    public String RefreshToken
    {
      // Write-only; LocalRefreshToken reads the same keyword.
      set { UpdateProperty("Refresh Token", value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("FreshBooksConnectionString_OAuthStorage")]
    [Category("Login")]
    [DisplayName("OAuth Storage")]
    public string OAuthStorage
    {
      get { return (string)GetPropertyValue("OAuth Storage"); }
      set { UpdateProperty("OAuth Storage", value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [PasswordPropertyText(true)]
    [ResDescription("FreshBooksConnectionString_ClientId")]
    [DisplayName("Client Id")]
    public string ClientId
    {
      // Write-only; LocalClientId reads the same keyword.
      set { UpdateProperty("Client Id", value); }
    }

    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Client Secret")]
    [Category("Login")]
    [ResDescription("FreshBooksConnectionString_ClientSecret")]
    public string ClientSecret
    {
      // Write-only; LocalClientSecret reads the same keyword.
      set { UpdateProperty("Client Secret", value); }
    }

    [ResDescription("FreshBooksConnectionString_IncludeDeleted")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Behavior")]
    [DisplayName("Include Deleted")]
    public bool IncludeDeleted
    {
      get { return (Boolean)GetPropertyValue("Include Deleted"); }
      set { UpdateProperty("Include Deleted", value); }
    }

    /// <summary>
    /// This is the root element name that SaveToXML writes and LoadFromXML checks. A persisted
    /// element with any other name is rejected with an exception.
    /// </summary>
    protected override string PersistElementName
    {
      get { return FreshBooksConnectionManager.ManagerTypeName; }
    }

    /// <summary>
    /// These private readers give the credential setters a read side, using exactly the keywords
    /// the setters write.
    /// </summary>
    private string LocalAuthenticationToken
    {
      get { return (string)GetPropertyValue("Authentication Token"); }
    }

    private string LocalAccessToken
    {
      get { return (string)GetPropertyValue("Access Token"); }
    }

    private string LocalRefreshToken
    {
      get { return (string)GetPropertyValue("Refresh Token"); }
    }

    private string LocalClientId
    {
      get { return (string)GetPropertyValue("Client Id"); }
    }

    private string LocalClientSecret
    {
      get { return (string)GetPropertyValue("Client Secret"); }
    }

    /// <summary>
    /// Validation runs on ConnectionStringBuilder, which is the base builder field cast to this
    /// type. A non-empty returned message makes the base Validate fire one error and return
    /// Failure.
    /// </summary>
    protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      return FreshBooksConnectionManagerInfo.Instance.ValidateConnectionString(this.ConnectionStringBuilder);
    }

    /// <summary>
    /// AcquireConnection calls this with the builder's text after the credentials are filled in.
    /// The base opens the connection and disposes it if Open throws.
    /// </summary>
    protected override IDbConnection CreateConnection(string connectionString)
    {
      return new FreshBooksConnection2(connectionString);
    }

    protected override void UpdateConnectionString(string value)
    {
      // The whole text is handed to the shared builder to parse, so keyword values in it take the
      // place of ones set earlier through the properties.
      this.ConnectionStringBuilder.ConnectionString = value;
      if (ConnectionStringBuilder.AuthenticationToken == String.Empty)
        AuthenticationToken = ConnectionStringBuilder.AuthenticationToken;
      if (ConnectionStringBuilder.AccessToken == String.Empty)
        AccessToken = ConnectionStringBuilder.AccessToken;
      if (ConnectionStringBuilder.RefreshToken == String.Empty)
        RefreshToken = ConnectionStringBuilder.RefreshToken;
      if (ConnectionStringBuilder.ClientId == String.Empty)
        ClientId = ConnectionStringBuilder.ClientId;
      if (ConnectionStringBuilder.ClientSecret == String.Empty)
        ClientSecret = ConnectionStringBuilder.ClientSecret;
    }

    /// <summary>
    /// The method works on a fresh builder parsed from the held one's text. Whatever
    /// ApplyConnectionOptions does therefore changes only this copy and the returned string, never
    /// the builder the properties read. The base ConnectionString getter and SaveToXML both return
    /// this result.
    /// </summary>
    protected override string GetConnectionString()
    {
      FreshBooksConnectionStringBuilder csBuilder = new FreshBooksConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
      FreshBooksConnectionManagerInfo.Instance.ApplyConnectionOptions(csBuilder, false);
      return csBuilder.ConnectionString;
    }

    /// <summary>
    /// AcquireConnection calls this just before reading builder.ConnectionString, so anything set
    /// here ends up in the text passed to FreshBooksConnection2. Only credentials the builder holds
    /// as empty are touched.
    /// </summary>
    protected override void AddSecurityInfoToConnectionStringBuilder()
    {
      if (ConnectionStringBuilder.AuthenticationToken == String.Empty)
        ConnectionStringBuilder.AuthenticationToken = this.LocalAuthenticationToken;
      if (ConnectionStringBuilder.AccessToken == String.Empty)
        ConnectionStringBuilder.AccessToken = this.LocalAccessToken;
      if (ConnectionStringBuilder.RefreshToken == String.Empty)
        ConnectionStringBuilder.RefreshToken = this.LocalRefreshToken;
      if (ConnectionStringBuilder.ClientId == String.Empty)
        ConnectionStringBuilder.ClientId = this.LocalClientId;
      if (ConnectionStringBuilder.ClientSecret == String.Empty)
        ConnectionStringBuilder.ClientSecret = this.LocalClientSecret;
    }

    /// <summary>
    /// LoadFromXML calls this after ConnectionString has been applied, so a credential found as a
    /// child node replaces the value parsed from the connection string. A missing node leaves that
    /// credential as it was.
    /// </summary>
    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      XmlNode node = root.SelectSingleNode(AuthenticationTokenKey);
      if (node != null)
        AuthenticationToken = node.InnerText;
      node = root.SelectSingleNode(AccessTokenKey);
      if (node != null)
        AccessToken = node.InnerText;
      node = root.SelectSingleNode(RefreshTokenKey);
      if (node != null)
        RefreshToken = node.InnerText;
      node = root.SelectSingleNode(ClientIdKey);
      if (node != null)
        ClientId = node.InnerText;
      node = root.SelectSingleNode(ClientSecretKey);
      if (node != null)
        ClientSecret = node.InnerText;
    }

    /// <summary>
    /// Each credential that is neither null nor empty becomes its own child element through
    /// CreateSecurityXmlNode, marked Sensitive="1". Empty credentials produce no node, so on reload
    /// they keep whatever the connection string held.
    /// </summary>
    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode node = null;
      if (!String.IsNullOrEmpty(this.LocalAuthenticationToken))
      {
        node = CreateSecurityXmlNode(doc, AuthenticationTokenKey, this.LocalAuthenticationToken);
        root.AppendChild(node);
      }
      if (!String.IsNullOrEmpty(this.LocalAccessToken))
      {
        node = CreateSecurityXmlNode(doc, AccessTokenKey, this.LocalAccessToken);
        root.AppendChild(node);
      }
      if (!String.IsNullOrEmpty(this.LocalRefreshToken))
      {
        node = CreateSecurityXmlNode(doc, RefreshTokenKey, this.LocalRefreshToken);
        root.AppendChild(node);
      }
      if (!String.IsNullOrEmpty(this.LocalClientId))
      {
        node = CreateSecurityXmlNode(doc, ClientIdKey, this.LocalClientId);
        root.AppendChild(node);
      }
      if (!String.IsNullOrEmpty(this.LocalClientSecret))
      {
        node = CreateSecurityXmlNode(doc, ClientSecretKey, this.LocalClientSecret);
        root.AppendChild(node);
      }
    }


    /// <summary>
    /// Typed view of the base builder field. The cast holds because the constructor passes a
    /// FreshBooksConnectionStringBuilder to the base.
    /// </summary>
    internal FreshBooksConnectionStringBuilder ConnectionStringBuilder
    {
      get { return (FreshBooksConnectionStringBuilder)builder; }
    }

    /// <summary>
    /// Returns the shared info instance that the base uses to create the license object and to name
    /// the provider in activation errors.
    /// </summary>
    internal override Common.ComponentBase Helper
    {
      get { return FreshBooksConnectionManagerInfo.Instance; }
    }
  }

}
