/*
 * General exception with the three usual constructors. All of them are internal, so only code in
 * this assembly can create one.
 */
using Devart.Common;
using System;
using System.Security.Principal;

namespace Devart.Common {
    internal class ProviderException : Exception {
        internal ProviderException() {
        }

        internal ProviderException(string message)
            : base(message) {
        }

        internal ProviderException(string message, Exception innerException)
            : base(message, innerException) {
        }
    }
}
