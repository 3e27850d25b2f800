/*
 * Connects the SQL layer to the Zoho REST API. ResetConnection trades the refresh token for an
 * access token and an API domain. Later requests use these as the authorization header and the URL
 * prefix. Execute maps each SQL node to a statement class. ExecuteRequest and its insert and
 * update wrappers send JSON through the shared RestClient inside the retry loop. Error hooks
 * detect lost sessions (401), treat 429 as transient, and turn REST failures into ZohoException.
 */
namespace Devart.Data.Zoho
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.IO;
  using System.Globalization;
  using System.Linq;
  using System.Net;
  using Devart.Data.Expressions;

  using Devart.Data;
  using Devart.Data.Rest;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;

  internal class ZohoConnection : ConnectionBase, IDataCommand {

    private ZohoSessionContext _connection;
    private RestClient _httpClient;
    private IRestRequestFilter _httpHeaders;
    /// <summary>
    /// Holds the API domain from the token response; it is prefixed to every request path in
    /// ExecuteRequest.
    /// </summary>
    private string _rootUri;

    public ZohoConnection(ZohoSessionContext connection)
      : base(connection, "zoho") {
      _connection = connection;
    }

    public ZohoSessionContext GetConnectionSettings() {
      return _connection;
    }

    public String GetApiDomain() {
      return this._rootUri;
    }

    private void SetApiDomain(String value) {
      this._rootUri = value;
    }

    public override IDataReaderCore Execute(SqlNode node, bool nested = false) {
      switch (node.Type) {
        case SqlNodeType.Union:
          // Unions and selects both go to the select statement and keep the nested flag. Writes
          // and stored procedures get their own statement classes.
          return new ZohoSelectEntityStatement(this, (SqlUnion)node, nested);
        case SqlNodeType.Select:
          return new ZohoSelectEntityStatement(this, (SqlSelect)node, nested);
        case SqlNodeType.Delete:
          return new ZohoDeleteEntityStatement(this, (SqlDelete)node);
        case SqlNodeType.Insert:
          return new ZohoInsertEntityStatement(this, (SqlInsert)node);
        case SqlNodeType.Update:
          return new ZohoUpdateEntityStatement(this, (SqlUpdate)node);
        case SqlNodeType.StoredProcedure:
          return new ZohoStoredProcedure(this, (SqlStoredProcedure)node);
        default:
          return base.Execute(node, nested);
      }
    }

    protected override void ResetConnection() {
      if (string.IsNullOrEmpty(_connection.RefreshToken()))
        throw new ZohoException("Refresh Token is invalid.");
      if (string.IsNullOrEmpty(_connection.ClientId()))
        throw new ZohoException("ClientId is invalid.");
      if (string.IsNullOrEmpty(_connection.ClientSecret()))
        throw new ZohoException("ClientSecret is invalid.");

      _httpClient = new RestClient(_connection.CreateProxy(), false, false);

      // The region comes from the last two characters of Domain, lowercased. A domain ending in
      // "eu" gives accounts.zoho.eu, one ending in "cn" gives accounts.zoho.com.cn, and anything
      // else gives .com. A Domain shorter than two characters throws ArgumentOutOfRangeException.
      string domain = _connection.Domain().Substring(_connection.Domain().Length - 2).ToLower();
      string region = domain == "eu" ? "eu" : (domain == "cn" ? "com.cn" : "com");

      // The refresh token and client credentials travel in the query string, each one escaped; the
      // POST carries no body.
      string url = string.Format("https://accounts.zoho.{0}/oauth/v2/token?refresh_token={1}&client_id={2}&client_secret={3}&grant_type=refresh_token", region, DataUtilities.EscapeDataStringChunked(_connection.RefreshToken()), DataUtilities.EscapeDataStringChunked(_connection.ClientId()), DataUtilities.EscapeDataStringChunked(_connection.ClientSecret()));

      JToken resultObject = _httpClient.RequestJsonObject(url, "POST", null, Options.ConnectionTimeout);

      // A token response with an "error" key aborts login, and its value goes into the message.
      if (resultObject["error"] != null)
        throw new ZohoException("An error occurred during login operation." +
          string.Format(" Error: {0}.", resultObject["error"]));

      string accessToken = (string)(resultObject["access_token"]);

      this.SetApiDomain((string)(resultObject["api_domain"]));

      // AccessTokenAuthorizer rejects a missing or empty access_token, so a response without one
      // fails here.
      _httpHeaders = new AccessTokenAuthorizer(accessToken);
    }

    protected override void Disconnect() {
      // After this, ExecuteCommand has no client to use until ResetConnection runs again.
      _httpHeaders = null;
      _httpClient = null;
    }

    public void OnOpened() {
    }
    #region Internal operations

    public string[] GetDeletedIds(TableMetadata model, DateTime? modifiedSince) {
      ZohoCommandBuilder commandBuilder = new ZohoCommandBuilder();
      // page is a command parameter, so the same request template is reused and only its value
      // changes on each pass.
      commandBuilder.AddCommandParameter("page", DbType.Int32, null);

      ZohoJsonValueConverter request = new ZohoJsonValueConverter("GET");
      request.RequestBuilder.AppendText(model.UriPath());
      // Builds the path <UriPath>/deleted?per_page=200&page=<n>.
      request.RequestBuilder.AppendText("/deleted?per_page=");
      request.RequestBuilder.AppendText(200.ToString());
      request.RequestBuilder.AppendText("&");
      request.RequestBuilder.AppendText("page=");
      request.RequestBuilder.AddPlaceholder(commandBuilder.GetTokenParameter("page"), null, null);

      if (modifiedSince != null)
        request.Parameters.Add("If-Modified-Since", modifiedSince.Value.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));

      int currentPage = 1;

      var list = new List<string>();
      bool hasMorePages = false;
      do {
        commandBuilder.GetCommandParameter("page").Value = currentPage;

        try {
          JToken raw = ExecuteRequest(request, commandBuilder);

          currentPage++;

          // A null reply means there are no more records, so it ends the loop.
          hasMorePages = false;
          if (raw != null) {
            JArray recordIdObjects = (JArray)raw["data"];

            foreach (JToken recordIdObject in recordIdObjects) {
              list.Add((string)(recordIdObject["id"]));
            }
            // A full page of 200 ids means another page may follow. For example, 450 deleted ids
            // take pages of 200, 200 and 50, which is three requests.
            hasMorePages = recordIdObjects.Count >= 200;
          }
        } catch(ZohoException ex) {
          // A Not Modified reply ends the scan and keeps the ids already collected; other
          // ZohoException errors propagate.
          if (ex.Message.EndsWith("(304) Not Modified."))
            return list.ToArray();
          else
            throw;
        }
      } while (hasMorePages);

      return list.ToArray();
    }

    protected override IColumnCollection CreateSession(INameMapper source) {
      return new ZohoSchemaLoader(this, source, _connection);
    }

    /// <summary>
    /// Recurses through the inner exceptions and returns true if any of them is a 401 from an
    /// HttpWebResponse or a RestException.
    /// </summary>
    protected override bool IsSessionLost(Exception e) {
      if (e == null)
        return false;

      WebException webErr = e as WebException;

      if (webErr != null && webErr.Response is HttpWebResponse) {
        HttpWebResponse errResp = (HttpWebResponse)webErr.Response;
        if (errResp.StatusCode == HttpStatusCode.Unauthorized)
          return true;
      }

      if (e is RestException && ((RestException)e).StatusCode() == HttpStatusCode.Unauthorized)
        return true;

      return IsSessionLost(e.InnerException);
    }

    protected override bool IsTransientError(Exception ex) {
      if (base.IsTransientError(ex))
        return true;

      // Adds HTTP 429, recognised by its message suffix, to the base transient errors.
      return ex.Message.EndsWith("(429) Too Many Requests.");
    }
    protected override DbException WrapException(Exception x) {
      if (x is RestResponseException) {
        RestResponseException e = (RestResponseException)x;

        if (e.Response() != null) {
          // When the JSON error body has a non-empty message, that text alone becomes the
          // ZohoException, with no inner exception.
          string message = (string)(e.Response()["message"]);

          if (!string.IsNullOrEmpty(message))
            return new ZohoException(message);
        }

        // An internal server error is not passed on as the inner exception.
        Exception innerException = null;
        if (e.InnerException != null && e.InnerException.Message != "The remote server returned an error:" +
              " (500) Internal Server Error.")
          innerException = e.InnerException;

        return new ZohoException(e.Message, innerException);
      }
      // Any other exception keeps its message and is attached as the inner exception.
      return new ZohoException(x.Message, x);
    }
    private JToken ExecuteCommand(String uri, string method, System.IO.Stream inputStream, Dictionary<string, string> headers) {

      // Sending and parsing both run inside the retry lambda, so each retry sends the request
      // again.
      return ExecuteWithRetry(() => {
        HttpWebResponse httpResponse = this._httpClient.SendRequest(uri, method, inputStream, null, headers, this._httpHeaders, null, null, null, null);
        return this._httpClient.ParseResponseToken(httpResponse, true);
      });
    }

    public JToken ExecuteRequest(ZohoJsonValueConverter zohoRequest, IParameterCollection requestData) {
      string inputString = null;

      // ResourceName holds the HTTP verb. Only POST, PUT and PATCH build a body from the
      // parameters, and an empty body is sent as no body.
      if (zohoRequest.ResourceName == "POST" || zohoRequest.ResourceName == "PUT" || zohoRequest.ResourceName == "PATCH")
        inputString = (string)zohoRequest.GetValue(requestData);

      if (!string.IsNullOrEmpty(inputString)) {
        // The body stream is disposed once the request, including any retries, returns.
        using (Stream stream = this.ToMemoryStream(inputString)) {
          return ExecuteCommand(this.GetApiDomain() + zohoRequest.RequestBuilder.GetValue(requestData), zohoRequest.ResourceName, stream, zohoRequest.Parameters);
        }
      } else {
        return ExecuteCommand(this.GetApiDomain() + zohoRequest.RequestBuilder.GetValue(requestData), zohoRequest.ResourceName, null, zohoRequest.Parameters);
      }
    }

    public JToken ExecuteInsert(ZohoJsonValueConverter zohoRequest, IParameterCollection requestData) {

      JToken result = ExecuteRequest(zohoRequest, requestData);

      string errorMessage = $"An error occurred while executing the insert operation for the object '{zohoRequest.FilterExpression}'.";

      result = CheckResult(result, errorMessage);

      return result;

    }

    public JToken ExecuteUpdate(ZohoJsonValueConverter zohoRequest, IParameterCollection requestData) {

      JToken result = ExecuteRequest(zohoRequest, requestData);

      string errorMessage = $"An error occurred while executing the update operation for the object '{zohoRequest.FilterExpression}'.";

      result = CheckResult(result, errorMessage);

      return result;

    }

    /// <summary>
    /// Runs the same checks as ExecuteUpdate but discards the details, so only failure matters.
    /// </summary>
    public void ExecuteUpdateWithoutResult(ZohoJsonValueConverter zohoRequest, IParameterCollection requestData) {

      JToken result = ExecuteRequest(zohoRequest, requestData);

      string errorMessage = $"An error occurred while executing the update operation for the object '{zohoRequest.FilterExpression}'.";

      CheckResult(result, errorMessage);
    }

    private JToken CheckResult(JToken result, string errorMessage) {
      // Requires a non-empty data array; only its first record is examined.
      if (result == null || !(result["data"] is JArray) || ((JArray)result["data"]).Count == 0)
        throw new ZohoException(errorMessage);

      JToken recordObject = ((JArray)result["data"]).First<JToken>();

      // A status of "success" returns that record's details. For example,
      // {"data":[{"status":"success","details":{"id":"1"}}]} returns {"id":"1"}.
      if ((string)(recordObject["status"]) == "success")
        return recordObject["details"];


      // Otherwise the message and the compact details JSON are appended, giving "... Error:
      // <message>. Details: {...}.".
      if (recordObject["message"] != null)
        errorMessage += string.Format(" Error: {0}.", recordObject["message"]);
      if (recordObject["details"] != null)
        errorMessage += string.Format(" Details: {0}.", recordObject["details"].ToString(Formatting.None));

      throw new ZohoException(errorMessage);
    }

    #endregion

    protected override int GetRetryLimit(ConnectionOptions connection) {
      ZohoSessionContext zohoConnection = (ZohoSessionContext)connection;

      return zohoConnection.RefreshToken().GetHashCode();
    }

    /// <summary>
    /// Adds "Authorization: Zoho-oauthtoken &lt;token&gt;" to each request it is applied to. The
    /// token stays fixed until ResetConnection creates a new authorizer.
    /// </summary>
    private class AccessTokenAuthorizer : IRestRequestFilter {
      // Header string constants
      private const String AUTHORIZATION = "Authorization";

      private string _accessToken;

      public AccessTokenAuthorizer(string accessToken) {
        if (string.IsNullOrEmpty(accessToken))
          throw new ArgumentException("AccessToken cannot be null or empty.");

        this._accessToken = accessToken;
      }

      public void Apply(WebRequest webRequest) {
        webRequest.Headers.Add(AUTHORIZATION, "Zoho-oauthtoken " + this._accessToken);
      }
    }
  }
}
