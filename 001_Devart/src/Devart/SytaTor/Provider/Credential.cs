/*
 * Holds a named secret as a SecureString, converting through NetworkCredential when the value goes
 * in and comes out. Clone builds a new credential from the plain value, with its own SecureString,
 * so disposing one copy leaves the other usable.
 */
using System;
using System.Net;
using System.Security;

using Devart.SytaTor;

namespace Devart.SytaTor.Provider
{
    internal sealed class Credential : IConnectionCredential, ICloneable
    {
        private SecureString securedValue;
        private readonly string name;

        public Credential(string name, string value)
        {
            this.name = name;
            this.securedValue = new NetworkCredential(String.Empty, value).SecurePassword;
        }

        public void Dispose()
        {
            securedValue?.Dispose();
            securedValue = null;
        }

        public string Name => name;

        public string GetValue()
        {
            // Each call builds a new plain string from the secure value.
            return new NetworkCredential(String.Empty, securedValue).Password;
        }
        public object Clone()
        {
            return new Credential(Name, GetValue());
        }
    }
}
