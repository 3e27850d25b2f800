/*
 * Supplies the SSIS designer with everything it needs for a Zoho CRM connection: captions, icons,
 * the provider factory, handling of secret connection-string keys, and the OAuth sign-in flow.
 * ApplyConnectionOptions and ApplyConnectionManagerSettings work on the same five secret keys, so
 * a new secret key belongs in both. For sign-in, the URL from BuildAuthorizationUrl is opened
 * first. The query string of the resulting redirect then goes to ExchangeAuthCode, which turns it
 * into a refresh token and returns a new connection string.
 */
namespace Devart.SSIS.Zoho;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Devart.Data.Zoho;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using ConnectionManager = Microsoft.SqlServer.Dts.Runtime.ConnectionManager;
using Microsoft.SqlServer.Dts.Runtime;

internal class ZohoConnectionManagerInfo : ComponentBase
{
  private const string AuthorizationUrl = "https://accounts.zoho.com/oauth/v2/auth";
  private const string TokenUrl = "https://accounts.zoho.com/oauth/v2/token";
  private const string ClientId = "YOUR_CLIENT_ID";
  private const string ClientSecret = "YOUR_CLIENT_SECRET";
  /// <summary>
  /// The same redirect value is sent in both the authorization URL and the token request, as OAuth
  /// requires the two to match.
  /// </summary>
  private const string RedirectUri = "https://www.vendor.example/ssis/zoho-crm.html";

  /// <summary>
  /// The private constructor means only code inside this class can create instances, so callers
  /// share this one object.
  /// </summary>
  public static ZohoConnectionManagerInfo Instance = new();

  private ZohoConnectionManagerInfo()
  {
  }
  
  [SpecialName]
  public override string GetEditorCaption() => "ZohoConnectionManager";
  
  [SpecialName]
  public override string GetComponentDescription() => "DevartZoho";
  
  [SpecialName]
  public override string GetContactInfo() => "Devart Zoho Connection Manager";
  
  [SpecialName]
  public override DbProviderFactory GetProviderFactory() => ZohoProviderFactory.Instance;
  
  public override void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool protect)
  {
    // The cast throws InvalidCastException if the builder passed in is not a Zoho
    // connection-string builder.
    ZohoConnectionStringBuilder zohoBuilder = (ZohoConnectionStringBuilder) builder;
    MaskOrClearKey("Security Token", zohoBuilder, protect);
    MaskOrClearKey("Proxy Password", zohoBuilder, protect);
    MaskOrClearKey("Refresh Token", zohoBuilder, protect);
    MaskOrClearKey("Client Id", zohoBuilder, protect);
    MaskOrClearKey("Client Secret", zohoBuilder, protect);
  }
  
  public override void ApplyConnectionManagerSettings(ConnectionManager connectionManager, DbConnectionStringBuilder builder)
  {
    // Reads the connection manager's own connection string into a fresh builder, then handles the
    // same five secret keys as ApplyConnectionOptions; the cast throws if InnerObject is not a
    // ZohoConnectionManager.
    ZohoConnectionStringBuilder zohoBuilder = new ZohoConnectionStringBuilder(((ZohoConnectionManager) connectionManager.InnerObject).GetBuilderConnectionString());
    CopyKeyToBuilder(zohoBuilder, builder, "Security Token");
    CopyKeyToBuilder(zohoBuilder, builder, "Refresh Token");
    CopyKeyToBuilder(zohoBuilder, builder, "Client Id");
    CopyKeyToBuilder(zohoBuilder, builder, "Client Secret");
    CopyKeyToBuilder(zohoBuilder, builder, "Proxy Password");
  }
  
  // 107's ZohoConnectionControl is left out (on bases no file holds): the base control edits the connection.
  public override ConnectionControlBase CreateConfigurationForm() => new ConnectionControlBase(this);
  
  public string BuildAuthorizationUrl(DbConnectionStringBuilder builder, out Dictionary<string, string> parameters)
  {
    parameters = null;
    // The capacity is only a starting size; StringBuilder grows if the appended query text exceeds
    // it.
    StringBuilder url = new StringBuilder(AuthorizationUrl.Length + ClientId.Length + RedirectUri.Length + 64);
    url.Append(AuthorizationUrl);
    url.Append("?response_type=code");
    // Offline access is requested because ExchangeAuthCode keeps the refresh token, not the
    // short-lived access token.
    url.Append("&access_type=offline");
    url.Append("&scope=ZohoCRM.modules.ALL,ZohoCRM.settings.ALL,ZohoCRM.users.ALL");
    url.Append("&client_id=").Append(ClientId);
    url.Append("&redirect_uri=").Append(RedirectUri);
    url.Append("&prompt=consent");
    return url.ToString();
  }
  
  [SpecialName]
  public string VendorHost() => "www.vendor.example";
  
  public string ExchangeAuthCode(DbConnectionStringBuilder builder, string response, Dictionary<string, string> parameters)
  {
    string code = null;
    // For "?code=abc&location=us", the leading '?' is trimmed and the pairs are split, so code
    // becomes "abc"; if "code" appears twice, the last one wins, and an empty response leaves code
    // null.
    if (!string.IsNullOrEmpty(response))
    {
      char[] trimChars = new char[1]{ '?' };
      response = response.TrimStart(trimChars);
      foreach (string pair in response.Split(new char[1]{ '&' }))
      {
        char[] separator = new char[1]{ '=' };
        string[] parts = pair.Split(separator);
        if (parts[0] == "code")
          code = parts[1];
      }
    }
    // The result is expected as comma-separated values in the requested field order, so for
    // "at,rt" tokenParts[1] is the refresh token "rt".
    string tokens = ZohoTokenClient.RequestAccessToken(code, ClientId, ClientSecret, RedirectUri, TokenUrl, "access_token,refresh_token", false, "application/x-www-form-urlencoded;charset=\"utf-8\"", null);
    char[] chArray = new char[1]{ ',' };
    string[] tokenParts = tokens.Split(chArray);
    // Starts from the caller's connection string, so existing keys are kept while the caller's
    // builder itself is left unchanged.
    ZohoConnectionStringBuilder connectionStringBuilder = new ZohoConnectionStringBuilder(builder.ConnectionString);
    connectionStringBuilder.RefreshToken = tokenParts[1];
    connectionStringBuilder.ClientId = ClientId;
    connectionStringBuilder.ClientSecret = ClientSecret;
    return connectionStringBuilder.ToString();
  }
  
  [SpecialName]
  public override string GetConnectionLabel() => "Zoho";
  
  /// <summary>
  /// Each call builds a new Icon from an embedded resource stream, so the resource names must match
  /// what is embedded in the assembly.
  /// </summary>
  public override Icon GetLargeIcon() => new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Zoho.Images.ConnectionManager.ico"));
  
  public override Icon GetSmallIcon() => new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Zoho.Images.Source.ico"));
  
  public override Icon GetDisabledIcon() => new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Zoho.Images.Lookup.ico"));
  
  [SpecialName]
  public override string GetComponentClassName() => "SSISZoho";
  
  [SpecialName]
  public override string GetComponentCategory() => "{B7EDDD54-799A-4832-8183-73F1BA6B6B7E}";

  // The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
  public override int GetCommandTimeout() => 30;
  /// <summary>
  /// Commands come from the same provider factory returned by GetProviderFactory.
  /// </summary>
  public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
  /// <summary>
  /// Splits the schema row into the SSIS type, length, precision, scale and code page through the
  /// shared helper.
  /// </summary>
  public override void GetColumnMetadata(out string name, out DataType dataType, out int length, out int precision, out int scale, out int codePage, System.Data.DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
  /// <summary>
  /// Returns a new dialog every time and does not use any of its arguments.
  /// </summary>
  public override SelectStatementDialog CreateEditor(IServiceProvider provider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();
}
