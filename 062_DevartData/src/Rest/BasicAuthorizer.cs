using System;
using System.Net;
using System.Text;

namespace Devart.Data.Rest
{
	internal class BasicAuthorizer : IAuthorizer
	{
		private const string AuthorizationHeader = "Authorization";

		/// <summary>
		/// User is required; password may be null or empty.
		/// </summary>
		public BasicAuthorizer(string user, string password)
		{
			if (String.IsNullOrEmpty(user))
				throw new InvalidOperationException("User cannot be empty for the Basic authentication type.");

			_user = user;
			_password = password;
		}

		public void Authorize(WebRequest webRequest)
		{
			// Without a password the header encodes the user name with a trailing colon;
			// otherwise it encodes "user:password" as UTF-8 then Base64.
			if (String.IsNullOrEmpty(_password))
				webRequest.Headers.Add(AuthorizationHeader, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:", _user))));
			else
				webRequest.Headers.Add(AuthorizationHeader, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _user, _password))));
		}

		private string _user;
		private string _password;
	}
}
