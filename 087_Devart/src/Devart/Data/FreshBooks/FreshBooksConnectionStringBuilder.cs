/*
 * Parses and builds connection strings for FreshBooks connections, adding eleven FreshBooks
 * settings to those handled by SqlShimConnectionStringBuilder. The static constructor builds two
 * shared tables and hands them to the base constructor. The first is an array giving each keyword
 * index its canonical name. The second is a hash table mapping every accepted spelling to that
 * index. GetAt, SetAt and Reset switch on the same indices and pass any index they do not own back
 * to the base. Each property keeps a typed field and also records the value through SetProperty
 * under its canonical name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1314780;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Classic and Alpha take the implicit values 0 and 1. ConvertToAPIVersion accepts "0" and "1" as
  /// text, and the APIVersion setter stores the integer, so reordering or renumbering these members
  /// changes what existing connection strings mean.
  /// </summary>
  public enum APIVersion { Classic, Alpha}

  class FreshBooksConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    /// <summary>
    /// Default API version, used by the constructor, by Reset and by the DefaultValue attribute on
    /// APIVersion, so all three agree on the same value.
    /// </summary>
    internal const APIVersion DefauleAPIVersion = APIVersion.Classic;

    /// <summary>
    /// Canonical keyword name per index. The names written here must match those the property
    /// setters pass to SetProperty, for example "Authentication Token".
    /// </summary>
    private static readonly string[] validKeywords;
    /// <summary>
    /// Maps each accepted spelling to a keyword index, so several spellings, such as "Host" and
    /// "Url" for Server, resolve to one property.
    /// </summary>
    private static readonly Hashtable keywords;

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

    /// <summary>
    /// Fills local tables and assigns the static fields only at the end. Hashtable.Add throws on a
    /// key already present, so adding an alias twice, or one already added by AddCommonKeywords,
    /// makes the type fail to initialize.
    /// </summary>
    static FreshBooksConnectionStringBuilder()
    {
      // Size 29 is one past the highest index, IncludeDeleted = 28. A new keyword needs a larger
      // array, or its assignment below throws IndexOutOfRangeException.
      string[] _validKeywords = new string[29];
      Hashtable _keywords = ConnectionStringUtil.CreateKeywordTable(true);

      // Called before the FreshBooks entries are added. The FreshBooks indices begin at 18 and
      // must not collide with any index it uses.
      AddCommonKeywords(_validKeywords, _keywords);

      _validKeywords[Keywords.Server] = "Server";
      _validKeywords[Keywords.AuthenticationToken] = "Authentication Token";
      _validKeywords[Keywords.FreshbooksTimeZone] = "Freshbooks Time Zone";
      _validKeywords[Keywords.APIVersion] = "API Version";
      _validKeywords[Keywords.ClientId] = "Client Id";
      _validKeywords[Keywords.ClientSecret] = "Client Secret";
      _validKeywords[Keywords.AccessToken] = "Access Token";
      _validKeywords[Keywords.RefreshToken] = "Refresh Token";
      _validKeywords[Keywords.OAuthStorage] = "OAuth Storage";
      _validKeywords[Keywords.CompanyName] = "Company Name";
      _validKeywords[Keywords.IncludeDeleted] = "Include Deleted";

      // Server accepts three spellings, and each other FreshBooks setting also accepts its name
      // without spaces, for example "clientid" for "Client Id".
      _keywords.Add("Server", Keywords.Server);
      _keywords.Add("Host", Keywords.Server);
      _keywords.Add("Url", Keywords.Server);

      _keywords.Add("Authentication Token", Keywords.AuthenticationToken);
      _keywords.Add("AuthenticationToken", Keywords.AuthenticationToken);
      _keywords.Add("Freshbooks Time Zone", Keywords.FreshbooksTimeZone);
      _keywords.Add("Freshbooks TimeZone", Keywords.FreshbooksTimeZone);
      _keywords.Add("FreshbooksTimeZone", Keywords.FreshbooksTimeZone);
      _keywords.Add("API Version", Keywords.APIVersion);
      _keywords.Add("APIVersion", Keywords.APIVersion);
      _keywords.Add("client id", Keywords.ClientId);
      _keywords.Add("clientid", Keywords.ClientId);
      _keywords.Add("client secret", Keywords.ClientSecret);
      _keywords.Add("clientsecret", Keywords.ClientSecret);
      _keywords.Add("access token", Keywords.AccessToken);
      _keywords.Add("accesstoken", Keywords.AccessToken);
      _keywords.Add("refresh token", Keywords.RefreshToken);
      _keywords.Add("refreshtoken", Keywords.RefreshToken);
      _keywords.Add("oauth storage", Keywords.OAuthStorage);
      _keywords.Add("oauthstorage", Keywords.OAuthStorage);
      _keywords.Add("company name", Keywords.CompanyName);
      _keywords.Add("companyname", Keywords.CompanyName);
      _keywords.Add("include deleted", Keywords.IncludeDeleted);
      _keywords.Add("includedeleted", Keywords.IncludeDeleted);

      keywords = _keywords;
      validKeywords = _validKeywords;
    }

    /// <summary>
    /// Keyword indices shared by the two tables and by the switches in GetAt, SetAt and Reset. Each
    /// must be unique and below the array size of 29.
    /// </summary>
    static class Keywords
    {
      public const int Server = 18;
      public const int AuthenticationToken = 19;
      public const int FreshbooksTimeZone = 20;
      public const int APIVersion = 21;
      public const int ClientId = 22;
      public const int ClientSecret = 23;
      public const int AccessToken = 24;
      public const int RefreshToken = 25;
      public const int OAuthStorage = 26;
      public const int CompanyName = 27;
      public const int IncludeDeleted = 28;
    }

    public FreshBooksConnectionStringBuilder() : this(null)
    {
    }

    /// <summary>
    /// Sets every field to its default before parsing, so keys absent from connectionString keep
    /// those defaults. A null or empty string skips parsing and leaves an all-default builder.
    /// </summary>
    public FreshBooksConnectionStringBuilder(string connectionString) : base(validKeywords, keywords)
    {
      server = "";
      authenticationToken = "";
      freshbooksTimeZone = "";
      apiVersion = DefauleAPIVersion;
      clientId = "";
      clientSecret = "";
      accessToken = "";
      refreshToken = "";
      oauthStorage = "";
      companyName = "";
      includeDeleted = false;

      // Assigning ConnectionString starts the parse, which comes after the defaults above so
      // parsed keys overwrite them.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }

    [DescriptionKey("FreshBooksConnectionString_Server")]
    [DisplayName("Server")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    public string Server
    {
      get { return server; }
      set
      {
        // SetProperty runs before the field is assigned, so if it throws, the field keeps its old
        // value. Every setter in this class uses the same order.
        SetProperty("Server", value);
        server = value;
      }
    }

    /// <summary>
    /// The credential properties carry PasswordPropertyText(true), so property grids show their
    /// values masked. Server, the time zone, OAuth Storage, Company Name and Include Deleted do not
    /// carry it.
    /// </summary>
    [DescriptionKey("FreshBooksConnectionString_AuthenticationToken")]
    [DisplayName("Authentication Token")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string AuthenticationToken
    {
      get { return authenticationToken; }
      set
      {
        SetProperty("Authentication Token", value);
        authenticationToken = value;
      }
    }

    /// <summary>
    /// Stored as free text; nothing in this class checks it against any list of time zones.
    /// </summary>
    [DescriptionKey("FreshbooksConnectionString_FreshbooksTimeZone")]
    [DisplayName("Freshbooks Time Zone")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    public string FreshbooksTimeZone
    {
      get { return freshbooksTimeZone; }
      set
      {
        SetProperty("Freshbooks Time Zone", value);
        freshbooksTimeZone = value;
      }
    }

    [DescriptionKey("FreshbooksConnectionString_APIVersion")]
    [DisplayName("API Version")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(DefauleAPIVersion)]
    public APIVersion APIVersion
    {
      get { return apiVersion; }
      set
      {
        // The value is stored as its integer, so the connection string holds 0 or 1 rather than
        // the name. ConvertToAPIVersion accepts that number as well as the enum itself or its name.
        SetProperty("API Version", (int)value);
        apiVersion = value;
      }
    }

    [DescriptionKey("FreshBooksConnectionString_ClientId")]
    [DisplayName("Client Id")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string ClientId
    {
      get { return clientId; }
      set
      {
        SetProperty("Client Id", value);
        clientId = value;
      }
    }

    [DescriptionKey("FreshBooksConnectionString_ClientSecret")]
    [DisplayName("Client Secret")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string ClientSecret
    {
      get { return clientSecret; }
      set
      {
        SetProperty("Client Secret", value);
        clientSecret = value;
      }
    }

    [DescriptionKey("FreshBooksConnectionString_AccessToken")]
    [DisplayName("Access Token")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string AccessToken
    {
      get { return accessToken; }
      set
      {
        SetProperty("Access Token", value);
        accessToken = value;
      }
    }

    [DescriptionKey("FreshBooksConnectionString_RefreshToken")]
    [DisplayName("Refresh Token")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string RefreshToken
    {
      get { return refreshToken; }
      set
      {
        SetProperty("Refresh Token", value);
        refreshToken = value;
      }
    }

    [DescriptionKey("FreshBooksConnectionString_OAuthStorage")]
    [DisplayName("OAuth Storage")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthStorage
    {
      get { return oauthStorage; }
      set
      {
        SetProperty("OAuth Storage", value);
        oauthStorage = value;
      }
    }

    [DescriptionKey("FreshBooksConnectionString_CompanyName")]
    [DisplayName("Company Name")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    public string CompanyName
    {
      get { return companyName; }
      set
      {
        SetProperty("Company Name", value);
        companyName = value;
      }
    }

    [DescriptionKey("FreshBooksConnectionString_IncludeDeleted")]
    [DisplayName("Include Deleted")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeDeleted
    {
      get { return includeDeleted; }
      set
      {
        // Receives a bool already; when the value comes in as text, SetAt converts it with
        // ValueConverter.ConvertToBoolean before reaching this setter.
        SetProperty("Include Deleted", value);
        includeDeleted = value;
      }
    }

    /// <summary>
    /// With loginOnly false, compares every keyword through the base
    /// DbConnectionStringBuilder.EquivalentTo. With loginOnly true, compares only the login
    /// settings, leaving out FreshbooksTimeZone and IncludeDeleted, so builders that differ only in
    /// those count as equivalent. A null argument, or a builder of any other type, yields false
    /// because the as-cast gives null.
    /// </summary>
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      FreshBooksConnectionStringBuilder builder = connectionStringBuilder as FreshBooksConnectionStringBuilder;
      if (builder == null)
        return false;

      if (!loginOnly)
        return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);

      // Credentials are compared with the third argument set to false, so they must match exactly;
      // the other strings are compared with it set to true, ignoring letter case.
      return
        ConnectionStringUtil.StringEquals(Server, builder.Server, true) &&
        ConnectionStringUtil.StringEquals(AuthenticationToken, builder.AuthenticationToken, false) &&
        APIVersion == builder.APIVersion &&
        ConnectionStringUtil.StringEquals(ClientId, builder.ClientId, false) &&
        ConnectionStringUtil.StringEquals(ClientSecret, builder.ClientSecret, false) &&
        ConnectionStringUtil.StringEquals(AccessToken, builder.AccessToken, false) &&
        ConnectionStringUtil.StringEquals(RefreshToken, builder.RefreshToken, false) &&
        ConnectionStringUtil.StringEquals(OAuthStorage, builder.OAuthStorage, true) &&
        ConnectionStringUtil.StringEquals(CompanyName, builder.CompanyName, true);
    }

    /// <summary>
    /// Returns typed values, so APIVersion comes back as the enum and IncludeDeleted as a bool
    /// rather than as text. Indices outside 18 to 28 go to the base.
    /// </summary>
    protected override object GetAt(int index)
    {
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

    /// <summary>
    /// Converts the incoming object, then assigns it through the public setters so the value is
    /// also recorded via SetProperty. A value that ConvertToAPIVersion rejects throws
    /// ArgumentException before the setter runs, leaving the setting unchanged.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.Server:
          Server = ValueConverter.ConvertToString(value);
          break;
        case Keywords.AuthenticationToken:
          AuthenticationToken = ValueConverter.ConvertToString(value);
          break;
        case Keywords.FreshbooksTimeZone:
          FreshbooksTimeZone = ValueConverter.ConvertToString(value);
          break;
        case Keywords.APIVersion:
          APIVersion = ConvertToAPIVersion(value);
          break;
        case Keywords.ClientId:
          ClientId = ValueConverter.ConvertToString(value);
          break;
        case Keywords.ClientSecret:
          ClientSecret = ValueConverter.ConvertToString(value);
          break;
        case Keywords.AccessToken:
          AccessToken = ValueConverter.ConvertToString(value);
          break;
        case Keywords.RefreshToken:
          RefreshToken = ValueConverter.ConvertToString(value);
          break;
        case Keywords.OAuthStorage:
          OAuthStorage = ValueConverter.ConvertToString(value);
          break;
        case Keywords.CompanyName:
          CompanyName = ValueConverter.ConvertToString(value);
          break;
        case Keywords.IncludeDeleted:
          IncludeDeleted = ValueConverter.ConvertToBoolean(value);
          break;
        default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    /// <summary>
    /// Restores the same defaults as the constructor but writes the fields directly, without going
    /// through the setters and SetProperty.
    /// </summary>
    protected override void Reset(int i)
    {
      switch (i)
      {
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
          apiVersion = DefauleAPIVersion;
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
          base.Reset(i);
          break;
      }
    }

    /// <summary>
    /// Maps the two defined members to their names. Any other value cast to APIVersion, such as
    /// (APIVersion)2, reaches the throw.
    /// </summary>
    internal static string APIVersionToString(APIVersion value)
    {
      switch (value)
      {
        case APIVersion.Classic:
          return "Classic";
        case APIVersion.Alpha:
          return "Alpha";
      }
      throw new ArgumentException("Invalid APIVersion.");
    }

    /// <summary>
    /// An APIVersion value passes straight through. Anything else is turned into text and
    /// lowercased, so "ALPHA" and "Alpha" both become "alpha" and give Alpha, while "" gives
    /// Classic, the default.
    /// </summary>
    internal static APIVersion ConvertToAPIVersion(object value)
    {
      if (value is APIVersion)
        return (APIVersion)value;

      // ToLowerInvariant makes the match ignore letter case without depending on the current
      // culture.
      switch (ValueConverter.ConvertToString(value).ToLowerInvariant())
      {
        case "":
        case "classic":
        case "0":
          return APIVersion.Classic;
        case "alpha":
        case "1":
          return APIVersion.Alpha;
      }

      // Any other text, including a numeric string such as "2", is rejected.
      throw new ArgumentException("Invalid APIVersion.");
    }
  }
}
