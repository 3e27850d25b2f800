/*
 * Sends a function-code-96 call that applies an operation to a locator, then reads back the
 * locator region and any returned values. The setters decide which optional parts appear. Each
 * part is announced by a flag or count in the header, and its data follows later in the same
 * order. TtcVersion moves the size hint, offset and long-data checksum between two header
 * positions. Data pieces are sent with WritePiece or received into the buffer given to SetPiece;
 * GetPieceBuffer and GetPieceLength expose what came back.
 */
namespace Devart.Data.Oracle{
    internal class ExecuteRequest : RequestMessage {
        private bool useBinds;
        private bool useLongData;
        private short batchCount;
        private int payloadLength;
        private byte[] extraLocator;
        private int offset;
        private short bindResult;
        private long checksum;
        private int operation;
        private int[] options;
        private byte[] locator;
        private int locatorLength;
        private int locatorOffset;
        private long sizeHint;
        private byte[] pieceBuffer;
        private int pieceOffset;
        private int pieceLength;
        /// <summary>
        /// locator, locatorOffset and locatorLength describe one region, which is written in the
        /// request and handed to the marshaller's ReadChunk when the reply arrives.
        /// </summary>
        public ExecuteRequest(int operation, byte[] locator, int locatorOffset, int locatorLength, ConnectionContext context) : base(context) {
            base.SetFunctionCode(96);
            this.operation = operation;
            this.locator = locator;
            this.locatorOffset = locatorOffset;
            this.locatorLength = locatorLength;
            this.extraLocator = null;
            this.payloadLength = 0;
            this.sizeHint = 0;
            this.offset = 0;
            this.useLongData = false;
            this.useBinds = false;
            this.batchCount = 0;
            this.checksum = 0;
            this.options = null;
            this.bindResult = 0;
        }

        /// <summary>
        /// Writes one data piece as code 14 followed by the chunk given to SetPiece. It is separate
        /// from WriteRequest, so SetPiece must come first.
        /// </summary>
        public void WritePiece(){
            this.PacketWriter.WriteUB1(14);
            this.PacketWriter.WriteChunk(this.pieceBuffer, this.pieceOffset, this.pieceLength);
        }

        public override void WriteRequest(){
            base.WriteRequest();
            if (this.locator != null){
                // A locator is announced as a flag plus its length; without one, a false flag and
                // a zero byte take its place.
                this.PacketWriter.WriteFlag((this.locatorLength > 0));
                this.PacketWriter.WriteSB4(this.locatorLength);
            }else{
                this.PacketWriter.WriteFlag(false);
                this.PacketWriter.WriteUB1(0);
            }
            // When extraLocator is present, its length replaces any value given to
            // SetPayloadLength.
            if (this.extraLocator != null){
                this.PacketWriter.WriteFlag(this.extraLocator.Length > 0);
                this.payloadLength = this.extraLocator.Length;
            }else{
                this.PacketWriter.WriteFlag(false);
            }
            this.PacketWriter.WriteSB4(this.payloadLength);
            // Before TTC version 9 the size hint and offset go here. From version 9 two zeros hold
            // this place and the real values follow the options. Only the low 32 bits of sizeHint
            // are sent.
            if (this.Context.TtcVersion() >= 9){
                this.PacketWriter.WriteSB4(0);
                this.PacketWriter.WriteSB4(0);
            }else{
                this.PacketWriter.WriteUB4((uint)this.sizeHint);
                this.PacketWriter.WriteSB4((int)this.offset);
            }
            this.PacketWriter.WriteFlag(this.batchCount != 0);
            // The long-data flag sits here only before version 9; from version 9 it follows the
            // offset. The checksum follows the same split: it is written right after the batch
            // count before version 9, and at the very end from version 9.
            this.PacketWriter.WriteFlag(this.useLongData && this.Context.TtcVersion() < 9);
            this.PacketWriter.WriteFlag(this.useBinds);
            this.PacketWriter.WriteSB4(this.operation);
            if (this.options != null){
                this.PacketWriter.WriteFlag(this.options.Length != 0);
                this.PacketWriter.WriteSB4(this.options.Length);
            }else{
                this.PacketWriter.WriteFlag(false);
                this.PacketWriter.WriteUB1(0);
            }
            if (this.Context.TtcVersion() >= 9){
                this.PacketWriter.WriteUB4((uint)this.sizeHint);
                this.PacketWriter.WriteSB4((int)this.offset);
                this.PacketWriter.WriteFlag(this.useLongData);
                if (this.Context.TtcVersion() >= 10){
                    this.PacketWriter.WriteNumber(6);
                }
            }
            // The data parts follow the header in the order announced: locator, extra locator,
            // batch count, early checksum, options, late checksum.
            if (this.locator != null){
                this.Context.Marshaller().WriteChunk(this.locator, this.locatorOffset, this.locatorLength);
            }
            if (this.extraLocator != null){
                this.PacketWriter.WriteChunkedBytes(this.extraLocator);
            }
            if (this.batchCount != 0){
                this.PacketWriter.WriteSB4(this.batchCount);
            }
            if (this.useLongData && this.Context.TtcVersion() < 9){
                this.PacketWriter.WriteUB4((uint)this.checksum);
            }
            if (this.options != null){
                for (int index = 0; index < this.options.Length; index++){
                    this.PacketWriter.WriteSB4(this.options[index]);
                }
            }
            if (this.useLongData && this.Context.TtcVersion() >= 9){
                this.PacketWriter.WriteUB4((uint)this.checksum);
            }
        }

        public override void ReadResponse(){
            bool done = false;
            while (!done){
                switch (this.PacketReader.ReadCode()){
                    case 14:
                        this.PacketReader.SkipMarker();
                        if (this.pieceBuffer != null){
                            // With a buffer from SetPiece, incoming data is read into it and
                            // pieceLength takes the value ReadInto returns. Without one, a new
                            // array is taken from the reply, and an absent piece gives length 0.
                            this.pieceLength = this.PacketReader.ReadInto(this.pieceBuffer, this.pieceOffset, this.pieceLength);
                        }else{
                            this.pieceBuffer = this.PacketReader.ReadChunkedBytes();
                            this.pieceLength = this.pieceBuffer == null ? 0 : this.pieceBuffer.Length;
                            this.pieceOffset = 0;
                        }
                        break;
                    case 8:
                        this.PacketReader.SkipMarker();
                        // The reply repeats the optional parts that the request announced, in the
                        // same order, so these checks must match the flags WriteRequest used.
                        if (this.locator != null){
                            this.Context.Marshaller().ReadChunk(this.locator, this.locatorOffset, this.locatorLength);
                        }
                        if (this.extraLocator != null){
                            this.Context.Marshaller().ReadChunk(this.extraLocator, 0, this.extraLocator.Length);
                        }
                        if (this.batchCount != 0){
                            this.batchCount = this.PacketReader.ReadSB2();
                        }
                        if (this.useLongData){
                            // The checksum comes back as a signed 64-bit value, though only its
                            // low 32 bits are sent.
                            this.checksum = this.PacketReader.ReadSB8();
                        }
                        if (this.useBinds){
                            this.bindResult = this.PacketReader.ReadSB2();
                        }
                        break;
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

        /// <summary>
        /// The buffer is kept by reference; a later code-14 reply reads into it at the given
        /// offset.
        /// </summary>
        public void SetPiece(byte[] buffer, int offset, int length){
            this.pieceBuffer = buffer;
            this.pieceOffset = offset;
            this.pieceLength = length;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void SetBatchCount(short value){
            this.batchCount = value;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void SetPayloadLength(int value){
            this.payloadLength = value;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void SetOffset(int value){
            this.offset = value;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public long GetChecksum(){
            return this.checksum;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void SetChecksum(long value){
            this.checksum = value;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void SetUseLongData(bool value){
            this.useLongData = value;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void SetUseBinds(bool value){
            this.useBinds = value;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void SetSizeHint(long value){
            this.sizeHint = value;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public int GetPieceLength(){
            return this.pieceLength;
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public byte[] GetPieceBuffer(){
            return this.pieceBuffer;
        }
    }
}
