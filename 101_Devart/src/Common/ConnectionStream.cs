/*
 * Adapts a ConnectionBase to the Stream API, so stream-based code can read and write through the
 * connection. It is forward-only, so every seek, length and position member throws
 * NotSupportedException.
 */
using Devart.Common;
using System;
using System.IO;

namespace Devart.Common {
    internal class ConnectionStream : Stream {
        /// <summary>
        /// Stored without a null check, so a null connection fails only on the first Read or Write.
        /// </summary>
        private ConnectionBase connection;

        public ConnectionStream(ConnectionBase connection) =>
            this.connection = connection;

        public override int Read(byte[] buffer, int offset, int count) =>
            this.connection.Read(buffer, offset, count);

        public override void Write(byte[] buffer, int offset, int count) =>
            this.connection.Write(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin) =>
            throw new NotSupportedException("Seek");

        public override void SetLength(long value) =>
            throw new NotSupportedException("SetLength");

        public override bool CanRead =>
            true;

        public override bool CanSeek =>
            false;

        public override bool CanWrite =>
            true;

        /// <summary>
        /// Does nothing, so written bytes go out only as the connection's Write sends them.
        /// </summary>
        public override void Flush() {
        }

        public override long Length =>
            throw new NotSupportedException("Length");

        public override long Position {
            get => throw new NotSupportedException("Position");
            set => throw new NotSupportedException("Position");
        }
    }
}
