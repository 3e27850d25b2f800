/*
 * Authenticates REST requests with a client ID and an access token. Both are checked once at
 * construction and sent on every Apply call as the X-Auth-Client and X-Auth-Token headers.
 */
namespace Devart.Data.Bigcommerce
{
	using System;
	using System.Net;
	using Devart.Data.Rest;

	internal class ClientTokenAuthenticator : IRestRequestFilter
    {
        private string accessToken;

		private string clientId;

        public ClientTokenAuthenticator(string clientId, string accessToken)
        {
            // The client ID is checked before the token, so when both are empty the client ID
            // message is the one thrown.
            if (string.IsNullOrEmpty(clientId))
                throw new ArgumentException("Client ID cannot be null or empty.");
			if (string.IsNullOrEmpty(accessToken))
                throw new ArgumentException("Access token cannot be null or empty.");

			this.accessToken = accessToken;
			this.clientId = clientId;
        }

        public void Apply(WebRequest request)
        {
            request.Headers.Add("X-Auth-Client", this.clientId);
            request.Headers.Add("X-Auth-Token", this.accessToken);
        }
    }
}
