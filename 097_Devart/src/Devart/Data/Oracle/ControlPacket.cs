/*
 * A data packet that sets dhk to 64 and always sends a fixed ten-byte length.
 */
namespace Devart.Data.Oracle
{
    internal class ControlPacket : DataPacket
    {
        public ControlPacket(ConnectionContext context) : base(context)
        {
            dhk = 64;
        }

        public override void WriteHeader()
        {
            length = 10;
            base.WriteHeader();
        }
    }
}
