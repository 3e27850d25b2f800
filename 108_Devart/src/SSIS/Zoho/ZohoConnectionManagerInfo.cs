/*
 * Describes the Zoho connection manager to the shared SSIS layer: its names, provider factory,
 * icons and editor form, which connection string keys are secret, and an OAuth 2
 * authorization-code flow. BuildAuthorizationUrl produces the sign-in address. After the user
 * signs in, ExchangeAuthorizationCode takes the redirect query, trades the code for tokens, and
 * returns a connection string that carries the refresh token and client credentials. One shared
 * Instance is exposed.
 */
using System;
using System.Collections.Generic;

using Devart.SSIS.Common;

namespace Devart.SSIS.Zoho
{
  internal class ZohoConnectionManagerInfo : WebAuthenticatorBase
  {
    private const string AuthorizationUrl = "https://accounts.zoho.com/oauth/v2/auth";
    private const string AccessTokenUrl = "https://accounts.zoho.com/oauth/v2/token";

    /// <summary>
    /// Client credentials sent in the OAuth requests and written into the connection string by
    /// ExchangeAuthorizationCode.
    /// </summary>
    private const string ClientId = "YOUR_CLIENT_ID";
    private const string ClientSecret = "YOUR_CLIENT_SECRET";
    /// <summary>
    /// Must be the same in both the authorization request and the token request.
    /// </summary>
    private const string RedirectUri = "https://www.vendor.example/ssis/zoho-crm.html";

    private ZohoConnectionManagerInfo()
    {
    }

    public override String ConnectionManagerTypeName
    {
      get { return "ZohoConnectionManager"; }
    }

    public override String ProviderName
    {
      get { return "DevartZoho"; }
    }

    public override String DisplayName
    {
      get { return "Devart Zoho Connection Manager"; }
    }

    public override System.Data.Common.DbProviderFactory ProviderFactory
    {
      get { return Data.Zoho.ZohoProviderFactory.Instance; }
    }

    /// <summary>
    /// Masks five keys, including Proxy Password, which this class does not declare; the cast
    /// throws if builder is not a Zoho builder.
    /// </summary>
    public override void MaskSensitiveFields(System.Data.Common.DbConnectionStringBuilder builder, Boolean updateExisted)
    {
      Data.Zoho.ZohoConnectionStringBuilder csb = (Data.Zoho.ZohoConnectionStringBuilder)builder;
      MaskSensitiveField("Security Token", csb, updateExisted);
      MaskSensitiveField("Proxy Password", csb, updateExisted);
      MaskSensitiveField("Refresh Token", csb, updateExisted);
      MaskSensitiveField("Client Id", csb, updateExisted);
      MaskSensitiveField("Client Secret", csb, updateExisted);
    }

    public override void LoadSensitiveFields(Microsoft.SqlServer.Dts.Runtime.ConnectionManager connectionManager, System.Data.Common.DbConnectionStringBuilder builder)
    {
      // Values are read from the connection string held by the manager object and copied into
      // builder one key at a time.
      Data.Zoho.ZohoConnectionStringBuilder csb = new Data.Zoho.ZohoConnectionStringBuilder(((ZohoConnectionManager)connectionManager.InnerObject).GetBuilderConnectionString());
      LoadSensitiveField(csb, builder, "Security Token");
      LoadSensitiveField(csb, builder, "Refresh Token");
      LoadSensitiveField(csb, builder, "Client Id");
      LoadSensitiveField(csb, builder, "Client Secret");
      LoadSensitiveField(csb, builder, "Proxy Password");
    }

    public override Devart.SSIS.Common.Design.ConnectionEditorBase CreateEditorForm()
    {
      return new Design.ZohoConnectionUIControl();
    }

    public override String BuildAuthorizationUrl(System.Data.Common.DbConnectionStringBuilder builder, out Dictionary<string, string> headers)
    {
      headers = null;

      // The capacity is only a starting size, and the StringBuilder grows if the query turns out
      // longer.
      System.Text.StringBuilder result = new System.Text.StringBuilder(AuthorizationUrl.Length + ClientId.Length + RedirectUri.Length + 64);
      result.Append(AuthorizationUrl);
      result.Append("?response_type=code");
      // access_type=offline asks for a refresh token to be issued, and prompt=consent makes the
      // consent screen appear each time.
      result.Append("&access_type=offline");
      result.Append("&scope=ZohoCRM.modules.ALL,ZohoCRM.settings.ALL,ZohoCRM.users.ALL");
      result.Append("&client_id=").Append(ClientId);
      result.Append("&redirect_uri=").Append(RedirectUri);
      result.Append("&prompt=consent");

      return result.ToString();
    }

    public override string HostName { get { return "www.vendor.example"; } }

    public override String ExchangeAuthorizationCode(System.Data.Common.DbConnectionStringBuilder builder, string url, Dictionary<string, string> headers)
    {
      string code = null;

      // An empty url leaves code null.
      if (!String.IsNullOrEmpty(url))
      {
        // A leading '?' is stripped and each name=value pair is checked; if "code" appears more
        // than once, the last one wins.
        url = url.TrimStart(new char[] { '?' });
        foreach (string val in url.Split(new char[] { '&' }))
        {
          string[] params_ = val.Split(new char[] { '=' });

          if (params_[0] == "code")
            code = params_[1];
        }
      }

      // Tokens are requested in the order access_token, refresh_token, so after splitting on
      // commas, index 1 is the refresh token. For example, "a1,r1" gives token[1] = "r1".
      string[] token = OAuthHelper.RequestAccessToken(
        code,
        ClientId,
        ClientSecret,
        RedirectUri,
        AccessTokenUrl,
        "access_token,refresh_token",
        false,
        "application/x-www-form-urlencoded;charset=\"utf-8\"",
        null).Split(new char[] { ',' });

      // Works on a copy parsed from builder's string, so builder itself is unchanged and the
      // caller receives the new string.
      Data.Zoho.ZohoConnectionStringBuilder csb = new Data.Zoho.ZohoConnectionStringBuilder(builder.ConnectionString);
      csb.RefreshToken = token[1];
      csb.ClientId = ClientId;
      csb.ClientSecret = ClientSecret;

      return csb.ToString();
    }

    public override String ProductName
    {
      get { return "Zoho"; }
    }

    public override System.Drawing.Icon GetConnectionManagerIcon()
    {
      // Each icon is loaded from a resource embedded in the executing assembly under a fixed name.
      return new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Zoho.Images.ConnectionManager.ico"));
    }
    public override System.Drawing.Icon GetSourceIcon()
    {
      return new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Zoho.Images.Source.ico"));
    }
    public override System.Drawing.Icon GetLookupIcon()
    {
      return new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Zoho.Images.Lookup.ico"));
    }

    public override String PackageName
    {
      get { return "SSISZoho"; }
    }

    public override String ClassId
    {
      get { return "{B7EDDD54-799A-4832-8183-73F1BA6B6B7E}"; }
    }

    /// <summary>
    /// The shared instance; with a private constructor, no other code can create another.
    /// </summary>
    public static ZohoConnectionManagerInfo Instance = new ZohoConnectionManagerInfo();
  }
}
