/*
 * Signals a closed transport channel, with a fixed message and no inner exception.
 */
using Devart.Common;
using System;

namespace Devart.Common {
    internal class NotConnectedException : ProtocolException {
        public NotConnectedException()
            : base("Transport channel is closed.", (Exception) null) {
        }
    }
}
