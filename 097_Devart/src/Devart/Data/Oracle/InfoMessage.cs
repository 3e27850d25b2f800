/*
 * Reads one server info message: a code, a length and a text buffer. The text is kept only when
 * the code is non-zero and the length is positive; otherwise InfoText stays null.
 */
using System.Data;

namespace Devart.Data.Oracle{
    internal class InfoMessage : RowReaderBase {
        private string infoText;
        private int infoCode;
        public InfoMessage(ConnectionContext context) : base(context) {
            this.MessageCode = 15;
        }

        public override void Read(){
            base.Read();
            this.infoCode = this.PacketReader.ReadUB2();
            int length = this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB2();
            if (this.infoCode != 0 && length > 0){
                byte[] buffer = this.PacketReader.ReadChunkedBytes();
                int end = 0;
                // The text ends at the first zero byte. Trailing CR and LF bytes are then dropped,
                // but never the first byte. Example: A, B, C, CR, LF, zero puts end at 5; it steps
                // back to 4, strips down to 2, and three bytes are decoded.
                while (end < buffer.Length && buffer[end] != 0){
                    end++;
                }
                end--;
                while (end > 0 && (buffer[end] == 10 || buffer[end] == 13)){
                    buffer[end] = 0;
                    end--;
                }
                this.infoText = this.Context.GetEncoding().GetString(buffer, 0, end + 1);
            }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public string InfoText(){
            return this.infoText;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public int InfoCode(){
            return this.infoCode;
        }
    }
}
