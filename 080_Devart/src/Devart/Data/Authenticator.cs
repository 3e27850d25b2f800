/*
 * Adds an HTTP Authorization header to outgoing WebRequests as a REST request filter. One
 * constructor takes a single Basic parameter and the other takes four OAuth values. Apply asks
 * GetAuthorizationHeader for the value and attaches it to the request.
 */
namespace Devart.Data
{
	using System;
	using System.Net;
	using System.Text;
	using Devart.Data.Rest;

	internal class Authenticator : IRestRequestFilter
    {
        private string basicParameter;

        private string accessToken;

        private string accessTokenSecret;

        private string consumerKey;

        private string consumerSecret;

        /// <summary>
        /// Rejects null or empty input up front, so an instance built this way always holds a
        /// non-empty Basic parameter.
        /// </summary>
        public Authenticator(string basicParameter)
        {
            if (string.IsNullOrEmpty(basicParameter))
                throw new ArgumentException("Basic parameter cannot be null or empty.");
            this.basicParameter = basicParameter;
        }

        /// <summary>
        /// All four values must be non-empty. They are checked in order (token, token secret,
        /// consumer key, consumer secret), and the first empty one raises ArgumentException.
        /// </summary>
        public Authenticator(string oAuthToken, string oAuthTokenSecret, string oAuthConsumerKet, string oAuthConsumerSecret)
        {
            if (string.IsNullOrEmpty(oAuthToken))
                throw new ArgumentException("Access token cannot be null or empty.");
            if (string.IsNullOrEmpty(oAuthTokenSecret))
                throw new ArgumentException("Access token secret cannot be null or empty.");
            if (string.IsNullOrEmpty(oAuthConsumerKet))
                throw new ArgumentException("Consumer key cannot be null or empty.");
            if (string.IsNullOrEmpty(oAuthConsumerSecret))
                throw new ArgumentException("Consumer key secret cannot be null or empty.");

            this.accessToken = oAuthToken;
            this.accessTokenSecret = oAuthTokenSecret;
            this.consumerKey = oAuthConsumerKet;
            this.consumerSecret = oAuthConsumerSecret;
        }

        public void Apply(WebRequest request)
        {
            string authHeader = this.GetAuthorizationHeader();
            request.Headers.Add(HttpRequestHeader.Authorization, authHeader);
        }

        /// <summary>
        /// Builds the Basic value by Base64-encoding the UTF-8 bytes of the stored parameter as it
        /// stands; for example "a:b" gives "Basic YTpi". With no Basic parameter stored it returns
        /// an empty string.
        /// </summary>
        private string GetAuthorizationHeader()
        {
            if (!string.IsNullOrEmpty(this.basicParameter))
                return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(this.basicParameter));
            return string.Empty;
        }
    }
}
