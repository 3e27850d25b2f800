/*
 * Holds a named secret as a SecureString and converts it to and from plain text through
 * NetworkCredential. Clone builds an independent copy with its own SecureString, and Dispose
 * releases the stored one.
 */
using Devart.SytaTor;
using System;
using System.Net;
using System.Security;

namespace Devart.SytaTor.Provider
{
    internal sealed class ConnectionCredential : IConnectionCredential, IDisposable, ICloneable
    {
        private SecureString password;
        private readonly string name;

        public ConnectionCredential(string credentialName, string value)
        {
            name = credentialName;
            password = new NetworkCredential(string.Empty, value).SecurePassword;
        }

        public void Dispose()
        {
            password?.Dispose();
            password = null;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string GetValue()
        {
            // Each call builds a new plain-text string from the SecureString.
            return new NetworkCredential(string.Empty, password).Password;
        }

        public object Clone()
        {
            return new ConnectionCredential(Name, GetValue());
        }
    }
}
