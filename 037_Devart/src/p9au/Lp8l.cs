/*
 * Fetches the server's default data and log file locations. vpqL chooses one of three query
 * templates by server version. Ipqa stores the two columns of each row, which vp81 and Sp8P then
 * return; before any row has been read, both values are null.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace p9au
{
    internal class Lp8l : Tp87
    {
        // default data and log paths of the server
        private string defaultFilePath;
        private string defaultLogPath;

        // constructors
        public Lp8l(string name, Devart.SytaTor.IDataConnectionSupport connectionSupport)
        : base(name, connectionSupport)
        {
        }

        // properties
        public string vp81()
        {
            return defaultFilePath;
        }
        private void SetDefaultFilePath(string value)
        {
            defaultFilePath = value;
        }
        public string Sp8P()
        {
            return defaultLogPath;
        }
        private void SetDefaultLogPath(string value)
        {
            defaultLogPath = value;
        }

        // methods
        public override string vpqL(Devart.SytaTor.IServerInformation serverInformation)
        {
            int version = serverInformation.ServerVersionNumber;
            // Version 11000000 or higher uses Opl8, and 8000000 up to 8999999 uses WplU. Every
            // other version, such as 10500000 or anything below 8000000, falls through to aplT.
            if (version >= 11000000)
            {
                return upl9.Opl8;
            }
            else
            {
                if (version < 9000000 && version >= 8000000)
                {
                    return upl9.WplU;
                }
                else
                {
                    return upl9.aplT;
                }

            }
        }
        public override void Ipqa(System.Data.IDataReader reader, Devart.SytaTor.IServerInformation serverInformation)
        {
            // Each row overwrites both values, so with several rows the last one wins; a NULL
            // column stores null.
            SetDefaultFilePath(Tp87.ip8j<string>(reader, "DefaultFile", reader.GetString, null));
            SetDefaultLogPath(Tp87.ip8j<string>(reader, "DefaultLog", reader.GetString, null));
        }
    }
}
