/*
 * Sends a function-code-2 call with one flag and a zero word, then reads back a cursor status. A
 * code 8 reply stores the status and code 4 finishes through ExecuteResponse. Code 9 finishes
 * through the marshaller's end-of-call read, and any other code raises a network error.
 */
namespace Devart.Data.Oracle{
    internal class CursorRequest2 : RequestMessage {
        private short cursorStatus;
        public CursorRequest2(ConnectionContext context) : base(context) {
            base.SetFunctionCode(2);
        }

        public override void WriteRequest(){
            base.WriteRequest();
            this.PacketWriter.WriteFlag(true);
            this.PacketWriter.WriteUB4(0);
        }

        public override void ReadResponse(){
            bool done = false;
            while (!done){
                switch (this.PacketReader.ReadCode()){
                    case 8:
                        this.PacketReader.SkipMarker();
                        // The signed 32-bit value is cut to its low 16 bits.
                        this.cursorStatus = (short)this.PacketReader.ReadSB4();
                        break;
                    case 4:
                        new ExecuteResponse(this.Context).Read();
                        return;
                    case 9:
                        this.Context.Marshaller().ReadEndOfCall();
                        done = true;
                        break;
                    default:
                        NetProtocol.ThrowNetworkError(0);
                        break;
                }
            }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public short CursorStatus(){
            return this.cursorStatus;
        }
    }
}
