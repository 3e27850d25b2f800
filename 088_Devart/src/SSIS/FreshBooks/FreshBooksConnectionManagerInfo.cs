/*
 * Describes the FreshBooks connection manager to the SSIS layer through one shared instance that
 * holds fixed captions, a category, icons, the FreshBooks provider factory, and the connection
 * string keys that carry tokens and secrets. It checks settings by API version and runs the OAuth
 * authorization-code flow. GetAuthorizationUrl gives the browser URL; after the redirect,
 * CompleteAuthorization exchanges the returned code for access and refresh tokens and writes them,
 * with the client credentials, into the connection string. The data-flow members give a fixed
 * 30-second timeout, commands from the same factory, and a plain select-statement dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Devart.Data.FreshBooks;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using System.Drawing;
using System.Reflection;

namespace Devart.SSIS.FreshBooks
{
  internal class FreshBooksConnectionManagerInfo : ComponentBase
	{
    private const string AuthorizeUrl = "https://my.freshbooks.com/service/auth/oauth/authorize";
    private const string TokenUri = "https://api.freshbooks.com/auth/oauth/token";
    private const string ClientId = "YOUR_CLIENT_ID";
    private const string ClientSecret = "YOUR_CLIENT_SECRET";
    private const string RedirectUri = "https://www.vendor.example/ssis/freshbooks.html";

    /// <summary>
    /// The constructor is private, so this field holds the instance the rest of the code uses.
    /// </summary>
    public static FreshBooksConnectionManagerInfo Instance = new FreshBooksConnectionManagerInfo();

    private FreshBooksConnectionManagerInfo()
      : base()
    {
    }

    public override string GetEditorCaption()
    {
      return "FreshBooksConnectionManager";
    }

    public override string GetComponentDescription()
    {
      return "DevartFreshBooks";
    }

    public override string GetContactInfo()
    {
      return "Devart FreshBooks Connection Manager";
    }

		public override DbProviderFactory GetProviderFactory()
    {
      return FreshBooksProviderFactories.a;
    }

    public override void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool mask)
    {
      // The cast throws InvalidCastException for any builder that is not a
      // FreshBooksConnectionStringBuilder. Each of the six token, secret and proxy password keys
      // is passed with the mask flag to MaskOrClearKey.
      FreshBooksConnectionStringBuilder connectionSB = (FreshBooksConnectionStringBuilder)builder;
      MaskOrClearKey("Authentication Token", connectionSB, mask);
      MaskOrClearKey("Access Token", connectionSB, mask);
      MaskOrClearKey("Refresh Token", connectionSB, mask);
      MaskOrClearKey("Client Id", connectionSB, mask);
      MaskOrClearKey("Client Secret", connectionSB, mask);
      MaskOrClearKey("Proxy Password", connectionSB, mask);
    }

    public override void ApplyConnectionManagerSettings(ConnectionManager connectionManager, DbConnectionStringBuilder builder)
    {
      // Reads the stored connection string from the manager's inner FreshBooksConnectionManager,
      // then copies the five token and client keys into builder through CopyKeyToBuilder.
      FreshBooksConnectionStringBuilder connectionSB = new FreshBooksConnectionStringBuilder(((FreshBooksConnectionManager)connectionManager.InnerObject).GetBuilderConnectionString());
      CopyKeyToBuilder(connectionSB, builder, "Authentication Token");
      CopyKeyToBuilder(connectionSB, builder, "Access Token");
      CopyKeyToBuilder(connectionSB, builder, "Refresh Token");
      CopyKeyToBuilder(connectionSB, builder, "Client Id");
      CopyKeyToBuilder(connectionSB, builder, "Client Secret");
    }

    // 088's FreshBooksConnectionControl overrides a RefreshSettings that 080's base lacks: the base control edits the connection.
    public override ConnectionControlBase CreateConfigurationForm()
    {
      return new ConnectionControlBase(this);
    }

		public string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      FreshBooksConnectionStringBuilder connectionSB = (FreshBooksConnectionStringBuilder)builder;
      // The Classic API needs an account URL and an authentication token. Any other API version
      // needs a company name and at least one of access token, refresh token or OAuth storage. The
      // message of the first failed check is returned, or null when all checks pass.
      if (connectionSB.APIVersion == APIVersion.Classic)
      {
        if (connectionSB.Server == string.Empty)
          return "No account URL specified.";

        if (connectionSB.AuthenticationToken == string.Empty)
          return "No authentication token specified.";
      }
      else
      {
        if (connectionSB.CompanyName == string.Empty)
          return "No company name specified.";

        if (connectionSB.AccessToken == string.Empty && connectionSB.RefreshToken == string.Empty && connectionSB.OAuthStorage == string.Empty)
          return "No access token or refresh token or OAuth storage specified.";
      }

      return null;
    }

    public string GetAuthorizationUrl(DbConnectionStringBuilder builder, out Dictionary<string, string> chArray)
    {
      // The out dictionary is always null; the whole URL is returned as one string.
      chArray = null;
      // The capacity is only a starting size: 64 characters of slack for the fixed query text, and
      // StringBuilder grows if more is needed.
      StringBuilder result = new StringBuilder(AuthorizeUrl.Length + ClientId.Length + RedirectUri.Length + 64);
      result.Append(AuthorizeUrl);
      result.Append("?response_type=code");
      // Uri.EscapeDataString percent-encodes both values, so characters such as ':' and '/' in the
      // redirect URI stay intact inside the query.
      result.Append("&client_id=").Append(Uri.EscapeDataString(ClientId));
      result.Append("&redirect_uri=").Append(Uri.EscapeDataString(RedirectUri));

      return result.ToString();
    }

    public string HostName
    {
      get { return "www.vendor.example"; }
    }

		public string CompleteAuthorization(DbConnectionStringBuilder builder, string redirectedUrl, Dictionary<string, string> chArray)
		{
			string code = null;
			string[] result = null;
			
      if (!String.IsNullOrEmpty(redirectedUrl))
      {
        // Accepts the query part of the redirect with or without a leading '?'. For
        // "?code=abc&state=xyz" the pairs are "code=abc" and "state=xyz", so code becomes "abc".
        // If several code pairs appear, the last one wins; an empty URL leaves code null.
        redirectedUrl = redirectedUrl.TrimStart('?');
        string[] pairs = redirectedUrl.Split('&');
        for (int i = 0; i < pairs.Length; i++)
        {
          string[] pair = pairs[i].Split('=');
          if (pair[0] == "code")
            code = pair[1];
        }
      }

		  Dictionary<string, string> includeHeaders = new Dictionary<string, string>();
			// Sent as an extra HTTP header with the token request.
			includeHeaders.Add("Api-Version", "alpha");

			// The fields are requested as "access_token,refresh_token" and the reply is split on
			// commas. Its first part is stored as the access token and its second part as the
			// refresh token.
			result = OAuthHelper.ExchangeCodeForToken(code, ClientId, ClientSecret,
				RedirectUri, TokenUri, "access_token,refresh_token", true, "application/json", includeHeaders).Split(',');

			// Starts from the caller's current connection string so other settings are kept, then
			// overwrites the tokens and client credentials.
			FreshBooksConnectionStringBuilder connectationSB =
				new FreshBooksConnectionStringBuilder(builder.ConnectionString);

			connectationSB.AccessToken = result[0];
			connectationSB.RefreshToken = result[1];
			connectationSB.ClientId = ClientId;
			connectationSB.ClientSecret = ClientSecret;

			return connectationSB.ToString();
    }

    public override string GetConnectionLabel()
    {
      return "FreshBooks";
    }

	/// <include file='NetData/lib.xml' path='Component/Fields/Field[@name="ConnectionManagerIcon"]/docs/*' />
    public override Icon GetLargeIcon()
    {
      // Each call creates a new Icon from an embedded resource stream, so the caller owns it and
      // should dispose it; the two methods below do the same with other resources.
      return new Icon(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.FreshBooks.Images.ConnectionManager.ico"));
    }

    public override Icon GetSmallIcon()
    {
      return new Icon(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.FreshBooks.Images.Source.ico"));
    }

    public override Icon GetDisabledIcon()
    {
      return new Icon(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.FreshBooks.Images.Lookup.ico"));
    }

    public override string GetComponentClassName()
    {
      return "SSISFreshBooks";
    }

    public override string GetComponentCategory()
    {
      return "{E7A0F8A0-D22D-4a9d-9557-2E321561836F}";
    }

    // The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
    public override int GetCommandTimeout() => 30;
    /// <summary>
    /// Commands come from the same FreshBooks factory that GetProviderFactory returns; the caller
    /// sets the connection and the text.
    /// </summary>
    public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
    /// <summary>
    /// Column metadata mapping is passed unchanged to SsisHelpers.ReadColumnSchema.
    /// </summary>
    public override void GetColumnMetadata(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codePage, System.Data.DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
    /// <summary>
    /// Returns a new dialog on each call; none of the passed arguments are used.
    /// </summary>
    public override SelectStatementDialog CreateEditor(IServiceProvider provider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();
  }
}
