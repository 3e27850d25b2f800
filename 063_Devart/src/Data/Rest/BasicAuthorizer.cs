namespace Devart.Data.Rest
{
    using System;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Represents implementation of the IAuthorizer interface for authorizing requests with basic authentication.
    /// </summary>
    internal class BasicAuthorizer : IAuthorizer
    {
        private const string AuthorizationHeader = "Authorization";

        private readonly string user, password;

        public BasicAuthorizer(string user, string password)
        {
            // Only the user is required, and a missing one fails at construction rather than at
            // request time.
            if (string.IsNullOrEmpty(user))
                throw new InvalidOperationException("User cannot be empty for the Basic authentication type.");

            this.user = user;
            this.password = password;
        }

        public void Authorize(WebRequest webRequest)
        {
            // With no password, the user name is encoded with a trailing colon. Otherwise
            // the header is the standard "user:password" encoded in UTF-8 Base64.
            if (string.IsNullOrEmpty(password))
                webRequest.Headers.Add(AuthorizationHeader, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:", user))));
            else
                webRequest.Headers.Add(AuthorizationHeader, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", user, password))));
        }
    }
}
