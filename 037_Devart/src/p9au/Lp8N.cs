/*
 * Reads the header of one backup file and records its media sets and media families. vpqL builds
 * the command from a template and the file path. Ipqa turns each returned row into a disk media
 * family and creates the owning media set in the parent ppYU the first time that set's id is seen.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace p9au
{
    internal class Lp8N : Tp87
    {
        // backup file path
        private string backupFilePath;

        // constructors
        public Lp8N(string name, Devart.SytaTor.IDataConnectionSupport connectionSupport, string filePath, ppYU mediaSets)
        : base(name, connectionSupport, mediaSets)
        {
            // This path goes into the command text and also becomes the path of every media family
            // this job creates.
            backupFilePath = filePath;
        }

        // methods
        public override string vpqL(Devart.SytaTor.IServerInformation serverInformation)
        {
            return Tp87.Up8B(upl9.KplY, new object[] {
			backupFilePath
		});
        }

        public override void Ipqa(System.Data.IDataReader reader, Devart.SytaTor.IServerInformation serverInformation)
        {
            Jpny mediaFamily = new Jpny();
            mediaFamily.opns = Upnf.DISK;
            mediaFamily.Hpiu = backupFilePath;
            // On version numbers of 9000000 and up, MediaFamilyId is read as a Guid. Below that it
            // arrives as a string and is parsed, so a NULL there reaches new Guid as null and
            // throws, which DoWork reports as a failed job.
            if (serverInformation.ServerVersionNumber >= 9000000)
            {
                mediaFamily.Hpn0 = Tp87.ip8j<Guid>(reader, "MediaFamilyId", reader.GetGuid, default(Guid));
            }
            else
            {
                string familyId = Tp87.ip8j<string>(reader, "MediaFamilyId", reader.GetString, null);
                mediaFamily.Hpn0 = new Guid(familyId);
            }

            mediaFamily.Gpnw = Tp87.ip8j<int>(reader, "FamilySequenceNumber", reader.GetInt32, 0);
            Guid mediaSetId = Tp87.ip8j<Guid>(reader, "MediaSetId", reader.GetGuid, default(Guid));
            ppYU mediaSets = (ppYU)TpqN();
            // Rows for a media set that is already registered only add their family, so a set with
            // three families is created once and gets three RpY1 calls.
            if (mediaSets.upY8(mediaSetId))
            {
                mediaSets.RpY1(mediaSetId, mediaFamily);
                return;
            }

            Qpiv mediaSet = new Qpiv();
            mediaSet.wpiJ = mediaSetId;
            mediaSet.Ypi3 = Tp87.ip8j<string>(reader, "MediaName", reader.GetString, null);
            mediaSet.Upit = Tp87.ip8j<int>(reader, "FamilyCount", reader.GetInt32, 0);
            mediaSet.ypiR = Tp87.ip8j<string>(reader, "MediaDescription", reader.GetString, null);
            // The set is registered before its first family is added to it.
            mediaSets.IpYl(mediaSet);
            mediaSets.RpY1(mediaSetId, mediaFamily);
        }
    }
}
