/*
 * Turns a refuse packet into an exception, so ReadHeader never returns normally. It reads the text
 * from offset 11 to connection.dfo, takes the ERR value, and maps it to an OracleException.
 */
using System;

namespace Devart.Data.Oracle
{
    internal class RefusePacket : Packet
    {
        public RefusePacket(ConnectionContext context) : base(context)
        {
        }

        public override void ReadHeader()
        {
            base.ReadHeader();
            var text = connection.p().GetString(input, 11, connection.dfo - 11);
            string code;
            int error;
            // Empty text, or a missing, empty or non-numeric ERR value, leaves error at 0.
            if (text != "")
            {
                code = NetProtocol.ExtractParameterValue(text, "ERR");
                if (code == null || code == "")
                {
                    error = 0;
                }
                else
                {
                    // Bad format and overflow both end in the catch.
                    try
                    {
                        error = Int32.Parse(code);
                    }
                    catch
                    {
                        error = 0;
                    }
                }
            }
            else
            {
                code = "";
                error = 0;
            }
            // Four known codes get their own messages. Any other positive code, say 1234, is
            // reported with "ORA-1234" in a generic refusal message, and 0 or a negative value
            // falls through to 12564.
            if (error == 12505)
            {
                throw new OracleException(12505, Devart.Common.ResourceLookup.a("ORA12505"));
            }
            if (error == 12514)
            {
                throw new OracleException(12514, Devart.Common.ResourceLookup.a("ORA12514"));
            }
            if (error == 12518)
            {
                throw new OracleException(12518, Devart.Common.ResourceLookup.a("ORA12518"));
            }
            if (error == 12541)
            {
                throw new OracleException(12541, Devart.Common.ResourceLookup.a("ORA12541"));
            }
            if (error > 0)
            {
                throw new OracleException(error, Devart.Common.ResourceLookup.a("NETConnectionWasRefusedWithError", (object) ("ORA-" + code)));
            }
            throw new OracleException(12564, Devart.Common.ResourceLookup.a("ORA12564"));
        }
    }
}
