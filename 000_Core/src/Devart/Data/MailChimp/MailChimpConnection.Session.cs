using System;
using System.Data.Common;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// The half of the MailChimp (API 3.0) inner connection that no file holds: signing in, which sets
  /// the REST client, the API key header and the address format its requests fill with their path,
  /// and turning a failure into a MailChimpException. The API key ends with "-" and the key's data
  /// centre, the host the account lives on.
  /// </summary>
  internal partial class MailChimpConnection
  {
    protected override void ResetConnection()
    {
      string apiKey = Options.GetApiKey();
      requestOptions = new ApiKeyAuthenticator(apiKey);
      client = new RestClient(Options.CreateProxy(), false, false);
      urlFormat = string.Format("https://{0}.api.mailchimp.com/3.0/", apiKey.Substring(apiKey.LastIndexOf('-') + 1)) + "{0}";
      // A key the service refuses fails here, not on the first query.
      PerformRequest(string.Format(urlFormat, "?fields=account_name"), "GET", null);
    }

    /// <summary>
    /// A REST error reports the service's own error text ("detail", else "title") when its body
    /// has one; a 500 reply's inner exception adds nothing to it and is dropped.
    /// </summary>
    protected override DbException WrapException(Exception exception)
    {
      RestResponseException restException = exception as RestResponseException;
      if (restException == null)
        return exception as MailChimpException ?? new MailChimpException(exception.Message, exception);
      string message = restException.Message;
      JObject error = restException.Response();
      if (error != null)
      {
        JToken text = error["detail"] ?? error["title"];
        if (text != null && text.Type == JTokenType.String)
          message = (string)text;
      }
      Exception inner = restException.InnerException;
      if (inner != null && inner.Message == "The remote server returned an error: (500) Internal Server Error.")
        inner = null;
      return new MailChimpException(message, inner);
    }
  }
}
