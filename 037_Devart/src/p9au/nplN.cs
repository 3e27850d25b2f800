/*
 * Loads the media families of one database's backup history into the parent EpYo. vpqL wraps the
 * upl9.Mpln query for the history's database. Ipqa builds one Jpny per row, maps its numeric
 * device type and passes it to the parent through cpYp.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace p9au
{
    internal class nplN : Tp87
    {
        // constructors
        public nplN(string name, Devart.SytaTor.IDataConnectionSupport connectionSupport, EpYo history)
        : base(name, connectionSupport, history)
        {
        }

        // methods
        public override string vpqL(Devart.SytaTor.IServerInformation serverInformation)
        {
            return Tp87.pp8W(upl9.Mpln, ((EpYo)TpqN()).Database);
        }

        public override void Ipqa(System.Data.IDataReader reader, Devart.SytaTor.IServerInformation serverInformation)
        {
            Jpny mediaFamily = new Jpny();
            // A NULL media set id becomes -1; xplL stores the same column of the media set rows in
            // Ipib.
            mediaFamily.spnd = Tp87.ip8j<int>(reader, "media_set_id", reader.GetInt32, -1);
            mediaFamily.Hpn0 = Tp87.ip8j<Guid>(reader, "media_family_id", reader.GetGuid, default(Guid));
            mediaFamily.Gpnw = Tp87.ip8j<int>(reader, "family_sequence_number", reader.GetInt32, 0);
            mediaFamily.Npnz = Tp87.ip8j<string>(reader, "logical_device_name", reader.GetString, null);
            mediaFamily.Hpiu = Tp87.ip8j<string>(reader, "physical_device_name", reader.GetString, null);
            // A NULL device type reads as 0, which GetDeviceType maps to DISK.
            byte deviceType = Tp87.ip8j<byte>(reader, "device_type", reader.GetByte, 0);
            mediaFamily.opns = GetDeviceType(deviceType);
            ((EpYo)TpqN()).cpYp(mediaFamily);
        }

        private Upnf GetDeviceType(byte deviceType)
        {
            // Codes 2, 3 and 4 map to DISK, 5 to TAPE, 7 to VIRTUAL, and 102, 105 and 106 to
            // UNKNOWN. Every other code, including 0, falls back to DISK, so Lpll writes it as
            // DISK = N'path'.
            switch (deviceType)
            {
                case 2:
                case 3:
                case 4:
                    return Upnf.DISK;
                case 5:
                    return Upnf.TAPE;
                case 7:
                    return Upnf.VIRTUAL;
                case 102:
                case 105:
                case 106:
                    return Upnf.UNKNOWN;
                default:
                    return Upnf.DISK;
            }
        }
    }
}
