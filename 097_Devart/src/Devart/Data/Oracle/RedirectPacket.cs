/*
 * Parses a redirect packet's text, which runs from offset 10 to connection.dfo in the connection's
 * encoding, and extracts HOST, PORT, SID and SERVICE_NAME from it for the read-only properties.
 */
namespace Devart.Data.Oracle
{
    internal class RedirectPacket : Packet
    {
        protected string host;
        protected int port;
        protected string sid;
        protected string serviceName;

        public RedirectPacket(ConnectionContext context) : base(context)
        {
        }

        public override void ReadHeader()
        {
            base.ReadHeader();
            var text = connection.p().GetString(input, 10, connection.dfo - 10);
            // Empty text leaves every field as it was, which is null or 0 on a new instance.
            if (text != "")
            {
                host = NetProtocol.ExtractParameterValue(text, "HOST");
                // The port text is converted to an integer here, so a non-numeric value makes
                // ReadHeader throw.
                port = System.Convert.ToInt32(NetProtocol.ExtractParameterValue(text, "PORT"));
                sid = NetProtocol.ExtractParameterValue(text, "SID");
                serviceName = NetProtocol.ExtractParameterValue(text, "SERVICE_NAME");
            }
        }

        public string Host
        {
            get { return host; }
        }

        public int Port
        {
            get { return port; }
        }

        public string Sid
        {
            get { return sid; }
        }

        public string ServiceName
        {
            get { return serviceName; }
        }
    }
}
