/*
 * Base for packets that share the context's input and output buffers. Subclasses fill bytes from
 * offset 8, set length, and then call WriteHeader. WriteHeader calls connection.f(), writes the
 * length high byte first at 0–1, the type at 4 and zeros at 5–7, passes the buffer to
 * connection.a, and clears length.
 */
namespace Devart.Data.Oracle
{
    internal class Packet
    {
        protected byte packetType;
        protected byte[] input;
        protected byte[] outputBuffer;

        protected int length;
        protected int position;
        protected ConnectionContext connection;

        public Packet(ConnectionContext context)
        {
            connection = context;
            input = context.dfj;
            outputBuffer = context.dfk;
        }

        public virtual void WriteHeader()
        {
            connection.f();
            outputBuffer[0] = (byte) (length/256);
            outputBuffer[1] = (byte) (length%256);
            outputBuffer[4] = packetType;
            outputBuffer[5] = 0;
            outputBuffer[6] = 0;
            outputBuffer[7] = 0;
            connection.a(outputBuffer, length);
            length = 0;
        }

        public virtual void ReadHeader()
        {
            packetType = input[4];
        }

        public virtual void Reset()
        {
            connection.dfo = 0;
            length = 0;
            position = 0;
        }
    }
}
