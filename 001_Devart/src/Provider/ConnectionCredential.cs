/*
 * Keeps a named secret as a SecureString, using NetworkCredential to turn the plain string into it
 * and back again, so GetValue hands out plain text on each call.
 */
using System.Net;
using System.Security;
using Devart.SytaTor;

namespace Provider
{
    internal sealed class ConnectionCredential : IConnectionCredential
    {
        private SecureString value;
        private readonly string name;

        public ConnectionCredential(string name, string value)
        {
            this.name = name;
            this.value = new NetworkCredential(string.Empty, value).SecurePassword;
        }

        public void Dispose()
        {
            value?.Dispose();
            value = null;
        }

        public string Name => name;

        public string GetValue()
        {
            return new NetworkCredential(string.Empty, value).Password;
        }

        public object Clone()
        {
            // Clone round-trips the secret through GetValue, building the copy from plain text.
            return new ConnectionCredential(Name, GetValue());
        }
    }
}
