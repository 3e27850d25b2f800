/*
 * Options for one restore run: source and target names, file relocations, the backups to apply,
 * and the overwrite, replication, access, recovery, standby and tail-log settings.
 */
using System;
using System.Collections.Generic;
using Devart.SqlServerBackupReader.Model;

namespace Devart.SytaTor.Wizards
{
	internal class SqlRestoreOptions
	{
		public string SourceDatabase;
		public string TargetDatabase;
		public List<SqlBackupFile> DatabaseFiles;
		public List<BackupDetail> Backups;
		public bool Overwrite;
		public bool PreserveReplication;
		public bool RestrictAccess;
		public SqlRecoveryState RecoveryState;
		public string StandbyFile;
		public bool CloseConnections;
		public bool TakeTailLogBackup;
		public bool LeaveInRestoringState;
		public string TailLogBackupFile;

		public bool IsValid()
		{
			// Valid only with both database names set and at least one backup. When
			// TakeTailLogBackup is on, a tail-log file name is also required.
			return !string.IsNullOrEmpty(SourceDatabase) &&
			       !string.IsNullOrEmpty(TargetDatabase) &&
			       Backups != null && Backups.Count > 0 &&
			       (!TakeTailLogBackup || !string.IsNullOrEmpty(TailLogBackupFile));
		}

		/// <summary>
		/// PointInTime defaults to DateTime.MaxValue and FileNumber defaults to 1.
		/// </summary>
		public DateTime PointInTime = DateTime.MaxValue;
		public int FileNumber = 1;
	}
}
