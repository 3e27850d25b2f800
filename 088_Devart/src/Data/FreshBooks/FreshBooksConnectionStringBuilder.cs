using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.FreshBooks
{


  #region FreshBooksConnectionStringBuilder Class

  /// <summary>
  /// Provides a simple way to create and manage the contents of connection strings used by the FreshBooksConnection class through associate data-bound controls.
  /// </summary>
  /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="FreshBooksConnectionStringBuilder"]/*'/>
  internal class FreshBooksConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    #region Lists

    /// <summary>
    /// Indexes into validKeywords. They begin at 0x12 because the lower slots are filled by
    /// AddCommonKeywords.
    /// </summary>
    private static class Keywords
    {
      public const int Server = 0x12;
      public const int AuthenticationToken = 0x13;
      public const int FreshbooksTimeZone = 0x14;
      public const int APIVersion = 0x15;
      public const int ClientId = 0x16;
      public const int ClientSecret = 0x17;
      public const int AccessToken = 0x18;
      public const int RefreshToken = 0x19;
      public const int OAuthStorage = 0x1a;
      public const int CompanyName = 0x1b;
      public const int IncludeDeleted = 0x1c;
    }

    private static readonly string[] validKeywords;

    private static readonly Hashtable keywords;
    #endregion

    #region Constructors

    static FreshBooksConnectionStringBuilder()
    {
      // Size 29 covers indexes up to 0x1c (28). Adding a keyword means growing this array.
      string[] temp = new String[29];
      // The argument to InitKeywords is passed as shown. Keys added here that differ only in
      // letter case would collide.
      Hashtable hashtable = ConnectionHelper.a(true);
      // Common keywords are added first, and the FreshBooks ones fill slots above them.
      AddCommonKeywords(temp, hashtable);

      temp[(int)Keywords.Server] = "Server";
      temp[(int)Keywords.AuthenticationToken] = "Authentication Token";
      temp[(int)Keywords.FreshbooksTimeZone] = "Freshbooks Time Zone";
      temp[(int)Keywords.APIVersion] = "API Version";
      temp[(int)Keywords.ClientId] = "Client Id";
      temp[(int)Keywords.ClientSecret] = "Client Secret";
      temp[(int)Keywords.AccessToken] = "Access Token";
      temp[(int)Keywords.RefreshToken] = "Refresh Token";
      temp[(int)Keywords.OAuthStorage] = "OAuth Storage";
      temp[(int)Keywords.CompanyName] = "Company Name";
      temp[(int)Keywords.IncludeDeleted] = "Include Deleted";
      // Several aliases map to one index, e.g. "Host" and "Url" both set Server. A duplicate alias
      // makes Hashtable.Add throw at type initialization.
      hashtable.Add("Server", (int)Keywords.Server);
      hashtable.Add("Host", (int)Keywords.Server);
      hashtable.Add("Url", (int)Keywords.Server);
      hashtable.Add("Authentication Token", (int)Keywords.AuthenticationToken);
      hashtable.Add("AuthenticationToken", (int)Keywords.AuthenticationToken);
      hashtable.Add("Freshbooks Time Zone", (int)Keywords.FreshbooksTimeZone);
      hashtable.Add("Freshbooks TimeZone", (int)Keywords.FreshbooksTimeZone);
      hashtable.Add("FreshbooksTimeZone", (int)Keywords.FreshbooksTimeZone);
      hashtable.Add("API Version", (int)Keywords.APIVersion);
      hashtable.Add("APIVersion", (int)Keywords.APIVersion);
      hashtable.Add("client id", (int)Keywords.ClientId);
      hashtable.Add("clientid", (int)Keywords.ClientId);
      hashtable.Add("client secret", (int)Keywords.ClientSecret);
      hashtable.Add("clientsecret", (int)Keywords.ClientSecret);
      hashtable.Add("access token", (int)Keywords.AccessToken);
      hashtable.Add("accesstoken", (int)Keywords.AccessToken);
      hashtable.Add("refresh token", (int)Keywords.RefreshToken);
      hashtable.Add("refreshtoken", (int)Keywords.RefreshToken);
      hashtable.Add("oauth storage", (int)Keywords.OAuthStorage);
      hashtable.Add("oauthstorage", (int)Keywords.OAuthStorage);
      hashtable.Add("company name", (int)Keywords.CompanyName);
      hashtable.Add("companyname", (int)Keywords.CompanyName);
      hashtable.Add("include deleted", (int)Keywords.IncludeDeleted);
      hashtable.Add("includedeleted", (int)Keywords.IncludeDeleted);
      keywords = hashtable;
      validKeywords = temp;
    }

    /// <summary>
    /// Initializes a new instance of the FreshBooksConnectionStringBuilder class.
    /// </summary>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="FreshBooksConnectionStringBuilder"]/*'/>
    public FreshBooksConnectionStringBuilder()
      : this(null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the FreshBooksConnectionStringBuilder class with the supplied connection string.
    /// </summary>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="FreshBooksConnectionStringBuilder1"]/*'/>
    public FreshBooksConnectionStringBuilder(string connectionString)
      : base(validKeywords, keywords)
    {
      // Fields are set to defaults before the string is parsed, so keys absent from it keep these
      // values.
      server = "";
      authenticationToken = "";
      freshbooksTimeZone = "";
      apiVersion = APIVersion.Classic;
      clientId = "";
      clientSecret = "";
      accessToken = "";
      refreshToken = "";
      oauthStorage = "";
      companyName = "";
      includeDeleted = false;
      // Null and "" both skip parsing and leave the defaults.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }

    #endregion

    #region Fields

    private string server;
    private string freshbooksTimeZone;
    private string authenticationToken;
    private APIVersion apiVersion;
    private string clientId;
    private string clientSecret;
    private string accessToken;
    private string refreshToken;
    private string oauthStorage;
    private string companyName;
    private bool includeDeleted;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the host name or server name.
    /// </summary>
    /// <value>
    /// The host name or server name. The default value is an empty string.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="Server"]/*'/>
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("FreshBooksConnectionString_Server")]
    [Category("Login")]
    [DisplayName("Server")]
    public string Server
    {
      get { return server; }
      set
      {
        // SetValue runs before the field is assigned, so an exception there leaves the field
        // unchanged.
        SetValue("Server", value);
        server = value;
      }
    }

    /// <summary>
    /// Gets or sets the FreshBooks authentication token.
    /// </summary>
    /// <value>
    /// The authentication token of your account.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="AuthenticationToken"]/*'/>
    [DisplayName("Authentication Token")]
    [LocalizedDescription("FreshBooksConnectionString_AuthenticationToken")]
    [Category("Login")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string AuthenticationToken
    {
      get { return authenticationToken; }
      set
      {
        SetValue("Authentication Token", value);
        authenticationToken = value;
      }
    }

    /// <summary>
    /// Gets or sets the Freshbooks Time Zone parameter.
    /// </summary>
    /// <value>
    /// The time zone that is used to write dates and time in the query string. The default is the system time zone.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="FreshbooksTimeZone"]/*'/>
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("FreshbooksConnectionString_FreshbooksTimeZone")]
    [Category("Behavior")]
    [DisplayName("Freshbooks Time Zone")]
    public string FreshbooksTimeZone
    {
      get { return freshbooksTimeZone; }
      set
      {
        SetValue("Freshbooks Time Zone", value);
        freshbooksTimeZone = value;
      }
    }

    /// <summary>
    /// Kept the same as the constructor, Reset and the DefaultValue attribute, which all use
    /// Classic.
    /// </summary>
    internal const APIVersion DefauleAPIVersion = APIVersion.Classic;

    /// <summary>
    /// Gets or sets the API Version.
    /// </summary>
    /// <value>
    /// <para>The version of FreshBooks API. Classic for classic FreshBooks API and Alpha for Alpha FreshBooks API.</para>
    /// The default is <b>Classic</b>.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="APIVersion"]/*'/>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(APIVersion.Classic)]
    [LocalizedDescription("FreshbooksConnectionString_APIVersion")]
    [Category("Login")]
    [DisplayName("API Version")]
    public APIVersion APIVersion
    {
      get { return apiVersion; }
      set
      {
        // Stored as its int value in the key map, which ConvertToAPIVersion reads back. GetAt
        // returns the enum read from the field.
        SetValue("API Version", (int)value);
        apiVersion = value;
      }
    }

    /// <summary>
    /// Gets or sets the FreshBooks client id.
    /// </summary>
    /// <value>
    /// The client id to FreshBooks OpenAuth server.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="ClientId"]/*'/>
    [DisplayName("Client Id")]
    [LocalizedDescription("FreshBooksConnectionString_ClientId")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string ClientId
    {
      get { return this.clientId; }
      set
      {
        SetValue("Client Id", value);
        this.clientId = value;
      }
    }

    /// <summary>
    /// Gets or sets the FreshBooks client secret.
    /// </summary>
    /// <value>
    /// The client secret to FreshBooks OpenAuth server.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="ClientSecret"]/*'/>
    [DisplayName("Client Secret")]
    [LocalizedDescription("FreshBooksConnectionString_ClientSecret")]
    [Category("Login")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string ClientSecret
    {
      get { return clientSecret; }
      set
      {
        SetValue("Client Secret", value);
        this.clientSecret = value;
      }
    }

    /// <summary>
    /// Gets or sets the FreshBooks access token.
    /// </summary>
    /// <value>
    /// The access token for FreshBooks OpenAuth2 authentication.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="AccessToken"]/*'/>
    [DisplayName("Access Token")]
    [LocalizedDescription("FreshBooksConnectionString_AccessToken")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [PasswordPropertyText(true)]
    public string AccessToken
    {
      get { return accessToken; }
      set
      {
        SetValue("Access Token", value);
        this.accessToken = value;
      }
    }

    /// <summary>
    /// Gets or sets the FreshBooks refresh token.
    /// </summary>
    /// <value>
    /// The refresh token for FreshBooks OpenAuth2 authentication.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="RefreshToken"]/*'/>
    [DisplayName("Refresh Token")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("FreshBooksConnectionString_RefreshToken")]
    [Category("Login")]
    [PasswordPropertyText(true)]
    public string RefreshToken
    {
      get { return refreshToken; }
      set
      {
        SetValue("Refresh Token", value);
        this.refreshToken = value;
      }
    }

    /// <summary>
    /// Gets or sets the OAuth storage.
    /// </summary>
    /// <value>
    /// Define the place for storage of tokens. This parameter can take one of three options: 
    /// <list type="bullet">
    /// <item><description>"Direct" - store tokens only in ConnectionString.</description></item>
    /// <item><description>"File" - store tokens only in file.</description></item>
    /// <item><description>"Registry" - store tokens only in registry.</description></item>
    /// <item><description>Custom path in file system.</description></item>
    /// </list> 
    /// The default value is <b>Registry</b>.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="OAuthStorage"]/*'/>
    [Category("Login")]
    [DisplayName("OAuth Storage")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("FreshBooksConnectionString_OAuthStorage")]
    public string OAuthStorage
    {
      get { return oauthStorage; }
      set
      {
        SetValue("OAuth Storage", value);
        this.oauthStorage = value;
      }
    }

    /// <summary>
    /// Gets or sets the company name.
    /// </summary>
    /// <value>
    /// The FreshBooks company name of the account.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="CompanyName"]/*'/>
    [LocalizedDescription("FreshBooksConnectionString_CompanyName")]
    [DisplayName("Company Name")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    public string CompanyName
    {
      get { return this.companyName; }
      set
      {
        SetValue("Company Name", value);
        this.companyName = value;
      }
    }

    /// <summary>
    /// Gets or sets value indicating whether deleted records are also returned by queries.
    /// </summary>
    /// <value>
    /// <para><b>True</b> if all the records are returned by queries, otherwise - <b>False</b>.</para>
    /// The default is <c>false</c>.
    /// </value>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="IncludeDeleted"]/*'/>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Behavior")]
    [LocalizedDescription("FreshBooksConnectionString_IncludeDeleted")]
    [DisplayName("Include Deleted")]
    public bool IncludeDeleted
    {
      get { return this.includeDeleted; }
      set
      {
        SetValue("Include Deleted", value);
        this.includeDeleted = value;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Compares the connection information in this connection string builder object with the information
    /// in the supplied object.
    /// </summary>
    /// <param name="connectionStringBuilder">The connection string builder to be compared.</param>
    /// <param name="loginOnly">The comparison to be made for login-only parameters.</param>
    /// <returns><b>True</b> if the connection information of the two objects are equivalent, otherwise - <b>False</b>.</returns>
    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="EquivalentTo"]/*'/>
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      // Any other builder type is never equivalent, even when its text is the same.
      if (connectionStringBuilder is FreshBooksConnectionStringBuilder == false)
        return false;

      FreshBooksConnectionStringBuilder csb = (FreshBooksConnectionStringBuilder)connectionStringBuilder;

      if (loginOnly)
      {
        // Credentials are compared with the third argument false, so they must match exactly; the
        // other strings ignore letter case, and APIVersion is compared by value. FreshbooksTimeZone
        // and IncludeDeleted are left out of the login-only check.
        return
          ConnectionHelper.c(this.Server, csb.Server, true) &&
          ConnectionHelper.c(this.AuthenticationToken, csb.AuthenticationToken, false) &&
          this.APIVersion == csb.APIVersion &&
          ConnectionHelper.c(this.ClientId, csb.ClientId, false) &&
          ConnectionHelper.c(this.ClientSecret, csb.ClientSecret, false) &&
          ConnectionHelper.c(this.AccessToken, csb.AccessToken, false) &&
          ConnectionHelper.c(this.RefreshToken, csb.RefreshToken, false) &&
          ConnectionHelper.c(this.OAuthStorage, csb.OAuthStorage, true) &&
          ConnectionHelper.c(this.CompanyName, csb.CompanyName, true);
      }
      else
        return base.EquivalentTo(connectionStringBuilder);
    }
    #endregion

    #region Properties

    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="GetAt"]/*'/>
    protected override object GetAt(int index)
    {
      // Indexes without a FreshBooks case fall through to the base so that common keywords keep
      // working.
      switch (index)
      {
        case Keywords.Server:
          return Server;
        case Keywords.AuthenticationToken:
          return AuthenticationToken;
        case Keywords.FreshbooksTimeZone:
          return FreshbooksTimeZone;
        case Keywords.APIVersion:
          return APIVersion;
        case Keywords.ClientId:
          return ClientId;
        case Keywords.ClientSecret:
          return ClientSecret;
        case Keywords.AccessToken:
          return AccessToken;
        case Keywords.RefreshToken:
          return RefreshToken;
        case Keywords.OAuthStorage:
          return OAuthStorage;
        case Keywords.CompanyName:
          return CompanyName;
        case Keywords.IncludeDeleted:
          return IncludeDeleted;
        default:
          return base.GetAt(index);
      }
    }

    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="SetAt"]/*'/>
    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.Server:
          Server = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.AuthenticationToken:
          AuthenticationToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.FreshbooksTimeZone:
          FreshbooksTimeZone = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.APIVersion:
          // Accepts the enum itself, its number or text in any letter case. An unknown name throws
          // ArgumentException.
          APIVersion = ConvertToAPIVersion(value);
          break;
        case Keywords.ClientId:
          ClientId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.ClientSecret:
          ClientSecret = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.AccessToken:
          AccessToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.RefreshToken:
          RefreshToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.OAuthStorage:
          OAuthStorage = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.CompanyName:
          CompanyName = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.IncludeDeleted:
          // Text goes through ValueConverter.ToBoolean, so what counts as true depends on that
          // converter.
          IncludeDeleted = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
          break;
        default:
          base.SetAt(index, keyword, value);
          return;
      }
    }

    /// <include file='Docs/FreshBooksConnectionStringBuilder.xml' path='//Member[@name="Reset"]/*'/>
    protected override void Reset(int index)
    {
      switch (index)
      {
        // Writes the field directly, without SetValue, so the key entry is not touched here.
        case Keywords.Server:
          server = "";
          break;
        case Keywords.AuthenticationToken:
          authenticationToken = "";
          break;
        case Keywords.FreshbooksTimeZone:
          freshbooksTimeZone = "";
          break;
        case Keywords.APIVersion:
          apiVersion = APIVersion.Classic;
          break;
        case Keywords.ClientId:
          clientId = "";
          break;
        case Keywords.ClientSecret:
          clientSecret = "";
          break;
        case Keywords.AccessToken:
          accessToken = "";
          break;
        case Keywords.RefreshToken:
          refreshToken = "";
          break;
        case Keywords.OAuthStorage:
          oauthStorage = "";
          break;
        case Keywords.CompanyName:
          companyName = "";
          break;
        case Keywords.IncludeDeleted:
          includeDeleted = false;
          break;
        default:
          base.Reset(index);
          return;
      }
    }
    #endregion

    #region Internal Static Converters

    internal static string APIVersionToString(APIVersion value)
    {
      switch (value)
      {
        case APIVersion.Classic:
          return "Classic";
        case APIVersion.Alpha:
          return "Alpha";
        default:
          // Only Classic and Alpha are named. A cast integer outside them throws.
          throw new ArgumentException("Invalid APIVersion.");
      }
    }

    internal static APIVersion ConvertToAPIVersion(object value)
    {
      if (value is APIVersion)
        return (APIVersion)value;

      // Lowercased text or the stored number is matched, e.g. "ALPHA" or "1" gives Alpha. An empty
      // or missing value gives Classic.
      switch (Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value).ToLowerInvariant())
      {                                   
        case "":
        case "0":
        case "classic":
          return APIVersion.Classic;
        case "1":
        case "alpha":
          return APIVersion.Alpha;
      }
      throw new ArgumentException("Invalid APIVersion.");
    }
    #endregion
  }
  #endregion
}
