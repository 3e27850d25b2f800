using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Devart.Data.Rest;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// Signs each request of the QuickBooks connection with its OAuth 1.0 access token and consumer
  /// key (099 QuickBooksConnection makes one at every open): an Authorization header with an
  /// HMAC-SHA1 signature over the method, the address and the query's and OAuth parameters.
  /// </summary>
  internal sealed class OAuthAuthorizer : IRestRequestFilter
  {
    private readonly string token;
    private readonly string tokenSecret;
    private readonly string consumerKey;
    private readonly string consumerSecret;

    public OAuthAuthorizer(string token, string tokenSecret, string consumerKey, string consumerSecret)
    {
      this.token = token;
      this.tokenSecret = tokenSecret;
      this.consumerKey = consumerKey;
      this.consumerSecret = consumerSecret;
    }

    public void Apply(WebRequest request)
    {
      var oauth = new SortedDictionary<string, string>(StringComparer.Ordinal)
      {
        { "oauth_consumer_key", consumerKey },
        { "oauth_nonce", Guid.NewGuid().ToString("N") },
        { "oauth_signature_method", "HMAC-SHA1" },
        { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
        { "oauth_token", token },
        { "oauth_version", "1.0" }
      };
      var signed = new List<KeyValuePair<string, string>>(oauth);
      Uri uri = request.RequestUri;
      foreach (string pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] parts = pair.Split(new[] { '=' }, 2);
        signed.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : ""));
      }
      string parameters = string.Join("&", signed.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")).OrderBy(p => p, StringComparer.Ordinal));
      string baseUrl = uri.GetLeftPart(UriPartial.Path);
      string text = request.Method.ToUpperInvariant() + "&" + Uri.EscapeDataString(baseUrl) + "&" + Uri.EscapeDataString(parameters);
      using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Uri.EscapeDataString(consumerSecret ?? "") + "&" + Uri.EscapeDataString(tokenSecret ?? ""))))
        oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(text)));
      request.Headers[HttpRequestHeader.Authorization] = "OAuth " + string.Join(",", oauth.Select(p => p.Key + "=\"" + Uri.EscapeDataString(p.Value ?? "") + "\""));
    }
  }
}
