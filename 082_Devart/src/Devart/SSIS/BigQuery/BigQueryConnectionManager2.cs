using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Drawing;
using System.Reflection;

using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;
using Devart.Data.BigQuery;

namespace Devart.SSIS.BigQuery
{
  /// <summary>
  /// Singleton that supplies BigQuery-specific settings, credential masking and the OAuth sign-in
  /// to the shared SSIS components.
  /// </summary>
  internal class BigQueryConnectionManager2 : ComponentBase
  {
    const string USER_AUTHORIZATION_ENDPOINT = "https://accounts.google.com/o/oauth2/auth";
    const string TOKEN_SERVER_ENDPOINT = "https://accounts.google.com/o/oauth2/token";
    const string CLIENT_ID = "YOUR_CLIENT_ID.apps.googleusercontent.com";
    const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";
    const string OAUTH2_CALLBACK = @"https://www.devart.com";

    private BigQueryConnectionManager2() { }

    public static BigQueryConnectionManager2 Instance = new BigQueryConnectionManager2();

    #region Helper Members

    public override string GetEditorCaption()
    {
      return "BigQueryConnectionManager";
    }

    public override string GetComponentDescription()
    {
      return "DevartBigQuery";
    }

    public override string GetContactInfo()
    {
      return "Devart BigQuery Connection Manager";
    }

    public override DbProviderFactory GetProviderFactory()
    {
      return BigQueryProviderFactory.Instance;
    }

    /// <summary>
    /// These keywords must match the builder's keyword aliases; proxy password comes from the
    /// common keywords.
    /// </summary>
    public override void ApplyConnectionOptions(DbConnectionStringBuilder connectionStringBuilder, bool mask)
    {
      BigQueryConnectionStringBuilder builder = (BigQueryConnectionStringBuilder)connectionStringBuilder;
      MaskOrClearKey("Client ID", builder, mask);
      MaskOrClearKey("Client Secret", builder, mask);
      MaskOrClearKey("Refresh Token", builder, mask);
      MaskOrClearKey("Proxy Password", builder, mask);
    }

    public override void ApplyConnectionManagerSettings(ConnectionManager connectionManager, DbConnectionStringBuilder builder)
    {
      CopyPropertyToBuilder(connectionManager, builder, "ClientId", "Client ID");
      CopyPropertyToBuilder(connectionManager, builder, "ClientSecret", "Client Secret");
      CopyPropertyToBuilder(connectionManager, builder, "RefreshToken", "Refresh Token");
    }

    // 082's editor dialog and its UI helper are in no file: the base control edits the connection.
    public override ConnectionControlBase CreateConfigurationForm()
    {
      return new ConnectionControlBase(this);
    }

    // The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
    public override int GetCommandTimeout() => 30;
    public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
    public override void GetColumnMetadata(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codePage, System.Data.DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
    public override SelectStatementDialog CreateEditor(IServiceProvider provider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();

    public override void OnConnectionOpened(DbConnection connection)
    {
      ((BigQueryConnection)connection).CheckLicense();
    }

#if SSIS_DESIGNER
    /// <summary>
    /// access_type=offline together with approval_prompt=force asks Google to issue a refresh token
    /// every time, not only on the first consent. parameters is always null.
    /// </summary>
    public string BuildAuthorizationUrl(DbConnectionStringBuilder connectionStringBuilder, out Dictionary<string, string> parameters)
    {
      parameters = null;
      StringBuilder builder = new StringBuilder();
      builder.Append(USER_AUTHORIZATION_ENDPOINT);
      builder.Append("?response_type=code");
      builder.Append("&client_id=").Append(CLIENT_ID);
      builder.Append("&redirect_uri=").Append(Uri.EscapeDataString(OAUTH2_CALLBACK));
      builder.Append("&access_type=offline");
      builder.Append("&scope=https://www.googleapis.com/auth/devstorage.read_write https://www.googleapis.com/auth/bigquery https://www.googleapis.com/auth/bigquery.insertdata https://www.googleapis.com/auth/drive.readonly");
      builder.Append("&approval_prompt=force");
      return builder.ToString();
    }

    /// <summary>
    /// Must be the host part of OAUTH2_CALLBACK, which is how the browser flow spots the redirect
    /// that carries the code.
    /// </summary>
    public string GetRedirectHost()
    {
      return "www.devart.com";
    }

    /// <summary>
    /// Takes the code from the redirect query, e.g. "?code=abc&amp;scope=x" gives "abc". A value
    /// that itself contains '=' is cut at the first '=', and a "code" entry without '=' throws. If
    /// there is no code, null is passed on.
    /// </summary>
    public string ExchangeAuthorizationCode(DbConnectionStringBuilder connectionStringBuilder, string query, Dictionary<string, string> parameters)
    {
      string code = null;

      if (!string.IsNullOrEmpty(query))
      {
        query = query.TrimStart('?');

        foreach (string param in query.Split('&'))
        {
          string[] parts = param.Split('=');
          if (parts[0] == "code")
            code = parts[1];
        }
      }

      string refreshToken = SqlShimRequest.RequestToken(code, CLIENT_ID, CLIENT_SECRET, Uri.EscapeDataString(OAUTH2_CALLBACK), TOKEN_SERVER_ENDPOINT, "refresh_token", false, "application/x-www-form-urlencoded;charset=\"utf-8\"", null);

      // Returns a connection string that holds only the three credentials; the caller merges it
      // into the existing settings.
      return new BigQueryConnectionStringBuilder()
      {
        ClientId = CLIENT_ID,
        ClientSecret = CLIENT_SECRET,
        RefreshToken = refreshToken
      }.ToString();
    }

#endif

    public override string GetConnectionLabel()
    {
      return "BigQuery";
    }

    public override Icon GetLargeIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.BigQuery.Images.ConnectionManager.ico"));
    }

    public override Icon GetSmallIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.BigQuery.Images.Source.ico"));
    }

    public override Icon GetDisabledIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.BigQuery.Images.Lookup.ico"));
    }

    public override string GetComponentClassName()
    {
      return "SSISBigQuery";
    }

    public override string GetComponentCategory()
    {
      return "{8E190666-F1B1-48A9-AAFC-919D9BB6A794}";
    }

    public override bool SupportsPreview()
    {
      return false;
    }
    #endregion
  }
}
