/*
 * Adds a Bearer Authorization header built from the stored token to each request, and leaves the
 * request untouched when the token is null or empty.
 */
using System.Net;

using Devart.Data.Rest;

namespace Devart.Data.Magento2
{
	class MagentoAuthorizer: IAuthorizer
	{
		public string AuthToken { get; set; }

		public MagentoAuthorizer(string authToken)
		{
			this.AuthToken = authToken;
		}

		public void Authorize(WebRequest webRequest)
		{
			if(!string.IsNullOrEmpty(this.AuthToken))
			{
				var token = "Bearer " + AuthToken;
				webRequest.Headers.Add(HttpRequestHeader.Authorization, token);
			}
		}
	}
}
