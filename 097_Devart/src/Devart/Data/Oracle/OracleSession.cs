/*
 * Manages one database session over a single network stream. It turns a server string into
 * connection addresses, runs the handshake and capability negotiation, and logs on in one or two
 * authentication round trips. After logon it sets up the session with statements, and it also
 * handles commit, rollback, cancel, password change, stored-procedure description and cursor
 * release. WireStream is both the transport and the lock that keeps request/response pairs from
 * interleaving. Connect must run before the authentication requests, and the server version must
 * be known before InitializeSession runs.
 */
using Devart.Data;
using Devart.Common;

using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Threading;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Holds the per-connection protocol state: negotiated protocol version, authentication state
    /// carried between phases, a statement cache and the cursors waiting to be closed.
    /// </summary>
    internal class OracleSession : ConnectionContext2
    {
        /// <summary>
        /// Carries every request and response of the session and is also the lock object; each
        /// round trip locks it so that request and response stay paired.
        /// </summary>
        public ConnectionContext WireStream;
        /// <summary>
        /// Becomes true only after authentication and session initialization succeed; it decides
        /// whether Open does anything and whether Close sends its function-call request.
        /// </summary>
        private bool isLoggedOn;
        /// <summary>
        /// Version from the handshake. For version 6 the capability byte is added to it, so later
        /// checks such as "&gt;= 7" compare against the raised value.
        /// </summary>
        private byte protocolVersion;
        private int connectionTimeout;
        /// <summary>
        /// Kept here and applied to WireStream only before Commit and Rollback, and passed as the
        /// break timeout in Cancel.
        /// </summary>
        private int commandTimeout;
        private string serverVersion;
        /// <summary>
        /// State returned by each authentication response and fed into the next one; Close resets
        /// it to null so the next logon starts fresh.
        /// </summary>
        private byte[] sessionState;
        /// <summary>
        /// Key from the second authentication phase; Open hands it to the stream's encryption only
        /// when the key is non-empty.
        /// </summary>
        private byte[] sessionKey;
        /// <summary>
        /// Disposed and cleared by Close when the session was logged on.
        /// </summary>
        internal OracleStatement ActiveCommand;
        internal OracleStatement PendingCommand;
        /// <summary>
        /// Maps StatementKey (byte-content equality) to CachedStatement; both CreateStatement and
        /// GetOrAddStatement fill it.
        /// </summary>
        private Hashtable statementCache;
        /// <summary>
        /// Single reusable cursor slot handed out by TakeResultState and refilled by ReleaseCursor;
        /// Open seeds it with a blank cursor whose IsNullable is true.
        /// </summary>
        private ColumnMetadata pendingCursor;
        /// <summary>
        /// Cursors whose close is postponed until FlushPendingCursors sends them in one request;
        /// Close discards them.
        /// </summary>
        private List<ColumnMetadata> deferredCursors;

        /// <summary>
        /// Creates the stream and chooses its initial session id. Connect replaces this id only if
        /// it is still 0 after the handshake.
        /// </summary>
        public OracleSession(OracleProviderBase provider)
            : base(provider)
        {
            this.WireStream = new ConnectionContext();
            if (!provider.IsUnicodeSupported())
            {
                // The provider value is cast to ushort, so only its low 16 bits are kept; a result
                // of 0 falls back to the stream's default id.
                ushort sessionId = (ushort)provider.GetRowSize(this);
                if (sessionId == 0) sessionId = ConnectionContext.GetDefaultSessionId();
                this.WireStream.SetSessionId(sessionId);
            }
            else
            {
                this.WireStream.SetSessionId((ushort)1000);
            }

            this.statementCache = new Hashtable();
            this.deferredCursors = new List<ColumnMetadata>();
        }

        /// <summary>
        /// Guard used before any round trip; it throws OracleException 3114 when the stream is not
        /// open.
        /// </summary>
        private void CheckOpen()
        {
            if (!this.WireStream.IsOpen)
            {
                throw new OracleException(3114, ResourceLookup.GetString("ORA03114"));
            }
        }

        #region Parsing
        /// <summary>
        /// Lexer for parenthesized connect descriptors. It returns "(", ")" or "=" as
        /// single-character tokens, or a word made of a run of printable ASCII. At end of input it
        /// sets token to "" and position to -1, and callers check position &lt; 0 for that.
        /// </summary>
        private void ReadToken(StringBuilder text, ref int position, out string token)
        {
            bool comment = false;
            int len = text.Length;
            while (position < len)
            {
                char c = text[position];
                switch (c)
                {
                    // Tab and newline end a '#' comment; a carriage return alone does not.
                    case '\t': case '\n':
                        comment = false;
                        break;
                    case ' ':
                        break;
                    // '#' suppresses only word tokens. The delimiter cases below are checked
                    // first, so "(", ")" and "=" are still returned while a comment is active.
                    case '#':
                        comment = true;
                        break;

                    case '(':
                    case ')':
                    case '=':
                        token = text.ToString(position, 1);
                        position++;
                        return;
                    default:
                        // Control and non-ASCII characters, and any word characters inside a
                        // comment, fall through and are skipped one at a time.
                        if (comment == false && c > ' ' && c < 127)
                        {
                            int start = position;
                            while (position < len)
                            {
                                c = text[position];
                                // Spaces do not end a word, so "HOST = a b" yields "HOST " and "a
                                // b"; that is why callers trim tags and values.
                                if (c < ' ' || c >= 127)
                                    break;
                                if (c == '=' || c == '(' || c == ')')
                                    break;
                                position++;
                            }
                            if (position > start)
                            {
                                token = text.ToString(start, position - start);
                                return;
                            }
                        }
                        break;
                }
                position++;
            }
            token = "";
            position = -1;
        }


        private void ThrowInvalidDescriptor(StringBuilder text)
        {
            throw new OracleException(12154, ResourceLookup.GetString("ORA12154"));
        }

        /// <summary>
        /// Stores a leaf value in the current description. PROTOCOL, HOST and PORT go into the last
        /// address entry, which is copied out, changed and written back at the same index. Unknown
        /// tags are ignored.
        /// </summary>
        private void SetDescriptorValue(string tag, string value, ref DescriptionEntry description)
        {
            value = value.Trim();
            int last = description.Addresses.Count - 1;
            if (tag == "PROTOCOL")
            {
                AddressEntry entry = description.Addresses[last]; entry.Protocol = value; description.Addresses[last] = entry;
                return;
            }
            if (tag == "HOST")
            {
                AddressEntry entry = description.Addresses[last]; entry.Host = value; description.Addresses[last] = entry;
                return;
            }
            if (tag == "PORT")
            {
                AddressEntry entry = description.Addresses[last]; entry.Port = value; description.Addresses[last] = entry;
                return;
            }
            if (tag == "SERVER")
            {
                description.Alias = value;
                return;
            }
            // SID is stored in ServiceName and SERVICE_NAME in InstanceName. ParseServerName
            // follows the same mapping, and Connect reads these fields that way.
            if (tag == "SID")
            {
                description.ServiceName = value;
                return;
            }
            if (tag == "SERVICE_NAME")
            {
                description.InstanceName = value;
                return;
            }                    
        }


        /// <summary>
        /// Recursive-descent parser for one "TAG=value)" or "TAG=(...)...)" section; the caller has
        /// already consumed the opening "(". A tag is pushed onto path while its section is parsed
        /// and popped afterwards. Every malformed token sequence ends in ThrowInvalidDescriptor
        /// (OracleException 12154).
        /// </summary>
        private void ParseSection(StringBuilder text, ref int position, ref List<string> path, ref DescriptionList descriptions)
        {
            string tag;
            this.ReadToken(text, ref position, out tag);
            if (position < 0) this.ThrowInvalidDescriptor(text);
            // Tags are trimmed and upper-cased, so "host" and "HOST" match. Values are only
            // trimmed, never case-folded.
            tag = tag.Trim().ToUpper();

            path.Add(tag);
            // Each DESCRIPTION tag starts a new entry, and later leaf values go to the most
            // recently added one; leaf values seen before any DESCRIPTION are dropped.
            if (tag == "DESCRIPTION")
            {
                descriptions.Add(new DescriptionEntry());
            }

            DescriptionEntry desc;
            if (descriptions.Count > 0)
                desc = descriptions[descriptions.Count - 1];
            else
                desc = null;

            // ADDRESS needs an enclosing DESCRIPTION and appends a blank address that the
            // following PROTOCOL/HOST/PORT leaves fill in.
            if (tag == "ADDRESS")
            {
                if (desc == null) this.ThrowInvalidDescriptor(text);
                desc.Addresses.Add(new AddressEntry());
            }

            string op;
            this.ReadToken(text, ref position, out op);
            if (position < 0 || op != "=") this.ThrowInvalidDescriptor(text);

            string val;
            this.ReadToken(text, ref position, out val);
            if (position < 0) this.ThrowInvalidDescriptor(text);

            // A leaf section has exactly one value token followed by ")". For "(PORT=1521)" the
            // tokens after the tag are "=", "1521" and ")".
            if (val != "(")
            {
                string info = val;
                this.ReadToken(text, ref position, out val);
                if (position < 0 || val != ")") this.ThrowInvalidDescriptor(text);

                if (desc != null)
                    this.SetDescriptorValue(tag, info, ref desc);
            }
            else
            {
                // Nested form: after each child section the next token must be "(" (another
                // sibling) or ")" (end of this section). Example: "(ADDRESS=(HOST=h)(PORT=1))"
                // parses HOST, sees "(", parses PORT, then sees ")".
                do
                {
                    this.ParseSection(text, ref position, ref path, ref descriptions);
                    this.ReadToken(text, ref position, out val);
                    if (position < 0 || (val != "(" && val != ")")) this.ThrowInvalidDescriptor(text);
                } while (val != ")");
            }

            path.RemoveAt(path.Count - 1);
        }

        /// <summary>
        /// Parses a whole descriptor such as
        /// "(DESCRIPTION=(ADDRESS=(HOST=h)(PORT=1521))(CONNECT_DATA=(SID=x)))". An empty or null
        /// input gives an empty list, and exactly one top-level section is allowed.
        /// </summary>
        private DescriptionList ParseDescriptor(string descriptor)
        {
            DescriptionList result = new DescriptionList();
            if (descriptor == null || descriptor.Length == 0)
                return result;

            StringBuilder text = new StringBuilder(descriptor);
            List<string> path = new List<string>();
            int position = 0;
            string op;
            this.ReadToken(text, ref position, out op);
            if (position == -1 || op != "(")
                this.ThrowInvalidDescriptor(text);
            this.ParseSection(text, ref position, ref path, ref result);
            this.ReadToken(text, ref position, out op);
            // Any token left after the top-level section closes is rejected, so two parenthesized
            // groups side by side fail.
            if (position >= 0) this.ThrowInvalidDescriptor(text);

            return result;
        }

        /// <summary>
        /// Splits a plain server string on commas and parses each piece separately, so
        /// "a:1521,b:1522" gives two entries. A trailing comma yields an empty last piece, which
        /// ParseServerName turns into an entry with no address; a null input gives an empty list.
        /// </summary>
        private DescriptionList ParseServerList(string servers)
        {
            DescriptionList result = new DescriptionList();
            if (servers != null)
            {
                int start = 0;
                for (int i = 0; i < servers.Length; i++)
                {
                    if (servers[i] == ',')
                    {
                        result.Add(this.ParseServerName(servers.Substring(start, i - start)));
                        start = i + 1;
                    }
                }
                // The text after the last comma, or the whole string when there is no comma, is
                // always added.
                result.Add(this.ParseServerName(servers.Substring(start, servers.Length - start)));
            }
            return result;
        }

        /// <summary>
        /// Parses "host[:port][/service]" or "host:specifier" into one TCP address plus an optional
        /// SID or service name. It scans right to left and collects at most two suffix parts before
        /// the rest becomes the host. Bracketed text is skipped during the scan, so "[::1]:1521"
        /// yields host "::1" and port "1521".
        /// </summary>
        private DescriptionEntry ParseServerName(string server)
        {
            DescriptionEntry result = new DescriptionEntry();
            if (server == null || server.Length == 0)
                return result;

            List<string> parts = new List<string>();
            int position = server.Length - 1;
            int end = position;
            bool inBrackets = false;
            // Trace of "host:1521/orcl": '/' gives "/orcl", the next ':' gives "1521" (the ':'
            // rule allows it because parts[0] starts with '/'), and the scan stops at two parts.
            // The remainder "host" is added, so parts = ["/orcl","1521","host"].
            for (; position>=0; position--)
            {
                if (inBrackets)
                {
                    if (server[position] == '[') inBrackets = false;
                }
                else if (server[position] == ']')
                {
                    inBrackets = true;
                }
                else if (server[position] == '/' && parts.Count == 0)
                {
                    parts.Add(server.Substring(position, end-position+1).Trim());
                    end = position - 1;
                }
                else if (server[position] == ':')
                {
                    // Parse this assuming that it is not IPv6 address.
                    // Thus, we treat specifier after ':' as PORT NUMBER, SID, or SERVICE_NAME.
                    // Otherwise, it should be IPv6 address,
                    // which should be enclosed in brackets and processed separately.

                    if (parts.Count == 0 || (parts[0] != null && parts[0].Length > 0 && parts[0][0] == '/'))
                    {
                        parts.Add(server.Substring(position+1, end-position).Trim());
                        end = position-1;
                    }
                }
                // At most two suffix parts are taken, so any colons further left stay in the host
                // text.
                if (parts.Count == 2)
                    break;
            }

            // The remaining prefix is the host candidate and is always the last element; it may be
            // empty.
            parts.Add(server.Substring(0, end+1).Trim());
            if (parts.Count > 3)
                throw new OracleException(0, "Invalid server name");

            // A '/' suffix without a port ("host/orcl" gives ["/orcl","host"]) is padded and
            // shifted to ["/orcl","","host"], so the host still moves to slot 0 and the port slot
            // stays empty.
            if (parts.Count > 0 && parts.Count < 3 && parts[0] != null && parts[0].Length > 0 && parts[0][0] == '/')
            {
                while (parts.Count < 3) parts.Add("");

                parts[2] = parts[1]; parts[1] = "";
            }

            // Swaps the first and last elements so the order becomes host, port, specifier;
            // ["/orcl","1521","host"] becomes ["host","1521","/orcl"].
            if (parts.Count > 1)
            {
                string SID = parts[0];
                parts[0] = parts[parts.Count-1];
                parts[parts.Count-1] = SID;
            }

            if (parts.Count > 0)
            {
                string ADDR = parts[0];
                // Only brackets that enclose the whole host are stripped.
                if (ADDR.Length >= 2 && ADDR[0] == '[' && ADDR[ADDR.Length-1] == ']')
                {
                    // IPv6 address in brackets.
                    parts[0] = ADDR.Substring(1, ADDR.Length - 2);
                }
                else if (parts.Count > 1 && ADDR.IndexOf(':') >= 0 && parts[1] != null && parts[1].Length > 0 && parts[1][0] != '/')
                {
                    // An unbracketed host that still contains ':' is rejoined with the split-off
                    // part, so "fe80::1" stays one host with no port instead of host "fe80:" and
                    // port "1".
                    parts[0] = ADDR + ":" + parts[1];
                    parts[1] = "";
                }
            }
            // Protocol is fixed to TCP. Host and port are set only when non-empty, which leaves
            // Connect to supply the defaults.
            AddressEntry address = new AddressEntry();
            address.Protocol = "TCP";
            if (parts.Count > 0)
            {
                string host = parts[0];
                if (host != null && host != "")
                    address.Host = host;
            }
            if (parts.Count > 1)
            {
                string port = parts[1];
                if (port != null && port != "")
                    address.Port = port;
            }
            result.Addresses.Add(address);

            if (parts.Count > 2)
            {
                string specifier = parts[2];
                if (specifier != null && specifier != "")
                {
                    // A specifier without '=' is a service name when it starts with '/' (stored in
                    // InstanceName without the slash) and a SID otherwise (stored in ServiceName).
                    if (specifier.IndexOf('=') < 0)
                    {
                        if (specifier[0] == '/')
                        {
                            result.InstanceName = specifier.Substring(1, specifier.Length-1);
                        }
                        else
                        {
                            result.ServiceName = specifier;
                        }
                    }
                    else
                    {
                        // A specifier containing '=' must start with "SID=" or "SN=", checked
                        // case-insensitively; anything else throws OracleException.
                        if (specifier.Substring(0, 4).ToUpper() == "SID=")
                        {
                            result.ServiceName = specifier.Substring(4, specifier.Length-4);
                        }
                        else if (specifier.Substring(0, 3).ToUpper() == "SN=")
                        {
                            result.InstanceName = specifier.Substring(3, specifier.Length-3);
                        }
                        else
                        {
                            throw new OracleException(0, "Invalid SID or Service Name");
                        }
                    }
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Builds the candidate address list, fills defaults from loginInfo, opens the stream and
        /// runs the handshake. It then derives the protocol level, charset settings and maximum
        /// string size, and finishes with the capability negotiation. Open and ChangePassword call
        /// it before any authentication request.
        /// </summary>
        private void Connect(LoginInfo loginInfo, bool extendedNegotiation)
        {
            List<ConnectParams> description = null;
            string ds = loginInfo.Server;
            if (ds != null) ds = ds.Trim(); else ds = "";

            if (ds == "")
            {
                ds = "localhost";
                description = new List<ConnectParams>();
            }
            else if (ds[0] == '(')
            {
                description = this.ParseDescriptor(ds).GetTcpAddresses();
            }
            else
            {
                description = this.ParseServerList(ds).GetTcpAddresses();
            }
            // When parsing yields no TCP address (for example an empty server string), one blank
            // entry is added so that the defaults below still produce a target.
            if (description.Count == 0)
            {
                ConnectParams entry = new ConnectParams();
                entry.Text1 = "";
                entry.Text2 = "";
                entry.Text5 = "";
                entry.Text4 = "";
                entry.Text3 = "";
                description.Add(entry);
            }

            for (int i = 0; i < description.Count; i++)
            {
                // Per entry defaults: Text1 falls back to "localhost", and Text2 to loginInfo.Port
                // or 1521. Port 0 gives "1521", port 1522 gives "1522".
                if (description[i].Text1 == null || description[i].Text1 == "")
                    description[i].Text1 = "localhost";

                int port = loginInfo.Port;
                string ps = port.ToString();
                if (description[i].Text2 == null || description[i].Text2 == "")
                {
                    if (ps != null && ps != "" && ps != "0" && ps != "1521")
                    {
                        description[i].Text2 = ps;
                    }
                    else
                    {
                        description[i].Text2 = "1521";
                    }
                }

                string sid = loginInfo.Sid;
                if (sid != null) sid = sid.Trim(); else sid = "";

                string service = loginInfo.ServiceName;
                if (service != null) service = service.Trim(); else service = "";

                // Only an entry with neither Text4 nor Text5 set gets a value. A service name wins
                // over a SID, and when both are empty Text4 becomes "orcl".
                if (description[i].Text4 == null || description[i].Text4 == "")
                {
                    if (description[i].Text5 == null || description[i].Text5 == "")
                    {
                        if (service != "")
                        {
                            description[i].Text5 = service;
                        }
                        else if (sid != "")
                        {
                            description[i].Text4 = sid;
                        }
                        else
                        {
                            description[i].Text4 = "orcl";
                        }
                    }
                }
            }

            this.WireStream.Reset();
            // An empty user id or "/" selects the same mode that Open later treats as external
            // authentication.
            if (loginInfo.UserId == null || loginInfo.UserId == "" || loginInfo.UserId == "/")
                this.WireStream.Connect(description, true);
            else
                this.WireStream.Connect(description, false);

            this.WireStream.SetNegotiationOptions(new byte[]{0, 2, 1, 1});
            AuthHandshake handshake = new AuthHandshake(this.WireStream);
            handshake.WriteRequest();
            handshake.ReceiveResponse();
            this.protocolVersion = handshake.ProtocolVersion;

            this.WireStream.SetServerCharset(handshake.ServerCharset);
            this.WireStream.SetNationalCharset(handshake.NationalCharset);
            this.WireStream.SetServerFlags((byte)0);
            // Maps the handshake version to a server protocol level; any version other than 4, 5
            // or 6 is rejected through NetProtocol.ThrowUnknownError.
            switch (this.protocolVersion)
            {
                case 4:
                    this.WireStream.SetServerProtocolLevel(7230);
                    break;
                case 5:
                    this.WireStream.SetServerProtocolLevel(8030);
                    break;
                case 6:
                    // For version 6 the fifth capability byte, when present, becomes the server
                    // flags.
                    if (handshake.Capabilities.Length >= 5)
                    {
                        this.WireStream.SetServerFlags(handshake.Capabilities[4]);
                    }

                    // With eight or fewer capability bytes the level is fixed at 8100. Otherwise
                    // the eighth byte selects both the level and a raised protocolVersion.
                    if (handshake.Capabilities.Length <= 7)
                    {
                        this.WireStream.SetServerProtocolLevel(8100);
                    }
                    else
                    {
                        byte level = handshake.Capabilities[7];
                        // The byte is capped at 11. A value of 3 gives protocolVersion 9 and level
                        // 10100, and a value of 15 is treated as 11, giving protocolVersion 17 and
                        // level 18000.
                        if (level > 11)
                        {
                            level = 11;
                        }
                        this.protocolVersion = (byte)(this.protocolVersion + (int)level);

                        switch (level)
                        {
                            case 0x01: this.WireStream.SetServerProtocolLevel(8200); break;
                            case 0x02: this.WireStream.SetServerProtocolLevel(9020); break;
                            case 0x03: this.WireStream.SetServerProtocolLevel(10100); break;
                            case 0x04: this.WireStream.SetServerProtocolLevel(10200); break;
                            case 0x05: this.WireStream.SetServerProtocolLevel(11100); break;
                            case 0x06: this.WireStream.SetServerProtocolLevel(11200); break;
                            case 0x07: this.WireStream.SetServerProtocolLevel(12000); break;
                            case 0x08: this.WireStream.SetServerProtocolLevel(12100); break;
                            case 0x09: this.WireStream.SetServerProtocolLevel(12200); break;
                            case 0x0a: this.WireStream.SetServerProtocolLevel(12200); break;
                            case 0x0b: this.WireStream.SetServerProtocolLevel(18000); break;
                        }
                    }
                    break;

                default:
                    NetProtocol.ThrowUnknownError(444);
                    break;
            }

            this.WireStream.SetProtocolVersion(this.protocolVersion);
            // A session id of 0 at this point is replaced, either from the server level through
            // SelectPacketLimit or from the client level, depending on IsTransientCode.
            if (this.WireStream.SessionId == 0)
            {
                if (NetProtocol.IsTransientCode((int)this.WireStream.ClientProtocolLevel))
                {
                    this.WireStream.SetSessionId(NetProtocol.SelectPacketLimit(this.WireStream.ServerProtocolLevel));
                }
                else
                {
                    this.WireStream.SetSessionId(this.WireStream.ClientProtocolLevel);
                }
            }
            // Charset conversion is switched on whenever the session id differs from the client
            // protocol level.
            this.WireStream.SetCharsetConversion(!(this.WireStream.SessionId == this.WireStream.ClientProtocolLevel));
            // The maximum string size follows the server level: below 8000 it is 2000, below 12000
            // it is 4000, otherwise 32000. Level 11200 therefore gives 4000.
            if (this.WireStream.ServerProtocolLevel < 8000)
            {
                this.WireStream.SetMaxStringSize(2000);
            }
            else if (this.WireStream.ServerProtocolLevel < 12000)
            {
                this.WireStream.SetMaxStringSize(4000);
            }
            else
            {
                this.WireStream.SetMaxStringSize(32000);
            }

            byte value;
            // The value passed to the negotiation depends on the raised protocolVersion: 0 below
            // 7, otherwise 18 or 26 depending on whether the handshake returned at least 42
            // capability bytes.
            if(this.protocolVersion >= 7)
            {
                if (handshake.Capabilities.Length < 42)
                    value = 18;
                else
                    value = 26;
            }
            else
            {
                value = 0;
            }

            ItemEditHandler negotiation = new ItemEditHandler(this.WireStream, extendedNegotiation, value);
            negotiation.WriteRequest();
            negotiation.ReceiveResponse();
            // From protocol version 13 on, differing client and server flags in the negotiation
            // reply are recorded on the stream as a capability mismatch.
            if (this.WireStream.ProtocolVersion >= 13 && negotiation.ClientFlags != negotiation.ServerFlags)
            {
                this.WireStream.SetCapabilityMismatch(true);
            }
        }

        /// <summary>
        /// Sends the client identifier to the session with a PL/SQL block. It does nothing without
        /// a ClientId or when the formatted server version compares below "09.00".
        /// </summary>
        private void SetClientIdentifier(LoginInfo loginInfo)
        {
            if (loginInfo.ClientId == null || loginInfo.ClientId == "") return;
            if (String.Compare(OracleIdentifierUtils.FormatVersion(serverVersion), "09.00") < 0) return;
            OracleStatement statement = new OracleStatement(this);
            try
            {
                // Single quotes are doubled so the identifier stays inside the string literal, so
                // O'Neil becomes O''Neil.
                statement.Prepare("begin   DBMS_SESSION.SET_IDENTIFIER('" + loginInfo.ClientId.Replace("'", "''") + "'); end;");
                statement.Execute(1, BindTarget.Default);
            }
            finally
            {
                // The statement is released even when Prepare or Execute throws, and the exception
                // then propagates to Open.
                statement.ReleaseState();
            }
        }

        /// <summary>
        /// Sets the session time zone to the client's current UTC offset, formatted as "[+]H:MM".
        /// It is skipped when the formatted server version compares below "08.10".
        /// </summary>
        private void SetSessionTimeZone()
        {
            if (String.Compare(OracleIdentifierUtils.FormatVersion(serverVersion), "08.10") < 0) return;

            // If reading the local offset throws, the catch below falls back to "+0:00".
            string dstz = "+0:00";
            try
            {
                System.TimeZone zone = System.TimeZone.CurrentTimeZone;
                DateTime now = DateTime.Now;
                TimeSpan tz_diff = zone.GetUtcOffset(now.ToLocalTime());

                // The minutes are taken without sign and padded to two digits, and the hours keep
                // their sign. +5:30 gives "5:30" and then "+5:30", -3:30 gives "-3:30", and a zero
                // offset gives "+0:00".
                if (tz_diff.Minutes >= 0)
                    dstz = tz_diff.Minutes.ToString();
                else
                    dstz = (-tz_diff.Minutes).ToString();
                if (dstz.Length == 1) dstz = "0" + dstz;
                dstz = tz_diff.Hours + ":" + dstz;

                if (tz_diff.TotalMinutes >= 0.0d)
                    dstz = "+" + dstz;
            }
            catch
            {
                dstz = "+0:00";
            }

            OracleStatement statement = new OracleStatement(this);
            try
            {
                statement.Prepare("alter session set time_zone = '" + dstz + "'");
                statement.Execute(1, BindTarget.Default);
            }
            finally
            {
                statement.ReleaseState();
            }
        }

        /// <summary>
        /// Runs after authentication and needs serverVersion, which Open fills just before calling
        /// this.
        /// </summary>
        private void InitializeSession(LoginInfo loginInfo)
        {
            this.SetClientIdentifier(loginInfo);
            this.SetSessionTimeZone();
        }

        /// <summary>
        /// Logs on unless already logged on, holding the stream lock for the whole sequence:
        /// Connect, one or two authentication phases, optional encryption key, cursor slot reset,
        /// server version query and session setup. Any failure closes the session and rethrows;
        /// because isLoggedOn is still false then, Close only shuts the stream.
        /// </summary>
        public override void Open(LoginInfo loginInfo, ConnectionContext2 context)
        {
            base.Open(loginInfo, context);

            if (!this.isLoggedOn)
            {
                lock (this.WireStream)
                {
                    try
                    {
                        this.Connect(loginInfo, NetProtocol.TraceEnabled);

                        bool externalAuth = false;

                        // An empty password is accepted only from protocol 5 on and only with an
                        // empty or "/" user id, which selects external authentication; every other
                        // case throws OracleException 1005.
                        if (loginInfo.Password == null || loginInfo.Password == "")
                        {
                            if (this.protocolVersion < 5)
                            {
                                throw new OracleException(1005, ResourceLookup.GetString("ORA01005"));
                            }

                            if (loginInfo.UserId == null || loginInfo.UserId == "" || loginInfo.UserId == "/")
                            {
                                externalAuth = true;
                            }
                            else
                            {
                                throw new OracleException(1005, ResourceLookup.GetString("ORA01005"));
                            }
                        }

                        AuthRequestBase request;
                        // Protocol 5 and above use AuthRequest2, with or without credentials;
                        // older protocols use LogonRequest.
                        if (this.protocolVersion >= 5)
                        {
                            if (externalAuth)
                            {
                                request = new AuthRequest2(loginInfo.ConnectMode, this.WireStream);
                            }
                            else
                            {
                                request = new AuthRequest2(loginInfo.UserId, loginInfo.Password, loginInfo.ConnectMode, this.WireStream);
                            }
                        }
                        else
                        {
                            request = new LogonRequest(loginInfo.UserId, loginInfo.Password, loginInfo.ConnectMode, this.WireStream);
                        }

                        // The first phase runs for every logon, and its returned session state
                        // must be carried into the second phase.
                        request.SetInitialPhase(true);
                        request.SetSessionState(this.sessionState);
                        request.WriteRequest();
                        request.ReadResponse();

                        this.sessionState = request.SessionState;
                        // External authentication ends after the first phase. Password logon sends
                        // a second phase and receives the session attributes and key.
                        if (!externalAuth)
                        {
                            request.SetInitialPhase(false);
                            request.SetSessionState(this.sessionState);
                            request.WriteRequest();
                            request.ReadResponse();

                            this.sessionState = request.SessionState;
                            this.SessionAttributes = request.SessionAttributes;
                            this.sessionKey = request.SessionKey;
                            if (WireStream.Encryption.IsActive && this.WireStream.ProtocolVersion >= 5 && this.sessionKey != null && this.sessionKey.Length != 0)
                                WireStream.Encryption.SetSessionKey(this.sessionKey);
                        }

                        // Fresh blank cursor for TakeResultState; IsNullable marks it as the
                        // reusable slot that ReleaseCursor handles.
                        this.pendingCursor = new ColumnMetadata(0);
                        this.pendingCursor.IsNullable = true;
                        
                        // Reading the property queries the server once and caches the result, and
                        // both steps of InitializeSession compare against it.
                        this.serverVersion = this.ServerVersion;
                        this.InitializeSession(loginInfo);

                        this.isLoggedOn = true;
                    }
                    catch
                    {
                        // Close runs before the exception is rethrown so a half-open stream is not
                        // left behind.
                        this.Close();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Ends the session under the stream lock. If logged on, it disposes both commands and
        /// sends function code 9 using the connection timeout, ignoring an OracleException in the
        /// reply. It then resets session state and closes the stream. The stream is closed in every
        /// case, also when the session never logged on.
        /// </summary>
        public override void Close()
        {
            lock (WireStream)
            {
                // The base cleanup runs before any request is sent on the stream.
                base.Close();
                if (isLoggedOn)
                {
                    if (this.ActiveCommand != null)
                    {
                        this.ActiveCommand.Dispose();
                        this.ActiveCommand = null;
                    }
                    if (this.PendingCommand != null)
                    {
                        this.PendingCommand.Dispose();
                        this.PendingCommand = null;
                    }

                    try
                    {
                        lock (this.WireStream)
                        {
                            if (this.WireStream.IsOpen)
                            {
                                // The reply may fail with OracleException and is ignored; other
                                // exceptions still propagate after the finally block below has
                                // reset the state.
                                this.WireStream.SetTimeout(this.connectionTimeout);
                                FunctionCallRequest request = new FunctionCallRequest(this.WireStream);
                                request.SetFunctionCode(9);
                                request.WriteRequest();
                                try
                                {
                                    request.ReadResponse();
                                }
                                catch (OracleException)
                                {
                                }
                            }
                        }
                    }
                    finally
                    {
                        this.serverVersion = "";
                        this.isLoggedOn = false;
                        this.sessionState = null;
                        this.deferredCursors.Clear();
                        if (WireStream.IsOpen)
                        {
                            WireStream.Close();
                        }
                    }
                }

                // Covers the case where the session was never logged on but the stream is open,
                // for example after a failure inside Open.
                if (WireStream.IsOpen)
                {
                    WireStream.Close();
                }
            }
        }

        /// <summary>
        /// Sends function code 14 as one round trip under the stream lock.
        /// </summary>
        public override void Commit()
        {
            this.CheckOpen();
            // The command timeout is applied to the stream before the lock is taken.
            this.WireStream.SetTimeout(this.commandTimeout);
            lock (this.WireStream)
            {
                FunctionCallRequest request = new FunctionCallRequest(this.WireStream);
                request.SetFunctionCode(14);
                request.WriteRequest();
                request.ReadResponse();
            }
        }

        /// <summary>
        /// Same sequence as Commit, but with function code 15.
        /// </summary>
        public override void Rollback()
        {
            this.CheckOpen();
            this.WireStream.SetTimeout(this.commandTimeout);
            lock (this.WireStream)
            {
                FunctionCallRequest request = new FunctionCallRequest(this.WireStream);
                request.SetFunctionCode(15);
                request.WriteRequest();
                request.ReadResponse();
            }
        }

        /// <summary>
        /// Sends a break only while another caller holds the stream lock, which means a request is
        /// in progress.
        /// </summary>
        public override void Cancel()
        {
            this.CheckOpen();
            // If the lock can be taken, no request is running, so it is released at once and
            // nothing is sent. Monitor is reentrant, so a call from the thread that already holds
            // the lock also returns here.
            if (System.Threading.Monitor.TryEnter(this.WireStream))
            {
                System.Threading.Monitor.Exit(this.WireStream);
                return;
            }

            this.WireStream.SendBreak(this.commandTimeout);
        }

        /// <summary>
        /// Runs the password-change exchange with both passwords. When not logged on it first
        /// connects and runs the initial phase. The second phase uses Authenticate instead of
        /// WriteRequest, and afterwards the session counts as logged on with updated state and
        /// attributes.
        /// </summary>
        public override void ChangePassword(LoginInfo loginInfo, string newPassword)
        {
            AuthRequest2 request = new AuthRequest2(loginInfo.UserId, loginInfo.Password, newPassword, loginInfo.ConnectMode, this.WireStream);
            lock (this.WireStream)
            {
                if (!this.isLoggedOn)
                {
                    this.Connect(loginInfo, true);
                    request.SetInitialPhase(true);
                    request.SetSessionState(this.sessionState);
                    request.WriteRequest();
                    request.ReadResponse();
                    this.sessionState = request.SessionState;
                }
                request.SetInitialPhase(false);
                request.SetSessionState(this.sessionState);
                request.Authenticate();
                request.ReadResponse();
                this.sessionState = request.SessionState;
                this.SessionAttributes = request.SessionAttributes;
                this.isLoggedOn = true;
            }
        }

        /// <summary>
        /// Resolves a possibly dotted name to a stored procedure and returns its parameter
        /// descriptions. The resolution loop describes the object part, picks a package member or
        /// follows a redirecting type, and repeats until the name is resolved. The argument list is
        /// then flattened: index 0 is the return value, and record arguments become one parameter
        /// per field.
        /// </summary>
        public override ColumnInfo2[] DescribeObject(string name, int overload, OracleConnection connection)
        {
            // Overload 1 is treated the same as 0, so both pick the first matching member.
            if (overload == 1) overload = 0;

            ushort overloadIndex = 0;

            name = OracleIdentifierUtils.Normalize(name);

            int firstDot;               // position of dot in name
            int secondDot;              // position of second dot - actual package name
            string objectName;          // actual package name
            DescribeRequest describer;  // describer
            ColumnInfo found;           // step-found object
            ColumnInfo procedure = null; // real procedure
            bool resolved = false;

            // find the object while searching in packages
            while (!resolved)
            {
                // The object part is the text before the second dot: "S.PKG.PROC" describes
                // "S.PKG", while "PKG.PROC" or "PROC" is described whole.
                firstDot = name.IndexOf('.');
                if (firstDot > 0)  // name is schema.something
                    secondDot = name.IndexOf('.', firstDot + 1);
                else
                    secondDot = -1;

                if (secondDot > 0) // there is definitely a package in the name or it is a call on a method
                    objectName = name.Substring(0, secondDot);
                else
                    objectName = name;

                // try to find it
                describer = new DescribeRequest(objectName, 0, WireStream);
                describer.WriteRequest();
                try
                {
                    describer.ReadResponse();
                }
                catch (OracleException ex)
                {
                    // If "A.B" cannot be described as a whole and the error code is not 24372,
                    // only "A" is described, and B is then treated as a member of it. A failure of
                    // that retry propagates.
                    if (firstDot > 0 && secondDot == -1 && ex.Code != 24372)
                    {
                        // there is no package part in the name - try without it
                        // (package part in the name can be package name or method name -
                        // in both cases secondDot will be > 0)
                        objectName = name.Substring(0, firstDot);
                        describer = new DescribeRequest(objectName, 0, WireStream);
                        describer.WriteRequest();
                        describer.ReadResponse();
                    }
                    else
                        throw;
                }

                if (describer.Column() == null)
                    throw new OracleException(4043, string.Format(ResourceLookup.GetString("ObjectDoesNotExist"), name));
                found = describer.Column();

                // With a single dot, the member name then starts after the first dot, so
                // "PKG.PROC" looks up member "PROC" in PKG.
                if (secondDot == -1) secondDot = firstDot;

                // Types 3 and 4 are the procedure itself, 5 and 6 hold members to search, and 7
                // rewrites the name and loops again. Any other type ends the loop with no
                // procedure, which leads to the 4043 error below.
                switch (found.DataType)
                {
                    case 3:
                    case 4:
                        procedure = found;
                        resolved = true;
                        break;
                    case 5:
                    case 6:
                        resolved = true;
                        if (found.NestedType == null || secondDot == -1) break;

                        List<ColumnInfo> members = found.NestedType.Columns;
                        // A member name wrapped in double quotes, longer than two characters, is
                        // unquoted before comparison.
                        string memberName = name.Substring(secondDot + 1, name.Length - secondDot - 1);
                        if (memberName.Length > 2 && memberName[0] == '\"' && memberName[memberName.Length-1]=='\"')
                            memberName = memberName.Substring(1, memberName.Length-2);

                        // Members with DataType 0 are skipped, and names compare
                        // case-insensitively with the invariant culture.
                        overloadIndex = 0;
                        for (int member = 0; member < members.Count; member++)
                        {
                            if (members[member].DataType == 0) continue;
                            if (OracleIdentifierUtils.Compare(memberName, members[member].TypeName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                // With overload 0 the first match is taken. With overload n > 0
                                // each match increments overloadIndex and the n-th is taken, so
                                // overload 2 skips the first match and returns the second.
                                if (overload > 0) overloadIndex++;
                                if (overload == overloadIndex)
                                {
                                    procedure = members[member];
                                    break;
                                }
                            }
                        }
                        break;
                    // The found object's TypeName, prefixed with OwnerName or else SchemaName,
                    // replaces the object part and the suffix after secondDot is kept. "S.X"
                    // becomes the quoted owner, quoted TypeName and ".X", and that name is
                    // resolved on the next pass.
                    case 7:
                        if (secondDot > 0)
                            name = name.Substring(secondDot, name.Length - secondDot);
                        else
                            name = string.Empty;

                        name = OracleIdentifierUtils.QuoteIdentifier(found.TypeName) + name;

                        if (found.OwnerName != null && found.OwnerName != "")
                            name = OracleIdentifierUtils.QuoteIdentifier(found.OwnerName) + "." + name;
                        else if (found.SchemaName != null && found.SchemaName!="")
                            name = OracleIdentifierUtils.QuoteIdentifier(found.SchemaName) + "." + name;
                        break;
                    default:
                        resolved = true;
                        break;
                }
            }

            // Raised when the name was never resolved to a procedure or member, including a
            // package without a matching member or overload.
            if (procedure == null)
	            throw new OracleException(4043, string.Format(ResourceLookup.GetString("ObjectDoesNotExist"), name));

            ArrayList result = new ArrayList();
            ColumnInfo2 parameter = new ColumnInfo2();
            // A procedure without NestedType yields an empty array.
            if (procedure.NestedType != null)
            {
                List<ColumnInfo> arguments = procedure.NestedType.Columns;
                List<ColumnInfo> nestedArguments = null;
                int parameterCount = 0;
                int index = 0;
                while (index < arguments.Count)
                {
                    ColumnInfo argument;
                    // At top level, entries with DataType 0 are skipped. After a 0xFB entry the
                    // same index is processed again with the second nested column as the argument.
                    if (nestedArguments == null)
                    {
                        argument = arguments[index];
                        if (argument.DataType == 0)
                        {
                            index++;
                            continue;
                        }
                    }
                    else
                    {
                        argument = nestedArguments[1];
                    }

                    // HasDefault is set from IsUnicode for every argument except the return value
                    // at index 0.
                    if (index > 0) parameter.HasDefault = argument.IsUnicode != 0;

                    // Details are filled only when a type code is present and overloadIndex equals
                    // the requested overload; otherwise a placeholder ColumnInfo2 is still added.
                    // A procedure found directly with overload above 1 therefore gives
                    // placeholders only.
                    if (argument.Scale != 0 && overload == overloadIndex)
                    {
                        // new param
                        if (nestedArguments == null)
                        {
                            parameterCount++;
                            if (index > 0)
                            {
                                parameter.ParameterName = argument.TypeName;
                                parameter.Direction = argument.IsCharSemantic;
                            }
                            else
                            {
                                // Index 0 is the function result; its name depends on
                                // UseReturnValueName and its direction is 3.
                                if (OracleIdentifierUtils.UseReturnValueName)
                                    parameter.ParameterName = "RETURN_VALUE";
                                else
                                    parameter.ParameterName = "RESULT";
                                parameter.Direction = 3;
                            }
                        }

                        // adjust common param properties
                        parameter.TypeCode = argument.Scale;
                        if (argument.MaxSize > 0)
                            parameter.Size = argument.MaxSize;

                        switch (argument.Scale)
                        {
                            case 0x01:
                            case 0x05:
                            case 0x0B:
                            case 0x60:
                            case 0x61:
                            case 0x68:
                            case 0x70:
                                parameter.CharsetForm = (argument.Nullable == 2 ? 2 : 0);
                                break;
                            case 0x02:
                                // For code 0x02 a CharsetForm of 0 means precision 38; otherwise
                                // CharsetForm is used as the precision, and the argument's
                                // Precision becomes the scale.
                                if (argument.CharsetForm == 0)
                                    parameter.Precision = 38;
                                else
                                    parameter.Precision = argument.CharsetForm;
                                parameter.Scale = argument.Precision;
                                break;

                            // CollectionKind is set and the nested columns are saved. The continue
                            // below skips the Add and the index++ at the end of the loop, so the
                            // same index is processed again with the inner element, and the name
                            // and direction set on this pass are kept.
                            case 0xFB:
                                // This can be only the top level param -
                                // an indication of beginning of the output value
                                parameter.CollectionKind = 1;
                                if (argument.NestedType == null)
                                    throw new OracleOperationException("Cannot describe stored procedure arguments.");

                                nestedArguments = argument.NestedType.Columns;
                                continue;

                            // A record is rejected inside a collection or when its ObjectName or
                            // ColumnName is empty. Without a NestedType it is added as one
                            // parameter.
                            case 0xFA:
                                if (nestedArguments != null)
                                    throw new System.InvalidOperationException(ResourceLookup.GetString("TableOfRecordIsNotSupported"));
                                else if (argument.ObjectName == null || argument.ObjectName.Length == 0)
                                    throw new OracleOperationException(ResourceLookup.GetString("CannotReceiveRecordType"));
                                else if (argument.ColumnName == null || argument.ColumnName.Length == 0)
                                    throw new OracleOperationException(ResourceLookup.GetString("CannotReceiveRecordType"));
                                else if (argument.NestedType == null)
                                    break;

                                // Expand into plain list
                                List<ColumnInfo> fields = argument.NestedType.Columns;
                                // Every field except the last is added here; the last one replaces
                                // parameter and is added by the common Add below. For P_REC with
                                // fields A and B, "P_REC$A" is added here and "P_REC$B"
                                // afterwards.
                                for (int fieldIndex = 0; fieldIndex < fields.Count; fieldIndex++)
                                {
                                    ColumnInfo field = fields[fieldIndex];
                                    ColumnInfo2 fieldParameter = new ColumnInfo2(parameter.ParameterName);

                                    if (field.Scale == 0x6c)
                                    {
                                        string owner;
                                        string typeName;
                                        string subTypeName;

                                        // named type -
                                        // the owner of the object holding type definition
                                        owner = field.OwnerName;
                                        typeName = field.ObjectName;
                                        subTypeName = field.ColumnName;
                                        if (subTypeName != null && subTypeName.Length > 0)
                                            fieldParameter.ObjectTypeName = OracleIdentifierUtils.QuoteIdentifier(owner) + "." + OracleIdentifierUtils.QuoteIdentifier(typeName) + "." + OracleIdentifierUtils.QuoteIdentifier(subTypeName);
                                        else
                                            fieldParameter.ObjectTypeName = OracleIdentifierUtils.QuoteIdentifier(owner) + "." + OracleIdentifierUtils.QuoteIdentifier(typeName);
                                    }

                                    // A name longer than 30 characters is replaced by "p" plus the
                                    // running parameter count, so the third parameter's field X
                                    // becomes "p3$X".
                                    string fieldName = fieldParameter.ParameterName + "$" + field.TypeName;
                                    if (fieldName.Length > 30)
                                        fieldName = "p" + parameterCount.ToString() + "$" + field.TypeName;
                                    fieldParameter.ParameterName = fieldName;

                                    fieldParameter.RecordTypeName = argument.ObjectName + "." + argument.ColumnName;
                                    fieldParameter.TypeCode = field.Scale;
                                    fieldParameter.Size = field.MaxSize;
                                    fieldParameter.Scale = field.Precision;
                                    fieldParameter.Precision = field.CharsetForm;
                                    fieldParameter.Direction = parameter.Direction;
                                    if (fieldIndex < fields.Count - 1)
                                    {
                                        result.Add(fieldParameter);
                                    }
                                    else
                                    {
                                        parameter = fieldParameter;
                                    }
                                }
                                break;

                            // A named type gets a quoted "owner.type" name, or "owner.type.sub"
                            // when ColumnName is present.
                            case 0x6c:
                                // named type -
                                // the owner of the object holding type definition
                                string ownerName = argument.OwnerName;
                                string objectTypeName = argument.ObjectName;
                                string subName = argument.ColumnName;
                                if (subName != null && subName.Length > 0)
                                    parameter.ObjectTypeName = OracleIdentifierUtils.QuoteIdentifier(ownerName) + "." + OracleIdentifierUtils.QuoteIdentifier(objectTypeName) + "." + OracleIdentifierUtils.QuoteIdentifier(subName);
                                else
                                    parameter.ObjectTypeName = OracleIdentifierUtils.QuoteIdentifier(ownerName) + "." + OracleIdentifierUtils.QuoteIdentifier(objectTypeName);
                                break;
                        }
                    }
                    // Each completed argument is added, and the nested state is cleared before
                    // moving to the next index.
                    result.Add(parameter);
                    parameter = new ColumnInfo2();
                    nestedArguments = null;
                    index++;
                }
            }

            return (ColumnInfo2[])result.ToArray(typeof(ColumnInfo2));
        }

        public override DataReaderBase CreateReader(int kind, int bufferSize, Type dataType, OracleTypeInfo typeInfo)
        {
            return new ObjectValueConverter(this, kind, bufferSize, dataType, typeInfo);
        }

        /// <summary>
        /// Creates a TypeShapeLoader for the type and stores it under its key bytes, replacing any
        /// statement already cached under the same bytes.
        /// </summary>
        protected override object CreateStatement(OracleTypeInfo typeInfo)
        {
            CachedStatement statement = new TypeShapeLoader(typeInfo, this);
            StatementKey key = new StatementKey(statement.GetKeyBytes());
            statementCache[key] = statement;
            return statement;
        }

        /// <summary>
        /// Cache lookup by key bytes. On a miss the key is parsed into schema and text, a type info
        /// is created, the base class supplies the statement, and the result is cached. Hashtable
        /// returns null for a missing key, which triggers that path.
        /// </summary>
        public CachedStatement GetOrAddStatement(byte[] keyBytes)
        {
            StatementKey key = new StatementKey(keyBytes);
            CachedStatement statement = (CachedStatement)this.statementCache[key];
            if (statement == null)
            {
                string schema, text;
                CachedStatement.ParseKey(keyBytes, this, out schema, out text);
                OracleTypeInfo typeInfo = OracleTypeInfo.Create(schema, text, this);

                statement = (CachedStatement)base.GetStatement(typeInfo);
                this.statementCache[key] = statement;
            }

            return statement;
        }

        internal override void Detach(object statement)
        {
        }

        /// <summary>
        /// Hashtable key that compares byte arrays by content rather than by reference.
        /// </summary>
        private class StatementKey
        {
            private byte[] bytes;

            public StatementKey(byte[] bytes)
            {
                this.bytes = bytes;
            }

            /// <summary>
            /// Keys are equal only when their lengths match and every byte matches; a
            /// non-StatementKey or null argument is never equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                StatementKey other = obj as StatementKey;

                if (other == null || other.bytes.Length != this.bytes.Length)
                {
                    return false;
                }
                for (int i = 0; i < this.bytes.Length; i++)
                {
                    if (this.bytes[i] != other.bytes[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// XOR of all bytes, so the hash lies in 0..255 and ignores byte order: {1,2} and {2,1}
            /// collide, and Equals separates them.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 0;
                for (int i = 0; i < this.bytes.Length; i++)
                {
                    hash ^= this.bytes[i];
                }
                return hash;
            }
        }

        /// <summary>
        /// True whenever the stream is not open, whatever the logon state.
        /// </summary>
        public override bool IsClosed
        {
            get { return !this.WireStream.IsOpen; }
        }

        /// <summary>
        /// Also pushed to the stream's connect timeout, and Close uses it for its final request.
        /// </summary>
        public override int ConnectionTimeout
        {
            get { return this.connectionTimeout; }
            set
            {
                this.connectionTimeout = value;
                this.WireStream.SetConnectTimeout(this.connectionTimeout);
            }
        }

        /// <summary>
        /// Stored only; it reaches the stream in Commit, Rollback and Cancel.
        /// </summary>
        public override int CommandTimeout
        {
            get { return this.commandTimeout; }
            set { this.commandTimeout = value; }
        }

        public override int SessionId
        {
            get
            {
                this.CheckOpen();
                return this.WireStream.SessionId;
            }
            set
            {
            }
        }

        /// <summary>
        /// Queries the server once and caches the answer until Close resets it to "". A query needs
        /// an open stream, otherwise CheckOpen throws.
        /// </summary>
        public override string ServerVersion
        {
            get
            {
                if (serverVersion != null && serverVersion != "")
                    return serverVersion;

                this.CheckOpen();
                ServerVersionQuery query = new ServerVersionQuery(this.WireStream);
                query.WriteRequest();
                query.ReceiveResponse();
                return serverVersion = query.Version;
            }
        }

        internal ushort ClientProtocolLevel
        {
            get { return this.WireStream.ClientProtocolLevel; }
        }

        public ushort ServerProtocolLevel
        {
            get { return this.WireStream.ServerProtocolLevel; }
        }

        public override bool SupportsTransactions
        {
            get { return true; }
        }

        #region Deferred calls
        /// <summary>
        /// Hands out the reusable cursor slot and empties it. If the slot was already taken, a new
        /// ColumnMetadata(0) is returned instead, which does not have IsNullable set by this code.
        /// </summary>
        public ColumnMetadata TakeResultState()
        {
            if (this.pendingCursor != null)
            {
                ColumnMetadata cursor = this.pendingCursor;
                this.pendingCursor = null;
                return cursor;
            }
            return new ColumnMetadata(0);
        }

        /// <summary>
        /// Clears only the name of the cursor still in the slot, if there is one.
        /// </summary>
        public void ClearResultState()
        {
            if (this.pendingCursor != null)
            {
                this.pendingCursor.Name = null;
            }
        }

        /// <summary>
        /// Returns a cursor after use. A slot cursor (IsNullable) with IsKey set has its server
        /// cursor closed or deferred and the slot gets a fresh blank cursor. A slot cursor without
        /// IsKey goes back into the slot unchanged. Any other cursor is closed or deferred.
        /// </summary>
        public void ReleaseCursor(ColumnMetadata cursor, bool deferred)
        {
            if (cursor.IsNullable)
            {
                // Server work happens only when the stream is open and the cursor's Ordinal is
                // non-zero; otherwise nothing is sent.
                if (cursor.IsKey)
                {
                    lock (this.WireStream)
                    {
                        if (this.WireStream.IsOpen && cursor.Ordinal != 0)
                        {
                            if (deferred)
                                this.DeferCursor(cursor);
                            else
                                this.CloseCursor(cursor);
                        }
                    }
                    this.pendingCursor = new ColumnMetadata(0);
                    this.pendingCursor.IsNullable = true;
                }
                else
                {
                    this.pendingCursor = cursor;
                }
            }
            else
            {
                lock (this.WireStream)
                {
                    if (this.WireStream.IsOpen && cursor.Ordinal != 0)
                    {
                        if (deferred)
                            this.DeferCursor(cursor);
                        else
                            this.CloseCursor(cursor);
                    }
                }
            }
        }

        /// <summary>
        /// Closes one server cursor immediately with a full write/read round trip; callers hold the
        /// stream lock.
        /// </summary>
        private void CloseCursor(ColumnMetadata cursor)
        {
            CursorRequest request = new CursorRequest(cursor.Ordinal, this.WireStream);
            request.Write();
            request.Read();
        }

        /// <summary>
        /// Queues the cursor for FlushPendingCursors instead of a round trip now; cursors with
        /// Ordinal 0 are not queued.
        /// </summary>
        private void DeferCursor(ColumnMetadata cursor)
        {
            if (cursor.Ordinal != 0)
                this.deferredCursors.Add(cursor);
        }

        /// <summary>
        /// Writes all deferred cursors in one request without reading a reply, then empties the
        /// list; with nothing queued, nothing is sent.
        /// </summary>
        public void FlushPendingCursors()
        {
            if (this.deferredCursors.Count > 0)
            {
                ColumnListRequest request = new ColumnListRequest(this.deferredCursors, this.WireStream);
                request.Write();
                this.deferredCursors.Clear();
            }
        }
        #endregion

        public override bool SupportsBatch
        {
            get { return false; }
        }
    }
}
