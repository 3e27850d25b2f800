/*
 * Plain record of one backup set: its identity, type, log positions, recovery fork ids, family id,
 * timing and a link to its media set. BackupContainmentHelper compares these positions and ids to
 * chain backups, and the holder classes fill MediaSet when a matching set is registered.
 */
using System;

namespace Devart.SqlServerBackupReader.Model
{
	internal class BackupDetail
	{
		public int Id;
		public Guid BackupId;
        public int MediaSetPosition;
		public BackupType BackupType;
		public string Name;
		public string Description;
		public int DeviceType;
		public string UserName;
		public decimal StartPos;
		public decimal EndPos;
		public decimal CheckpointPos;
		public decimal DatabaseBackupPos;
		public decimal Size;
		public string DatabaseName;
		public string ServerName;
		public DateTime BackupStartDate;
		public DateTime BackupFinishDate;
		public Guid FirstRecoveryForkId;
		public Guid RecoveryForkId;
		public decimal ForkPointPos;
		public Guid FamilyId;
		public decimal DifferentialBasePos;
		public Guid DifferentialBaseGUID;
		public BackupMediaSet MediaSet;
	}
}
