/*
 * Adds a bearer token to outgoing REST requests as the Authorization header, only while a
 * non-empty token has been set.
 */
using Devart.Data.Rest;
using System.Net;


#nullable disable
namespace Devart.Data.Marketo
{
  internal class MarketoAuthorizer : IRestRequestFilter
  {
    private string accessToken;

    public string AccessToken => this.accessToken;

    public void SetAccessToken(string value) => this.accessToken = value;

    public MarketoAuthorizer()
    {
      // Starting from the empty string means Apply adds no header until SetAccessToken gives a
      // value.
      this.SetAccessToken(string.Empty);
    }

    public void Apply(WebRequest request)
    {
      if (!string.IsNullOrEmpty(this.AccessToken))
      {
        string str = $"Bearer {this.AccessToken}";
        // With token abc the header value is "Bearer abc".
        request.Headers.Add(HttpRequestHeader.Authorization, str);
      }
    }
  }
}
