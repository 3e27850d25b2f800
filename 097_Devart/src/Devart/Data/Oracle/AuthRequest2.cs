/*
 * Builds and parses the authentication exchange for a connection. A request is written in one of
 * two forms. The key-exchange form carries no hashes. The credential form hashes the password with
 * the server's session key. Both forms carry the function code, mode and step bits, the user name
 * and a set of key/value pairs. ReadResponse stores every returned pair in SessionAttributes and
 * keeps AUTH_SESSKEY and AUTH_VFR_DATA, which the credential form needs, so the key-exchange reply
 * must be read before the credential request is written. ColumnSet and ColumnInfo are plain
 * holders that DescribeRequest fills.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data.Oracle{
    internal class AuthRequest2 : AuthRequestBase {
        /// <summary>
        /// True only for the constructor without credentials; it forces function code 115 and lets
        /// ReadResponse accept a reply that carries no session key.
        /// </summary>
        private bool isExternal;
        private string proxyUser;
        /// <summary>
        /// Taken from the AUTH_VFR_DATA entry of the reply (its flags word and its value) and
        /// passed to ExtendedPasswordHasher when the session key is longer than 32 bytes.
        /// </summary>
        private uint vfrFlags;
        private byte[] vfrData;
        /// <summary>
        /// The chained constructor sets isExternal to false first, and this body runs after it, so
        /// the final value is true.
        /// </summary>
        public AuthRequest2(OracleConnectMode mode, ConnectionContext context) : this("", "", "", mode, context) {
            this.isExternal = true;
        }

        /// <summary>
        /// The password is also passed as the proxy user, so AUTH_NEWPASSWORD, when written, is
        /// hashed from the same password.
        /// </summary>
        public AuthRequest2(string userName, string password, OracleConnectMode mode, ConnectionContext context) : this(userName, password, password, mode, context) {
            this.isExternal = false;
        }

        public AuthRequest2(string userName, string password, string proxyUser, OracleConnectMode mode, ConnectionContext context) : base(userName, password, mode, context) {
            this.isExternal = false;
            this.proxyUser = proxyUser;
        }

        /// <summary>
        /// The normal write is the login form, not the password-change form.
        /// </summary>
        public override void WriteRequest(){
            this.Authenticate(false);
        }

        /// <summary>
        /// Turns key exchange off before writing, so this request always carries password hashes,
        /// and it writes the AUTH_NEWPASSWORD form.
        /// </summary>
        public void Authenticate(){
            this.SetKeyExchange(false);
            this.Authenticate(true);
        }

        /// <summary>
        /// Writes the whole request. IsKeyExchange chooses between the key-exchange form (no
        /// hashes, step bit 1) and the credential form. The credential form reads SessionKey.Length
        /// without a null check, so an earlier ReadResponse must already have set SessionKey.
        /// </summary>
        public void Authenticate(bool changePassword){
            // Function code 118 is used only for a non-external key exchange; every other case,
            // including an external login, uses 115.
            if (!this.isExternal && this.IsKeyExchange()){
                base.SetFunctionCode(118);
            }else{
                base.SetFunctionCode(115);
            }
            base.WriteRequest();
            byte[] passwordHash = null;
            byte[] newPasswordHash = null;
            byte[] clientSessionKey = null;
            // The hasher is chosen by the session key length. 16 bytes uses the legacy hash and 32
            // uses the salted one. Anything over 32 uses the extended hash, which also yields the
            // client session key and CombinedKey. Other lengths, such as 24, raise the default
            // error.
            if (!this.IsKeyExchange()){
                switch (this.SessionKey.Length){
                    case 16:
                        passwordHash = LegacyPasswordHasher.Encrypt(this.Context.GetEncoding(), this.EncodeCredential(this.UserName()), this.EncodeCredential(this.Password()), this.SessionKey);
                        break;
                    case 32:
                        passwordHash = SaltedPasswordHasher.Encrypt(this.Context.GetEncoding(), this.EncodeCredential(this.UserName()), this.EncodeCredential(this.Password()), this.SessionKey);
                        break;
                    default:
                        if (this.SessionKey.Length > 32){
                            passwordHash = ExtendedPasswordHasher.Encrypt(this.Context.GetEncoding(), this.EncodeCredential(this.UserName()), this.EncodeCredential(this.Password()), this.Context.AuthCapabilities(), this.vfrFlags, this.vfrData, this.SessionKey, out clientSessionKey, out this.CombinedKey);
                        }else{
                            NetProtocol.ThrowDefaultError();
                        }
                        break;
                }
                // The new-password hash always uses the legacy hasher, whatever the key length,
                // and takes ProxyUser as the new credential.
                if (changePassword){
                    newPasswordHash = LegacyPasswordHasher.Encrypt(this.Context.GetEncoding(), this.EncodeCredential(this.UserName()), this.EncodeCredential(this.Password()), this.EncodeCredential(this.ProxyUser()), this.SessionKey);
                }
            }
            // An empty user name is sent as a null pointer with length 0; the bytes themselves
            // follow after the pair count.
            byte[] userBytes = this.Context.GetEncoding().GetBytes(this.UserName());
            if (userBytes.Length == 0){
                this.PacketWriter.WriteNullPointer();
            }else{
                this.PacketWriter.WritePointer();
            }
            this.PacketWriter.WriteSB4(userBytes.Length);
            OracleConnectMode mode = this.ConnectMode();
            uint flags;
            // Each privileged connect mode maps to one bit; Normal and any other mode send no bit.
            switch (mode){
                case OracleConnectMode.SysDba:
                    flags = 32;
                    break;
                case OracleConnectMode.SysOper:
                    flags = 64;
                    break;
                case OracleConnectMode.SysAsm:
                    flags = 4194304;
                    break;
                case OracleConnectMode.SysBackup:
                    flags = 16777216;
                    break;
                case OracleConnectMode.SysDg:
                    flags = 33554432;
                    break;
                case OracleConnectMode.SysKm:
                    flags = 67108864;
                    break;
                default:
                    flags = 0;
                    break;
            }
            // The low bits name the step: 1 for key exchange, 257 for login and 258 for a password
            // change, each ORed with the mode bit; a SysDba login gives 32 | 257 = 289.
            if (this.IsKeyExchange()){
                flags = flags | 1;
            }else{
                if (!changePassword){
                    flags = flags | 257;
                }else{
                    flags = flags | 258;
                }
            }
            this.PacketWriter.WriteUB4(flags);
            this.PacketWriter.WriteFlag(true);
            uint pairCount = 0;
            // The five client attributes are always counted, since all five are always
            // written below. This count and those writes must be kept in step.
            if (this.Terminal() != null){
                pairCount += 1;
            }
            if (this.Program() != null){
                pairCount += 1;
            }
            if (this.Machine() != null){
                pairCount += 1;
            }
            if (this.OsUser() != null){
                pairCount += 1;
            }
            if (this.ProcessId() != null){
                pairCount += 1;
            }
            // A hash exists only outside key exchange, so in the key-exchange step nothing beyond
            // the client attributes is counted.
            if (passwordHash != null && passwordHash.Length != 0){
                pairCount += 1;
            }
            if (!this.IsKeyExchange()){
                if (changePassword){
                    pairCount += 1;
                }else{
                    if (clientSessionKey != null){
                        pairCount += 1;
                    }
                    // A session key longer than 16 bytes (salted or extended hashing) adds the
                    // AUTH_ACL entry written below.
                    if (this.SessionKey != null && this.SessionKey.Length > 16){
                        pairCount += 1;
                    }
                }
            }
            this.PacketWriter.WriteUB4(pairCount);
            this.PacketWriter.WriteFlag(true);
            this.PacketWriter.WriteFlag(true);
            // The user name bytes follow the fixed header; the key/value entries come after them,
            // each written as a key, a value and a flags word.
            this.PacketWriter.WriteBytes(userBytes);
            if (!this.IsKeyExchange()){
                if (passwordHash != null && passwordHash.Length != 0){
                    this.PacketWriter.WriteString("AUTH_PASSWORD");
                    this.PacketWriter.WriteKeyValueBytes(passwordHash);
                    this.PacketWriter.WriteSB4(0);
                }
                if (changePassword){
                    this.PacketWriter.WriteString("AUTH_NEWPASSWORD");
                    this.PacketWriter.WriteKeyValueBytes(newPasswordHash);
                    this.PacketWriter.WriteSB4(0);
                }else{
                    // The client session key and the ACL entry carry flags word 1, while the other
                    // entries carry 0.
                    if (clientSessionKey != null && clientSessionKey.Length != 0){
                        this.PacketWriter.WriteString("AUTH_SESSKEY");
                        this.PacketWriter.WriteKeyValueBytes(clientSessionKey);
                        this.PacketWriter.WriteSB4(1);
                    }
                    if (this.SessionKey != null && this.SessionKey.Length > 16){
                        this.PacketWriter.WriteString("AUTH_ACL");
                        this.PacketWriter.WriteString("4400");
                        this.PacketWriter.WriteSB4(1);
                    }
                }
            }
            // The client attribute entries are written in every step, after any credential
            // entries; AUTH_SID carries the OS user.
            this.PacketWriter.WriteString("AUTH_TERMINAL");
            this.PacketWriter.WriteString(this.Terminal());
            this.PacketWriter.WriteSB4(0);
            this.PacketWriter.WriteString("AUTH_PROGRAM_NM");
            this.PacketWriter.WriteString(this.Program());
            this.PacketWriter.WriteSB4(0);
            this.PacketWriter.WriteString("AUTH_MACHINE");
            this.PacketWriter.WriteString(this.Machine());
            this.PacketWriter.WriteSB4(0);
            this.PacketWriter.WriteString("AUTH_PID");
            this.PacketWriter.WriteString(this.ProcessId());
            this.PacketWriter.WriteSB4(0);
            this.PacketWriter.WriteString("AUTH_SID");
            this.PacketWriter.WriteString(this.OsUser());
            this.PacketWriter.WriteSB4(0);
        }

        /// <summary>
        /// Reads replies until a final status (code 4) or an info message with no data after it
        /// ends the call; any code other than 4, 8 and 15 raises error 1.
        /// </summary>
        public override void ReadResponse(){
            while (true){
                byte code = this.PacketReader.ReadCode();
                switch (code){
                    case 8:
                        this.PacketReader.ReadUB1();
                        // Each entry is a key, a value and a flags word. Each is kept in
                        // SessionAttributes; the keys named below are also taken here.
                        for (int count = this.PacketReader.ReadUB2(); count != 0; count--){
                            string key = this.PacketReader.ReadKeyValueString();
                            byte[] value = this.PacketReader.ReadKeyValueBytes();
                            uint valueFlags = this.PacketReader.ReadUB4();
                            // A missing value is stored as an empty string, and an entry with a
                            // null key is not stored.
                            if (key != null) this.SessionAttributes[key] = value == null ? "" : this.Context.GetEncoding().GetString(value);
                            switch (key){
                                case "AUTH_SESSKEY":
                                    this.SessionKey = value;
                                    break;
                                case "AUTH_VFR_DATA":
                                    this.vfrData = value;
                                    this.vfrFlags = valueFlags;
                                    break;
                            }
                        }
                        // A credential login needs a non-empty SessionKey, from this batch or an
                        // earlier one, or error 210 is raised. An external login accepts any
                        // batch. In both cases the loop goes on to the next code.
                        if (!this.isExternal){
                            if (this.SessionKey != null){
                                if (this.SessionKey.Length != 0){
                                    continue;
                                }
                            }
                            NetProtocol.ThrowUnknownError(210);
                        }
                        break;
                    case 4:
                        new ExecuteResponse(this.Context).Read();
                        return;
                    // An info message is raised as an event only when it has text, and it ends the
                    // reply when no more data remains.
                    case 15:
                        {
                            InfoMessage info = new InfoMessage(this.Context);
                            info.Read();
                            if (info.InfoText() != null){
                                base.OnInfoMessage(new OracleInfoMessageEventArgs(info.InfoText(), info.InfoCode(), "Devart.Data.Oracle"));
                            }
                            if (!this.PacketReader.HasMoreData()){
                                return;
                            }
                            break;
                        }
                    default:
                        NetProtocol.ThrowUnknownError(1);
                        break;
                }
            }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public string ProxyUser(){
            return this.proxyUser;
        }

        /// <summary>
        /// Both stay at their defaults (0 and null) until an AUTH_VFR_DATA entry is read.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public uint VfrFlags(){
            return this.vfrFlags;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public byte[] VfrData(){
            return this.vfrData;
        }
    }

    /// <summary>
    /// Holds a nested list read from a describe reply; Version comes from the list header and
    /// Columns keeps the items in the order received.
    /// </summary>
    internal class ColumnSet{
        public byte Version;
        public List<ColumnInfo> Columns;
        
        public ColumnSet(){
            this.Columns = (new List<ColumnInfo>());
        }
    }

    /// <summary>
    /// Holds one item from a describe reply. DataType holds the kind code that picked the reader,
    /// and each reader fills only its own subset of fields. Name fields that a reader handles
    /// become empty strings when absent; all other fields keep their defaults.
    /// </summary>
    internal class ColumnInfo{
        public byte DataType;
        public ushort Flags;
        public ColumnSet NestedType;
        public string SchemaName;
        public string TypeName;
        public string OwnerName;
        public string ObjectName;
        public string ColumnName;
        public byte Scale;
        public byte[] RawValue;
        public ushort MaxSize;
        public ushort CharsetForm;
        public short Precision;
        public ushort CharsetId;
        public byte Nullable;
        public byte IsCharSemantic;
        public byte IsUnicode;
        
        public ColumnInfo(){
        }
    }
}
