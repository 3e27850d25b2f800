using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Devart.Data.FreshBooks;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Common;
using Devart.SSIS.FreshBooks.Design;
using System.Drawing;
using System.Reflection;

namespace Devart.SSIS.FreshBooks
{
  internal class FreshBooksConnectionManagerInfo : ComponentInfoBase
	{
    private const string AuthorizeUrl = "https://my.freshbooks.com/service/auth/oauth/authorize";
    private const string TokenUri = "https://api.freshbooks.com/auth/oauth/token";
    private const string ClientId = "YOUR_CLIENT_ID";
    private const string ClientSecret = "YOUR_CLIENT_SECRET";
    private const string RedirectUri = "https://www.vendor.example/ssis/freshbooks.html";

    public static FreshBooksConnectionManagerInfo Instance = new FreshBooksConnectionManagerInfo();

    private FreshBooksConnectionManagerInfo()
      : base()
    {
    }

    public override string ConnectionManagerType
    {
      get { return "FreshBooksConnectionManager"; }
    }

    public override string ConnectionManagerPrefix
    {
      get { return "DevartFreshBooks"; }
    }

    public override string ConnectionManagerDisplayName
    {
      get { return "Devart FreshBooks Connection Manager"; }
    }

		public override DbProviderFactory ProviderFactory
    {
      get { return FreshBooksProviderFactories.a; }
    }

    public override void MaskSensitiveValues(DbConnectionStringBuilder builder, bool mask)
    {
      FreshBooksConnectionStringBuilder connectionSB = (FreshBooksConnectionStringBuilder)builder;
      MaskValue("Authentication Token", connectionSB, mask);
      MaskValue("Access Token", connectionSB, mask);
      MaskValue("Refresh Token", connectionSB, mask);
      MaskValue("Client Id", connectionSB, mask);
      MaskValue("Client Secret", connectionSB, mask);
      MaskValue("Proxy Password", connectionSB, mask);
    }

    public override void CopyFromConnectionManager(ConnectionManager connectionManager, DbConnectionStringBuilder builder)
    {
      FreshBooksConnectionStringBuilder connectionSB = new FreshBooksConnectionStringBuilder(((FreshBooksConnectionManager)connectionManager.InnerObject).GetBuilderConnectionString());
      CopyKeyValue(connectionSB, builder, "Authentication Token");
      CopyKeyValue(connectionSB, builder, "Access Token");
      CopyKeyValue(connectionSB, builder, "Refresh Token");
      CopyKeyValue(connectionSB, builder, "Client Id");
      CopyKeyValue(connectionSB, builder, "Client Secret");
    }

    public override ConnectionControlBase CreateConnectionEditor()
    {
      return new FreshBooksConnectionControl();
    }

		public override string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      FreshBooksConnectionStringBuilder connectionSB = (FreshBooksConnectionStringBuilder)builder;
      if (connectionSB.APIVersion == FreshBooksVersion.V10)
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

    public override string GetAuthorizationUrl(DbConnectionStringBuilder builder, out Dictionary<string, string> chArray)
    {
      chArray = null;
      StringBuilder result = new StringBuilder(AuthorizeUrl.Length + ClientId.Length + RedirectUri.Length + 64);
      result.Append(AuthorizeUrl);
      result.Append("?response_type=code");
      result.Append("&client_id=").Append(Uri.EscapeDataString(ClientId));
      result.Append("&redirect_uri=").Append(Uri.EscapeDataString(RedirectUri));

      return result.ToString();
    }

    public override string HostName
    {
      get { return "www.vendor.example"; }
    }

		public override string CompleteAuthorization(DbConnectionStringBuilder builder, string redirectedUrl, Dictionary<string, string> chArray)
		{
			string code = null;
			string[] result = null;
			
      if (!String.IsNullOrEmpty(redirectedUrl))
      {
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
			includeHeaders.Add("Api-Version", "alpha");

			result = OAuthHelper.ExchangeCodeForToken(code, ClientId, ClientSecret,
				RedirectUri, TokenUri, "access_token,refresh_token", true, "application/json", includeHeaders).Split(',');

			FreshBooksConnectionStringBuilder connectationSB =
				new FreshBooksConnectionStringBuilder(builder.ConnectionString);

			connectationSB.AccessToken = result[0];
			connectationSB.RefreshToken = result[1];
			connectationSB.ClientId = ClientId;
			connectationSB.ClientSecret = ClientSecret;

			return connectationSB.ToString();
    }

    public override string ProviderShortName
    {
      get { return "FreshBooks"; }
    }

	/// <include file='NetData/lib.xml' path='Component/Fields/Field[@name="ConnectionManagerIcon"]/docs/*' />
    public override Icon ConnectionManagerIcon()
    {
      return new Icon(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.FreshBooks.Images.ConnectionManager.ico"));
    }

    public override Icon SourceIcon()
    {
      return new Icon(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.FreshBooks.Images.Source.ico"));
    }

    public override Icon LookupIcon()
    {
      return new Icon(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.FreshBooks.Images.Lookup.ico"));
    }

    public override string ComponentNamePrefix
    {
      get { return "SSISFreshBooks"; }
    }

    public override string ComponentClassId
    {
      get { return "{E7A0F8A0-D22D-4a9d-9557-2E321561836F}"; }
    }
  }
}
