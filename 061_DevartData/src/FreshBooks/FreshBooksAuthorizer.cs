/*
 * Produces the HTTP Authorization header for a FreshBooks web request. One constructor takes a
 * single authentication token and the other takes four credential strings; both throw
 * ArgumentException for any null, empty or whitespace-only argument. Authorize computes the header
 * value again on each call and adds it to the given request's headers.
 */
using System;
using System.Net;
using System.Text;
using Devart.Common;
using Devart.Data.Rest;
using Devart.Data;

namespace Devart.Data.FreshBooks
{
  internal class FreshBooksAuthorizer : IAuthorizer
  {
    private string authenticationToken;
    private string accessToken;
    private string accessTokenSecret;
    private string consumerKey;
    private string consumerSecret;

    public FreshBooksAuthorizer(string authenticationToken)
    {
      // Whitespace-only tokens are rejected as well, so a stored token is never blank, and
      // GetAuthHeaderForRequest treats any non-empty token as the signal to use Basic
      // authentication.
      if (string.IsNullOrWhiteSpace(authenticationToken))
      {
        throw new ArgumentException("Authentication Token cannot be null or empty.");
      }
      this.authenticationToken = authenticationToken;
    }

    public FreshBooksAuthorizer(string accessToken, string accessTokenSecret, string consumerKey, string consumerSecret)
    {
      if (string.IsNullOrWhiteSpace(accessToken))
      {
        throw new ArgumentException("Access token cannot be null or empty.");
      }
      if (string.IsNullOrWhiteSpace(accessTokenSecret))
      {
        throw new ArgumentException("Access token secret cannot be null or empty.");
      }
      if (string.IsNullOrWhiteSpace(consumerKey))
      {
        throw new ArgumentException("Consumer key cannot be null or empty.");
      }
      if (string.IsNullOrWhiteSpace(consumerSecret))
      {
        throw new ArgumentException("Consumer key secret cannot be null or empty.");
      }
      this.accessToken = accessToken;
      this.accessTokenSecret = accessTokenSecret;
      this.consumerKey = consumerKey;
      this.consumerSecret = consumerSecret;
    }

    public void Authorize(WebRequest webRequest)
    {
      var authenticationHeader = GetAuthHeaderForRequest();
      webRequest.Headers.Add(HttpRequestHeader.Authorization, authenticationHeader);
    }

    private string GetAuthHeaderForRequest()
    {
      if (!String.IsNullOrEmpty(authenticationToken))
      {
        // The token is the user name and the password is empty: a token T is sent as "Basic " plus
        // the Base64 of the UTF-8 bytes of "T:", where the trailing colon separates the empty
        // password.
        return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(authenticationToken + ":"));
      }

      return string.Empty;
    }
  }
}
