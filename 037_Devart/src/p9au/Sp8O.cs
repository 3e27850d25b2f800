/*
 * Reads the list of database files stored in the backup that the parent UpY5 points to. vpqL
 * builds the query from the first media family's path and the backup's position. Ipqa adds one
 * EpiD per returned row to the parent's DatabaseFiles.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace p9au
{
    internal class Sp8O : Tp87
    {
        // constructors
        public Sp8O(string name, Devart.SytaTor.IDataConnectionSupport connectionSupport, UpY5 restoreInfo)
        : base(name, connectionSupport, restoreInfo)
        {
        }

        // properties
        public UpY5 Fp84()
        {
            return (UpY5)TpqN();
        }

        // methods
        public override string vpqL(Devart.SytaTor.IServerInformation serverInformation)
        {
            ypiE backup = Fp84().BpYj();
            if (backup == null)
            {
                // With no backup selected, there is no command text.
                return null;
            }

            // Only the first media family's path is used, even when the media set has several
            // families.
            return Tp87.Up8B(upl9.Qplx, new object[] {
			backup.JpiV.Tpir[0].Hpiu,
			backup.fpiY
		});
        }

        public override void Ipqa(System.Data.IDataReader reader, Devart.SytaTor.IServerInformation serverInformation)
        {
            EpiD file = new EpiD();
            // The logical and physical names read here are what Lpll's MOVE clause uses as the
            // source name and as the path it compares against.
            file.RpiO = Tp87.ip8j<string>(reader, "logicalname", reader.GetString, null);
            file.wpie = Tp87.ip8j<string>(reader, "physicalname", reader.GetString, null);
            file.IpiS = ReadFileType(reader);
            Fp84().DatabaseFiles.Add(file);
        }

        private XpiH ReadFileType(System.Data.IDataReader reader)
        {
            // Letters are upper-cased before matching, so 'l' and 'L' both mean a log file. A NULL
            // type reads as '\0' and becomes Unknown.
            switch (char.ToUpper(Tp87.ip8j<char>(reader, "type", reader.GetChar, '\0')))
            {
                case 'L':
                    return XpiH.LogFile;
                case 'D':
                    return XpiH.DataFile;
                case 'F':
                    return XpiH.FullTextCatalog;
                case 'S':
                    return XpiH.FileStream;
                default:
                    return XpiH.Unknown;
            }
        }
    }
}
