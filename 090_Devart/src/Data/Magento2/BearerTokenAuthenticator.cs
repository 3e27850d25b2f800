/*
 * Request filter that adds an "Authorization: Bearer <token>" header to each web request it is
 * applied to, and adds nothing when the token is null or empty.
 */
using System.Net;
using Devart.Data.Rest;

namespace Devart.Data.Magento2
{
  internal class BearerTokenAuthenticator : IRestRequestFilter
  {
    private string accessToken;
    public string AccessToken { get => accessToken; set => accessToken = value; }

    public BearerTokenAuthenticator(string accessToken)
    {
      this.AccessToken = accessToken;
    }

    public void Apply(WebRequest request)
    {
      if (!string.IsNullOrEmpty(AccessToken))
      {
        string authHeaderVal = "Bearer " + AccessToken;
        request.Headers.Add(HttpRequestHeader.Authorization, authHeaderVal);
      }
    }
  }
}
