using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common;
using Devart.Data.QuickBooks;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;

namespace Devart.SSIS.QuickBooks
{
  internal class QuickBooksHelper : ComponentBase
  {
    private const string EndPoint = "https://oauth.intuit.com/oauth/v1/get_request_token";
    private const string TokenEndPoint = "https://oauth.intuit.com/oauth/v1/get_access_token";
    private const string AppCenterEndPoint = "https://appcenter.intuit.com/connect/begin";
    private const string ConsumerKey = "YOUR_CONSUMER_KEY";
    private const string ConsumerSecret = "YOUR_CONSUMER_SECRET";
    private const string SandboxConsumerKey = "YOUR_SANDBOX_CONSUMER_KEY";
    private const string SandboxConsumerSecret = "YOUR_SANDBOX_CONSUMER_SECRET";

    private QuickBooksHelper()
    {
    }

    #region Overrides of ComponentBase
    public override string GetEditorCaption()
    {
      return QuickBooksConnectionManager.ConnectionManagerName;
    }
    public override string GetComponentDescription()
    {
      return QuickBooksConnectionManager.ConnectionTypeName;
    }
    public override string GetContactInfo()
    {
      return QuickBooksConnectionManager.DisplayTitle;
    }
    public override DbProviderFactory GetProviderFactory()
    {
      return QuickBooksProviderFactory.Instance;
    }
    public override void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool ignoreStateAndPassword)
    {
      // Throws InvalidCastException for any builder of another type.
      QuickBooksConnectionStringBuilder qbbuilder = (QuickBooksConnectionStringBuilder)builder;
      this.MaskOrClearKey("Access Token", qbbuilder, ignoreStateAndPassword);
      this.MaskOrClearKey("Access Token Secret", qbbuilder, ignoreStateAndPassword);
      this.MaskOrClearKey("Consumer Key", qbbuilder, ignoreStateAndPassword);
      this.MaskOrClearKey("Consumer Secret", qbbuilder, ignoreStateAndPassword);
      // The proxy password is handled here too, although the connection manager does not save it
      // as XML.
      this.MaskOrClearKey("Proxy Password", qbbuilder, ignoreStateAndPassword);
    }
    public override void ApplyConnectionManagerSettings(ConnectionManager connection, DbConnectionStringBuilder builder)
    {
      // Maps each sensitive XML node name to its connection-string keyword.
      this.CopyPropertyToBuilder(connection, builder, QuickBooksConnectionManager.AccessTokenNodeName, "Access Token");
      this.CopyPropertyToBuilder(connection, builder, QuickBooksConnectionManager.AccessTokenSecretNodeName, "Access Token Secret");

      this.CopyPropertyToBuilder(connection, builder, QuickBooksConnectionManager.ConsumerKeyNodeName, "Consumer Key");
      this.CopyPropertyToBuilder(connection, builder, QuickBooksConnectionManager.ConsumerSecretNodeName, "Consumer Secret");
    }
    // 099's design helper (Devart.SSIS.QuickBooks.Design) is in no file: the base control edits the connection.
    public override ConnectionControlBase CreateConfigurationForm()
    {
      return new ConnectionControlBase(this);
    }
#if SSIS_DESIGNER
    /// <summary>
    /// First step of OAuth 1.0. It gets a request token, returns the authorization URL, and passes
    /// the token and secret to CompleteAuthorization through tempData.
    /// </summary>
    public string BuildAuthorizationUrl(DbConnectionStringBuilder builder, out Dictionary<string, string> tempData)
    {
      const string oauthCallback = "http://localhost";

      bool sandbox = ((QuickBooksConnectionStringBuilder)builder).Sandbox;
      // Sandbox selects a separate pair of application keys. CompleteAuthorization must choose the
      // same pair or the token exchange fails.
      string consumerKey = sandbox ? QuickBooksHelper.SandboxConsumerKey : QuickBooksHelper.ConsumerKey;
      string consumerSecret = sandbox ? QuickBooksHelper.SandboxConsumerSecret : QuickBooksHelper.ConsumerSecret;
      string token;
      string tokenSecret;
      OAuthClient.CallBeginWebAuthorization(QuickBooksHelper.EndPoint, oauthCallback, consumerKey, consumerSecret, out token, out tokenSecret);
      tempData = new Dictionary<string, string>(2);
      tempData.Add("Token", token);
      tempData.Add("TokenSecret", tokenSecret);
      
      System.Text.StringBuilder sb = new System.Text.StringBuilder(AppCenterEndPoint.Length + token.Length + 32);
      sb.Append(AppCenterEndPoint);
      sb.Append("?oauth_token=");
      // The token is escaped because it goes into the query string.
      sb.Append(Uri.EscapeDataString(token));

      return sb.ToString();
    }
    public string GetHostName()
    {
      return "localhost";
    }
    /// <summary>
    /// Second step of OAuth 1.0. It parses the callback query, checks the token, and exchanges the
    /// verifier for access credentials.
    /// </summary>
    public string CompleteAuthorization(DbConnectionStringBuilder builder, string query, Dictionary<string, string> tempData)
    {
      string token = null;
      string oauthVerifier = null;
      string realmId = null;

      if (!string.IsNullOrEmpty(query))
      {
        // The query is split on '&' and then '='; names that are not recognised are ignored.
        foreach (string pair in query.TrimStart('?').Split('&'))
        {
          string[] splittedPair = pair.Split('=');
          if (splittedPair[0] == "oauth_token")
            token = splittedPair[1];
          else
          if (splittedPair[0] == "oauth_verifier")
            oauthVerifier = splittedPair[1];
          else
          if (splittedPair[0] == "realmId")
            realmId = splittedPair[1];
        }
      }
      // Throws KeyNotFoundException if the tempData from BuildAuthorizationUrl is not passed back.
      string requestToken = tempData["Token"];
      string requestTokenSecret = tempData["TokenSecret"];
      // The callback must return the same request token that was issued; a missing token also
      // fails here.
      if (token != requestToken)
        throw new InvalidOperationException("Invalid oauth_token value.");
      bool sandbox = ((QuickBooksConnectionStringBuilder)builder).Sandbox;
      string consumerKey = sandbox ? QuickBooksHelper.SandboxConsumerKey : QuickBooksHelper.ConsumerKey;
      string consumerSecret = sandbox ? QuickBooksHelper.SandboxConsumerSecret : QuickBooksHelper.ConsumerSecret;
      string accessToken;
      string accessTokenSecret;
      OAuthClient.CallEndWebAuthorization(TokenEndPoint, consumerKey, consumerSecret, oauthVerifier, token, requestTokenSecret, out accessToken, out accessTokenSecret);
      // The result is a fresh connection string with the company id taken from realmId. The other
      // keywords of the incoming builder are not carried over.
      QuickBooksConnectionStringBuilder b = new QuickBooksConnectionStringBuilder();
      b.CompanyId = realmId;
      b.ConsumerKey = consumerKey;
      b.ConsumerSecret = consumerSecret;
      b.AccessToken = accessToken;
      b.AccessTokenSecret = accessTokenSecret;
      b.Sandbox = sandbox;
      
      return b.ToString();
    }
#endif
    #endregion

    #region Static members for design-time code
    #region Properties

    public override string GetConnectionLabel()
    {
      return "QuickBooks";
    }

    public override Icon GetLargeIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.QuickBooks.Images.ConnectionManager.ico"));
    }
    public override Icon GetSmallIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.QuickBooks.Images.Source.ico"));
    }
    public override Icon GetDisabledIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.QuickBooks.Images.Lookup.ico"));
    }

    public override string GetComponentClassName()
    {
      return "SSISQuickBooks";
    }

    public override string GetComponentCategory()
    {
      // This id must stay stable, because it identifies the component.
      return "{41FFC08B-A2F7-4bb8-8B59-A255367C320E}";
    }

    // The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
    public override int GetCommandTimeout() => 30;
    public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
    public override void GetColumnMetadata(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codePage, System.Data.DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
    public override SelectStatementDialog CreateEditor(IServiceProvider provider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();
    #endregion
    #endregion
    public static QuickBooksHelper Instance = new QuickBooksHelper();
  }
}
