using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// The half of the MailChimp (API 2.0) inner connection that no file holds: signing in. It sets
  /// the REST client, the API key header and the address format that SendRequest fills with
  /// "2.0/method" or "3.0/resource"; the key's data centre (after its last "-") names the host, and
  /// the service's ping checks the key before any query runs.
  /// </summary>
  internal partial class MailChimpConnection
  {
    protected override void ResetConnection()
    {
      string apiKey = Client.GetApiKey();
      requestOptions = new ApiKeyAuthenticator(apiKey);
      restClient = new RestClient(Client.CreateProxy(), false, false);
      urlFormat = string.Format("https://{0}.api.mailchimp.com/", apiKey.Substring(apiKey.LastIndexOf('-') + 1)) + "{0}";
      JObject body = new JObject();
      body.Add("apikey", apiKey);
      using (System.IO.Stream stream = ToMemoryStream(body.ToString()))
        ExecuteRequest(string.Format(urlFormat, "2.0/helper/ping"), "POST", stream);
    }
  }
}
