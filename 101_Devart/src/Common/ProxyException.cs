/*
 * Serializable exception for failures while connecting through a proxy.
 */
using Devart.Common;
using System;
using System.Runtime.Serialization;

namespace Devart.Common {
    [Serializable]
    internal class ProxyException : Exception {
        public ProxyException(string message)
            : base(message) {
        }

        /// <summary>
        /// Copies only the inner exception's message. The exception itself is not kept as
        /// InnerException.
        /// </summary>
        public ProxyException(Exception innerException)
            : base(innerException.Message) {
        }

        protected ProxyException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
