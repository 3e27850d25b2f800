/*
 * Builds a connect packet. The constructor stores the address details and composes a text
 * descriptor from them. WriteHeader encodes that descriptor with the connection's encoding, lays
 * out a fixed block of header bytes before it, and hands the packet to the base class with the
 * combined length.
 */
namespace Devart.Data.Oracle
{
    internal class ConnectPacket : Packet
    {
        private string host;
        private int port;
        private string sid;
        private string serviceName;
        private string server;
        private bool alternateFlags;
        private string descriptor;

        public ConnectPacket(ConnectionContext context, string host, int port, string sid, string serviceName, string server, bool alternateFlags) : base(context)
        {
            packetType = 1;
            this.host = host;
            this.port = port;
            this.sid = sid;
            this.serviceName = serviceName;
            this.server = server;
            this.alternateFlags = alternateFlags;
            this.BuildDescriptor();
        }

        private void BuildDescriptor()
        {
            this.descriptor = "(DESCRIPTION=(ADDRESS=(PROTOCOL=tcp)(HOST=" + host + ")(PORT=" + this.port.ToString() + "))(CONNECT_DATA=";
            if (this.server != null && this.server != "")
            {
                this.descriptor = this.descriptor + "(SERVER=" + this.server + ")";
            }
            // The SID form is used whenever a SID is given or no service name is; with both empty
            // the descriptor ends in "(SID=)))", and SERVICE_NAME appears only for a service name
            // without a SID.
            if (this.sid != null && this.sid != "" || (this.serviceName == null || this.serviceName == ""))
            {
                this.descriptor = this.descriptor + "(SID=" + this.sid + ")))";
                return;
            }
            this.descriptor = this.descriptor + "(SERVICE_NAME=" + this.serviceName + ")))";
        }

        public override void WriteHeader()
        {
            // The length is measured on the encoded bytes rather than the string, so a character
            // encoded as several bytes counts once per byte.
            var descriptorBytes = connection.p().GetBytes(this.descriptor);
            var descriptorLength = descriptorBytes.Length;
            var total = 34 + descriptorLength;
            outputBuffer[8] = 1;
            outputBuffer[9] = 52;
            outputBuffer[10] = 1;
            outputBuffer[11] = 44;
            outputBuffer[12] = 0;
            outputBuffer[13] = 0;
            outputBuffer[14] = (byte) (connection.y()/256);
            outputBuffer[15] = (byte) (connection.y()%256);
            outputBuffer[16] = (byte) (connection.z()/256);
            outputBuffer[17] = (byte) (connection.z()%256);
            outputBuffer[18] = 79;
            outputBuffer[19] = 152;
            outputBuffer[20] = 0;
            outputBuffer[21] = 0;
            outputBuffer[22] = 0;
            outputBuffer[23] = 1;
            // Bytes 24–25 hold the descriptor length high byte first and 26–27 hold the offset 34
            // where the descriptor starts; a 200-byte descriptor gives 0 and 200 here and a total
            // length of 234.
            outputBuffer[24] = (byte) (descriptorLength/256);
            outputBuffer[25] = (byte) (descriptorLength%256);
            outputBuffer[26] = 0;
            outputBuffer[27] = 34;
            outputBuffer[28] = 0;
            outputBuffer[29] = 0;
            outputBuffer[30] = 0;
            outputBuffer[31] = 0;
            // The flag pair at 32–33 is 1,1 when alternateFlags is set and 4,4 otherwise.
            if (this.alternateFlags)
            {
                outputBuffer[32] = 1;
                outputBuffer[33] = 1;
            }
            else
            {
                outputBuffer[32] = 4;
                outputBuffer[33] = 4;
            }
            // The length copied is the encoded byte count of the descriptor.
            System.Buffer.BlockCopy(descriptorBytes, 0, outputBuffer, 34, descriptorLength);
            length = total;
            base.WriteHeader();
        }
    }
}
