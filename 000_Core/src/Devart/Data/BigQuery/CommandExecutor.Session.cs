using System;
using System.Data.Common;
using System.IO;
using Devart.Data.Rest;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The BigQuery REST connection's steps that no file holds, written from ConnectionBase's callers and the
  /// executor's own: Disconnect drops the client and its authenticator (as ResetConnection does), WrapException
  /// gives errors as BigQueryException, and Client signs in on first use after a connect or a reset: it trades
  /// the settings' refresh token for an access token at TokenUrl (the OAuth 2.0 refresh_token grant), which
  /// AccessTokenAuthenticator then sends, through the settings' proxy.
  /// </summary>
  internal partial class CommandExecutor
  {
    protected override void Disconnect()
    {
      authenticator = null;
      restClient = null;
    }

    protected override DbException WrapException(Exception exception)
    {
      BigQueryException bigQueryException = exception as BigQueryException;
      return bigQueryException ?? new BigQueryException(exception.Message, exception);
    }

    /// <summary>
    /// The provider's licence check on its open connection (BigQueryConnection.CheckLicense); no file holds how a
    /// licence is found, so this stand-in always refuses.
    /// </summary>
    internal void CheckLicense()
    {
      throw new InvalidOperationException("No licence for the BigQuery provider is installed.");
    }

    private RestClient Client
    {
      get
      {
        if (restClient == null)
        {
          RestClient client = new RestClient(Options.CreateProxy());
          string body = "grant_type=refresh_token&client_id=" + Uri.EscapeDataString(Options.GetClientId())
            + "&client_secret=" + Uri.EscapeDataString(Options.GetClientSecret())
            + "&refresh_token=" + Uri.EscapeDataString(Options.GetRefreshToken());
          using (Stream stream = ToMemoryStream(body))
            accessToken = (string)client.ParseResponseToken(client.SendRequest(TokenUrl, "POST", stream, "application/x-www-form-urlencoded"), true)["access_token"];
          authenticator = new AccessTokenAuthenticator(accessToken);
          restClient = client;
        }
        return restClient;
      }
    }
  }
}
