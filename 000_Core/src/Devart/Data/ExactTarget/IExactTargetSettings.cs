using System.Collections;
using Devart.Common;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget connection's options, read from its connection string under the keywords of
  /// ExactTargetConnectionStringBuilder (ExactTargetProvider makes it; the connection signs in
  /// with the user and password, or with the App Center client id and secret).
  /// </summary>
  internal sealed class IExactTargetSettings : ConnectionOptions
  {
    private static readonly Hashtable keywords;

    private readonly string userId;
    private readonly string password;
    private readonly string serverUrl;
    private readonly AuthenticationType authenticationType;
    private readonly string clientId;
    private readonly string clientSecret;
    private readonly bool sandbox;
    private readonly bool supportExtensionObjects;
    private readonly string clientIds;

    static IExactTargetSettings()
    {
      keywords = ConnectionHelper.a(true);
      ConnectionOptions.RegisterKeywords(keywords);
      string[][] names = {
        new[] { "user", "username", "user name" }, new[] { "password", "pwd" }, new[] { "url" },
        new[] { "authentication type", "authenticationtype" },
        new[] { "appclient id", "appclientid", "app client id", "app clientid" },
        new[] { "appclient secret", "appclientsecret", "app client secret", "app clientsecret" },
        new[] { "appsandbox", "app sandbox" }, new[] { "support extension objects", "supportextensionobjects" },
        new[] { "clientids", "client ids" } };
      foreach (string[] aliases in names)
        foreach (string alias in aliases)
          keywords.Add(alias, aliases[0]);
    }

    public IExactTargetSettings(string connectionString)
      : base(connectionString, keywords)
    {
      userId = eik("user", "");
      password = eik("password", "");
      serverUrl = eik("url", "");
      authenticationType = ExactTargetConnectionStringBuilder.ConvertToAuthenticationType(eik("authentication type", ""));
      clientId = eik("appclient id", "");
      clientSecret = eik("appclient secret", "");
      sandbox = this.a("appsandbox", false);
      supportExtensionObjects = this.a("support extension objects", true);
      clientIds = eik("clientids", "");
    }

    private IExactTargetSettings(IExactTargetSettings other)
      : base(other)
    {
      userId = other.userId;
      password = other.password;
      serverUrl = other.serverUrl;
      authenticationType = other.authenticationType;
      clientId = other.clientId;
      clientSecret = other.clientSecret;
      sandbox = other.sandbox;
      supportExtensionObjects = other.supportExtensionObjects;
      clientIds = other.clientIds;
    }

    public string UserId { get { return userId; } }

    public string Password { get { return password; } }

    /// <summary>The SOAP service's address (the Url setting).</summary>
    public string ServerUrl { get { return serverUrl; } }

    public AuthenticationType AuthenticationType { get { return authenticationType; } }

    public string ClientId { get { return clientId; } }

    public string ClientSecret { get { return clientSecret; } }

    /// <summary>The App Center sign-in's sandbox mode (App Sandbox).</summary>
    public bool Mode { get { return sandbox; } }

    /// <summary>No keyword of the builder names a region; the connection's settings hash reads it.</summary>
    public string Region { get { return string.Empty; } }

    /// <summary>Whether the data extensions are listed as tables (Support Extension Objects).</summary>
    public bool IsAdmin { get { return supportExtensionObjects; } }

    /// <summary>The client ids a retrieve names (ClientIDs).</summary>
    public string DataSource { get { return clientIds; } }

    public override object Clone() => new IExactTargetSettings(this);

    public override bool Equals(object obj)
    {
      IExactTargetSettings other = obj as IExactTargetSettings;
      return other != null && base.Equals(obj) && userId == other.userId && password == other.password && serverUrl == other.serverUrl && authenticationType == other.authenticationType && clientId == other.clientId && clientSecret == other.clientSecret && sandbox == other.sandbox && supportExtensionObjects == other.supportExtensionObjects && clientIds == other.clientIds;
    }

    public override int GetHashCode() => base.GetHashCode() ^ userId.GetHashCode() ^ serverUrl.GetHashCode();
  }
}
