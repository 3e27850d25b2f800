/*
 * Builds a T-SQL script that restores a database from a list of backups. Generate checks the
 * options and sorts the backups into restore order. It then writes a USE of master, an optional
 * switch to single-user mode, an optional tail-log backup and one RESTORE statement per backup,
 * and finally switches back to multi-user mode. Each RESTORE statement is built from a target, a
 * list of backup devices and a WITH clause. Identifiers are delimited through the name converter
 * and string literals are quote-escaped before they go into the text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Devart.SytaTor;
using Devart.Shell;
using Devart.SqlBackupReader;

namespace p9au
{
    internal class Lpll : IScriptGenerator
    {
        private readonly PpiG options;
        private readonly IIocContainer container;

        public Lpll(PpiG restoreOptions)
        {
            options = restoreOptions;
            // The container is resolved once per instance and is later used to get the name
            // converter that delimits identifiers.
            container = ServiceManager.Container[Constants.SqlProviderId];
        }

        private ISchemaObjectNameConverter GetNameConverter()
        {
            return container.Resolve<ISchemaObjectNameConverter>();
        }

        private string GetRestoreTarget(ypiE backup, PpiG restoreOptions)
        {
            // Full and differential backups restore the DATABASE and log backups restore the LOG.
            // Any other backup type throws here, including the None that unrecognized type letters
            // become.
            switch (backup.bpih)
            {
                case hpip.Database:
                case hpip.DifferentialDatabase:
                    return "DATABASE" + " " + GetNameConverter().Validate(restoreOptions.Tpif, ValidateOptions.IsIdentifier | ValidateOptions.CorrectDelimitering);
                case hpip.Log:
                    return "LOG" + " " + GetNameConverter().Validate(restoreOptions.Tpif, ValidateOptions.IsIdentifier | ValidateOptions.CorrectDelimitering);
            }
            throw new InvalidOperationException("RestoreScriptType cann't be " + backup.bpih.ToString());
        }

        private string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static string EscapeLiteral(string value)
        {
            // Doubling the quotes keeps a value inside an N'...' literal, so a path like
            // C:\it's.bak becomes C:\it''s.bak. A null stays null, which string.Format writes as
            // nothing.
            return value == null ? null : value.Replace("'", "''");
        }

        private string GetBackupDevices(Qpiv mediaSet)
        {
            StringBuilder devices = new StringBuilder();
            foreach (Jpny mediaFamily in mediaSet.Tpir)
            {
                string device;
                // Disk and tape families are named by their physical path; any other device type,
                // such as virtual or unknown, uses the logical device name.
                if (mediaFamily.opns == Upnf.DISK)
                {
                    device = Format("{0} = N'{1}'", new object[] { "DISK", EscapeLiteral(mediaFamily.Hpiu) });
                }
                else
                {
                    if (mediaFamily.opns == Upnf.TAPE)
                    {
                        device = Format("{0} = N'{1}'", new object[] { "TAPE", EscapeLiteral(mediaFamily.Hpiu) });
                    }
                    else
                    {
                        device = mediaFamily.Npnz;
                    }

                }

                // Families with no usable name are left out and the rest are joined with commas,
                // e.g. "DISK = N'a.bak', DISK = N'b.bak'".
                if (!string.IsNullOrEmpty(device))
                {
                    if (devices.Length > 0)
                    {
                        devices.Append(", ");
                    }

                    devices.Append(device);
                }
            }

            return devices.ToString();
        }

        private void AppendOption(StringBuilder builder, string format, params object[] args)
        {
            // With no args, the format string passes through unchanged, so option names without
            // placeholders work as they are.
            string option = Format(format, args);
            if (!string.IsNullOrEmpty(option))
            {
                if (builder.Length > 0)
                {
                    builder.Append(", ");
                }

                builder.Append(option);
            }

        }

        private bool IsLastBackup(ypiE backup, PpiG restoreOptions)
        {
            // This is an identity check against the last entry, so it only gives the right answer
            // after Generate has sorted the list. The list is never empty here because the only
            // callers loop over it.
            return object.ReferenceEquals(restoreOptions.Jpi0[restoreOptions.Jpi0.Count - 1], backup);
        }

        private string GetRestoreOptions(ypiE backup, PpiG restoreOptions)
        {
            StringBuilder builder = new StringBuilder();
            if (restoreOptions.ipiw)
            {
                AppendOption(builder, "RESTRICTED_USER");
            }

            if (restoreOptions.ppis)
            {
                AppendOption(builder, "KEEP_REPLICATION");
            }

            if (restoreOptions.zpiz)
            {
                AppendOption(builder, "REPLACE");
            }

            // A position of zero or below leaves out FILE, including the -1 that Tpla stores for a
            // NULL position.
            if (backup.fpiY > 0)
            {
                AppendOption(builder, "FILE = {0}", new object[] { backup.fpiY });
            }

            if (backup.bpih == hpip.Database && restoreOptions.Vpid != null && restoreOptions.Vpid.Count > 0)
            {
                // Files are relocated only for full database backups, and only when the new path
                // is set and differs, ignoring case, from the path recorded in the backup.
                restoreOptions.Vpid.ForEach(delegate (EpiD file)
                {
                    if (!string.IsNullOrEmpty(file.Lpi4) && !string.Equals(file.Lpi4, file.wpie, StringComparison.InvariantCultureIgnoreCase))
                    {
                        AppendOption(builder, "MOVE N\'{0}\' TO N\'{1}\'", new object[] { EscapeLiteral(file.RpiO), EscapeLiteral(file.Lpi4) });
                    }

                });
            }

            // Every backup except the last is restored WITH NORECOVERY so that later ones can
            // still be applied. The last one gets NORECOVERY only when that mode was chosen, gets
            // STANDBY when STANDBY was chosen with a file, and otherwise gets no recovery option.
            if (restoreOptions.gpYu == Kpij.WITH_NORECOVERY || !IsLastBackup(backup, restoreOptions))
            {
                AppendOption(builder, "NORECOVERY");
            }
            else
            {
                if (restoreOptions.gpYu == Kpij.STANDBY && !string.IsNullOrEmpty(restoreOptions.TpYv))
                {
                    AppendOption(builder, "STANDBY = N\'{0}\'", new object[] { EscapeLiteral(restoreOptions.TpYv) });
                }

            }

            if (restoreOptions.opY3 > 0)
            {
                AppendOption(builder, "STATS = {0}", new object[] { restoreOptions.opY3 });
            }

            // STOPAT is added only when the last backup is a log whose start time is after the
            // requested point. The "s" format gives the sortable yyyy-MM-ddTHH:mm:ss form in any
            // culture.
            if (backup.bpih == hpip.Log && IsLastBackup(backup, restoreOptions) && DateTime.Compare(backup.npiP, restoreOptions.mpYb) > 0)
            {
                AppendOption(builder, "STOPAT = N'{0}'", new object[] { restoreOptions.mpYb.ToString("s") });
            }

            return builder.ToString();
        }

        private void CheckOptions(PpiG restoreOptions)
        {
            Devart.Guard.ArgumentNotNull(restoreOptions, "options");
            Devart.Guard.ArgumentNotNull(restoreOptions.Jpi0, "options.BackupList");
            Devart.Guard.ArgumentNotNullOrEmpty(restoreOptions.Tpif, "options.DatabaseName");
        }

        private string GetRestoreStatement(ypiE backup, PpiG restoreOptions)
        {
            string target = GetRestoreTarget(backup, restoreOptions);
            string devices = GetBackupDevices(backup.JpiV);
            string withOptions = GetRestoreOptions(backup, restoreOptions);
            if (!string.IsNullOrEmpty(withOptions))
            {
                withOptions = " " + "WITH" + " " + withOptions;
            }

            // For example, target "DATABASE x", one disk device and options "FILE = 1, NORECOVERY"
            // give RESTORE DATABASE x FROM DISK = N'a.bak' WITH FILE = 1, NORECOVERY;. With no
            // options, the WITH part is omitted.
            return Format("RESTORE {0} FROM {1}{2};", new object[] { target, devices, withOptions });
        }

        private int GetBackupTypeOrder(hpip backupType)
        {
            switch (backupType)
            {
                case hpip.Database:
                    return 1;
                case hpip.DifferentialDatabase:
                    return 2;
                case hpip.Log:
                    return 3;
                default:
                    break;
            }

            // Backup types other than these three sort after them.
            return 100;
        }

        private string GetTailLogBackupScript(IServerInformation serverInformation)
        {
            // The backup name is the target file's name without its directory and extension. The
            // stats value passed on is the same one used for the restore statements.
            string backupName = Path.GetFileNameWithoutExtension(options.ipYr);
            hpof backupOptions = new hpof
            {
                BackupType = BackupType.Log
            };
            backupOptions.Wp9T(backupName);
            backupOptions.Database = options.Ypiy;
            backupOptions.Yp9v(new List<string>
			{
				options.ipYr
			});
            backupOptions.ip93(true);
            backupOptions.Gp97(true);
            backupOptions.Xp9j(true);
            backupOptions.Hp9f(true);
            backupOptions.ippE(true);
            backupOptions.ippI(!options.EpYt);
            backupOptions.bppi(options.opY3);
            backupOptions.VppU(false);
            UpnH generator = new UpnH(backupOptions);
            return generator.Generate(serverInformation);
        }

        public string Generate(IServerInformation serverInformation)
        {
            CheckOptions(options);
            // The caller's list is sorted in place, so the list in the options stays in restore
            // order after the call.
            options.Jpi0.Sort(CompareBackups);
            StringBuilder script = new StringBuilder();
            // This is an exact, case-sensitive comparison: only the literal name "master" skips
            // the USE line.
            if (options.Tpif != "master")
            {
                script.AppendFormat("USE {0}", GetNameConverter().Validate("master", ValidateOptions.IsIdentifier | ValidateOptions.CorrectDelimitering));
                script.AppendLine();
            }

            if (options.gpYJ)
            {
                script.AppendFormat("ALTER DATABASE {0} SET SINGLE_USER WITH ROLLBACK IMMEDIATE", GetNameConverter().Validate(options.Tpif, ValidateOptions.IsIdentifier | ValidateOptions.CorrectDelimitering));
                script.AppendLine();
            }

            if (options.KpYR)
            {
                // The tail-log backup is written before any RESTORE statement.
                script.AppendLine(GetTailLogBackupScript(serverInformation));
            }

            foreach (ypiE backup in options.Jpi0)
            {
                script.AppendLine(GetRestoreStatement(backup, options));
            }

            if (options.gpYJ)
            {
                // This last statement is appended without a trailing line break.
                script.AppendFormat("ALTER DATABASE {0} SET MULTI_USER", GetNameConverter().Validate(options.Tpif, ValidateOptions.IsIdentifier | ValidateOptions.CorrectDelimitering));
            }

            return script.ToString();
        }

        private int CompareBackups(ypiE first, ypiE second)
        {
            if (first.bpih == second.bpih)
            {
                // Backups of the same type are ordered by start time, earliest first. Different
                // types go by GetBackupTypeOrder: a log compared with a full backup gives 3 - 1 =
                // 2, so the full backup comes first, and a differential falls between them.
                return DateTime.Compare(first.npiP, second.npiP);
            }

            return GetBackupTypeOrder(first.bpih) - GetBackupTypeOrder(second.bpih);
        }
    }
}
