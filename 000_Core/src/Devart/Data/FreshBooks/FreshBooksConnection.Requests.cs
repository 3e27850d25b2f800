using System.Collections.Generic;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The FreshBooks (Alpha API) connection's requests that 088's FreshBooksConnection calls and does not hold: the
  /// writes of RestCommandFactory's requests, the sign-in with a refresh token, the account of the signed-in user
  /// and the service's error text. The service answers {"response": {"result": {entity: {...}}}} or
  /// {"response": {"errors": [{"errno": n, "message": text}]}}.
  /// </summary>
  internal partial class FreshBooksConnection
  {
    /// <summary>The service's address: the connection string's Server, else the public API.</summary>
    private string ApiUri
    {
      get { return settings == null || string.IsNullOrEmpty(settings.Url) ? BaseUri : settings.Url.TrimEnd('/'); }
    }

    private string GetRequestUri(RequestResult request, IParameterCollection command)
    {
      return string.Format("{0}/{1}", ApiUri, request.Url.GetValue(command));
    }

    private JObject Send(string uri, string method, RequestResult request, IParameterCollection command)
    {
      string body = request.Body != null ? request.Body.GetValue(command) as string : null;
      if (string.IsNullOrEmpty(body))
        return ExecuteWithRetry<JObject>(() => restClient.RequestObject(uri, method, null, oAuthHeader));
      return ExecuteWithRetry<JObject>(() => restClient.SendBody(uri, method, ToMemoryStream(body), null, oAuthHeader));
    }

    /// <summary>
    /// Writes a record back (PUT) and gives the id of the row written, which the request body takes from the
    /// row's parameters.
    /// </summary>
    public T ExecuteAndGetId<T>(RequestResult request, IParameterCollection command)
    {
      Send(GetRequestUri(request, command), "PUT", request, command);
      return request.Body.GetId<T>(command);
    }

    /// <summary>Creates a record (POST) and gives the id the service assigned to it.</summary>
    public int ExecuteInsert(RequestResult request, IParameterCollection command)
    {
      JObject response = Send(GetRequestUri(request, command), "POST", request, command);
      JToken entity = response.SelectToken("response.result." + request.EntityName);
      return entity != null && entity["id"] != null ? (int)entity["id"] : 0;
    }

    /// <summary>Deletes a record (DELETE) and gives the number of rows deleted.</summary>
    public int ExecuteDelete(RequestResult request, IParameterCollection command)
    {
      string uri = GetRequestUri(request, command);
      ExecuteWithRetry<JToken>(() => restClient.RequestJson(uri, "DELETE", null, oAuthHeader));
      return 1;
    }

    /// <summary>
    /// Gets new tokens for a refresh token; answers the access token and gives the new refresh token.
    /// </summary>
    private string AuthToken(string clientId, string clientSecret, string refreshToken, out string newRefreshToken)
    {
      JObject request = new JObject();
      request.Add("grant_type", "refresh_token");
      request.Add("client_id", clientId);
      request.Add("client_secret", clientSecret);
      request.Add("refresh_token", refreshToken);
      RestClient client = new RestClient(settings.GetRestProxy(), false, false);
      JObject response = client.SendBody(ApiUri + "/auth/oauth/token", "POST", ToMemoryStream(request.ToString()));
      newRefreshToken = (string)response["refresh_token"];
      return (string)response["access_token"];
    }

    /// <summary>
    /// Reads the signed-in user's businesses: the one named by Company Name (the first without one) gives the
    /// account id of the accounting resources and the business id of the others.
    /// </summary>
    private void ParseVersion(JObject me, string accountName)
    {
      JToken user = me["response"] ?? me;
      foreach (JToken membership in (IEnumerable<JToken>)user["business_memberships"] ?? new JArray())
      {
        JToken business = membership["business"];
        if (business == null || (!string.IsNullOrEmpty(accountName) && (string)business["name"] != accountName))
          continue;
        serverVersion = (string)business["account_id"];
        host = (string)business["id"];
        return;
      }
      throw new FreshBooksException(string.IsNullOrEmpty(accountName) ? "The user has no business." : string.Format("Company '{0}' is not found.", accountName), "0");
    }

    /// <summary>The first error of the service's answer: its text, with its number as the code.</summary>
    private string ParseErrorMessage(JObject response, ref string code)
    {
      JToken errors = response.SelectToken("response.errors") ?? response["errors"];
      JToken error = errors is JArray && ((JArray)errors).Count > 0 ? errors[0] : null;
      if (error == null)
        return (string)response["message"] ?? (string)response["error_description"];
      if (error["errno"] != null)
        code = (string)error["errno"];
      return (string)error["message"];
    }
  }
}
