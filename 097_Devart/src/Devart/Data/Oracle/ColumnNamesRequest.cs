/*
 * Asks the server for the column descriptions of a cursor and reads them back in batches. The
 * request sends the cursor id, the rows already fetched, a batch size of 32 and a name-buffer
 * limit of 960. Each reply batch describes count columns and carries their names packed in one
 * shared buffer. FetchedRows advances by each batch and drops back to 0 when the batch ends at the
 * last row; GetColumns returns the last batch read.
 */
using System.Data;

namespace Devart.Data.Oracle{
    internal class ColumnNamesRequest : RequestMessage {
        private string text;
        private short cursorId;
        private ushort fetchedRows;
        private ColumnInfo2[] columns;
        private const int ColumnBatchSize = 32;
        public ColumnNamesRequest(short cursorId, string text, ushort fetchedRows, ConnectionContext context) : base(context) {
            base.SetFunctionCode(43);
            this.text = text;
            this.fetchedRows = fetchedRows;
            this.cursorId = cursorId;
        }

        public override void WriteRequest(){
            base.WriteRequest();
            this.PacketWriter.WriteSB4(this.cursorId);
            this.PacketWriter.WriteSB4(this.fetchedRows);
            this.PacketWriter.WriteFlag(true);
            this.PacketWriter.WriteFlag(true);
            this.PacketWriter.WriteSB4(ColumnNamesRequest.ColumnBatchSize);
            this.PacketWriter.WriteFlag(true);
            this.PacketWriter.WriteFlag(true);
            this.PacketWriter.WriteSB4(960);
            this.PacketWriter.WriteFlag(true);
        }

        public override void ReadResponse(){
            bool done = false;
            byte[] nameBytes = null;
            byte[] namesBuffer = null;
            while (!done){
                byte code = this.PacketReader.ReadCode();
                switch (code){
                    case 8:
                        this.PacketReader.SkipMarker();
                        int lastRow = this.PacketReader.ReadUB2();
                        int count = this.PacketReader.ReadUB2();
                        byte[] nameLengths = new byte[count];
                        this.columns = new ColumnInfo2[count];
                        for (int index = 0; index < count; index++){
                            ParameterDescribeMessage describe = new ParameterDescribeMessage(this.Context, this.columns[index], true, 0);
                            describe.Read();
                            this.columns[index] = describe.Descriptor();
                            // A non-zero flag byte marks the column as nullable.
                            byte flag = this.PacketReader.ReadUB1();
                            nameLengths[index] = this.PacketReader.ReadUB1();
                            // From server version 8000 each column also carries its name inline;
                            // the shared name buffer read below overwrites it.
                            if (this.Context.ServerVersion() >= 8000){
                                nameBytes = this.PacketReader.ReadCountedBytes();
                                this.PacketReader.ReadLengthBytes();
                                this.PacketReader.ReadLengthBytes();
                                this.columns[index].Name = this.Context.GetEncoding().GetString(nameBytes, 0, nameBytes.Length);
                            }
                            this.columns[index].IsNullable = flag != 0;
                        }
                        // The shared buffer may not exceed the 960 sent in the request (error
                        // 107). It may be empty only when there are no columns and lastRow is 0
                        // (error 112).
                        int bufferLength = this.PacketReader.ReadUB2();
                        if (bufferLength > 960){
                            NetProtocol.ThrowUnknownError(107);
                        }
                        if (bufferLength == 0){
                            if (count > 0 || lastRow > 0){
                                NetProtocol.ThrowUnknownError(112);
                            }
                        }
                        namesBuffer = this.PacketReader.ReadChunkedBytes();
                        if (namesBuffer == null && bufferLength != 0){
                            NetProtocol.ThrowUnknownError(210);
                        }
                        // Names are packed back to back, each followed by one separator byte:
                        // lengths 2 and 3 give offsets 0 and 3 and leave offset at 7. A name
                        // reaching past the buffer raises error 107.
                        int offset = 0;
                        for (int column = 0; column < count; column++){
                            if (offset > namesBuffer.Length || nameLengths[column] > namesBuffer.Length - offset){
                                NetProtocol.ThrowUnknownError(107);
                            }
                            this.columns[column].Name = this.Context.GetEncoding().GetString(namesBuffer, offset, nameLengths[column]);
                            offset += nameLengths[column] + 1;
                        }
                        // Example: starting at 0 with 32 columns and lastRow 31, fetchedRows
                        // becomes 32, and since 31 equals 32 - 1 it resets to 0; with lastRow 40
                        // it stays 32. The ushort cast wraps past 65535.
                        this.fetchedRows = (ushort)(this.fetchedRows + count);
                        if (lastRow == this.fetchedRows - 1){
                            this.fetchedRows = 0;
                        }
                        break;
                    // Code 4 ends the call through the status reader, and code 9 ends it after
                    // skipping a marker.
                    case 4:
                        new ExecuteResponse(this.Context).Read();
                        return;
                    case 9:
                        this.PacketReader.SkipMarker();
                        done = true;
                        break;
                    default:
                        NetProtocol.ThrowUnknownError(1);
                        break;
                }
            }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public ushort FetchedRows(){
            return this.fetchedRows;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public ColumnInfo2[] GetColumns(){
            return this.columns;
        }
    }
}
