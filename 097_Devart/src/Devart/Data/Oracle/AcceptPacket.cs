/*
 * Decodes the body of an accept packet from the shared input buffer after the base class has taken
 * the packet type, and exposes the parsed values as read-only properties. A new instance holds
 * zeros until ReadHeader runs.
 */
namespace Devart.Data.Oracle
{
    internal class AcceptPacket : Packet
    {
        private ushort version;
        private ushort options;
        private ushort serviceOptions;
        private int sessionDataUnit;
        private int transportDataUnit;
        private byte acceptFlags;
        private byte acceptFlagsExtra;

        public ushort Version
        {
            get { return version; }
        }

        public ushort Options
        {
            get { return options; }
        }

        public ushort ServiceOptions
        {
            get { return serviceOptions; }
        }

        public int SessionDataUnit
        {
            get { return sessionDataUnit; }
        }

        public int TransportDataUnit
        {
            get { return transportDataUnit; }
        }

        public ushort AcceptFlags
        {
            get { return acceptFlags; }
        }

        public ushort AcceptFlagsExtra
        {
            get { return acceptFlagsExtra; }
        }

        public AcceptPacket(ConnectionContext context) : base(context)
        {
        }

        public override void ReadHeader()
        {
            base.ReadHeader();
            // Each 16-bit field is stored high byte first at a fixed offset from 8 upward; for
            // example bytes 0x20, 0x00 at 12–13 give a session data unit of 8192.
            version = (ushort) (input[8] << 8 | input[9]);
            options = (ushort) (input[10] << 8 | input[11]);
            sessionDataUnit = input[12] << 8 | input[13];
            transportDataUnit = input[14] << 8 | input[15];
            serviceOptions = (ushort) (input[16] << 8 | input[17]);
            acceptFlags = input[22];
            acceptFlagsExtra = input[23];
            // The session data unit is capped at the transport data unit, so 8192 against 2048
            // leaves both at 2048.
            if (transportDataUnit < sessionDataUnit)
            {
                sessionDataUnit = transportDataUnit;
            }
        }
    }
}
