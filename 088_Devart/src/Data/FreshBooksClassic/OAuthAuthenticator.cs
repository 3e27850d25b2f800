/*
 * Supplies a request filter that builds an Authorization header value from stored credentials. One
 * constructor takes a single authentication token and the other takes four key strings; each
 * rejects null or empty arguments with ArgumentException. Apply builds the header value on every
 * call, so each request gets its own header.
 */
namespace Devart.Data.FreshBooksClassic
{
  using System;
  using System.Net;

  using Devart.Data.Rest;
  using System.Text;

  /// <summary>
  /// Adds an Authorization header to every request passed through Apply.
  /// </summary>
  internal class OAuthAuthenticator : IRestRequestFilter
    {
        /// <summary>
        /// Set only by the single-token constructor; it is the only field CreateAuthenticationToken
        /// reads.
        /// </summary>
        private string authenticationToken;

        /// <summary>
        /// These four are set only by the four-argument constructor and all must be non-empty for
        /// construction to succeed.
        /// </summary>
        private string accessToken;
        private string accessTokenSecret;
        private string consumerKey;
        private string consumerKeySecret;

        public OAuthAuthenticator(string authenticationToken)
        {
            if (string.IsNullOrEmpty(authenticationToken))
              throw new ArgumentException("Authentication Token cannot be null or empty.");

            this.authenticationToken = authenticationToken;
        }

        public OAuthAuthenticator(string accessToken, string accessTokenSecret, string consumerKey, string consumerKeySecret)
        {
          if (string.IsNullOrEmpty(accessToken))
            throw new ArgumentException("Access token cannot be null or empty.");
          if (string.IsNullOrEmpty(accessTokenSecret))
            throw new ArgumentException("Access token secret cannot be null or empty.");
          if (string.IsNullOrEmpty(consumerKey))
            throw new ArgumentException("Consumer key cannot be null or empty.");
          if (string.IsNullOrEmpty(consumerKeySecret))
            throw new ArgumentException("Consumer key secret cannot be null or empty.");

          this.accessToken = accessToken;
          this.accessTokenSecret = accessTokenSecret;
          this.consumerKey = consumerKey;
          this.consumerKeySecret = consumerKeySecret;
        }

        public void Apply(WebRequest request)
        {
            string token = CreateAuthenticationToken();

            request.Headers.Add(HttpRequestHeader.Authorization, token);
        }

        private string CreateAuthenticationToken()
        {
            // Basic scheme with the token as user name and an empty part after the colon; for
            // example the token "abc" gives "Basic YWJjOg==".
            if (!string.IsNullOrEmpty(authenticationToken))
                return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(authenticationToken + ":"));
            else
                return string.Empty;
        }
    }
}
