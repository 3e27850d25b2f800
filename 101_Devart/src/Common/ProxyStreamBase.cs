/*
 * A buffered connection that decides on proxy use when it opens.
 */
using Devart.Common;

namespace Devart.Common {
    internal abstract class ProxyStreamBase : BufferedConnection {
        private ProtocolLog settings;

        protected abstract void OpenStream(bool useProxy);

        /// <summary>
        /// Proxy use is requested exactly when settings have been assigned through SetSettings.
        /// Null settings mean a direct connection.
        /// </summary>
        protected override sealed void OpenConnection() =>
            OpenStream(this.settings != null);

        public ProtocolLog GetSettings() =>
            this.settings;

        public void SetSettings(ProtocolLog value) =>
            this.settings = value;
    }
}
