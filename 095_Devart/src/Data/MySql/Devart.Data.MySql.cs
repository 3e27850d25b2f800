/*
 * Implements a MySQL client session over the classic wire protocol. Connect reads the server
 * handshake, settles capability bits and a character set, and runs a plugin chosen by name to
 * authenticate. Later calls frame commands into the shared PacketStream and parse the replies.
 * Queries go through ExecuteQuery: it sends the statement, classifies the reply with
 * ReadResultHeader, and wraps the columns from ReadColumnDefinitions in a buffered or streaming
 * reader. Status, filled by ProcessOkPacket and ReadStatusFields, carries the flag HasMoreResults
 * tests, and ReadResponse and DrainResults use that flag to consume leftover results. Statement
 * ids released by readers are queued under a lock until CloseStatements runs.
 */
using System;
using System.IO;
using System.Threading;
using Devart.Common;

namespace Devart.Data.MySql
{
    /// <summary>
    /// Holds per-connection protocol state. Connect fills most of the fields below, and the small
    /// overrides near the end of the class return them.
    /// </summary>
    internal class ProtocolSession : MySqlConnectionBase
    {
        public PacketStream PacketStream;
        /// <summary>
        /// These act as fallbacks when Connect gets empty arguments. Connect writes host and port
        /// after each handshake read, but this class never writes userId or password.
        /// </summary>
        private string host = string.Empty;
        private string userId = string.Empty;
        private string password = string.Empty;
        public string ServerVersion = string.Empty;
        private string dataSource = string.Empty;
        /// <summary>
        /// Holds the trailing text of the last row-count or file-request reply. SendCommand clears
        /// it and InfoMessage returns it.
        /// </summary>
        private string info;
        /// <summary>
        /// Holds the last statement text given to ExecuteQuery. ReadResultHeader sends a local file
        /// only when this text names it.
        /// </summary>
        private string statementText;
        private int port = 3306;
        /// <summary>
        /// Connect overwrites this with the flags it actually sent, and the next Connect starts
        /// from them.
        /// </summary>
        private int clientFlags = 107141;
        private int sessionId;
        private int connectionTimeout = 20;
        /// <summary>
        /// The low part comes from the first capability field of the handshake, and Connect ORs the
        /// extended part in above bit 16. IsProtocol41 and many branches test single bits of it.
        /// </summary>
        private ulong serverCapabilities;
        public ServerStatusFlags Status;
        /// <summary>
        /// This is a 20-byte challenge. Connect fills bytes 0-7 first and bytes 8-19 only when the
        /// handshake is long enough, then hands the array to authentication.
        /// </summary>
        private byte[] scramble;
        private TransportType transport = TransportType.b;
        private long lastInsertId;
        public long PendingRows;
        /// <summary>
        /// Holds statement ids queued by ReleaseStatement, with cak as the count. The array doubles
        /// when full, and CloseStatements replaces it with 8 slots once it has grown to 128 or
        /// more.
        /// </summary>
        private int[] pendingStatements = new int[8];
        /// <summary>
        /// The constructors set these, and they are read only when Connect calls ResolveCharsetId.
        /// </summary>
        private string charset;
        private bool unicode;
        /// <summary>
        /// This is the id sent in the login packet, and ApplyCollation or SetCharsetId can replace
        /// it later. serverCharsetId keeps the server's own value from the handshake.
        /// </summary>
        private int charsetId;
        private int serverCharsetId;
        /// <summary>
        /// Connect rejects a handshake with any other value using error 2007, and ProtocolVersion
        /// reports this value as text.
        /// </summary>
        private const int ExpectedProtocolVersion = 10;
        private const int DefaultPort = 3306;
        public const string SupportedVersion = "4.1";
        private const string DefaultHost = "localhost";

        /// <summary>
        /// With an empty charset and unicode off, ResolveCharsetId returns CharsetMap.NullCharsetId
        /// at Connect time.
        /// </summary>
        public ProtocolSession()
        {
            PacketStream = new PacketStream();
            scramble = new byte[20];
            charset = "";
            unicode = false;
        }

        /// <summary>
        /// ResolveCharsetId checks A_0 as a charset name or as the keyword 'auto' or
        /// 'compatibility'. A_1 switches on its UTF-8 handling.
        /// </summary>
        public ProtocolSession(string A_0, bool A_1)
        {
            PacketStream = new PacketStream();
            scramble = new byte[20];
            charset = A_0;
            unicode = A_1;
        }

        /// <summary>
        /// Returns at once when i() already gives RowStatus.f. Otherwise, unless the state is
        /// RowStatus.d, pending results are drained and CommandType2.b is sent without waiting for
        /// a reply. The finally block runs even when draining or sending throws, so
        /// PacketStream.a(), the move to RowStatus.f and the finalizer suppression happen on every
        /// path past the first check.
        /// </summary>
        public override void Disconnect()
        {
            if (i() == RowStatus.f)
                return;
            try
            {
                if (i() != RowStatus.d)
                {
                    DrainResults(true);
                    f();
                    SendCommandPayload(CommandType2.b, null, 0, true);
                }
            }
            finally
            {
                PacketStream.a();
                a(RowStatus.f);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Packs A_0 little-endian, so 258 (0x102) becomes 02 01 00 00. SendCommandPayload reads
        /// the reply because the last argument is false, and a() gets RowStatus.a only if nothing
        /// threw.
        /// </summary>
        public override void SendInt32Command(int A_0)
        {
            var buffer = new byte[4];
            buffer[0] = (byte)(A_0);
            buffer[1] = (byte)(A_0 >> 8);
            buffer[2] = (byte)(A_0 >> 16);
            buffer[3] = (byte)(A_0 >> 24);
            f();
            SendCommandPayload(CommandType2.m, buffer, 4, false);
            a(RowStatus.a);
        }

        public override void ClearServerFlag()
        {
            // Clears the bit that HasMoreResults tests, so HasMoreResults reports false until a
            // later status update sets the bit again.
            Status &= ~ServerStatusFlags.d;
        }

        /// <summary>
        /// Consumes one pending result. Because &amp;&amp; binds tighter than ||, the early return
        /// covers three cases: no more results in state RowStatus.a, state RowStatus.d, or state
        /// RowStatus.f. A_1 lets a read error be swallowed when ErrorClassifier.a returns false for
        /// it; otherwise the error propagates.
        /// </summary>
        public override void ReadResponse(byte[] A_0, bool A_1)
        {
            if (!HasMoreResults() && i() == RowStatus.a || i() == RowStatus.d || i() == RowStatus.f)
                return;
            // A new reply is read here only when more results are flagged in state RowStatus.a, or
            // when the state is RowStatus.e.
            if (HasMoreResults() && i() == RowStatus.a || i() == RowStatus.e)
            {
                try
                {
                    PacketStream.f();
                }
                catch (MySqlError e)
                {
                    // The flag is dropped before the error leaves or is swallowed, so the
                    // HasMoreResults loop in DrainResults stops instead of reading again.
                    Status &= ~ServerStatusFlags.d;
                    if (!A_1 || ErrorClassifier.a(e))
                        throw;
                    return;
                }
                // When w() returns 0 there is no column set. The next two w() values are
                // discarded, the status is read, and the state is chosen from the updated flag.
                if (PacketStream.w() == 0L)
                {
                    PacketStream.w();
                    PacketStream.w();
                    ReadStatusFields();
                    a(HasMoreResults() ? RowStatus.e : RowStatus.a);
                    return;
                }
                SkipPackets(A_0);
            }
            try
            {
                // Errors here are swallowed unless ErrorClassifier.a returns true for them, and
                // the state is then set from HasMoreResults either way.
                SkipPackets(A_0);
            }
            catch (MySqlError e)
            {
                if (ErrorClassifier.a(e))
                    throw;
            }
            a(HasMoreResults() ? RowStatus.e : RowStatus.a);
        }

        /// <summary>
        /// Reads packets until it finds one of at most 8 bytes whose first byte is 0xFE, then
        /// passes that packet to ProcessOkPacket. A longer packet starting with 0xFE does not stop
        /// the loop. When j() is true, each packet comes back as a new array from a(false).
        /// Otherwise packets land in A_0, which gets 64 KiB when null and is reused for every
        /// packet.
        /// </summary>
        private void SkipPackets(byte[] A_0)
        {
            int A_1;
            if (PacketStream.j())
            {
                int l;
                do
                {
                    A_0 = PacketStream.a(false);
                    l = A_0.Length;
                    A_1 = l;
                }
                while (l > 8 || A_0[0] != 0xfe);
            }
            else
            {
                if (A_0 == null)
                    A_0 = new byte[65536];
                int length;
                do
                {
                    length = PacketStream.b(A_0);
                    A_1 = length;
                }
                while (length > 8 || A_0[0] != 0xfe);
            }
            ProcessOkPacket(A_0, A_1);
        }

        /// <summary>
        /// Calls ReadResponse with one shared 64 KiB buffer until HasMoreResults is false. A_0 is
        /// passed through as ReadResponse's permission to swallow errors, and base.DrainResults
        /// runs in finally even when a read throws.
        /// </summary>
        public override void DrainResults(bool A_0)
        {
            try
            {
                var A_1 = new byte[65536];
                do
                {
                    ReadResponse(A_1, A_0);
                }
                while (HasMoreResults());
            }
            finally
            {
                base.DrainResults(A_0);
            }
        }

        /// <summary>
        /// Null packets and packets under 5 bytes are ignored. Bytes 3-4 become Status
        /// little-endian when bit 512 or bit 8192 is set, and bytes 1-2 go to a() only with bit
        /// 512. Example: FE 02 00 08 00 gives Status 8 and passes 2.
        /// </summary>
        public void ProcessOkPacket(byte[] A_0, int A_1)
        {
            if (A_0 == null || A_1 < 5)
                return;
            if (IsProtocol41() || (serverCapabilities & 8192UL) != 0UL)
                Status = (ServerStatusFlags)((int)A_0[3] + ((int)A_0[4] << 8));
            if (!IsProtocol41())
                return;
            int local_1 = (int)A_0[1] + ((int)A_0[2] << 8);
            a(local_1);
        }

        /// <summary>
        /// Works from the stream with the same conditions as ProcessOkPacket, except that the
        /// status p() value comes before the value passed to a().
        /// </summary>
        private void ReadStatusFields()
        {
            if (IsProtocol41() || (serverCapabilities & 8192UL) != 0UL)
                Status = (ServerStatusFlags)PacketStream.p();
            if (!IsProtocol41())
                return;
            int local_1 = PacketStream.p();
            a(local_1);
        }

        /// <summary>
        /// Resets info and cal for the new command. It calls PacketStream.n() and then hands the
        /// command code to PacketStream.a as a single byte.
        /// </summary>
        public void SendCommand(CommandType2 A_0)
        {
            info = (string)null;
            cal = 0L;
            PacketStream.n();
            PacketStream.a((byte)A_0);
        }

        /// <summary>
        /// The order is fixed: c(sessionId), the command byte, the first A_2 bytes of A_1 when A_1
        /// is not null, then c(). With A_3 true nothing is read here: ExecuteQuery then reads the
        /// reply through ReadResultHeader, and Disconnect reads none. On a MySqlError, a() gets
        /// RowStatus.a only when ErrorClassifier.a returns false, and the error is rethrown in
        /// every case.
        /// </summary>
        public void SendCommandPayload(CommandType2 A_0, byte[] A_1, int A_2, bool A_3)
        {
            PacketStream.c(sessionId);
            SendCommand(A_0);
            if (A_1 != null)
                PacketStream.d(A_1, 0, A_2);
            PacketStream.c();
            if (A_3)
                return;
            try
            {
                PacketStream.f();
            }
            catch (MySqlError ex)
            {
                if (!ErrorClassifier.a(ex))
                    a(RowStatus.a);
                throw;
            }
        }

        /// <summary>
        /// Classifies the reply by its first w() value A_1: 0 is a row-count reply, -1 asks for a
        /// local file, and any other value is a column count. For 0, cal takes the row count,
        /// followed by the last insert id, status and info, and A_0 stays null. For a column count,
        /// the definitions are read into A_0 and the state becomes RowStatus.b.
        /// </summary>
        public void ReadResultHeader(out ColumnMetadata[] A_0, out int A_1, bool A_2)
        {
            try
            {
                PacketStream.f();
            }
            catch (MySqlError ex)
            {
                if (!ErrorClassifier.a(ex))
                    a(RowStatus.a);
                // Dropping the more-results flag keeps DrainResults and ReadResponse from reading
                // past the failed reply.
                Status &= ~ServerStatusFlags.d;
                throw;
            }
            try
            {
                A_1 = (int)PacketStream.w();
                A_0 = (ColumnMetadata[])null;
                if (A_1 == 0)
                {
                    cal = PacketStream.w();
                    // Example: an update touching 0 rows with A_2 true stores -1 rather than 0.
                    // ExecuteQuery computes A_2 from the statement text through CollationHelper.a.
                    cal = cal == 0L & A_2 ? -1L : cal;
                    lastInsertId = PacketStream.w();
                    ReadStatusFields();
                    info = PacketStream.u();
                }
                else
                {
                    cal = -1L;
                    if (A_1 == -1)
                    {
                        info = PacketStream.u();
                        // The file is sent only when the statement text contains its name as given
                        // or with each backslash doubled. So SQL containing 'C:\\d.csv' matches a
                        // request for C:\d.csv, and a null statement text always refuses.
                        if (statementText == null || !statementText.Contains(info) && !statementText.Contains(info.Replace("\\", "\\\\")))
                        {
                            string local_2 = info;
                            // A file that the sent statement does not name is not read: the empty packet ends the
                            // transfer, the server's answer is read, and the statement fails.
                            PacketStream.b(new byte[11], 0);
                            ReadResultHeader(out A_0, out A_1, A_2);
                            a(RowStatus.a);
                            throw new MySqlError(0, string.Format("Error during loading data: the local file '{0}' is not sent to the server.", (object)local_2));
                        }
                        // After the file is sent, this method is called again to read the reply to
                        // the load, so A_0 and A_1 come from that second reply.
                        LoadLocalFile(info);
                        ReadResultHeader(out A_0, out A_1, A_2);
                        return;
                    }
                    if ((Status & ServerStatusFlags.b) == 0)
                        Status |= ServerStatusFlags.a;
                    // An extra w() value after the column count, read only when i() exceeds k(),
                    // is kept in PendingRows.
                    if (PacketStream.i() > PacketStream.k())
                        PendingRows = PacketStream.w();
                    // Each column definition holds 7 fields when IsProtocol41 is true and 5
                    // otherwise, matching the buffer indexes that ReadColumnDefinitions reads.
                    var local_1 = new BufferedDataReader(this, IsProtocol41() ? 7 : 5);
                    local_1.BufferRows();
                    A_0 = ReadColumnDefinitions(local_1, A_1);
                    a(RowStatus.b);
                }
            }
            catch (NotSupportedException)
            {
                // A NotSupportedException moves the state to RowStatus.b, and DrainResults
                // consumes the remaining results before the exception is rethrown.
                a(RowStatus.b);
                DrainResults(true);
                throw;
            }
        }

        /// <summary>
        /// Builds one ColumnMetadata per column from the buffered fields and also stores the array
        /// on A_0.Columns. The loop ends early when MoveNext returns true.
        /// </summary>
        public ColumnMetadata[] ReadColumnDefinitions(BufferedDataReader A_0, int A_1)
        {
            var local_0 = new ColumnMetadata[A_1];
            ((ResultSetBaseType)A_0).Columns = local_0;
            int local_1;
            int local_2;
            byte[] local_4;
            if (IsProtocol41())
            {
                for (var local_5 = 0; local_5 < A_1; ++local_5)
                {
                    if (A_0.MoveNext())
                        break;
                    // Under bit 512, field 0 is decoded and discarded and fields 1-5 are text.
                    // Field 6 holds fixed-width values: two bytes at 0, four bytes at 2, a type
                    // byte at 6, two bytes at 7 and one byte at 9. The slots filled from local_18
                    // and local_19 always get an empty string and 0.
                    MySqlValueReader local_6 = MySqlValueReader.GetInstance(MySqlFieldType.String, false, GetEncoding());
                    local_4 = A_0.GetBuffer(0, out local_1, out local_2);
                    local_6.GetString(local_4, local_1, local_2);
                    local_4 = A_0.GetBuffer(1, out local_1, out local_2);
                    string local_7 = local_6.GetString(local_4, local_1, local_2);
                    local_4 = A_0.GetBuffer(2, out local_1, out local_2);
                    string local_8 = local_6.GetString(local_4, local_1, local_2);
                    local_4 = A_0.GetBuffer(3, out local_1, out local_2);
                    string local_9 = local_6.GetString(local_4, local_1, local_2);
                    local_4 = A_0.GetBuffer(4, out local_1, out local_2);
                    string local_10 = local_6.GetString(local_4, local_1, local_2);
                    local_4 = A_0.GetBuffer(5, out local_1, out local_2);
                    string local_11 = local_6.GetString(local_4, local_1, local_2);
                    MySqlValueReader local_12 = MySqlValueReader.GetInstance(MySqlFieldType.Long, false, GetEncoding());
                    local_4 = A_0.GetBuffer(6, out local_1, out local_2);
                    int local_13 = local_12.GetInt16(local_4, local_1, 2);
                    int local_14 = local_12.GetInt32(local_4, local_1 + 2, 4);
                    MySqlFieldType local_15 = (MySqlFieldType)local_12.l(local_4, local_1 + 6, 1);
                    int local_16 = local_12.GetInt16(local_4, local_1 + 7, 2);
                    int local_17 = local_12.l(local_4, local_1 + 9, 1);
                    var local_18 = "";
                    int local_19 = 0;
                    local_0[local_5] = new ColumnMetadata(local_10, local_11, local_8, local_9, local_7, local_15, local_18, local_19, local_14, local_17, local_16, local_13, k(), m(), true, l());
                }
            }
            else
            {
                for (var local_20 = 0; local_20 < A_1; ++local_20)
                {
                    if (A_0.MoveNext())
                        break;
                    // In the older layout, field 2 is a 3-byte value read by ReadUInt24, field 3
                    // is one type byte, and field 4 holds the flags and then one more byte.
                    MySqlValueReader local_21 = MySqlValueReader.GetInstance(MySqlFieldType.String, false, GetEncoding());
                    local_4 = A_0.GetBuffer(0, out local_1, out local_2);
                    string local_22 = local_21.GetString(local_4, local_1, local_2);
                    local_4 = A_0.GetBuffer(1, out local_1, out local_2);
                    string local_23 = local_21.GetString(local_4, local_1, local_2);
                    local_4 = A_0.GetBuffer(2, out local_1, out local_2);
                    int local_24 = MySqlValueReader.ReadUInt24(local_4, local_1);
                    local_4 = A_0.GetBuffer(3, out local_1, out local_2);
                    var local_25 = (MySqlFieldType)(int)local_4[local_1];
                    local_4 = A_0.GetBuffer(4, out local_1, out local_2);
                    int local_26;
                    int local_27;
                    // With bit 4, the flags take two bytes, low byte first: 03 40 02 gives 0x4003
                    // = 16387 and then 2. Without bit 4, 03 40 gives 3 and 0x40 = 64.
                    if ((serverCapabilities & 4UL) != 0UL)
                    {
                        local_26 = (int)local_4[local_1 + 1] * 256 + (int)local_4[local_1];
                        local_27 = (int)local_4[local_1 + 2];
                    }
                    else
                    {
                        local_26 = (int)local_4[local_1];
                        local_27 = (int)local_4[local_1 + 1];
                    }
                    local_0[local_20] = new ColumnMetadata(local_23, "", local_22, local_22, "", local_25, "", local_27, local_24, 0, local_26, 0, k(), m(), false, l());
                }
            }
            return local_0;
        }

        /// <summary>
        /// Depends only on bit 512 of serverCapabilities, which Connect sets from the handshake, so
        /// it is false before Connect has run.
        /// </summary>
        public bool IsProtocol41()
        {
            return (serverCapabilities & 512UL) != 0UL;
        }

        /// <summary>
        /// Sends the name in the current encoding and reads the reply. can is updated only after
        /// the reply succeeds, so a failure keeps the old database name.
        /// </summary>
        public override void ChangeDatabase(string A_0)
        {
            var local_0 = GetEncoding().GetBytes(A_0);
            f();
            SendCommandPayload(CommandType2.c, local_0, local_0.Length, false);
            a(RowStatus.a);
            can = A_0;
        }

        /// <summary>
        /// Any exception, whether a server error or a stream failure, becomes false. The state
        /// stays as the failed call left it.
        /// </summary>
        public override bool Ping()
        {
            try
            {
                f();
                SendCommandPayload(CommandType2.o, null, 0, false);
                a(RowStatus.a);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the whole login in order: argument defaults, opening the stream, the handshake,
        /// flags and charset, optional TLS, then authentication. Empty host, user, password and
        /// database fall back to the stored values, and port 0 falls back to the stored port. For
        /// transports a and b, localhost and 3306 are the last resort. Transport e is refused
        /// before any I/O, and A_5 reaches the stream only for transports d and f, in different
        /// argument positions.
        /// </summary>
        public override void Connect(string A_0, string A_1, string A_2, string A_3, int A_4, string A_5, int A_6, SshOptions A_7, SslSettings A_8, global::Devart.Common.LoginInfo A_9, global::Devart.Common.ConnectionOptions A_10, global::Devart.Common.HttpTunnelOptions A_11, int A_12)
        {
            f();
            var local_0 = PacketStream;
            // j() is saved before b(false). The saved value later decides whether bit 32 is
            // requested and whether b(true) is restored after authentication.
            bool local_1 = local_0.j();
            local_0.b(false);
            var local_2 = "";
            global::Devart.Data.MySql.Authentication.AuthenticationData local_3;
            local_3 = new global::Devart.Data.MySql.Authentication.AuthenticationData();
            local_0.a(n());
            local_0.a(o());
            if (A_0 == null || A_0.Length == 0)
                A_0 = host;
            if (A_1 == null || A_1.Length == 0)
                A_1 = userId;
            if (A_2 == null || A_2.Length == 0)
                A_2 = password;
            if (A_3 == null || A_3.Length == 0)
                A_3 = can;
            if (A_4 == 0)
                A_4 = port;
            // Status starts as ServerStatusFlags.b and is replaced when the extended handshake
            // part is present.
            Status = ServerStatusFlags.b;
            if (transport == TransportType.e)
                throw new MySqlError(2003, ErrorClassifier.a(2003, A_0, 10061) + ": Memory protocol is not supported.");
            if (transport == TransportType.a || transport == TransportType.b)
            {
                if (A_4 == 0)
                    A_4 = 3306;
                if (A_0 == null || A_0.Length == 0)
                    A_0 = "localhost";
            }
            try
            {
                local_0.a(A_0, A_4, connectionTimeout, A_8, A_7, A_9, A_10, A_11, transport == TransportType.d ? A_5 : null, transport == TransportType.f ? A_5 : null, A_12);
            }
            catch (global::Devart.Common.HttpScriptException ex)
            {
                // Open failures are mapped by type. Proxy script errors give 2003 with the proxy
                // text, cipher errors give an SSH message, and TLS authentication errors give
                // 2026.
                throw new MySqlError(2003, ErrorClassifier.a(2003, A_0, 10061) + "\r\nProxy: " + ex.Message);
            }
            catch (global::Devart.Security.Ssh.UnsupportedCipherException ex)
            {
                a(RowStatus.f);
                throw new MySqlError(0, string.Format("Can't connect to SSH server on '{0}'", A_7 != null && A_7.a() != "" ? A_7.a() : A_0) + ":\r\n" + ex.Message);
            }
            catch (global::System.Security.Authentication.AuthenticationException ex)
            {
                a(RowStatus.f);
                throw new MySqlError(2026, ErrorClassifier.a(2026, 2026) + ":\r\n" + ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                a(RowStatus.f);
                // Here, SSL settings win over SSH unless the error is a TunnelException. An SSH
                // message is used for a non-tunnel error or a tunnel error tagged
                // ConnectoToSSHServer, and everything else becomes 2003.
                if (A_8 != null && !(ex is global::Devart.Common.TunnelException))
                {
                    throw new MySqlError(2026, ErrorClassifier.a(2026, 2026) + ":\r\n" + ex.Message, ex);
                }
                else if ((A_7 != null) && ((!(ex is global::Devart.Common.TunnelException)) || (ex is global::Devart.Common.TunnelException) && ((global::Devart.Common.TunnelException)ex).a() == "ConnectoToSSHServer"))
                {
                    throw new MySqlError(0, string.Format("Can't connect to SSH server on '{0}'", A_7.a()) + ":\r\n" + ex.Message);
                }
                else                
                {
                    throw new MySqlError(2003, ErrorClassifier.a(2003, A_0, 10061) + ":\r\n" + ex.Message, ex);
                }
            }
            local_0.f();
            // The value from o() must equal ExpectedProtocolVersion, or the connect ends with 2007
            // before any flags are sent.
            if (local_0.o() != ExpectedProtocolVersion)
                throw new MySqlError(2007);
            ServerVersion = local_0.u();
            caj = local_0.s();
            dataSource = A_0 + " via TCP/IP";
            // These are the first 8 challenge bytes. The plugin name stays mysql_old_password
            // unless the longer handshake block below is present.
            local_0.e(scramble, 0, 8);
            local_2 = "mysql_old_password";
            // i() and k() are read once. Each optional block is read only when local_4 reaches
            // local_5 plus 1, 18 or 30, so a short handshake skips the later parts.
            int local_4 = local_0.i();
            int local_5 = local_0.k();
            local_0.b(local_0.k() + 1);
            if (local_4 >= local_5 + 1)
                serverCapabilities = (ulong)local_0.q();
            local_0.d(IsProtocol41());
            if (local_4 >= local_5 + 18)
            {
                serverCharsetId = local_0.o();
                Status = (ServerStatusFlags)local_0.p();
                uint local_6 = (uint)local_0.q();
                // Shifting the extended value to bit 16 and up keeps both capability halves in one
                // field.
                serverCapabilities |= (ulong)local_6 << 16;
                local_0.b(local_5 + 18 + 1);
            }
            // The threshold is 18 + 20 - 8 = 30, and past it the last 12 challenge bytes follow.
            // With them, the plugin is the name sent by the server when bit 524288 is set, else
            // mysql_native_password. Without them, bit 0x8000 is cleared, which later makes any
            // SSL request fail with 2026.
            if (local_4 >= local_5 + 18 + 20 - 8)
            {
                local_0.e(scramble, 8, 12);
                local_3.i = true;
                local_0.b(local_0.k() + 1);
                if ((serverCapabilities & 524288) != 0)
                    local_2 = local_0.u();
                else
                    local_2 = "mysql_native_password";
            }
            else
                serverCapabilities &= 0xFFFFFFFFFFFF7FFF;
            host = A_0;
            port = A_4;
            local_0.m();
            A_6 |= clientFlags | 107141 | 512;
            if (A_3 != null && A_3.Length != 0)
                A_6 |= 8;
            // -2593 is ~2592, which clears bits 32, 512 and 2048, and the right-hand term puts
            // each one back only if serverCapabilities has it. Example: a server without bit 512
            // leaves A_6 without it, so the older login packet below is used. Bit 32 then returns
            // when j() was true.
            A_6 = A_6 & -2593 | (int)(A_6 & (long)(serverCapabilities | (ulong)0x400));
            if (local_1)
                A_6 |= 32;
            if (A_8 != null)
            {
                if ((serverCapabilities & 32768UL) != 0UL)
                    A_6 |= 2048;
                else
                    throw new MySqlError(2026, ErrorClassifier.a(2026, 2026) + ": Requested server doesn't support secure connection.");
            }
            A_6 |= 0x20000;
            if ((serverCapabilities & 524288) != 0)
                A_6 |= 524288;
            // can takes the requested database only when the server has bit 8.
            if ((serverCapabilities & 8) != 0 && ! string.IsNullOrEmpty(A_3))
                can = A_3;
            var local_7 = false;
            int local_8 = 0;
            // DefaultId takes the server's handshake charset. NoneId and UnknownId send a fixed id
            // (8, or the utf8 collation that ResolveCharsetId gives for an empty name) while
            // charsetId itself becomes 0.
            charsetId = ResolveCharsetId(charset, unicode, ServerVersion);
            if (charsetId == CharsetMap.DefaultId)
                charsetId = serverCharsetId;
            else if (charsetId == CharsetMap.NoneId || charsetId == CharsetMap.UnknownId)
            {
                local_8 = charsetId == CharsetMap.NoneId ? 8 : ResolveCharsetId(string.Empty, unicode, ServerVersion);
                charsetId = 0;
                local_7 = true;
            }
            // The login layout follows the final bit 512. The 4.1 form passes the flags and
            // 0x40000000 to f(), then the charset byte and 23 zero bytes to a(). The older form
            // passes the flags to d() and 0 to e(), and only sets the local encoding.
            if ((A_6 & 512) != 0)
            {
                local_0.f(A_6);
                local_0.f(0x40000000);
                if (local_7)
                {
                    local_0.a((byte)local_8);
                    SetEncoding(unicode ? System.Text.Encoding.UTF8 : CharsetMap.GetEncodingById(0));
                }
                else
                {
                    local_0.a((byte)charsetId);
                    SetEncoding(CharsetMap.GetEncodingById(charsetId));
                }
                local_0.a(new byte[23]);
            }
            else
            {
                local_0.d(A_6);
                local_0.e(0);
                // Without the 4.1 form, the encoding follows a positive charsetId first, then the
                // compatibility choice, then id 0 for an empty name, and otherwise the configured
                // name.
                if (charsetId > 0)
                    SetEncoding(CharsetMap.GetEncodingById(charsetId));
                else if (local_7)
                    SetEncoding(unicode ? System.Text.Encoding.UTF8 : CharsetMap.GetEncodingById(0));
                else if (charset == string.Empty)
                    SetEncoding(CharsetMap.GetEncodingById(0));
                else
                    SetEncoding(CharsetMap.GetEncodingByName(charset));
            }
            // Saving the sent flags here means the next Connect starts from these bits.
            clientFlags = A_6;
            // TLS setup runs through c() and aa() after the login header and before
            // authentication, and any failure there becomes 2026.
            if ((A_6 & 2048) != 0)
            {
                try
                {
                    local_0.c();
                    local_0.aa();
                    local_3.j = true;
                }
                catch (Exception ex)
                {
                    throw new MySqlError(2026, ErrorClassifier.a(2026, 2026) + ":\r\n" + ex.Message, ex);
                }
            }
            try
            {
                local_3.b = A_1;
                local_3.c = A_2;
                local_3.f = serverCapabilities;
                local_3.h = scramble;
                local_3.d = A_3;
                local_3.g = GetEncoding();
                local_3.e = local_2;
                Authenticate(local_3);
                // The j() state saved at the start is restored only after authentication has
                // succeeded.
                if (local_1)
                    local_0.b(true);
                local_0.b();
            }
            catch (Exception ex)
            {
                // A MySqlError is rethrown unchanged unless its code is 2013. In that case its
                // inner exception is mapped instead, to an SSH message, to 2026 for TLS failures,
                // or to 2003 'Authentication failed'.
                if (ex is MySqlError)
                {
                    if (((MySqlError)ex).a() != 2013)
                    {
                        throw;
                    }
                    ex = ex.InnerException;
                }
                if (ex is global::Devart.Security.Ssh.UnsupportedCipherException)
                {
                    throw new MySqlError(0, string.Format("Can't connect to SSH server on '{0}'", (object)(A_7 != null && A_7.a() != "" ? A_7.a() : A_0)) + ":\r\n" + ex.Message);
                }
                if (ex is global::System.Security.Authentication.AuthenticationException)
                {
                    throw new MySqlError(2026, ErrorClassifier.a(2026, (object)2026) + ":\r\n" + ex.Message, ex.InnerException);
                }
                throw new MySqlError(2003, ErrorClassifier.a(2003, (object)A_0, (object)10061) + ": Authentication failed.", ex);
            }
            // RowStatus.a is reached only when every earlier step succeeded.
            a(RowStatus.a);
        }

        public override ResultSetBase CreateStatement(byte[] A_0, int A_1)
        {
            // Creates a ParamResultReader bound to this session and lets its SendCommand handle
            // the A_1 bytes of A_0.
            var local_0 = new ParamResultReader(this);
            local_0.SendCommand(A_0, A_1);
            return local_0;
        }

        /// <summary>
        /// When more results are already flagged, nothing is sent and the next result of the
        /// earlier statement is read instead. Otherwise only A_1 - 1 bytes of A_0 are sent. A_2
        /// picks a fully buffered reader or a streaming one. A row-count reply returns null, with
        /// cam 0 and state RowStatus.a.
        /// </summary>
        public override ResultSetBaseType ExecuteQuery(byte[] A_0, int A_1, bool A_2, string A_3)
        {
            statementText = A_3;
            f();
            if (!HasMoreResults())
                SendCommandPayload(CommandType2.d, A_0, A_1 - 1, true);
            ColumnMetadata[] local_0;
            int local_1;
            ReadResultHeader(out local_0, out local_1, global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.a(A_3));
            var local_2 = A_2 ? CreateBufferedResult(local_0, local_1) : CreateStreamingResult(local_0, local_1);
            cam = local_2 == null ? 0 : local_2.RowCount();
            if (local_2 == null)
                a(RowStatus.a);
            return local_2;
        }

        /// <summary>
        /// Null columns mean a row-count reply. Otherwise the state must be RowStatus.b or error
        /// 2014 is raised. All rows are read here, so the state is RowStatus.a when the reader is
        /// returned, and a read failure clears the more-results flag before rethrowing.
        /// </summary>
        private ResultSetBaseType CreateBufferedResult(ColumnMetadata[] A_0, int A_1)
        {
            if (A_0 == null)
                return (ResultSetBaseType)null;
            if (i() != RowStatus.b)
                throw new MySqlError(2014);
            var local_0 = new BufferedDataReader(this, A_0, A_1, false);
            try
            {
                local_0.BufferRows();
            }
            catch
            {
                Status &= ~ServerStatusFlags.d;
                throw;
            }
            a(RowStatus.a);
            return local_0;
        }

        /// <summary>
        /// Makes the same checks as CreateBufferedResult, but no rows are read here and the state
        /// becomes RowStatus.c.
        /// </summary>
        private ResultSetBaseType CreateStreamingResult(ColumnMetadata[] A_0, int A_1)
        {
            if (A_0 == null)
                return (ResultSetBaseType)null;
            if (i() != RowStatus.b)
                throw new MySqlError(2014);
            var local_0 = new BufferedDataReader(this, A_0, A_1, false);
            a(RowStatus.c);
            return local_0;
        }

        /// <summary>
        /// Queues the reader's statement id for CloseStatements instead of sending anything, and
        /// readers with id -1 are skipped. When the array is full it doubles, so the ninth id grows
        /// 8 slots to 16. Only the id that makes the count 1 re-registers the object for
        /// finalization, and Disconnect suppresses that again.
        /// </summary>
        public override void ReleaseStatement(ResultSetBase A_0)
        {
            var local_0 = (ParamResultReader)A_0;
            if (local_0.GetStatementId() == -1)
                return;

            object obj = pendingStatements.SyncRoot;
            Monitor.Enter(obj);
            try
            {
                if (cak == pendingStatements.Length)
                {
                    var local_2 = new int[pendingStatements.Length * 2];
                    Array.Copy(pendingStatements, 0, local_2, 0, cak);
                    pendingStatements = local_2;
                }
                pendingStatements[cak++] = local_0.GetStatementId();
                local_0.ResetStatementId();
                if (cak != 1)
                    return;
                GC.ReRegisterForFinalize(this);
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Under the same lock as ReleaseStatement, builds one packet per queued id with command
        /// byte 25 followed by the id. The count then returns to 0, and an array of 128 slots or
        /// more is replaced with a fresh 8-slot one.
        /// </summary>
        protected override void CloseStatements()
        {
            object obj = pendingStatements.SyncRoot;
            Monitor.Enter(obj);
            try
            {
                if (cak <= 0)
                    return;
                for (int A_0 = 0; A_0 < cak; ++A_0)
                {
                    PacketStream.n();
                    PacketStream.a((byte)25);
                    PacketStream.f(pendingStatements[A_0]);
                    PacketStream.d();
                }
                if (pendingStatements.Length >= 128)
                    pendingStatements = new int[8];
                cak = 0;
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Has an empty body, so all three arguments are ignored.
        /// </summary>
        public override void ResetConnection(string A_0, string A_1, string A_2)
        {
        }

        /// <summary>
        /// Lets other code set cal and cam directly; otherwise ReadResultHeader, ExecuteQuery and
        /// ExecuteEmptyUpdate fill them.
        /// </summary>
        public void SetRowCounters(long A_0, long A_1)
        {
            cal = A_0;
            cam = A_1;
        }

        /// <summary>
        /// Lower-cases the text and splits it on 'collate'. 'UTF8MB4 COLLATE utf8mb4_bin' gives
        /// 'utf8mb4 ' and ' utf8mb4_bin', and each part is trimmed of spaces, quotes and backticks
        /// before lookup. Only charsetId and the encoding change; nothing is sent to the server.
        /// </summary>
        public override void ApplyCollation(string A_0)
        {
            var local_0 = A_0.ToLower().Split(new[]
            {
                "collate"
            }, StringSplitOptions.RemoveEmptyEntries);
            int local_1 = global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.g(ServerVersion);
            if (local_0.Length > 1)
                charsetId = CharsetMap.ResolveCollationIdForCharset(local_0[0].Trim(' ', '\'', '`', '"'), local_1, local_0[1].Trim(' ', '\'', '`', '"'));
            else
                charsetId = CharsetMap.ResolveCollationId(local_0[0].Trim(' ', '\'', '`', '"'), local_1);
            SetEncoding(CharsetMap.GetEncodingById(charsetId));
        }

        public override long LastInsertId()
        {
            return lastInsertId;
        }

        public override string InfoMessage()
        {
            return info;
        }

        public override int ThreadId()
        {
            return caj;
        }

        public override string ServerVersionText()
        {
            return ServerVersion;
        }

        public override string ProtocolVersion()
        {
            return ExpectedProtocolVersion.ToString();
        }

        /// <summary>
        /// Returns the fixed text "4.1", not the version the server reported.
        /// </summary>
        public override string ServerVersion2()
        {
            return "4.1";
        }

        /// <summary>
        /// Sends the command and reads the reply text. The state returns to RowStatus.a even when
        /// sending or reading throws.
        /// </summary>
        public override string Statistics()
        {
            string A_0;
            f();
            try
            {
                SendCommandPayload(CommandType2.j, null, 0, false);
                A_0 = PacketStream.h(PacketStream.i());
            }
            finally
            {
                a(RowStatus.a);
            }
            return A_0;
        }

        public override string DataSource()
        {
            return dataSource;
        }

        public override int SessionId()
        {
            return sessionId;
        }

        public override void SetSessionId(int A_0)
        {
            sessionId = A_0;
        }

        public override void SetTransport(TransportType A_0)
        {
            transport = A_0;
        }

        public override void SetCompressed(bool A_0)
        {
            PacketStream.b(A_0);
        }

        /// <summary>
        /// The next Connect passes this value when opening the stream; the default is 20.
        /// </summary>
        public override void SetTimeout(int A_0)
        {
            connectionTimeout = A_0;
        }

        /// <summary>
        /// Tests ServerStatusFlags.d in Status. The handshake, ProcessOkPacket and ReadStatusFields
        /// overwrite Status, and several error paths clear this bit.
        /// </summary>
        public override bool HasMoreResults()
        {
            return (Status & ServerStatusFlags.d) != 0;
        }

        /// <summary>
        /// The encoding is kept on PacketStream rather than in this class, so GetEncoding and
        /// SetEncoding both go through it.
        /// </summary>
        public override System.Text.Encoding GetEncoding()
        {
            return PacketStream.z();
        }

        public override void SetEncoding(System.Text.Encoding A_0)
        {
            PacketStream.b(A_0);
        }

        public override int GetCharsetId()
        {
            return charsetId;
        }

        public override void SetCharsetId(int A_0)
        {
            charsetId = A_0;
        }

        public override int ServerCharsetId()
        {
            return serverCharsetId;
        }

        /// <summary>
        /// Maps the configured name to an id for the server version given by CollationHelper.g.
        /// With A_1 true, 'compatibility' gives UnknownId and any other name the utf8 collation.
        /// Otherwise an empty name gives NullCharsetId, 'auto' DefaultId, 'compatibility' NoneId,
        /// and other names their own collation. Keyword checks ignore case.
        /// </summary>
        private int ResolveCharsetId(string A_0, bool A_1, string A_2)
        {
            int charsetCode = global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.g(A_2);
            int local_2;
            if (A_1)
            {
                if (A_0.ToLower() == "compatibility")
                    local_2 = CharsetMap.UnknownId;
                else
                    local_2 = CharsetMap.ResolveCollationId("utf8", charsetCode);
            }
            else if (A_0 != string.Empty)
            {
                if (A_0.ToLower() == "auto")
                    local_2 = CharsetMap.DefaultId;
                else if (A_0.ToLower() == "compatibility")
                    local_2 = CharsetMap.NoneId;
                else
                    local_2 = CharsetMap.ResolveCollationId(A_0, charsetCode);
            }
            else
                local_2 = CharsetMap.NullCharsetId;
            return local_2;
        }

        /// <summary>
        /// Reads the file into the buffer at offset 11, at most 8181 bytes at a time, so data never
        /// passes byte 8192. Each chunk goes to PacketStream.b with its length, then the empty
        /// 11-byte buffer follows. A 20000-byte file gives 8181, 8181 and 1638, and an empty file
        /// sends only the empty buffer. Any failure becomes a MySqlError carrying the message.
        /// </summary>
        private void LoadLocalFile(string A_0)
        {
            var A_1 = new byte[8192];
            long A_2 = 0L;
            try
            {
                using (var local_0 = new FileStream(A_0, FileMode.Open, FileAccess.Read))
                {
                    A_2 = local_0.Length;
                    while (A_2 > 0L)
                    {
                        int local_1 = local_0.Read(A_1, 11, (int)(A_2 > 8181L ? 8181L : A_2));
                        PacketStream.b(A_1, local_1);
                        A_2 -= (long)local_1;
                    }
                    PacketStream.b(new byte[11], 0);
                }
            }
            catch (Exception ex)
            {
                throw new MySqlError(0, string.Format("Error during loading data: {0}.", (object)ex.Message));
            }
        }

        public void LoadData(Stream A_0)
        {
            // Uses the full Length as the byte count, while reading starts at the stream's current
            // position.
            LoadDataStream(A_0, 0, (int)A_0.Length);
        }

        /// <summary>
        /// Sends up to A_2 bytes in the same 8181-byte chunks at offset 11 as LoadLocalFile and
        /// stops early when Read returns 0. It adds no closing empty buffer; ExecuteEmptyUpdate
        /// passes that one.
        /// </summary>
        public void LoadDataStream(Stream A_0, int A_1, int A_2)
        {
            var A_3 = new byte[8192];
            long A_4 = A_2;
            try
            {
                while (A_4 > 0L)
                {
                    int local_0 = A_0.Read(A_3, 11, (int)(A_4 > 8181L ? 8181L : A_4));
                    if (local_0 <= 0)
                        break;
                    PacketStream.b(A_3, local_0);
                    A_4 -= (long)local_0;
                }
            }
            catch (Exception ex)
            {
                throw new MySqlError(0, string.Format("Error during loading data: {0}.", (object)ex.Message));
            }
        }

        /// <summary>
        /// Passes the empty 11-byte buffer to PacketStream.b, then expects a row-count reply, and
        /// any other first value raises 2014. It returns the row count, also stored in cal, after
        /// updating the last insert id, status and info as ReadResultHeader does.
        /// </summary>
        public long ExecuteEmptyUpdate()
        {
            PacketStream.b(new byte[11], 0);
            try
            {
                PacketStream.f();
            }
            catch (MySqlError e)
            {
                if (!ErrorClassifier.a(e))
                    a(RowStatus.a);
                throw;
            }
            if ((int)PacketStream.w() != 0)
                throw new MySqlError(2014);
            cal = PacketStream.w();
            lastInsertId = PacketStream.w();
            ReadStatusFields();
            info = PacketStream.u();
            a(RowStatus.a);
            return cal;
        }

        /// <summary>
        /// Sends the statement and requires the -1 reply, raising 2014 otherwise. The file name in
        /// that reply is read and dropped, and the state becomes RowStatus.g.
        /// </summary>
        public void SendData(byte[] A_0, int A_1)
        {
            f();
            SendCommandPayload(CommandType2.d, A_0, A_1, false);
            if ((int)PacketStream.w() != -1)
                throw new MySqlError(2014);
            PacketStream.u();
            a(RowStatus.g);
        }

        /// <summary>
        /// Runs the plugin chosen by A_0.e, and a result of 0 ends successfully. 0xFE starts a
        /// second round: czu is cleared and a new name is chosen, mysql_old_password when i() is 1,
        /// the name from the packet with bit 524288, else mysql_native_password. That second plugin
        /// must return 0. An unknown name at either step raises InvalidOperationException.
        /// </summary>
        private void Authenticate(global::Devart.Data.MySql.Authentication.AuthenticationData A_0)
        {
            A_0.czu = true;
            var local_0 = global::Devart.Data.MySql.Authentication.AuthenticationPluginFactory.a(PacketStream, A_0);
            if (local_0 == null)
                throw new InvalidOperationException(string.Format("Unknown authentication plugin '{0}'.", A_0.e));
            int local_1 = local_0.Authenticate();
            if (local_1 == 0)
                return;
            if (local_1 == 0xFE)
            {
                A_0.czu = false;
                if (PacketStream.i() == 1)
                    A_0.e = "mysql_old_password";
                else if ((serverCapabilities & 524288) != 0)
                    A_0.e = PacketStream.u();
                else
                    A_0.e = "mysql_native_password";
                var local_2 = global::Devart.Data.MySql.Authentication.AuthenticationPluginFactory.a(PacketStream, A_0);
                if (local_2 == null)
                    throw new InvalidOperationException(string.Format("Unknown authentication plugin '{0}'.", A_0.e));
                int local_3 = local_2.Authenticate();
                if (local_3 != 0)
                    throw new InvalidOperationException(string.Format("Unexpected authentication response.", new object[0]));
            }
        }
    }
}
