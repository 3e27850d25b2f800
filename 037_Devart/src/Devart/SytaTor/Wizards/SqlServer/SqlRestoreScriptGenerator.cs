/*
 * Builds a T-SQL restore script from SqlRestoreSettings. Generate validates the settings, then
 * sorts BackupList in place: full database backups first, then differentials, then logs, each
 * group by start time. It writes an optional USE master line, an optional SINGLE_USER switch and
 * an optional tail-log backup made by the backup script generator. Then comes one RESTORE
 * statement per backup set, and finally an optional MULTI_USER switch. Each RESTORE statement
 * joins a restore type, a device list and WITH options. The WITH options depend on whether the set
 * is the last one in the sorted list, so the sort must run before any statement is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.Shell;

namespace Devart.SytaTor.Wizards.SqlServer
{
	internal class SqlRestoreScriptGenerator : IScriptGenerator
	{
		private const string UsePattern = "USE {0}";
		private const string SingleUserPattern = "ALTER DATABASE {0} SET SINGLE_USER WITH ROLLBACK IMMEDIATE";
		private const string MultiUserPattern = "ALTER DATABASE {0} SET MULTI_USER";
		private const string RestorePattern = "RESTORE {0} FROM {1}{2};";
		private const string DevicePattern = "{0} = N'{1}'";
		private const string Database = "DATABASE";
		private const string Log = "LOG";
		private const string Disk = "DISK";
		private const string Tape = "TAPE";
		private const string With = "WITH";

        private const string RestrictedUser = "RESTRICTED_USER";
		private const string KeepReplication = "KEEP_REPLICATION";
		private const string Replace = "REPLACE";

		private const string FilePattern = "FILE = {0}";
		private const string NoRecovery = "NORECOVERY";
		private const string StandByPattern = "STANDBY = N'{0}'";

		private const string StatsPattern = "STATS = {0}";

		private const string StopAtPattern = "STOPAT = N'{0}'";
		private const string MoveFilePattern = "MOVE N'{0}' TO N'{1}'";

		/// <summary>
		/// Generate sorts the BackupList of these settings in place, so the caller's list order
		/// changes.
		/// </summary>
		private readonly SqlRestoreSettings settings;
		private readonly IIocContainer container;

		public SqlRestoreScriptGenerator(SqlRestoreSettings settings)
		{
			this.settings = settings;
			// Container for the SQL provider. NameConverter resolves the name converter from it on
			// every use.
			this.container = ServiceManager.Container[Constants.SqlProviderId];
		}

		private ISchemaObjectNameConverter NameConverter
		{
			get { return this.container.Resolve<ISchemaObjectNameConverter>(); }
		}

		/// <summary>
		/// Full and differential backups both become RESTORE DATABASE, and log backups become
		/// RESTORE LOG, each with the target name passed through the name converter. Any other type
		/// throws, which aborts the whole Generate.
		/// </summary>
		private string GetRestoreType(BackupSetInfo backupSet, SqlRestoreSettings settings)
		{
            switch (backupSet.Type)
            {
                case BackupSetType.Database:
                case BackupSetType.DifferentialDatabase:
                    return string.Concat(Database, " ", NameConverter.Validate(settings.TargetDatabaseName, Devart.SytaTor.ValidateOptions.Default));
                case BackupSetType.Log:
                    return string.Concat(Log, " ", NameConverter.Validate(settings.TargetDatabaseName, Devart.SytaTor.ValidateOptions.Default));
                default:
                    throw new InvalidOperationException("RestoreScriptType cann't be " + backupSet.Type);
            }
		}

		private string Format(string formatPattern, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, formatPattern, args);
		}

		private static string EscapeQuotes(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// File devices become DISK = N'path' and tape devices become TAPE = N'path'. Other types
		/// fall back to the bare logical name. Null or empty entries are skipped, and the rest are
		/// comma-separated, for example DISK = N'a.bak', DISK = N'b.bak'.
		/// </summary>
		private string GetDevices(BackupMediaSet mediaSet)
		{
			StringBuilder builder = new StringBuilder();
			foreach(var item in mediaSet.BackupMediaList)
			{
				string str;
				if (item.DeviceType == BackupDeviceType.File)
					str = this.Format(DevicePattern, Disk, EscapeQuotes(item.PhysicalName));
				else if (item.DeviceType == BackupDeviceType.Tape)
					str = this.Format(DevicePattern, Tape, EscapeQuotes(item.PhysicalName));
				else
					str = item.LogicalName;
				if (!string.IsNullOrEmpty(str))
				{
					if (builder.Length > 0)
						builder.Append(", ");
					builder.Append(str);
				}
			}

			return builder.ToString();
		}

		private void AddOption(StringBuilder builder, string pattern, params object[] args)
		{
			// A plain keyword such as REPLACE, given no arguments, passes through Format
			// unchanged.
			var str = Format(pattern, args);
			if (!string.IsNullOrEmpty(str))
			{
				if (builder.Length > 0)
					builder.Append(", ");
				builder.Append(str);
			}
		}

		private bool IsLastBackup(BackupSetInfo backupSet, SqlRestoreSettings settings)
		{
			// The check uses reference equality with the final element of the already sorted list.
			// Generate calls it only while walking that list, so the list is not empty.
			return object.ReferenceEquals(settings.BackupList[settings.BackupList.Count - 1], backupSet);
		}

		private string GetWithOptions(BackupSetInfo backupSet, SqlRestoreSettings settings)
		{
			StringBuilder builder = new StringBuilder();
			if (settings.RestrictedUser)
				this.AddOption(builder, RestrictedUser);
            if (settings.KeepReplication)
                this.AddOption(builder, KeepReplication);
            if (settings.Replace)
                this.AddOption(builder, Replace);
			// A Position of 0 or less, such as -1 from a null column, leaves out FILE, and the
			// server uses its default backup set.
			if (backupSet.Position > 0)
				this.AddOption(builder, FilePattern, backupSet.Position);

            // MOVE applies only to full database backups. It is emitted for each file whose
            // RestoreAs is set and differs, ignoring case, from the original path. For logical
            // file Sales moved to D:\New\Sales.mdf, this gives MOVE N'Sales' TO
            // N'D:\New\Sales.mdf'.
            if (backupSet.Type == BackupSetType.Database && settings.DatabaseFiles != null && settings.DatabaseFiles.Count > 0)
            {
                settings.DatabaseFiles.ForEach(item =>
                {
                    if (!string.IsNullOrEmpty(item.RestoreAs) && !string.Equals(item.RestoreAs, item.OriginalFileName, StringComparison.InvariantCultureIgnoreCase))
                        this.AddOption(builder, MoveFilePattern, EscapeQuotes(item.LogicalFileName), EscapeQuotes(item.RestoreAs));
                });
            }

            // Every set except the last gets NORECOVERY so that the next one can still be applied.
            // The last set gets NORECOVERY or STANDBY as chosen, or neither, which leaves the
            // server default of RECOVERY. STANDBY without a file name also falls back to that
            // default.
            if (settings.RecoveryState == RecoveryState.NoRecovery || !IsLastBackup(backupSet, settings))
                this.AddOption(builder, NoRecovery);
            else if (settings.RecoveryState == RecoveryState.StandBy && !string.IsNullOrEmpty(settings.StandByFile))
                this.AddOption(builder, StandByPattern, EscapeQuotes(settings.StandByFile));

            // STATS is added only for a positive step size.
            if (settings.ProgressStepSize > 0)
                this.AddOption(builder, StatsPattern, settings.ProgressStepSize);
            if (backupSet.Type == BackupSetType.Log)
            {
                // STOPAT is added only for the last log backup, and only when that backup's start
                // time is later than StopAt. The time is written in the sortable
                // yyyy-MM-ddTHH:mm:ss form.
                if (IsLastBackup(backupSet, settings) && DateTime.Compare(backupSet.StartDate, settings.StopAt) > 0)
                    this.AddOption(builder, StopAtPattern, settings.StopAt.ToString("s"));
            }
			return builder.ToString();
		}

		private void ValidateOptions(SqlRestoreSettings settings)
		{
			// Throws for null settings, a null BackupList or an empty target database name, before
			// any sorting or output.
			Guard.ArgumentNotNull(settings, "options");
			Guard.ArgumentNotNull(settings.BackupList, "options.BackupList");
			Guard.ArgumentNotNullOrEmpty(settings.TargetDatabaseName, "options.DatabaseName");
		}

		private string GenerateForFamily(BackupSetInfo backupInfo, SqlRestoreSettings settings)
		{
			string restoreType = GetRestoreType(backupInfo, settings);
			string devices = GetDevices(backupInfo.MediaSet);
			string withOptions = this.GetWithOptions(backupInfo, settings);

			// The WITH keyword is added only when at least one option exists. A typical result is
			// RESTORE DATABASE name FROM DISK = N'x.bak' WITH FILE = 1, NORECOVERY;.
			if (!string.IsNullOrEmpty(withOptions))
				withOptions = string.Concat(" ", With, " ", withOptions);
			return Format(RestorePattern, restoreType, devices, withOptions);
		}

        /// <summary>
        /// Sort keys: full is 1, differential is 2 and log is 3. File and filegroup backups and all
        /// other types get 100, so they sort last.
        /// </summary>
        private int GetTypePriority(BackupSetType type)
        {
            switch (type)
            {
                case BackupSetType.Database:
                    return 1;
                case BackupSetType.DifferentialDatabase:
                    return 2;
                case BackupSetType.Log:
                    return 3;
                case BackupSetType.FileFilegroup:
                default:
                    return 100;
            }
        }

        private string GenerateTailLogBackup(IServerInformation serverInfo)
        {
            // The tail-log backup set is named after the tail-log file name without its extension.
            string backupSetName = System.IO.Path.GetFileNameWithoutExtension(settings.TailLogFile);
            
            Devart.SytaTor.SqlServer.Backup.SqlBackupSettings backupSetting = new Devart.SytaTor.SqlServer.Backup.SqlBackupSettings()
            {
                BackupType = Devart.SqlBackupReader.BackupType.Log,
                BackupSetName = backupSetName,
                Database = settings.SourceDatabaseName,
                FilesList = new List<string>() { settings.TailLogFile },
                FullDbBackup = true,
                BackupToExisting = true,
                AppendToExisting = true,
                CheckMediaSetName = true,
                TruncateTransactionLog = true,
                RecoverTransactionLog = !settings.NoRecoveryTailLog,
                Stats = settings.ProgressStepSize, 
                AddBatchDelimeter = false
            };

            var generator = new Devart.SytaTor.SqlServer.BackupScripting.BackupScriptGenerator(backupSetting);
            return generator.Generate(serverInfo);
        }

		public string Generate(IServerInformation serverInfo)
		{
			ValidateOptions(settings);
            settings.BackupList.Sort((backup1, backup2) =>
            {
                // Sets of the same type are ordered by start date. Different types are ordered by
                // priority difference: a log (3) against a full backup (1) gives 2, so the log
                // follows. List.Sort is not stable, so equal start dates may swap.
                return backup1.Type == backup2.Type ? DateTime.Compare(backup1.StartDate, backup2.StartDate) : GetTypePriority(backup1.Type) - GetTypePriority(backup2.Type);
            });

			StringBuilder builder = new StringBuilder();
            // The comparison with master is exact and case-sensitive, so a target named MASTER
            // still gets the USE line.
            if (settings.TargetDatabaseName != "master")
            {
                builder.AppendFormat(UsePattern, NameConverter.Validate("master", Devart.SytaTor.ValidateOptions.Default));
                builder.AppendLine();
            }
			if (settings.CloseConnections)
			{
				// ROLLBACK IMMEDIATE ends other sessions on the target before the restore. The
				// matching MULTI_USER is appended at the end without a trailing newline.
				builder.AppendFormat(SingleUserPattern, NameConverter.Validate(settings.TargetDatabaseName, Devart.SytaTor.ValidateOptions.Default));
				builder.AppendLine();
			}

            if (settings.TakeTailLog)
            {
                // The tail-log backup is written before the first RESTORE, so it runs first.
                builder.AppendLine(GenerateTailLogBackup(serverInfo));
            }

			foreach (BackupSetInfo item in settings.BackupList)
				builder.AppendLine(this.GenerateForFamily(item, settings));

			if (settings.CloseConnections)
				builder.AppendFormat(MultiUserPattern, NameConverter.Validate(settings.TargetDatabaseName, Devart.SytaTor.ValidateOptions.Default));

			return builder.ToString();
		}
	}
}
