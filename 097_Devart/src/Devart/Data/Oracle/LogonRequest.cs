/*
 * Writes the older logon call in one of two modes and reads its reply. In key exchange (function
 * code 82) no password is sent, and the reply must supply exactly one 16-byte SessionKey.
 * Otherwise (code 81) the password is hashed with that key by the legacy hasher, so the
 * key-exchange call and its ReadResponse must come first. The request is a header of
 * pointer-and-length pairs and flags, followed by the data for each pointer in the same order.
 */
using System.Data;

namespace Devart.Data.Oracle{
    internal class LogonRequest : AuthRequestBase {
        public LogonRequest(string userName, string password, OracleConnectMode mode, ConnectionContext context) : base(userName, password, mode, context) {
        }

        public override void WriteRequest(){
            if (this.IsKeyExchange()){
                base.SetFunctionCode(82);
            }else{
                base.SetFunctionCode(81);
            }
            base.WriteRequest();
            this.Terminal();
            byte[] passwordHash;
            // SessionKey is used as the key-exchange reply left it, and the legacy hasher is the
            // only one used here.
            if (this.IsKeyExchange()){
                passwordHash = null;
            }else{
                passwordHash = LegacyPasswordHasher.Encrypt(this.Context.GetEncoding(), this.EncodeCredential(this.UserName()), this.Password(), this.SessionKey);
            }
            // Each field is announced as a pointer (null when empty) plus its byte length; the
            // bytes themselves are written at the end in the same order.
            byte[] userBytes = this.Context.GetEncoding().GetBytes(this.UserName());
            if (userBytes.Length == 0){
                this.PacketWriter.WriteNullPointer();
            }else{
                this.PacketWriter.WritePointer();
            }
            this.PacketWriter.WriteSB4(userBytes.Length);
            if (passwordHash == null){
                this.PacketWriter.WriteNullPointer();
                this.PacketWriter.WriteSB4(0);
            }else{
                this.PacketWriter.WritePointer();
                this.PacketWriter.WriteSB4(passwordHash.Length);
            }
            this.PacketWriter.WriteSB4(0);
            OracleConnectMode mode = this.ConnectMode();
            byte modeFlag;
            // Only SysDba (8) and SysOper (16) set a bit here; every other mode, including SysAsm
            // or SysKm, sends 0.
            switch (mode){
                case OracleConnectMode.SysDba:
                    modeFlag = 8;
                    break;
                case OracleConnectMode.SysOper:
                    modeFlag = 16;
                    break;
                default:
                    modeFlag = 0;
                    break;
            }
            this.PacketWriter.WriteUB4((uint)modeFlag);
            this.PacketWriter.WriteSB4(0);
            this.PacketWriter.WriteFlag(false);
            byte[] terminalBytes = this.Context.GetEncoding().GetBytes(this.Terminal());
            if (terminalBytes.Length == 0){
                this.PacketWriter.WriteNullPointer();
            }else{
                this.PacketWriter.WritePointer();
            }
            this.PacketWriter.WriteSB4(terminalBytes.Length);
            // The terminal bytes are announced and written twice, as two separate fields with
            // identical contents.
            byte[] terminalCopy = terminalBytes;
            if (terminalCopy.Length == 0){
                this.PacketWriter.WriteNullPointer();
            }else{
                this.PacketWriter.WritePointer();
            }
            this.PacketWriter.WriteSB4(terminalCopy.Length);
            byte[] osUserBytes = this.Context.GetEncoding().GetBytes(this.OsUser());
            if (osUserBytes.Length == 0){
                this.PacketWriter.WriteNullPointer();
            }else{
                this.PacketWriter.WritePointer();
            }
            this.PacketWriter.WriteSB4(osUserBytes.Length);
            this.PacketWriter.WriteSB4(4096);
            byte[] processIdBytes = this.Context.GetEncoding().GetBytes(this.ProcessId());
            if (processIdBytes.Length == 0){
                this.PacketWriter.WriteNullPointer();
            }else{
                this.PacketWriter.WritePointer();
            }
            this.PacketWriter.WriteSB4(processIdBytes.Length);
            byte[] programBytes = this.Context.GetEncoding().GetBytes(this.Program());
            if (programBytes.Length == 0){
                this.PacketWriter.WriteNullPointer();
            }else{
                this.PacketWriter.WritePointer();
            }
            this.PacketWriter.WriteSB4(programBytes.Length);
            this.PacketWriter.WriteSB2((short)0);
            this.PacketWriter.WriteSB4(0);
            this.PacketWriter.WriteFlag(false);
            this.PacketWriter.WriteSB4(0);
            // The key-exchange state is sent twice, once on each side of the constant 16.
            this.PacketWriter.WriteFlag(this.IsKeyExchange());
            this.PacketWriter.WriteSB4(16);
            this.PacketWriter.WriteFlag(this.IsKeyExchange());
            // The data goes in header order: user, password hash, terminal twice, OS user, process
            // id, program. Changing the header means changing this list too.
            this.PacketWriter.WriteBytes(userBytes);
            this.PacketWriter.WriteBytes(passwordHash);
            this.PacketWriter.WriteBytes(terminalBytes);
            this.PacketWriter.WriteBytes(terminalCopy);
            this.PacketWriter.WriteBytes(osUserBytes);
            this.PacketWriter.WriteBytes(processIdBytes);
            this.PacketWriter.WriteBytes(programBytes);
        }

        public override void ReadResponse(){
            // Tracks that the single session key has arrived; a second code-8 reply raises error
            // 1.
            bool keyReceived = false;
            while (true){
                byte code = this.PacketReader.ReadCode();
                switch (code){
                    case 8:
                        // A code-8 reply is valid only during key exchange; in the password step
                        // it raises error 1.
                        if (this.IsKeyExchange()){
                            this.PacketReader.ReadUB1();
                            if (keyReceived){
                                NetProtocol.ThrowUnknownError(1);
                            }
                            this.PacketReader.ReadUB2();
                            // The key is a fixed 16 bytes, and a null result raises error 210.
                            this.SessionKey = this.PacketReader.ReadBytes(16);
                            if (this.SessionKey == null){
                                NetProtocol.ThrowUnknownError(210);
                            }
                            keyReceived = true;
                        }else{
                            NetProtocol.ThrowUnknownError(1);
                        }
                        break;
                    case 4:
                        new ExecuteResponse(this.Context).Read();
                        return;
                    // Info messages with text are raised as events, and an info message ends the
                    // reply when no data is left.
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
    }
}
