/*
 * Exposes FreshBooks connection settings to SSIS as a connection manager, with a
 * FreshBooksConnectionStringBuilder as the single store of settings. Each public property reads or
 * writes that builder by keyword name through GetPropertyValue and UpdateProperty. The five
 * credentials (Authentication Token, Access Token, Refresh Token, Client Id and Client Secret)
 * have setters only, and private Local properties read them back. The ConnectionString shown to
 * the host is a copy passed through ClearLoginSettings. The credentials are persisted separately
 * as XML nodes marked Sensitive, and on load those nodes are read after the connection string.
 */
using System.ComponentModel;
using System.Data.Common;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.Common;
using Devart.Data.FreshBooks;
using Devart.SSIS.Attributes;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;

namespace Devart.SSIS.FreshBooks
{
/// <summary>
/// Registers the type with SSIS; ConnectionType, DisplayName, Description and IconResource repeat
/// the values of the constants declared in the class.
/// </summary>
[DtsConnection
(
  ConnectionType="DevartFreshBooks",
  DisplayName="Devart FreshBooks Connection Manager",
  Description="Devart Connection Manager for FreshBooks connections",
  IconResource="Devart.SSIS.FreshBooks.Images.ConnectionManager.ico",
  UITypeName="Devart.SSIS.FreshBooks.Design.FreshBooksConnectionManagerUI, Devart.SSIS.FreshBooks.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
  LocalizationType= typeof(FreshBooksConnectionManager),
  ConnectionContact = "Devart"
)]
[EditorBrowsable(EditorBrowsableState.Never)]
public class FreshBooksConnectionManager : CommonConnectionManager
{
  /// <summary>
  /// Name of the root XML element. LoadFromXML in the base class throws for an element with any
  /// other name, so changing this stops elements saved under the old name from loading.
  /// </summary>
  internal const string ConnectionManagerElementName = "FreshBooksConnectionManager";
  internal const string DisplayName = "Devart FreshBooks Connection Manager";
  internal const string ConnectionType = "DevartFreshBooks";
  internal const string Description = "Devart Connection Manager for FreshBooks connections";
  internal const string IconResource = "Devart.SSIS.FreshBooks.Images.ConnectionManager.ico";

  /// <summary>
  /// Child element names for the credentials in the persisted XML; SaveSecurityInfoToXml writes
  /// them and LoadSecurityInfoFromXml reads them back by the same names.
  /// </summary>
  internal const string AuthenticationTokenNode = "AuthenticationToken";
  internal const string AccessTokenNode = "AccessToken";
  internal const string RefreshTokenNode = "RefreshToken";
  internal const string ClientIdNode = "ClientId";
  internal const string ClientSecretNode = "ClientSecret";

  /// <summary>
  /// Passes a new builder to the base, which rejects null. EnableTls12 then adds TLS 1.2 to the
  /// process-wide ServicePointManager protocols, which affects every connection in the process.
  /// </summary>
  public FreshBooksConnectionManager() : base(new FreshBooksConnectionStringBuilder())
  {
    EnableTls12();
  }

  [ResDescription("FreshbooksConnectionString_APIVersion")]
  [DisplayName("API Version")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  public APIVersion APIVersion
  {
    get { return (APIVersion)GetPropertyValue("API Version"); }
    set { UpdateProperty("API Version", value); }
  }

  [ResDescription("FreshBooksConnectionString_Server")]
  [DisplayName("Server")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  public string Server
  {
    get { return (string)GetPropertyValue("Server"); }
    set { UpdateProperty("Server", value); }
  }

  /// <summary>
  /// Has no getter, so the value cannot be read through this public property.
  /// LocalAuthenticationToken reads it from the builder instead, and the other credentials follow
  /// the same pattern.
  /// </summary>
  [ResDescription("FreshBooksConnectionString_AuthenticationToken")]
  [DisplayName("Authentication Token")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  public string AuthenticationToken
  {
    set { UpdateProperty("Authentication Token", value); }
  }

  [ResDescription("FreshBooksConnectionString_CompanyName")]
  [DisplayName("Company Name")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  public string CompanyName
  {
    get { return (string)GetPropertyValue("Company Name"); }
    set { UpdateProperty("Company Name", value); }
  }

  [ResDescription("FreshBooksConnectionString_AccessToken")]
  [DisplayName("Access Token")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  public string AccessToken
  {
    set { UpdateProperty("Access Token", value); }
  }

  [ResDescription("FreshBooksConnectionString_RefreshToken")]
  [DisplayName("Refresh Token")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  public string RefreshToken
  {
    set { UpdateProperty("Refresh Token", value); }
  }

  [ResDescription("FreshBooksConnectionString_OAuthStorage")]
  [DisplayName("OAuth Storage")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  public string OAuthStorage
  {
    get { return (string)GetPropertyValue("OAuth Storage"); }
    set { UpdateProperty("OAuth Storage", value); }
  }

  [ResDescription("FreshBooksConnectionString_ClientId")]
  [DisplayName("Client Id")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  public string ClientId
  {
    set { UpdateProperty("Client Id", value); }
  }

  [ResDescription("FreshBooksConnectionString_ClientSecret")]
  [DisplayName("Client Secret")]
  [Category("Login")]
  [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  public string ClientSecret
  {
    set { UpdateProperty("Client Secret", value); }
  }

  [ResDescription("FreshBooksConnectionString_IncludeDeleted")]
  [DisplayName("Include Deleted")]
  [Category("Behavior")]
  [RefreshProperties(RefreshProperties.All)]
  public bool IncludeDeleted
  {
    get { return (bool)GetPropertyValue("Include Deleted"); }
    set { UpdateProperty("Include Deleted", value); }
  }


  /// <summary>
  /// Element name that LoadFromXML checks and SaveToXML writes.
  /// </summary>
  protected override string PersistElementName
  {
    get { return ConnectionManagerElementName; }
  }

  /// <summary>
  /// Private readers for the write-only credentials; each reads the builder by the same keyword its
  /// public setter writes.
  /// </summary>
  string LocalAuthenticationToken
  {
    get { return (string)GetPropertyValue("Authentication Token"); }
  }

  string LocalAccessToken
  {
    get { return (string)GetPropertyValue("Access Token"); }
  }

  string LocalRefreshToken
  {
    get { return (string)GetPropertyValue("Refresh Token"); }
  }

  string LocalClientId
  {
    get { return (string)GetPropertyValue("Client Id"); }
  }

  string LocalClientSecret
  {
    get { return (string)GetPropertyValue("Client Secret"); }
  }

  /// <summary>
  /// Ignores its parameter and checks the typed builder, which is the same object held in the base
  /// field. The returned text becomes the error reported by Validate, and a null or empty result
  /// means success.
  /// </summary>
  protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
  {
    return Helper.CheckKeyRestriction(ConnectionStringBuilder);
  }

  /// <summary>
  /// Called by AcquireConnection with the builder's full string after credentials are added; the
  /// base opens the connection and disposes it if Open fails.
  /// </summary>
  protected override System.Data.IDbConnection CreateConnection(string connectionString)
  {
    return new FreshBooksConnection(connectionString);
  }

  /// <summary>
  /// Parses value into the shared builder, which every property reads from.
  /// </summary>
  protected override void UpdateConnectionString(string value)
  {
    ConnectionStringBuilder.ConnectionString = value;
    if (ConnectionStringBuilder.AuthenticationToken == string.Empty)
      AuthenticationToken = ConnectionStringBuilder.AuthenticationToken;
    if (ConnectionStringBuilder.AccessToken == string.Empty)
      AccessToken = ConnectionStringBuilder.AccessToken;
    if (ConnectionStringBuilder.RefreshToken == string.Empty)
      RefreshToken = ConnectionStringBuilder.RefreshToken;
    if (ConnectionStringBuilder.ClientId == string.Empty)
      ClientId = ConnectionStringBuilder.ClientId;
    if (ConnectionStringBuilder.ClientSecret == string.Empty)
      ClientSecret = ConnectionStringBuilder.ClientSecret;
  }

  /// <summary>
  /// Works on a new builder parsed from the stored string, so ClearLoginSettings changes only the
  /// copy. The stored builder keeps its settings, credentials included, for AcquireConnection and
  /// SaveSecurityInfoToXml.
  /// </summary>
  protected override string GetConnectionString()
  {
    FreshBooksConnectionStringBuilder builder = new FreshBooksConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
    ConnectionStringNormalizer.Default.ClearLoginSettings(builder, false);
    return builder.ConnectionString;
  }

  /// <summary>
  /// Called by AcquireConnection just before the connection is created, so the string handed to
  /// CreateConnection reflects the builder after this runs.
  /// </summary>
  protected override void AddSecurityInfoToConnectionStringBuilder()
  {
    if (ConnectionStringBuilder.AuthenticationToken == string.Empty)
      ConnectionStringBuilder.AuthenticationToken = LocalAuthenticationToken;
    if (ConnectionStringBuilder.AccessToken == string.Empty)
      ConnectionStringBuilder.AccessToken = LocalAccessToken;
    if (ConnectionStringBuilder.RefreshToken == string.Empty)
      ConnectionStringBuilder.RefreshToken = LocalRefreshToken;
    if (ConnectionStringBuilder.ClientId == string.Empty)
      ConnectionStringBuilder.ClientId = LocalClientId;
    if (ConnectionStringBuilder.ClientSecret == string.Empty)
      ConnectionStringBuilder.ClientSecret = LocalClientSecret;
  }

  /// <summary>
  /// Absent nodes leave the current value unchanged. Because LoadFromXML runs this after assigning
  /// ConnectionString, a saved node overrides the same credential parsed from the string.
  /// </summary>
  protected override void LoadSecurityInfoFromXml(XmlElement root)
  {
    XmlNode aNode = root.SelectSingleNode(AuthenticationTokenNode);
    if (aNode != null)
      AuthenticationToken = aNode.InnerText;
    aNode = root.SelectSingleNode(AccessTokenNode);
    if (aNode != null)
      AccessToken = aNode.InnerText;
    aNode = root.SelectSingleNode(RefreshTokenNode);
    if (aNode != null)
      RefreshToken = aNode.InnerText;
    aNode = root.SelectSingleNode(ClientIdNode);
    if (aNode != null)
      ClientId = aNode.InnerText;
    aNode = root.SelectSingleNode(ClientSecretNode);
    if (aNode != null)
      ClientSecret = aNode.InnerText;
  }

  /// <summary>
  /// Writes one node per credential and skips null or empty values, so an unset credential produces
  /// no node. CreateSecurityXmlNode marks each node with Sensitive="1".
  /// </summary>
  protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
	{
    XmlNode aNode = null;
		if (!string.IsNullOrEmpty(LocalAuthenticationToken))
		{
			aNode = CreateSecurityXmlNode(doc, AuthenticationTokenNode, LocalAuthenticationToken);
			root.AppendChild(aNode);
		}
    if (!string.IsNullOrEmpty(LocalAccessToken))
    {
      aNode = CreateSecurityXmlNode(doc, AccessTokenNode, LocalAccessToken);
      root.AppendChild(aNode);
    }
    if (!string.IsNullOrEmpty(LocalRefreshToken))
    {
      aNode = CreateSecurityXmlNode(doc, RefreshTokenNode, LocalRefreshToken);
      root.AppendChild(aNode);
    }
    if (!string.IsNullOrEmpty(LocalClientId))
    {
      aNode = CreateSecurityXmlNode(doc, ClientIdNode, LocalClientId);
      root.AppendChild(aNode);
    }
    if (!string.IsNullOrEmpty(LocalClientSecret))
    {
      aNode = CreateSecurityXmlNode(doc, ClientSecretNode, LocalClientSecret);
      root.AppendChild(aNode);
    }
	}

  /// <summary>
  /// Typed view of the base builder field. The cast holds because the constructor always passes a
  /// FreshBooksConnectionStringBuilder, and neither class reassigns the field.
  /// </summary>
  internal FreshBooksConnectionStringBuilder ConnectionStringBuilder
  {
    get { return (FreshBooksConnectionStringBuilder)builder; }
  }

  /// <summary>
  /// ConnectionStringNormalizer.Default serves both as the validation helper and, through the base
  /// class, as the argument to LicenseManager.Get.
  /// </summary>
  internal override ConnectionManagerHelper Helper
  {
    get { return ConnectionStringNormalizer.Default; }
  }
}
}
