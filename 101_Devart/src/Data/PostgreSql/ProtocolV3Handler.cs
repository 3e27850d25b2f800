/*
 * Runs the version-3 message exchange for a PostgreSQL connection. It frames outgoing messages,
 * performs cleartext, crypt, MD5 and SCRAM-style SHA-256 authentication, prepares, binds and
 * executes statements, and decodes incoming rows, column and parameter descriptions and errors for
 * the base ProtocolHandler's receive loop. Each outgoing message is written between OnMessageType
 * and OnFlush and sent by Flush. A Sync or Flush message followed by ReceiveUntilReady drives the
 * server's replies through HandleMessage, which either consumes a message here or passes it to the
 * base class. Statements are prepared under "PRSTMT" plus the command's cursor name and executed
 * through the unnamed portal. CurrentCommand is shared state: the readers fill its columns, row
 * values and parameter descriptors, and the State set through ChangeState tells callers whether
 * rows are still pending.
 */
namespace Devart.Data.PostgreSql
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlTypes;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Runtime.InteropServices;
    using Devart.Common;

    internal class ProtocolV3Handler : ProtocolHandler
    {
        public ProtocolV3Handler(PostgreSqlConnection connection) : base(connection)
        {
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public override ProtocolVersion Version { get
        {
            return ProtocolVersion.Ver30;
        } }

        /// <summary>
        /// Sends Parse plus Describe and waits on a Sync, so the descriptions have been read before
        /// the state becomes Prepared. On any error the named statement is closed before the
        /// exception is rethrown.
        /// </summary>
        public override void StartCommand(PgSqlResultReader command)
        {
            this.ChangeState(ProtocolState.Preparing, command);
            try
            {
                this.SendParse(this.GetStatementName(command.CursorName()), command.CommandText());
                this.SendSync(true);
            }
            catch (global::System.Exception ex)
            {
                this.CloseStatement(command);
                throw ex;
            }
            this.ChangeState(ProtocolState.Prepared, null);
        }

        /// <summary>
        /// Closes the prepared statement on non-2.0 connections. Any exception from the close is
        /// swallowed, so ending a command never throws.
        /// </summary>
        public override void EndCommand(PgSqlResultReader command)
        {
            try
            {
                if (!this.IsVersion20)
                {
                    this.CloseStatement(command);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Executes the command's portal to get the next batch of rows. RecordTotal sets the batch
        /// size, and 0 is replaced by 100.
        /// </summary>
        public override void OnCommandError(PgSqlResultReader command)
        {
            this.ChangeState(ProtocolState.Executing, command);
            int fetchSize = command.RecordTotal();
            if (fetchSize == 0)
            {
                fetchSize = 100;
            }

            this.SendExecute(this.GetPortalName(command.CursorName()), fetchSize);
            this.FlushAndReceive();
            // Any state other than Fetching, Executing or PortalSuspended (the batch ended with rows
            // still to fetch) means the portal is exhausted, so no more rows are pending.
            if (this.State != ProtocolState.Fetching && this.State != ProtocolState.Executing && this.State != ProtocolState.PortalSuspended)
            {
                this.CurrentCommand.SetHasPendingRows(false);
                // When IsConnected() is false the statement is not closed; a Sync is sent and
                // awaited instead.
                if (command.IsConnected())
                {
                    this.CloseStatement(command);
                    return;
                }

                this.SendSync(true);
            }
        }

        /// <summary>
        /// Binds the command's raw parameter values to the prepared statement and executes the
        /// unnamed portal. With buffered results a fetch size of zero is sent as it is; without
        /// buffering, 0 becomes 100 so rows arrive in batches.
        /// </summary>
        public override void OnCommandCancel(PgSqlResultReader command)
        {
            this.ChangeState(ProtocolState.Executing, command);
            int fetchSize = command.RecordTotal();
            byte[][] parameters = command.RawValues();
            if (!command.BufferResults() && fetchSize == 0)
            {
                fetchSize = 100;
            }

            this.SendBind(command, parameters);
            this.SendExecute(string.Empty, fetchSize);
            // Buffered path: nothing is flushed here. When connected, CloseStatement's Close and
            // waiting Sync, sent only when the command has a cursor name, follow the queued Bind
            // and Execute; otherwise a Sync is sent and awaited.
            if (command.BufferResults())
            {
                if (command.IsConnected())
                {
                    this.CloseStatement(command);
                    return;
                }

                this.SendSync(true);
                return;
            }

            // Streaming path: a Flush message rather than a Sync requests the replies so far. The
            // statement is closed straight away only when the command produced no rows and no
            // result sets.
            this.FlushAndReceive();
            this.CurrentCommand = command;
            if (command.HasNoRows() && command.ResultSetCount() == 0 && command.IsConnected())
            {
                this.CloseStatement(command);
            }
        }

        /// <summary>
        /// Sends a Sync and, if asked, waits until the server is ready. When throwOnError is false
        /// a failure returns false instead of throwing.
        /// </summary>
        public override bool ReadMessages(bool waitForReady, bool throwOnError)
        {
            try
            {
                this.SendSync(waitForReady);
                return true;
            }
            catch
            {
                if (throwOnError)
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// A reset never throws: if the Sync fails, the connection is aborted instead.
        /// </summary>
        public override void OnReset()
        {
            try
            {
                this.SendSync(true);
            }
            catch
            {
                if (this.Connection != null)
                {
                    this.Connection.Abort();
                }
            }
        }

        /// <summary>
        /// The Sync is written by SendSyncMessage without the OnMessageType/OnFlush pair and is
        /// sent at once by Flush. Replies are read only when waitForReady is set.
        /// </summary>
        public void SendSync(bool waitForReady)
        {
            this.SendSyncMessage();
            this.Flush();
            if (waitForReady)
            {
                this.ReceiveUntilReady(false);
            }
        }

        /// <summary>
        /// After the base reset, the prepared statement is closed with errors ignored, the
        /// notifications list is emptied under its lock, and CurrentCommand is cleared.
        /// </summary>
        public override void ResetCommand(PgSqlResultReader command)
        {
            base.ResetCommand(command);
            if (!this.IsVersion20)
            {
                try
                {
                    this.CloseStatement(command);
                }
                catch
                {
                }
            }

            global::System.Collections.ArrayList syncRoot = this.notifications;
            global::System.Threading.Monitor.Enter(syncRoot);
            try
            {
                // For each queued entry, the statement is closed when the command does not use the
                // extended query path. CloseStatement clears the cursor name, so once a close has
                // succeeded, later calls find an empty name and send nothing.
                foreach (object item in this.notifications)
                {
                    string name = (string)item;
                    try
                    {
                        if (!command.UsesExtendedQuery())
                        {
                            this.CloseStatement(command);
                        }
                    }
                    catch
                    {
                    }
                }

                this.notifications.Clear();
            }
            finally
            {
                global::System.Threading.Monitor.Exit(syncRoot);
            }

            base.CurrentCommand = null;
        }

        /// <summary>
        /// Returns the empty name, meaning the unnamed portal, whatever the cursor name is.
        /// </summary>
        private string GetPortalName(string cursorName)
        {
            return "";
        }

        /// <summary>
        /// Sends a function-call message for functionOid with binary arguments and reads the binary
        /// result into result at resultOffset, returning its byte count. Each argument is written
        /// as its length and then its bytes, and a null argument is sent as length -1 with no
        /// bytes. When offsets and lengths are given they select a slice of each argument: offset 4
        /// with length 10 sends bytes 4..13.
        /// </summary>
        internal override int ReadRows(int functionOid, byte[][] arguments, int[] offsets, int[] lengths, byte[] result, int resultOffset)
        {
            OnMessageType('F');
            this.Stream.WriteInt32(functionOid);
            // A single argument format code of 1 applies to every argument.
            this.Stream.WriteInt16((short)1);
            this.Stream.WriteInt16((short)1);
            this.Stream.WriteInt16((short)arguments.Length);
            for (int i = 0; i < arguments.Length; i++)
            {
                if (arguments[i] == null)
                {
                    this.Stream.WriteInt32(-1);
                    continue;
                }

                int offset = 0;
                int length = arguments[i].Length;
                if (offsets != null)
                {
                    offset = offsets[i];
                }

                if (lengths != null)
                {
                    length = lengths[i];
                }

                this.Stream.WriteInt32(length);
                this.Stream.WriteBytesRange(arguments[i], offset, length);
            }

            // Result format code 1 asks for the result in binary.
            this.Stream.WriteInt16((short)1);
            OnFlush();
            this.FlushAndReceive();
            // The first Int32 read is discarded and the second is the result length. The bytes are
            // copied straight into the caller's buffer, so it needs room for resultLength bytes
            // from resultOffset.
            this.Stream.ReadInt32();
            int resultLength = this.Stream.ReadInt32();
            this.Stream.ReadBytes(result, resultOffset, resultLength);
            this.ReceiveUntilReady(true);
            return resultLength;
        }

        /// <summary>
        /// The password is sent as written, inside a single 'p' message.
        /// </summary>
        protected override void SendCleartextPassword(string password)
        {
            OnMessageType('p');
            this.Stream.WriteString(password);
            OnFlush();
            this.Flush();
        }

        /// <summary>
        /// The two salt characters are read from the authentication request still in the stream, so
        /// this runs right after the request code has been read.
        /// </summary>
        protected override void SendCryptPassword(string password)
        {
            byte[] salt = new byte[2];
            salt[0] = (byte)this.Stream.ReadChar();
            salt[1] = (byte)this.Stream.ReadChar();
            OnMessageType('p');
            this.Stream.WriteString(ByteStringHelper.Crypt(Encoding.ASCII.GetString(salt, 0, 2), password));
            OnFlush();
            this.Flush();
        }

        /// <summary>
        /// Reads four salt bytes from the request, hashes them with ComputeMd5Hash, and writes 'p'
        /// followed by the hash directly, without the OnMessageType/OnFlush pair that the other
        /// senders use.
        /// </summary>
        protected override void SendMd5Password(string user, string password)
        {
            byte[] salt = new byte[4];
            salt[0] = (byte)this.Stream.ReadChar();
            salt[1] = (byte)this.Stream.ReadChar();
            salt[2] = (byte)this.Stream.ReadChar();
            salt[3] = (byte)this.Stream.ReadChar();
            byte[] hash = this.ComputeMd5Hash(user, password, salt);
            this.Stream.WriteChar('p');
            this.Stream.WriteBytes(hash);
            this.Flush();
        }

        protected override void SendAuthData(byte[] data)
        {
            OnMessageType('p');
            this.Stream.WriteBytes(data);
            OnFlush();
            this.Flush();
        }

        /// <summary>
        /// SCRAM exchange built on SHA-256. The client-first-bare text is "n=," plus ",r=" ... that
        /// is, "n=,r=" followed by a 24-character nonce cut from a new Guid's hex digits (dashes
        /// removed, starting at the second digit). It is sent after the mechanism name, four zero
        /// bytes and " n,,".
        /// </summary>
        protected override void SendSaslInitial(string mechanism, string user, string password)
        {
            Encoding encoding = System.Text.Encoding.ASCII;
            string clientFirstPrefix = "n=,r=";
            Guid nonceSource = Guid.NewGuid();
            byte[] clientFirstBare = encoding.GetBytes(clientFirstPrefix + nonceSource.ToString().Replace("-", "").Substring(1, 24));
            this.OnMessageType('p');
            this.Stream.WriteBytes(Encoding.ASCII.GetBytes(mechanism));
            this.Stream.WriteBytes(new byte[4]);
            this.Stream.WriteBytes(Encoding.ASCII.GetBytes(" n,,"));
            this.Stream.WriteBytes(clientFirstBare);
            this.OnFlush();
            this.Flush();
            char messageType;
            // Zero bytes between messages are skipped. An 'E' reply is parsed and thrown as a
            // PgSqlException.
            do
            {
                messageType = this.Stream.ReadChar();
                if (messageType == 'E')
                {
                    throw new PgSqlException(ParseMessage(messageType));
                }
            }
            while (messageType == 0);
            int length = this.ReadMessageLength();
            // The authentication code after the length must be 11. Since the length and the code
            // take 4 bytes each, length - 8 is the size of the server-first payload.
            if (this.Stream.ReadInt32() != 11)
            {
                throw new PgSqlException(global::Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.GetString("Unexpected_Auth_Method"));
            }

            byte[] serverFirst = this.Stream.ReadBytes(length - 8);
            string serverFirstText = this.Stream.GetEncoding().GetString(serverFirst);
            // The payload must have at least three comma-separated fields. The first three are
            // read as nonce, salt and iteration count by dropping a two-character prefix from
            // each, so "r=abc,s=xyz,i=4096" gives nonce "abc", base64 salt "xyz" and 4096
            // iterations.
            if (serverFirstText.Split(new char[] { ',' }).Length < 3)
            {
                throw new PgSqlException(global::Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.GetString("Unexpected_Server_Response"));
            }

            string serverNonce = serverFirstText.Split(new char[] { ',' })[0].Substring(2);
            string salt = serverFirstText.Split(new char[] { ',' })[1].Substring(2);
            string iterations = serverFirstText.Split(new char[] { ',' })[2].Substring(2);
            if (string.IsNullOrEmpty(serverNonce) || string.IsNullOrEmpty(salt) || string.IsNullOrEmpty(iterations))
            {
                throw new PgSqlException(global::Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.GetString("Unexpected_Server_Response"));
            }

            byte[] serverNonceBytes = this.Stream.GetEncoding().GetBytes(serverNonce);
            // The salted password is 32 bytes from DeriveKey over the password, the decoded salt
            // and the iteration count. ClientKey is the HMAC of "Client Key" under it, and
            // StoredKey is the SHA-256 hash of ClientKey.
            var saltedPassword = this.DeriveKey(32, this.Stream.GetEncoding().GetBytes(password), System.Convert.FromBase64String(salt), int.Parse(iterations));
            byte[] clientKey;
            using (var clientKeyHmac = new System.Security.Cryptography.HMACSHA256(saltedPassword))
            {
                clientKey = clientKeyHmac.ComputeHash(Encoding.ASCII.GetBytes("Client Key"));
            }

            byte[] storedKey;
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                storedKey = sha.ComputeHash(clientKey);
            }

            // The auth message is client-first-bare, a comma (0x2c), the server-first payload,
            // then ",c=biws,r=" and the server nonce, all copied into one array sized to their
            // total.
            byte[] channelBinding = System.Text.Encoding.ASCII.GetBytes(",c=biws,r=");
            var authMessage = new byte[(clientFirstBare.Length + 1) + serverFirst.Length + channelBinding.Length + serverNonceBytes.Length];
            clientFirstBare.CopyTo(authMessage, 0);
            authMessage[clientFirstBare.Length] = 0x2c;
            serverFirst.CopyTo(authMessage, clientFirstBare.Length + 1);
            channelBinding.CopyTo(authMessage, (clientFirstBare.Length + 1) + serverFirst.Length);
            serverNonceBytes.CopyTo(authMessage, ((clientFirstBare.Length + 1) + serverFirst.Length) + channelBinding.Length);
            byte[] clientSignature;
            using (var signatureHmac = new System.Security.Cryptography.HMACSHA256(storedKey))
            {
                clientSignature = signatureHmac.ComputeHash(authMessage);
            }

            // ClientKey XOR client signature gives the proof sent as p=. clientKey is overwritten
            // in place and is not used afterwards.
            for (int i = 0; i < 32; ++i)
            {
                clientKey[i] = (byte)(clientKey[i] ^ clientSignature[i]);
            }

            this.OnMessageType('p');
            this.Stream.WriteBytes(Encoding.ASCII.GetBytes("c=biws,r="));
            this.Stream.WriteBytes(serverNonceBytes);
            this.Stream.WriteBytes(Encoding.ASCII.GetBytes(",p="));
            this.Stream.WriteBytes(this.Stream.GetEncoding().GetBytes(System.Convert.ToBase64String(clientKey)));
            this.OnFlush();
            this.Flush();
            do
            {
                messageType = this.Stream.ReadChar();
                if (messageType == 'E')
                {
                    throw new PgSqlException(ParseMessage(messageType));
                }
            }
            while (messageType == 0);
            length = this.ReadMessageLength();
            // The code must be 12 here, and the payload that follows is the server-final message.
            if (this.Stream.ReadInt32() != 12)
            {
                throw new PgSqlException(global::Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.GetString("Unexpected_Auth_Method"));
            }

            byte[] serverFinal = this.Stream.ReadBytes(length - 8);
            byte[] serverKey;
            using (var serverKeyHmac = new System.Security.Cryptography.HMACSHA256(saltedPassword))
            {
                serverKey = serverKeyHmac.ComputeHash(Encoding.ASCII.GetBytes("Server Key"));
            }

            byte[] serverSignature;
            using (var serverSignatureHmac = new System.Security.Cryptography.HMACSHA256(serverKey))
            {
                serverSignature = serverSignatureHmac.ComputeHash(authMessage);
            }

            // The server is accepted only if its reply equals "v=" plus the base64 HMAC of the
            // auth message under ServerKey; any difference throws.
            if (this.Stream.GetEncoding().GetString(serverFinal) != "v=" + System.Convert.ToBase64String(serverSignature))
            {
            	throw new PgSqlException("Authentication failed.");
            }
        }

        /// <summary>
        /// PBKDF2 with HMAC-SHA256 keyed by the password. blockSize is the hash size in bytes,
        /// rounded up (32 here), and blockCount is keyLength divided by blockSize, rounded up.
        /// keyLength 32 gives one block, while 40 would give two, with the surplus bytes dropped.
        /// Each block hashes the salt plus a big-endian, 1-based block index, then XORs in
        /// iterations - 1 further chained HMACs.
        /// </summary>
        private byte[] DeriveKey(int keyLength, byte[] password, byte[] salt, int iterations)
        {
            using (var hmac = new System.Security.Cryptography.HMACSHA256(password))
            {
                int blockSize = hmac.HashSize / 8;
                if ((hmac.HashSize & 7) != 0)
                {
                	blockSize = blockSize + 1;
                }

                int blockCount = keyLength / blockSize;
                // A negative keyLength, or one above 4294967295 blocks, throws
                // ArgumentOutOfRangeException.
                if ((keyLength > (4294967295L * blockSize)) || (keyLength < 0))
                {
            		throw new System.ArgumentOutOfRangeException("dklen");
                }

                if (keyLength % blockSize != 0)
                {
                	blockCount = blockCount + 1;
                }

                byte[] block = new byte[salt.Length + 4];
                System.Buffer.BlockCopy(salt, 0, block, 0, salt.Length);
                using (var output = new System.IO.MemoryStream())
                {
                    int blockIndex = 0;
                    while (blockIndex < blockCount)
                    {
                        block[salt.Length] = (byte)(((blockIndex + 1) >> 24) & 0xff);
                        block[salt.Length + 1] = (byte)(((blockIndex + 1) >> 16) & 0xff);
                        block[salt.Length + 2] = (byte)(((blockIndex + 1) >> 8) & 0xff);
                        block[salt.Length + 3] = (byte)((blockIndex + 1) & 0xff);
                        byte[] hash;
                        byte[] accumulated;
                        hash = hmac.ComputeHash(block);
                        // The index bytes are cleared after each use. accumulated starts as the
                        // same array as the first hash, and every later ComputeHash returns a new
                        // array, so accumulated holds the running XOR.
                        System.Array.Clear(block, salt.Length, 4);
                        accumulated = hash;
                        for (int iteration = 1; iteration < iterations; ++iteration)
                        {
                            hash = hmac.ComputeHash(hash);
                            for (int j = 0; j < accumulated.Length; ++j)
                            {
                                accumulated[j] = (byte)(accumulated[j] ^ hash[j]);
                            }
                        }

                        output.Write(accumulated, 0, accumulated.Length);
                        System.Array.Clear(hash, 0, hash.Length);
                        System.Array.Clear(accumulated, 0, accumulated.Length);
                        ++blockIndex;
                    }

                    // Only the first keyLength bytes are returned. The stream's contents and the
                    // block buffer are then overwritten with zeros.
                    byte[] result = new byte[keyLength];
                    output.Position = 0;
                    output.Read(result, 0, keyLength);
                    output.Position = 0;
                    for (long position = 0; position < output.Length; ++position)
                    {
                        output.WriteByte((byte)0);
                    }

                    System.Array.Clear(block, 0, block.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// Starts an outgoing message by writing the type character and calling BeginMessage.
        /// OnFlush closes the message, so every message body is written between the two calls.
        /// </summary>
        protected override void OnMessageType(char messageType)
        {
            this.Stream.WriteChar(messageType);
            this.Stream.BeginMessage();
        }

        protected override void OnFlush()
        {
            this.Stream.EndMessage();
        }

        /// <summary>
        /// The startup packet has no type character, so BeginMessage is called directly. It carries
        /// a fixed Int32 of 196608 and the "user" and "database" name-value pairs, and ends with a
        /// zero character.
        /// </summary>
        protected override void SendStartupPacket(string database, string user)
        {
            this.Stream.BeginMessage();
            this.Stream.WriteInt32(196608);
            this.Stream.WriteString("user");
            this.Stream.WriteString(user);
            this.Stream.WriteString("database");
            this.Stream.WriteString(database);
            this.Stream.WriteChar('\0');
            this.Stream.EndMessage();
            this.Flush();
        }

        /// <summary>
        /// Reads messages that need version-3 handling here and passes the rest to the base
        /// handler. '1', '2' and '3' carry only a length word, which is consumed; true is returned
        /// without calling the base handler.
        /// </summary>
        protected override bool HandleMessage(char messageType, bool fetchAll, bool throwOnError)
        {
            switch (messageType)
            {
                case '2':
                {
                    this.Stream.ReadInt32();
                    return true;
                }

                case '3':
                {
                    this.Stream.ReadInt32();
                    return true;
                }

                case '1':
                {
                    this.Stream.ReadInt32();
                    return true;
                }

                // After the base handler has processed 'C', a non-2.0 command that does not buffer
                // results is moved to the Ready state and false is returned. Otherwise the base
                // handler's result is returned.
                case 'C':
                {
                    bool handled = base.HandleMessage(messageType, fetchAll, throwOnError);
                    if (this.IsVersion20)
                    {
                        return handled;
                    }

                    if (this.CurrentCommand != null && !this.CurrentCommand.BufferResults())
                    {
                        this.ChangeState(ProtocolState.Ready, this.CurrentCommand);
                        return false;
                    }

                    return handled;
                }

                // ReadCopyResponse consumes the format list of a 'G' message before the base
                // handler sees it.
                case 'G':
                {
                    this.ReadCopyResponse();
                    return base.HandleMessage(messageType, fetchAll, throwOnError);
                }

                case 'I':
                case 'K':
                case 'S':
                {
                    this.Stream.ReadInt32();
                    return base.HandleMessage(messageType, fetchAll, throwOnError);
                }

                // A 'Z' message carries the length and one status character, and both are consumed
                // before the base handler runs.
                case 'Z':
                {
                    this.Stream.ReadInt32();
                    this.Stream.ReadChar();
                    return base.HandleMessage(messageType, fetchAll, throwOnError);
                }

                case 't':
                {
                    this.ReadParameterDescription();
                    return true;
                }

                // For 's' on version 3 the base handler still runs, but false is returned whatever
                // its result.
                case 's':
                {
                    if (this.IsVersion20)
                    {
                        return base.HandleMessage(messageType, fetchAll, throwOnError);
                    }
                    else
                    {
                        base.HandleMessage(messageType, fetchAll, throwOnError);
                        return false;
                    }
                }
            }

            return base.HandleMessage(messageType, fetchAll, throwOnError);
        }

        protected override int ReadMessageLength()
        {
            return this.Stream.ReadInt32();
        }

        /// <summary>
        /// Reads the length, the sending process id, the channel name and the payload, and passes
        /// them to Connection.SetSessionInfo.
        /// </summary>
        protected override void ReadNotification()
        {
            this.ReadMessageLength();
            int processId = this.Stream.ReadInt32();
            string channel = this.Stream.ReadNullTerminatedString();
            string payload = this.Stream.ReadNullTerminatedString();
            this.Connection.SetSessionInfo(processId, channel, payload);
        }

        /// <summary>
        /// In a row message the length is followed by an Int16 column count, 6 bytes in all, so
        /// length - 6 is the size of the field data: a length of 26 leaves 20 bytes. A cursor
        /// command does not read the fields here; pendingBuffers is set to the column count and
        /// false is returned.
        /// </summary>
        protected override bool FetchRow(bool fetchAll)
        {
            int length = this.ReadMessageLength() - 6;
            this.Stream.ReadInt16();
            if (this.CurrentCommand.UsesCursor())
            {
                this.pendingBuffers = (int)this.CurrentCommand.ColumnCount();
                return false;
            }

            if (this.CurrentCommand.UsesColumnPairs())
            {
                // In column-pair mode the whole field block is read at once and SplitBinaryRow
                // divides it into per-column values.
                byte[] row = this.Stream.ReadBytes(length);
                this.CurrentCommand.SplitBinaryRow(row, this.CurrentCommand.ColumnCount(), this.CurrentCommand.RowValues());
            }
            else
            {
                // Otherwise each field is a length followed by bytes. A length of -1 marks NULL
                // and adds a null entry, so RowValues gets one entry per column.
                for (int i = 0; i < this.CurrentCommand.ColumnCount(); ++i)
                {
                    int fieldLength = this.Stream.ReadInt32();
                    byte[] field = null;
                    if (fieldLength == -1)
                    {
                        this.CurrentCommand.RowValues().Add(field);
                    }
                    else
                    {
                        field = this.Stream.ReadBytes(fieldLength);
                        this.CurrentCommand.RowValues().Add(field);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the current command's column metadata from a row description. It sets the
        /// column count, a descriptor array, a byte buffer sized at one bit per column rounded up
        /// (10 columns give 2 bytes) and a new row value list.
        /// </summary>
        protected override void ReadRowDescription()
        {
            this.ReadMessageLength();
            this.CurrentCommand.SetColumnCount((int)this.Stream.ReadInt16());
            this.CurrentCommand.SetColumns(new ColumnDescriptor[this.CurrentCommand.ColumnCount()]);
            this.CurrentCommand.SetBuffer(new byte[(this.CurrentCommand.ColumnCount() + 7) / 8]);
            this.CurrentCommand.SetRowValues(new System.Collections.ArrayList());
            int unnamedCount = 0;
            for (int i = 0; i < this.CurrentCommand.ColumnCount(); ++i)
            {
                ColumnDescriptor column = new ColumnDescriptor();
                column.Name = this.Stream.ReadNullTerminatedString();
                // Columns the server leaves unnamed all arrive as "?column?". They are renamed in
                // order to "?column0?", "?column1?" and so on, so every name is distinct.
                if (column.Name == "?column?")
                {
                    column.Name = string.Format("?column{0}?", unnamedCount);
                    ++unnamedCount;
                }

                column.TableOid = this.Stream.ReadInt32();
                column.ColumnIndex = this.Stream.ReadInt16();
                column.TypeOid = this.Stream.ReadInt32();
                column.TypeSize = this.Stream.ReadInt16();
                column.TypeModifier = this.Stream.ReadInt32();
                column.FormatCode = this.Stream.ReadInt16();
                // Columns of the connection's geometry or geography type get data type 17 instead
                // of going through DataTypeMap.
                if (this.Connection != null && (this.Connection.GeometryOid == column.TypeOid || this.Connection.GeographyOid == column.TypeOid))
                {
                    column.DataType = 17;
                }
                else
                {
                    column.DataType = (int)DataTypeMap.GetDataType(column.TypeOid, true);
                }

                // On version 3, and not for Vertica, the server's format code is replaced: types
                // DataTypeMap treats as text get 0 and all others get 1. SendBind later asks for
                // results in these formats.
                if (!this.IsVersion20 && !this.Connection.IsVertica)
                {
                    column.FormatCode = (short)(DataTypeMap.IsTextFormat(column.DataType) ? 0 : 1);
                }

                this.CurrentCommand.Columns()[i] = column;
            }
        }

        /// <summary>
        /// Sends the command text as a simple query; the receive loop handles the replies.
        /// </summary>
        protected override void SendQuery(PgSqlResultReader command)
        {
            this.ChangeState(ProtocolState.Executing, command);
            this.OnMessageType('Q');
            this.Stream.WriteString(command.CommandText());
            this.OnFlush();
            this.Flush();
        }

        /// <summary>
        /// Builds a PgError from an error or notice message. When the length word equals
        /// 1178686529, the rest of the message is read as one text line: "FATA" is prepended, and
        /// the result is split at the first colon into severity and message, or used whole as the
        /// message when it has no colon.
        /// </summary>
        protected override PgError ParseMessage(char messageType)
        {
            string message = string.Empty;
            string severity = ServerTimeZone.SeverityError;
            if (this.ReadMessageLength() == 1178686529)
            {
                string[] parts = ("FATA" + this.Stream.ReadNullTerminatedString()).Split(new char[] { ':' }, 2);
                if (parts.Length == 2)
                {
                    severity = parts[0].Trim();
                    message = parts[1].Trim();
                }
                else
                {
                    message = parts[0].Trim();
                }

                return new PgError(severity, message);
            }

            string code = string.Empty;
            string detail = string.Empty;
            string hint = string.Empty;
            int position = 0;
            string where = string.Empty;
            string file = string.Empty;
            int line = 0;
            string routine = string.Empty;
            string internalPosition = string.Empty;
            string internalQuery = string.Empty;
            string schemaName = string.Empty;
            string tableName = string.Empty;
            string columnName = string.Empty;
            string dataTypeName = string.Empty;
            string constraintName = string.Empty;
            // Otherwise the message is a series of fields, each a type character and a string,
            // ending at a zero character. Unrecognised types are read and ignored, 'P' and 'L' are
            // parsed with int.Parse, and if no 'S' field arrives the severity stays
            // ServerTimeZone.SeverityError.
            while (true)
            {
                char field = this.Stream.ReadChar();
                if (field == 0)
                {
                    break;
                }

                string value = this.Stream.ReadNullTerminatedString();
                switch (field)
                {
                    case 'S':
                    {
                        severity = value;
                        continue;
                    }

                    case 'C':
                    {
                        code = value;
                        continue;
                    }

                    case 'M':
                    {
                        message = value;
                        continue;
                    }

                    case 'D':
                    {
                        detail = value;
                        continue;
                    }

                    case 'H':
                    {
                        hint = value;
                        continue;
                    }

                    case 'P':
                    {
                        position = int.Parse(value);
                        continue;
                    }

                    case 'W':
                    {
                        where = value;
                        continue;
                    }

                    case 'F':
                    {
                        file = value;
                        continue;
                    }

                    case 'L':
                    {
                        line = int.Parse(value);
                        continue;
                    }

                    case 'R':
                    {
                        routine = value;
                        continue;
                    }

                    case 'p':
                    {
                        internalPosition = value;
                        continue;
                    }

                    case 'q':
                    {
                        internalQuery = value;
                        continue;
                    }

                    case 's':
                    {
                        schemaName = value;
                        continue;
                    }

                    case 't':
                    {
                        tableName = value;
                        continue;
                    }

                    case 'c':
                    {
                        columnName = value;
                        continue;
                    }

                    case 'd':
                    {
                        dataTypeName = value;
                        continue;
                    }

                    case 'n':
                    {
                        constraintName = value;
                        continue;
                    }
                }
            }

            // The current command's text is attached when there is one, and an empty string
            // otherwise.
            return new PgError(severity, code, message, detail, hint, position, where, file, line, routine, internalPosition, internalQuery, schemaName, tableName, columnName, dataTypeName, constraintName, this.CurrentCommand != null ? this.CurrentCommand.CommandText() : string.Empty);
        }

        protected override int ReadPacketSize()
        {
            return this.Stream.ReadInt32();
        }

        /// <summary>
        /// Sends a Flush message rather than a Sync, then reads replies until the server is ready.
        /// </summary>
        private void FlushAndReceive()
        {
            this.SendFlushMessage();
            this.Flush();
            this.ReceiveUntilReady(false);
        }

        /// <summary>
        /// Does nothing when the cursor name is empty. Otherwise it sends Close, waits on a Sync
        /// and clears the name, so repeated calls send nothing more.
        /// </summary>
        private void CloseStatement(PgSqlResultReader command)
        {
            if (!string.IsNullOrEmpty(command.CursorName()))
            {
                this.SendClose(this.GetStatementName(command.CursorName()));
                this.SendSync(true);
                command.SetCursorName(string.Empty);
            }
        }

        /// <summary>
        /// Writes a list of format codes. When columns is null or empty, or every code is nonzero,
        /// a single code of 1 stands for all columns; otherwise each column's code is written.
        /// </summary>
        private void WriteFormatCodes(ColumnDescriptor[] columns)
        {
            bool allBinary = true;
            if (columns != null)
            {
                for (int i = 0; i < columns.Length; ++i)
                {
                    if (columns[i].FormatCode == 0)
                    {
                        allBinary = false;
                        break;
                    }
                }
            }

            if (allBinary)
            {
                this.Stream.WriteInt16((short)1);
                this.Stream.WriteInt16((short)1);
                return;
            }

            if (columns == null)
            {
                throw new PgSqlException("Error: SendFormatCodes");
            }

            this.Stream.WriteInt16((short)columns.Length);
            for (int i = 0; i < columns.Length; ++i)
            {
                this.Stream.WriteInt16(columns[i].FormatCode);
            }
        }

        /// <summary>
        /// Consumes a copy response (length, overall format and one format per column) so the
        /// stream sits at the next message. The formats are not kept.
        /// </summary>
        private void ReadCopyResponse()
        {
            this.ReadMessageLength();
            this.Stream.ReadChar();
            short count = this.Stream.ReadInt16();
            short[] formats = new short[count];
            for (int i = 0; i < count; ++i)
            {
                formats[i] = this.Stream.ReadInt16();
            }
        }

        /// <summary>
        /// Fills LastColumns from a parameter description. The count goes into DataIndex, and each
        /// type oid is mapped to a data type, with geometry and geography mapped to 17. On version
        /// 3 each entry also gets format code 0 for text types and 1 otherwise, and SendBind sends
        /// these as the parameter formats.
        /// </summary>
        private void ReadParameterDescription()
        {
            this.ReadMessageLength();
            this.CurrentCommand.SetDataIndex((int)this.Stream.ReadInt16());
            this.CurrentCommand.SetLastColumns(new ColumnDescriptor[this.CurrentCommand.DataIndex()]);
            for (int i = 0; i < this.CurrentCommand.DataIndex(); ++i)
            {
                this.CurrentCommand.LastColumns()[i] = new ColumnDescriptor();
                int typeOid = this.Stream.ReadInt32();
                this.CurrentCommand.LastColumns()[i].TypeOid = typeOid;
                if (this.Connection != null && (this.Connection.GeometryOid == typeOid || this.Connection.GeographyOid == typeOid))
                {
                    this.CurrentCommand.LastColumns()[i].DataType = 17;
                }
                else
                {
                    this.CurrentCommand.LastColumns()[i].DataType = (int)DataTypeMap.GetDataType(typeOid, true);
                }

                if (!this.IsVersion20)
                {
                    this.CurrentCommand.LastColumns()[i].FormatCode = (short)(DataTypeMap.IsTextFormat(this.CurrentCommand.LastColumns()[i].DataType) ? 0 : 1);
                }
            }
        }

        private string GetStatementName(string cursorName)
        {
            // For example, cursor name "c1" gives "PRSTMTc1", and an empty cursor name gives plain
            // "PRSTMT".
            return "PRSTMT" + cursorName;
        }

        /// <summary>
        /// Flush and Sync have no body, only a length of 4 that counts the length field itself, so
        /// they are written without BeginMessage/EndMessage.
        /// </summary>
        private void SendFlushMessage()
        {
            this.Stream.WriteChar('H');
            this.Stream.WriteInt32(4);
        }

        private void SendSyncMessage()
        {
            this.Stream.WriteChar('S');
            this.Stream.WriteInt32(4);
        }

        private void SendClose(string statementName)
        {
            this.OnMessageType('C');
            this.Stream.WriteChar('S');
            this.Stream.WriteString(statementName);
            this.OnFlush();
        }

        /// <summary>
        /// Parse declares no parameter types (the 0) and is followed straight away by a Describe of
        /// the same statement, so the parameter and row descriptions come back with the parse
        /// replies.
        /// </summary>
        private void SendParse(string statementName, string query)
        {
            this.OnMessageType('P');
            this.Stream.WriteString(statementName);
            this.Stream.WriteString(query);
            this.Stream.WriteInt16((short)0);
            this.OnFlush();
            this.OnMessageType('D');
            this.Stream.WriteChar('S');
            this.Stream.WriteString(statementName);
            this.OnFlush();
        }

        /// <summary>
        /// Binds to the unnamed portal. Parameter formats come from LastColumns, each value is sent
        /// as a length plus bytes with -1 for null, and result formats come from Columns. A null
        /// parameters array binds zero values.
        /// </summary>
        private void SendBind(PgSqlResultReader command, byte[][] parameters)
        {
            int count = parameters == null ? 0 : parameters.Length;
            this.OnMessageType('B');
            this.Stream.WriteString(this.GetPortalName(command.CursorName()));
            this.Stream.WriteString(this.GetStatementName(command.CursorName()));
            this.WriteFormatCodes(this.CurrentCommand.LastColumns());
            this.Stream.WriteInt16((short)count);
            for (int i = 0; i < count; ++i)
            {
                byte[] parameter = parameters[i];
                if (parameter != null)
                {
                    this.Stream.WriteInt32(parameter.Length);
                    this.Stream.WriteBytes(parameter);
                    continue;
                }

                this.Stream.WriteInt32(-1);
            }

            this.WriteFormatCodes(this.CurrentCommand.Columns());
            this.OnFlush();
        }

        /// <summary>
        /// maxRows caps the number of rows this Execute returns.
        /// </summary>
        private void SendExecute(string portalName, int maxRows)
        {
            this.OnMessageType('E');
            this.Stream.WriteString(portalName);
            this.Stream.WriteInt32(maxRows);
            this.OnFlush();
        }
    }
}
