/*
 * Request filter that adds a Bearer authorization header, built from the access token, and a fixed
 * Api-Version header to each request it is applied to.
 */
using System;
using System.Net;

using Devart.Data.Rest;

namespace Devart.Data.FreshBooks
{
  internal class AccessTokenAuthorizer : IRestRequestFilter
  {
    private string accessToken;

    public AccessTokenAuthorizer(string accessToken)
    {
      // Rejecting an empty token here keeps Apply from sending a bare "Bearer " value.
      if (string.IsNullOrEmpty(accessToken))
        throw new ArgumentException("Access Token cannot be null or empty.");
      this.accessToken = accessToken;
    }

    public void Apply(WebRequest request)
    {
      string authHeaderContent = GetAuthorizationHeaderContent();     
      request.Headers.Add(HttpRequestHeader.Authorization, authHeaderContent);
      request.Headers.Add("Api-Version", "alpha");
    }

    private string GetAuthorizationHeaderContent()
    {
      string authHeaderContent = "Bearer " + this.accessToken;
      return authHeaderContent;
    }
  }
}
