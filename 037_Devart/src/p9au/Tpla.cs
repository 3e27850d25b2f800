/*
 * Loads the backup history of one database into the parent EpYo. vpqL picks one of two queries by
 * server version and wraps it for the history's database. Ipqa turns each row into a ypiE backup
 * record and passes it to the parent through LpYE. Columns that only newer servers return are read
 * only on those servers, and on older servers those fields keep their defaults.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Resources.SqlServer;

namespace p9au
{
    internal class Tpla : Tp87
    {

        // constructors
        public Tpla(string name, Devart.SytaTor.IDataConnectionSupport connectionSupport, EpYo history)
        : base(name, connectionSupport, history)
        {
        }

        // properties
        public EpYo fplM()
        {
            return (EpYo)TpqN();
        }

        // methods
        public override string vpqL(Devart.SytaTor.IServerInformation serverInformation)
        {
            // Version numbers below 9000000 use Lplk; all others use kplI.
            string query = (serverInformation.ServerVersionNumber < 9000000) ? upl9.Lplk : upl9.kplI;
            return Tp87.pp8W(query, fplM().Database);
        }

        public override void Ipqa(System.Data.IDataReader reader, Devart.SytaTor.IServerInformation serverInformation)
        {
            ypiE backup = new ypiE();
            backup.TpiQ = Tp87.ip8j<int>(reader, "backup_set_id", reader.GetInt32, 0);
            backup.spik = Tp87.ip8j<Guid>(reader, "backup_set_uuid", reader.GetGuid, default(Guid));
            backup.mpiI = Tp87.ip8j<int>(reader, "media_set_id", reader.GetInt32, 0);
            // A NULL position becomes -1 rather than 0, and Lpll then writes no FILE clause.
            backup.fpiY = Tp87.ip8j<int>(reader, "position", reader.GetInt32, -1);
            backup.Hpin = Tp87.ip8j<string>(reader, "name", reader.GetString, null);
            backup.epix = Tp87.ip8j<string>(reader, "description", reader.GetString, null);
            backup.Spii = Tp87.ip8j<string>(reader, "user_name", reader.GetString, null);
            backup.gpiU = Tp87.ip8j<decimal>(reader, "first_lsn", reader.GetDecimal, default(decimal));
            backup.ppiT = Tp87.ip8j<decimal>(reader, "last_lsn", reader.GetDecimal, default(decimal));
            // Lpll sorts backups of the same type by this start date and compares it against the
            // STOPAT point.
            backup.npiP = Tp87.ip8j<DateTime>(reader, "backup_start_date", reader.GetDateTime, default(DateTime));
            backup.opiq = Tp87.ip8j<DateTime>(reader, "backup_finish_date", reader.GetDateTime, default(DateTime));
            backup.bpih = ReadBackupType(reader);
            backup.Tpi1 = Tp87.ip8j<decimal>(reader, "backup_size", reader.GetDecimal, default(decimal));
            backup.zpig = Tp87.ip8j<string>(reader, "database_name", reader.GetString, null);
            backup.kpiZ = Tp87.ip8j<string>(reader, "server_name", reader.GetString, null);
            backup.tpi8 = Tp87.ip8j<decimal>(reader, "checkpoint_lsn", reader.GetDecimal, default(decimal));
            backup.jpil = Tp87.ip8j<decimal>(reader, "database_backup_lsn", reader.GetDecimal, default(decimal));
            // These columns are read only for version 9000000 and up; below that, the Guid fields
            // stay Guid.Empty and the decimals stay zero.
            if (serverInformation.ServerVersionNumber >= 9000000)
            {
                backup.dpiA = Tp87.ip8j<Guid>(reader, "first_recovery_fork_guid", reader.GetGuid, default(Guid));
                backup.VpiF = Tp87.ip8j<Guid>(reader, "last_recovery_fork_guid", reader.GetGuid, default(Guid));
                backup.lpic = Tp87.ip8j<decimal>(reader, "fork_point_lsn", reader.GetDecimal, default(decimal));
                backup.Hpi2 = Tp87.ip8j<Guid>(reader, "family_guid", reader.GetGuid, default(Guid));
                backup.SpiC = Tp87.ip8j<decimal>(reader, "differential_base_lsn", reader.GetDecimal, default(decimal));
                backup.Npim = Tp87.ip8j<Guid>(reader, "differential_base_guid", reader.GetGuid, default(Guid));
            }

            fplM().LpYE(backup);
        }

        private hpip ReadBackupType(System.Data.IDataReader reader)
        {
            // Unlike Sp8O's file type, the letter is matched as it stands, so only upper-case
            // letters are recognized. Anything else, including a NULL read as '\0', becomes None,
            // which Lpll's GetRestoreTarget rejects.
            switch (Tp87.ip8j<char>(reader, "type", reader.GetChar, '\0'))
            {
                case 'P':
                    return hpip.Partial;
                case 'Q':
                    return hpip.DifferentialPartial;
                case 'D':
                    return hpip.Database;
                case 'I':
                    return hpip.DifferentialDatabase;
                case 'L':
                    return hpip.Log;
                case 'F':
                    return hpip.FileFilegroup;
                case 'G':
                    return hpip.DifferentialFile;
                default:
                    return hpip.None;
            }
        }
    }
}
