using System.Collections;
using Devart.Common;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The Zoho connection's options, read from its connection string under the keywords of
  /// ZohoConnectionStringBuilder (108's ZohoConnection signs in with the refresh token and client
  /// credentials and chooses the accounts host from the domain).
  /// </summary>
  internal sealed class ZohoSessionContext : ConnectionOptions
  {
    private static readonly Hashtable keywords;

    private readonly string domain;
    private readonly string refreshToken;
    private readonly string clientId;
    private readonly string clientSecret;
    private readonly string securityToken;
    private readonly string timeZoneId;
    private readonly ZohoAPIVersion apiVersion;
    private readonly bool useDisplayName;

    static ZohoSessionContext()
    {
      keywords = ConnectionHelper.a(true);
      ConnectionOptions.RegisterKeywords(keywords);
      foreach (string name in new[] { "domain", "security token", "zoho time zone", "trigger workflow", "use display name for custom tables", "api version", "client id", "client secret", "refresh token" })
      {
        keywords.Add(name, name);
        if (name.IndexOf(' ') > 0)
          keywords.Add(name.Replace(" ", ""), name);
      }
    }

    public ZohoSessionContext(string connectionString)
      : base(connectionString, keywords)
    {
      domain = eik("domain", "crm.zoho.com");
      refreshToken = eik("refresh token", "");
      clientId = eik("client id", "");
      clientSecret = eik("client secret", "");
      securityToken = eik("security token", "");
      timeZoneId = eik("zoho time zone", "");
      apiVersion = ZohoConnectionStringBuilder.ConvertToAPIVersion(eik("api version", "1"));
      useDisplayName = this.a("use display name for custom tables", false);
    }

    private ZohoSessionContext(ZohoSessionContext other)
      : base(other)
    {
      domain = other.domain;
      refreshToken = other.refreshToken;
      clientId = other.clientId;
      clientSecret = other.clientSecret;
      securityToken = other.securityToken;
      timeZoneId = other.timeZoneId;
      apiVersion = other.apiVersion;
      useDisplayName = other.useDisplayName;
    }

    public string Domain() => domain;

    public string RefreshToken() => refreshToken;

    public string ClientId() => clientId;

    public string ClientSecret() => clientSecret;

    public string SecurityToken() => securityToken;

    public string TimeZoneId() => timeZoneId;

    /// <summary>The API the connection speaks: v1 (the default) or v2.</summary>
    public ZohoAPIVersion ApiVersion() => apiVersion;

    /// <summary>Whether a custom module's table is named by its plural label (Use Display Name For Custom Tables).</summary>
    public bool e() => useDisplayName;

    public override object Clone() => new ZohoSessionContext(this);

    public override bool Equals(object obj)
    {
      ZohoSessionContext other = obj as ZohoSessionContext;
      return other != null && base.Equals(obj) && domain == other.domain && refreshToken == other.refreshToken && clientId == other.clientId && clientSecret == other.clientSecret && securityToken == other.securityToken && timeZoneId == other.timeZoneId && apiVersion == other.apiVersion && useDisplayName == other.useDisplayName;
    }

    public override int GetHashCode() => base.GetHashCode() ^ domain.GetHashCode() ^ refreshToken.GetHashCode();
  }
}
