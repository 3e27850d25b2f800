/*
 * Base for protocol-level failures. Its constructor is protected, so only derived types such as
 * NotConnectedException can be created.
 */
using Devart.Common;
using System;

namespace Devart.Common {
    internal class ProtocolException : Exception {
        protected ProtocolException(string message, Exception innerException)
            : base(message, innerException) {
        }
    }
}
