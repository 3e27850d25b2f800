/*
 * Loads the media sets of one database's backup history into the parent EpYo. vpqL wraps the
 * upl9.Mplh query for the history's database. Ipqa builds one Qpiv per row from its id, uuid,
 * family count, name and description, and passes it to the parent through vpY9.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace p9au
{
    internal class xplL : Tp87
    {
        // constructors
        public xplL(string name, Devart.SytaTor.IDataConnectionSupport connectionSupport, EpYo history)
        : base(name, connectionSupport, history)
        {
        }

        // methods
        public override string vpqL(Devart.SytaTor.IServerInformation serverInformation)
        {
            return Tp87.pp8W(upl9.Mplh, ((EpYo)TpqN()).Database);
        }

        public override void Ipqa(System.Data.IDataReader reader, Devart.SytaTor.IServerInformation serverInformation)
        {
            Qpiv mediaSet = new Qpiv();
            // A NULL id becomes -1, the same fallback nplN uses for each family's media set id.
            mediaSet.Ipib = Tp87.ip8j<int>(reader, "media_set_id", reader.GetInt32, -1);
            mediaSet.wpiJ = Tp87.ip8j<Guid>(reader, "media_uuid", reader.GetGuid, default(Guid));
            mediaSet.Upit = Tp87.ip8j<int>(reader, "media_family_count", reader.GetInt32, 0);
            mediaSet.Ypi3 = Tp87.ip8j<string>(reader, "name", reader.GetString, null);
            mediaSet.ypiR = Tp87.ip8j<string>(reader, "description", reader.GetString, null);
            ((EpYo)TpqN()).vpY9(mediaSet);
        }
    }
}
