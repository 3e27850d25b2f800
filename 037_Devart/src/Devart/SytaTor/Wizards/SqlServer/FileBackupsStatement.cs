/*
 * Reads the backup sets held in one backup file by running RESTORE HEADERONLY, and records each
 * set in the shared FileBackupSetContext together with the file path. Each result row becomes a
 * BackupSetInfo filled from the header columns. On servers whose version number is at least
 * 9000000, the backup set GUID, recovery fork, family and differential base columns are also read.
 * There the GUID is used to skip sets the context already holds. On lower versions every row is
 * added, with an empty GUID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.Wizards.SqlServer
{
	internal class FileBackupsStatement : NamedStatement
	{
		private string filePath;
        private BackupMediaSet mediaSet;

		public FileBackupsStatement(string name, IDataConnectionSupport connectionSupport, string filePath, FileBackupSetContext context)
			: base(name, connectionSupport, context)
		{
			this.filePath = filePath;
            BackupMediaFamily family = new BackupMediaFamily()
            {
                DeviceType = BackupDeviceType.File,
                PhysicalName = filePath
            };

            this.mediaSet = new BackupMediaSet();
            this.mediaSet.BackupMediaList = new List<BackupMediaFamily>() { family };
		}

		public FileBackupSetContext Context
		{
			get { return (FileBackupSetContext)Group; }
		}

		public override string GetQuery(IServerInformation serverInformation)
		{
			return NamedStatement.Format(RestoreQueries.FileBackupSets, EscapeQuotes(filePath));
		}

		public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
		{
            // Below 9000000 the BackupSetGUID column is not read, and uid stays Guid.Empty.
            var isSqlServerNewThat2000 = serverInformation.ServerVersionNumber >= 9000000;
			Guid uid = isSqlServerNewThat2000 ? GetValue(reader, "BackupSetGUID", reader.GetGuid) : Guid.Empty;

            // A row is added when its GUID is new to the context, or when the GUID is empty. Empty
            // GUIDs therefore never deduplicate, so reading the same file twice on an older server
            // adds its sets twice.
            if (!Context.HasBackupSet(uid) || uid == Guid.Empty)
            {
                var backupSet = new BackupSetInfo
                {
                    SetUID = uid,
                    Position = GetValue(reader, "Position", reader.GetInt32, -1),
                    Name = GetValue(reader, "BackupName", reader.GetString),
                    Description = GetValue(reader, "BackupDescription", reader.GetString),
                    UserName = GetValue(reader, "UserName", reader.GetString),
                    FirstLsn = GetValue(reader, "FirstLSN", reader.GetDecimal),
                    LastLsn = GetValue(reader, "LastLSN", reader.GetDecimal),
                    StartDate = GetValue(reader, "BackupStartDate", reader.GetDateTime),
                    FinishDate = GetValue(reader, "BackupFinishDate", reader.GetDateTime),
                    Type = this.GetBackupType(reader),
                    Size = GetValue(reader, "BackupSize", reader.GetDecimal),
                    DatabaseName = GetValue(reader, "DatabaseName", reader.GetString),
                    ServerName = GetValue(reader, "ServerName", reader.GetString),
                };

                if (isSqlServerNewThat2000)
                {
                    backupSet.CheckpointLsn = GetValue(reader, "CheckpointLSN", reader.GetDecimal);
                    backupSet.DatabaseBackupLsn = GetValue(reader, "DatabaseBackupLSN", reader.GetDecimal);
                    backupSet.FirstRecoveryForkId = GetValue(reader, "FirstRecoveryForkID", reader.GetGuid);
                    backupSet.LastRecoveryForkId = GetValue(reader, "RecoveryForkID", reader.GetGuid);
                    backupSet.ForkPointLsn = GetValue(reader, "ForkPointLSN", reader.GetDecimal);
                    backupSet.FamilyId = GetValue(reader, "FamilyGUID", reader.GetGuid);
                    backupSet.DifferentialBaseLsn = GetValue(reader, "DifferentialBaseLSN", reader.GetDecimal);
                    backupSet.DifferentialBaseUID = GetValue(reader, "DifferentialBaseGUID", reader.GetGuid);
                }

                // The file path is stored with the set, because the set itself carries no device.
                Context.AddBackupSet(backupSet, filePath);
            }
		}

		/// <summary>
		/// Codes 1, 2, 4, 5 and 6 are mapped. Any other value, including a null column read as the
		/// byte default 0, gives None. The script generator accepts only Database,
		/// DifferentialDatabase and Log, and throws for the rest.
		/// </summary>
		private BackupSetType GetBackupType(IDataReader reader)
		{
			byte type = GetValue<byte>(reader, "BackupType", reader.GetByte);

			BackupSetType result = BackupSetType.None;
			switch (type)
			{
				case 1:
					result = BackupSetType.Database;
					break;
				case 2:
					result = BackupSetType.Log;
					break;
				case 4:
					result = BackupSetType.FileFilegroup;
					break;
                case 5:
                    result = BackupSetType.DifferentialDatabase;
                    break;
                case 6:
                    result = BackupSetType.DifferentialFile;
                    break;
			}

			return result;
		}
	}
}
