/*
 * Presents a server-side large object, identified by an oid, as a .NET Stream, sending open, read,
 * write, seek and truncate calls through the connection's TypeCache, seen here as a
 * LargeObjectApi. In direct mode each call goes to the server descriptor FFD. In buffered mode
 * (isBlob) the whole object is loaded into a MemoryStream on first use, and Flush or Close writes
 * it back if it changed. Open must succeed before any member guarded by CheckClosed, because only
 * Open sets FIsOpen. FPos shadows the descriptor's position, and GetLength relies on the two
 * staying in step. Server transfers are split into chunks of at most MaxLoadLobSize bytes.
 */
using Devart.Common;
using System;
using System.Data.SqlTypes;
using System.IO;

namespace Devart.Data.PostgreSql
{
    internal class LargeObjectStream : System.IO.Stream, System.Data.SqlTypes.INullable
    {
        /// <summary>
        /// Has no connection and oid 0, so IsNull is true and Open and Unlink throw on it.
        /// </summary>
        public static readonly LargeObjectStream Empty = new LargeObjectStream(null, 0);

        private PgSqlConnection FConnection;
        private int FOid;
        /// <summary>
        /// Descriptor returned by the API's Open. Close and Unlink set it to -1, and Close skips
        /// the API call when it is -1.
        /// </summary>
        private int FFD;
        /// <summary>
        /// Position reported by Position. GetLength seeks the server descriptor back to this value,
        /// so it must match the server's own position.
        /// </summary>
        private long FPos;
        private bool FIsBlob;
        /// <summary>
        /// Set by buffered Write, WriteByte and SetLength. SaveBlob writes the buffer back only
        /// while this is true.
        /// </summary>
        private bool FBlobIsDirty;
        private MemoryStream FBlob;
        private bool FIsOpen;

        public LargeObjectStream(PgSqlConnection connection)
        {
            FConnection = connection;
        }

        public LargeObjectStream(PgSqlConnection connection, int oid) 
        {
            FConnection = connection;
            FOid = oid;
        }

        public LargeObjectStream(PgSqlConnection connection, int oid, bool isBlob) : this(connection, oid)
        {
            FIsBlob = isBlob;
        }

        /// <summary>
        /// The oid is narrowed to int, the type in which every constructor stores it.
        /// </summary>
        public LargeObjectStream(PgSqlConnection connection, long oid)
            : this(connection, (int)oid)
        {
        }

        public LargeObjectStream(PgSqlConnection connection, long oid, bool isBlob)
            : this(connection, (int)oid, isBlob)
        {
        }

        /// <summary>
        /// Largest chunk for one API Read or Write call. For example, a 150000-byte transfer goes
        /// as 65535, 65535 and 18930 bytes.
        /// </summary>
        private static int MaxLoadLobSize = 65535;

        /// <summary>
        /// CanRead, CanSeek and CanWrite depend only on FIsOpen, not on the AccessMode given to
        /// Open.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                return FIsOpen;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return FIsOpen;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return FIsOpen;
            }
        }

        public bool IsEmpty
        {
            get
            {
                CheckClosed();

                return Length == 0;
            }
        }

        public override long Length
        {
            get
            {
                CheckClosed();

                // In buffered mode this also loads the buffer. In direct mode GetLength seeks to
                // the end and back on every call.
                if (FIsBlob)
                {
                    LoadBlob();
                    return FBlob.Length;
                }

                return GetLength();
            }
        }

        public override long Position
        {
            get
            {
                CheckClosed();

                return FPos;
            }

            set
            {
                CheckClosed();

                // Routes through Seek, so the range check against Length applies to assignments
                // too.
                Seek(value, System.IO.SeekOrigin.Begin);
            }
        }

        public bool IsNull
        {
            get
            {
                return FOid == 0 || FConnection == null;
            }
        }

        public bool IsBuffered
        {
            get { return FIsBlob; }
        }

        public int Oid
        {
            get { return FOid; }
        }

        /// <summary>
        /// On a stream that was never opened this only clears the flag, and a second call does the
        /// same.
        /// </summary>
        public override void Close()
        {
            if (FIsOpen)
            {
                // The buffer must be saved before the descriptor is closed, because SaveBlob
                // writes through FFD.
                if (this.IsBuffered && FBlob != null)
                {
                    this.SaveBlob();
                    FBlob.Close();
                    FBlob = null;
                }
                if (FFD != -1)
                    this.GetLargeObjectAPI().Close(FFD);
                FFD = -1;
            }
            this.FIsOpen = false;
        }

        public override void Flush()
        {
            CheckClosed();

            // In direct mode there is nothing to flush, since writes already went to the server.
            if (this.IsBuffered && FBlob != null)
                this.SaveBlob();
        }

        public override void SetLength(long value)
        {
            CheckClosed();
            if (value < 0)
                throw new ArgumentOutOfRangeException("value", Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Non-negative number required."));

            if (FIsBlob)
            {
                LoadBlob();
                // Length loads the buffer here as well, so an unchanged size leaves the dirty flag
                // clear.
                if (value == Length) 
                    return;
                FBlob.SetLength(value);
                this.FBlobIsDirty = true;
            }
            else
            {
                CheckClosed();

                this.GetLargeObjectAPI().Truncate(FFD, (int)value);
            }
            // Pulls the tracked position back inside the new length, for example FPos 100 with
            // SetLength(40) gives 40.
            this.FPos = Math.Min(FPos, value);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            CheckClosed();

            if (!Enum.IsDefined(typeof(System.IO.SeekOrigin), origin))
                throw new ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Invalid seek origin."), "origin");

            long ret = 0;
            // Reading Length first also loads the buffer in buffered mode, so FBlob is not null
            // when FBlob.Seek runs below.
            long pgLength = Length;
            if (!FIsBlob)
                ret = GetLargeObjectAPI().Seek(FFD, (int)offset, (int)origin);
            else
                ret = FBlob.Seek(offset, origin);

            // The target must lie within the length taken above. For example, with length 10 and
            // position 8, Seek(5, Current) gives 13 and throws.
            if (ret < 0 || ret > pgLength)
                throw new ArgumentOutOfRangeException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Attempted to seek beyond range of stream."));

            return FPos = ret;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckClosed();
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset", Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Non-negative number required."));
            if (count < 0)
                throw new ArgumentOutOfRangeException("count", Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Non-negative number required."));

            int read;
            if (FIsBlob)
            {
                LoadBlob();
                read = FBlob.Read(buffer, offset, count);
            }
            else
                read = ReadLob(buffer, offset, count);

            FPos += read;

            return read;
        }

        public override int ReadByte()
        {
            CheckClosed();

            int ret;
            if (FIsBlob)
            {
                LoadBlob();
                ret = FBlob.ReadByte();
            }
            else
            {
                // Direct mode reads through a one-byte buffer, and zero bytes read is returned as
                // -1 for end of stream.
                byte[] b = new byte[1];
                ret = ReadLob(b, 0, 1);

                if (ret > 0)
                {
                    FPos += ret;
                    ret = b[0];
                }
                else
                    ret = -1;
            }

            return ret;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckClosed();
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset", Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Non-negative number required."));
            if (count < 0)
                throw new ArgumentOutOfRangeException("count", Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Non-negative number required."));

            int written = 0;
            if (FIsBlob)
            {
                LoadBlob();
                // A buffered write always takes the full count. The MemoryStream grows as needed,
                // and the change reaches the server only through SaveBlob.
                written = count;
                FBlob.Write(buffer, offset, count);
                FBlobIsDirty = true;
            }
            else
                written = WriteLob(buffer, offset, count);

            FPos += written;
        }

        /// <summary>
        /// Asks the API for a new object and keeps its oid. It neither opens the stream nor needs
        /// it open, so Open must follow before any I/O.
        /// </summary>
        public int Create()
        {
            FOid = FConnection.GetInternalConnection().TypeCache.Create();

            return FOid;
        }

        public override void WriteByte(byte value)
        {
            CheckClosed();
            int count;
            if (FIsBlob)
            {
                LoadBlob();
                FBlob.WriteByte(value);
                this.FBlobIsDirty = true;
                count = 1;
            }
            else
            {
                byte[] b = new byte[1] { value };

                count = WriteLob(b, 0, 1);
            }

            FPos += count;
        }

        /// <summary>
        /// Removes the object on the server, then drops the buffer without saving it and resets the
        /// stream so it is closed and IsNull.
        /// </summary>
        public void Unlink()
        {
            if (IsNull)
                throw new InvalidOperationException("Data is Null. This method or property cannot be called on Null values.");

            FConnection.GetInternalConnection().TypeCache.Unlink(FOid);


            if (FIsBlob && FBlob != null)
            {
                FBlob.Close();
                FBlob = null;
            }

            FFD = -1;
            FIsOpen = false;

            FOid = 0;
        }

        public void OpenReadWrite()
        {
            Open(AccessMode.Read | AccessMode.Write);
        }

        public void Open(AccessMode mode)
        {
            // Repeated calls on an open stream return at once, keeping the existing descriptor.
            if (FIsOpen)
                return;

            if (IsNull)
                throw new InvalidOperationException("Data is Null. This method or property cannot be called on Null values.");

            FFD = GetLargeObjectAPI().Open(FOid, (int)mode);
            FIsOpen = true;
        }

        private LargeObjectApi GetLargeObjectAPI()
        {
            return FConnection.GetInternalConnection().TypeCache;
        }

        private void CheckClosed()
        {
            if (!FIsOpen)
                throw new InvalidOperationException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Cannot access a closed Large Object."));
        }

        /// <summary>
        /// Does nothing in direct mode or once the buffer exists, so the object is loaded from the
        /// server at most once per buffer lifetime. Close clears FBlob, so the next load reads it
        /// again.
        /// </summary>
        private void LoadBlob()
        {
            if (!this.IsBuffered)
                return;

            if (FBlob == null)
                ForceBlob();
        }

        private void TruncBlob()
        {
            FPos = 0;
            if (this.IsBuffered && FBlob != null)
                FBlob.SetLength(0);
        }

        /// <summary>
        /// Sizes the MemoryStream to the server length first, then reads straight into its internal
        /// array from GetBuffer. Because buffered ReadLob uses count rather than the remaining
        /// length, exactly pgLength bytes are requested. The loaded copy matches the server, so it
        /// starts clean.
        /// </summary>
        private void ForceBlob()
        {
            int pgLength = GetLength();
            FBlob = new MemoryStream(pgLength);
            FBlob.SetLength(pgLength);
            this.ReadLob(FBlob.GetBuffer(), 0, pgLength);
            this.FBlobIsDirty = false;
        }

        /// <summary>
        /// Rewinds the descriptor, writes the whole buffer, then truncates to the buffer length so
        /// a shrunk buffer leaves no old tail. For example, a 100-byte object with a 60-byte buffer
        /// ends as 60 bytes.
        /// </summary>
        private void SaveBlob()
        {
            if (FBlobIsDirty)
            {
                LargeObjectApi api = GetLargeObjectAPI();
                api.Seek(FFD, 0, 0);
                this.WriteLob(FBlob.GetBuffer(), 0, (int)FBlob.Length);
                api.Truncate(FFD, (int)FBlob.Length);
                this.FBlobIsDirty = false;
            }
        }

        #region stream implementation

        private int ReadLob(byte[] buf, int off, int count)
        {
            CheckClosed();
            int totalRead = 0;
            // Direct mode caps the request at the remaining bytes, for example length 100,
            // position 90 and count 50 reads 10. Buffered mode is reached only from ForceBlob,
            // which passes the exact size.
            int numBytes = FIsBlob ? count : (int)Length - (int)Position;
            if (numBytes <= 0)
                return 0;
            else if (numBytes > count)
                numBytes = count;

            LargeObjectApi api = GetLargeObjectAPI();
            // Keeps calling the API until numBytes bytes have arrived, in chunks of at most
            // MaxLoadLobSize.
            while (totalRead < numBytes)
            {
                totalRead += api.Read(FFD, buf, off + totalRead, Math.Min(numBytes - totalRead, MaxLoadLobSize));
            }
            return totalRead;
        }

        private int WriteLob(byte[] buf, int off, int count)
        {
            CheckClosed();
            int totalWritten = 0;
            int actualCount = count;
            LargeObjectApi api = GetLargeObjectAPI();
            // Writes in chunks until the full count is sent, so the return value equals count.
            while (totalWritten < actualCount)
                totalWritten += api.Write(FFD, buf, off + totalWritten, Math.Min(actualCount - totalWritten, MaxLoadLobSize));

            return totalWritten;
        }

        private int GetLength()
        {
            CheckClosed();

            LargeObjectApi api = GetLargeObjectAPI();
            // Seeking to the end returns the object's size, and the next line seeks back to FPos
            // because this moves the shared descriptor position.
            int len = api.Seek(FFD, 0, (int)System.IO.SeekOrigin.End);

            api.Seek(FFD, (int)FPos, (int)System.IO.SeekOrigin.Begin);
            return len;
        }
        #endregion
    }
}
