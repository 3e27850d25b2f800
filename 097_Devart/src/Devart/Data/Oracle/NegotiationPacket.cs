/*
 * Sends and awaits a type-12 packet carrying a version and a mode byte. Negotiate keeps calling
 * connection.a until a type-12 packet arrives whose header reads version 1 and mode 2. Packets of
 * other types, or with other values, are skipped, and ReadHeader overwrites the fields set by the
 * constructor.
 */
namespace Devart.Data.Oracle
{
    internal class NegotiationPacket : Packet
    {
        private byte mode;
        private byte version;

        public NegotiationPacket(byte mode, ConnectionContext context) : base(context)
        {
            this.mode = mode;
            this.version = 1;
            packetType = 12;
        }

        public override void WriteHeader()
        {
            outputBuffer[8] = this.version;
            outputBuffer[9] = 0;
            outputBuffer[10] = mode;
            length = 11;
            base.WriteHeader();
        }

        public override void ReadHeader()
        {
            base.ReadHeader();
            this.version = this.input[8];
            this.mode = this.input[10];
        }

        public void Negotiate()
        {
            var waiting = true;
            while (waiting)
            {
                connection.a(out var type);
                if (type == 12)
                {
                    // position is cleared before each candidate header is decoded.
                    this.position = 0;
                    this.ReadHeader();
                    if (this.version == 1 && this.mode == 2)
                    {
                        waiting = false;
                    }
                }
            }
        }
    }

}
