using System;
using System.Collections;
using System.Net;
using Devart.Common;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The FreshBooks connection string options (the counterpart of 080's BigcommerceOptions), under the keys that
  /// 088's FreshBooksConnectionStringBuilder writes: the server, the API version and the sign-in of each API (the
  /// classic API's authentication token; the Alpha API's client, tokens, token file and company).
  /// </summary>
  internal sealed class FreshBooksOptions : ConnectionOptions
  {
    private static readonly Hashtable keywords;

    private readonly string server;
    private readonly string authenticationToken;
    private readonly string timeZone;
    private readonly APIVersion apiVersion;
    private readonly string clientId;
    private readonly string clientSecret;
    private readonly string accessToken;
    private readonly string refreshToken;
    private readonly string oauthStorage;
    private readonly string companyName;
    private readonly bool includeDeleted;

    static FreshBooksOptions()
    {
      keywords = ConnectionHelper.a(true);
      ConnectionOptions.RegisterKeywords(keywords);
      // Each spelling the connection string builder accepts maps to one canonical name.
      string[][] names = {
        new[] { "server", "server", "host", "url" },
        new[] { "authentication token", "authentication token", "authenticationtoken" },
        new[] { "freshbooks time zone", "freshbooks time zone", "freshbooks timezone", "freshbookstimezone" },
        new[] { "api version", "api version", "apiversion" },
        new[] { "client id", "client id", "clientid" },
        new[] { "client secret", "client secret", "clientsecret" },
        new[] { "access token", "access token", "accesstoken" },
        new[] { "refresh token", "refresh token", "refreshtoken" },
        new[] { "oauth storage", "oauth storage", "oauthstorage" },
        new[] { "company name", "company name", "companyname" },
        new[] { "include deleted", "include deleted", "includedeleted" } };
      foreach (string[] key in names)
        for (int i = 1; i < key.Length; i++)
          keywords.Add(key[i], key[0]);
    }

    public FreshBooksOptions(string connectionString)
      : base(connectionString, keywords)
    {
      server = eik("server", "");
      authenticationToken = eik("authentication token", "");
      timeZone = eik("freshbooks time zone", "");
      apiVersion = FreshBooksConnectionStringBuilder.ConvertToAPIVersion(eik("api version", ""));
      clientId = eik("client id", "");
      clientSecret = eik("client secret", "");
      accessToken = eik("access token", "");
      refreshToken = eik("refresh token", "");
      oauthStorage = eik("oauth storage", "");
      companyName = eik("company name", "");
      includeDeleted = this.a("include deleted", false);
    }

    private FreshBooksOptions(FreshBooksOptions other)
      : base(other)
    {
      server = other.server;
      authenticationToken = other.authenticationToken;
      timeZone = other.timeZone;
      apiVersion = other.apiVersion;
      clientId = other.clientId;
      clientSecret = other.clientSecret;
      accessToken = other.accessToken;
      refreshToken = other.refreshToken;
      oauthStorage = other.oauthStorage;
      companyName = other.companyName;
      includeDeleted = other.includeDeleted;
    }

    public APIVersion ApiVersion { get { return apiVersion; } }

    /// <summary>The classic API's server; ClassicConnection appends the API path to it.</summary>
    public string Url { get { return server; } }

    public string TimeZoneId { get { return timeZone; } }

    public string AuthenticationToken { get { return authenticationToken; } }

    public string ClientId { get { return clientId; } }

    public string ClientSecret { get { return clientSecret; } }

    /// <summary>The Alpha API's access token, used when the token file gives none.</summary>
    public string OAuthToken { get { return accessToken; } }

    /// <summary>The Alpha API's refresh token, which gets new tokens when the token file gives no secret.</summary>
    public string PartnerToken { get { return refreshToken; } }

    /// <summary>The file that keeps the access and refresh tokens between connections.</summary>
    public string TempFile { get { return oauthStorage; } }

    /// <summary>The company (account) whose business the Alpha API connection reads.</summary>
    public string AccountName { get { return companyName; } }

    public bool IncludeDeleted { get { return includeDeleted; } }

    /// <summary>The sign-in that keys the connection pool of the Alpha API: its client and its refresh token.</summary>
    public string UserName { get { return clientId; } }

    public string Password { get { return refreshToken; } }

    /// <summary>The web proxy of the connection string's proxy options (null without a proxy host).</summary>
    public IWebProxy GetRestProxy()
    {
      return CreateProxy();
    }

    public override object Clone()
    {
      return new FreshBooksOptions(this);
    }

    public override bool Equals(object obj)
    {
      FreshBooksOptions other = obj as FreshBooksOptions;
      return other != null && base.Equals(obj) && server == other.server && authenticationToken == other.authenticationToken
        && timeZone == other.timeZone && apiVersion == other.apiVersion && clientId == other.clientId && clientSecret == other.clientSecret
        && accessToken == other.accessToken && refreshToken == other.refreshToken && oauthStorage == other.oauthStorage
        && companyName == other.companyName && includeDeleted == other.includeDeleted;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode() ^ server.GetHashCode() ^ authenticationToken.GetHashCode() ^ clientId.GetHashCode() ^ companyName.GetHashCode();
    }

    public override string ToSafeString(bool hideSecrets)
    {
      // Secrets are removed from a copy, so this instance keeps its values.
      if (hideSecrets && !this.ao())
      {
        FreshBooksOptions copy = new FreshBooksOptions(this);
        copy.c(ProxyOptions.j);
        copy.c("authentication token");
        copy.c("client secret");
        copy.c("access token");
        copy.c("refresh token");
        return copy.ToString();
      }
      return base.ToString();
    }
  }
}
