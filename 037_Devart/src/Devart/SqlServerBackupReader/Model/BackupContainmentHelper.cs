/*
 * Decides which backup record can come before another in a restore sequence, and walks backward
 * through a list to build that sequence. FindBackupChain starts at the given index. While the
 * current record is a log or differential backup, it searches lower indices with CanBeAncestorFor,
 * which checks for a direct base or log continuity. If that finds nothing, it falls back to
 * CanBeGrandfatherFor, which checks the same database name, an earlier start date and position
 * overlap. Each match is inserted at the front, so the result runs from the full backup to the
 * chosen record. Predecessors are only found if they sit at lower indices than the record that
 * needs them.
 */
using System;
using System.Collections.Generic;

namespace Devart.SqlServerBackupReader.Model
{
	#region logic helpers
	
	internal static class BackupContainmentHelper
	{
		private static bool CanCompare(BackupDetail otherBackup, BackupDetail thisBackup)
		{
			return
				CanBeCompared(otherBackup) &&
				CanBeCompared(thisBackup) &&
				otherBackup.FamilyId == thisBackup.FamilyId;
		}

		private static bool IsInValidLogRange(BackupDetail otherBackup, BackupDetail thisBackup)
		{
			// The other backup's end position must lie inside this backup's range, both ends
			// inclusive; for a log spanning 100 to 200, a full backup ending at 150 qualifies and
			// one ending at 250 does not.
			return otherBackup.EndPos >= thisBackup.StartPos && otherBackup.EndPos <= thisBackup.EndPos;
		}

		private static bool IsInSameRecoveryFork(BackupDetail otherBackup, BackupDetail thisBackup)
		{
			// A zero fork point accepts any fork. Otherwise a backup ending at or before the fork
			// point must be on this backup's first fork, and one ending after it must be on this
			// backup's own fork.
			return
				thisBackup.ForkPointPos == decimal.Zero ||
				otherBackup.EndPos <= thisBackup.ForkPointPos && otherBackup.RecoveryForkId == thisBackup.FirstRecoveryForkId ||
				otherBackup.EndPos >  thisBackup.ForkPointPos && otherBackup.RecoveryForkId == thisBackup.RecoveryForkId;
		}

		private static bool ContinuesLogChain(BackupDetail otherBackup, BackupDetail thisBackup)
		{
			return
				otherBackup.RecoveryForkId == thisBackup.FirstRecoveryForkId && otherBackup.EndPos == thisBackup.StartPos;
		}

		public static bool CanBeAncestorFor(BackupDetail otherBackup, BackupDetail thisBackup)
		{
			bool result = false;
			// An empty FamilyId is rejected here, because the equality test in CanCompare would
			// otherwise match two empty ids.
			if (CanCompare(otherBackup, thisBackup) && otherBackup.FamilyId != Guid.Empty)
			{
				if (thisBackup.BackupType == BackupType.DifferentialDatabase)
				{
					// A differential's only valid ancestor is the full backup whose BackupId
					// equals its DifferentialBaseGUID.
					result = otherBackup.BackupType == BackupType.Database && otherBackup.BackupId == thisBackup.DifferentialBaseGUID;
				}
				else if (thisBackup.BackupType == BackupType.Log)
				{
					if (otherBackup.BackupType == BackupType.Database || otherBackup.BackupType == BackupType.DifferentialDatabase)
					{
						result = IsInValidLogRange(otherBackup, thisBackup) && IsInSameRecoveryFork(otherBackup, thisBackup);
					}
					else if (otherBackup.BackupType == BackupType.Log)
					{
						result = ContinuesLogChain(otherBackup, thisBackup);
					}
				}				
			}

			return result;
		}
		
		/// <summary>
		/// This is a looser test used only when no ancestor is found. Unlike CanBeAncestorFor, it
		/// does not reject an empty FamilyId.
		/// </summary>
		public static bool CanBeGrandfatherFor(BackupDetail otherBackup, BackupDetail thisBackup)
		{
			bool result = false;
			if (CanCompare(otherBackup, thisBackup) && otherBackup.DatabaseName == thisBackup.DatabaseName)
			{
				if (thisBackup.BackupType == BackupType.DifferentialDatabase)
				{
					// The full backup must have started earlier, and its range from StartPos
					// (inclusive) to EndPos (exclusive) must contain the differential's
					// DatabaseBackupPos.
					result = otherBackup.BackupType == BackupType.Database && otherBackup.BackupStartDate < thisBackup.BackupStartDate &&
					         thisBackup.DatabaseBackupPos >= otherBackup.StartPos && thisBackup.DatabaseBackupPos < otherBackup.EndPos;
				}
				else if (thisBackup.BackupType == BackupType.Log)
				{
					if (otherBackup.BackupType == BackupType.Database)
					{
						result = otherBackup.CheckpointPos == thisBackup.DatabaseBackupPos && otherBackup.BackupStartDate < thisBackup.BackupStartDate;
					}
					else
					{
						result = otherBackup.DatabaseBackupPos == thisBackup.DatabaseBackupPos && otherBackup.BackupStartDate < thisBackup.BackupStartDate;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Only log and differential backups need a predecessor, so reaching a full backup ends the
		/// walk in FindBackupChain.
		/// </summary>
		public static bool CanBeParent(BackupDetail backup)
		{
			return backup.BackupType == BackupType.Log || backup.BackupType == BackupType.DifferentialDatabase;
		}
		
		public static bool CanBeCompared(BackupDetail backup)
		{
			return backup.BackupType == BackupType.Database || backup.BackupType == BackupType.DifferentialDatabase ||
			       backup.BackupType == BackupType.Log;
		}

		public static IList<BackupDetail> FindBackupChain(IList<BackupDetail> backups, int finalIndex)
		{
			Guard.ArgumentNotNull(backups, "backups");
			Guard.ArgumentNotNegative(finalIndex, "finalIndex");

			List<BackupDetail> chain = new List<BackupDetail>();

			BackupDetail current = backups[finalIndex];
			chain.Add(current);

			while (CanBeParent(current))
			{
				BackupDetail previousCurrent = current;

				for (int i = finalIndex - 1; i >= 0; i--)
				{
					BackupDetail otherBackup = backups[i];
					if (!CanBeAncestorFor(otherBackup, current))
						continue;

					current = otherBackup;
					// Moving finalIndex to the match means later searches only look below it, so
					// no record is used twice and the loop always ends.
					finalIndex = i;

					chain.Insert(0, current);
					break;
				}

				// The grandfather test runs only when the ancestor search left current unchanged.
				if (ReferenceEquals(previousCurrent, current))
				{
					for (int i = finalIndex - 1; i >= 0; i--)
					{
						BackupDetail otherBackup = backups[i];
						if (!CanBeGrandfatherFor(otherBackup, current))
							continue;

						current = otherBackup;
						finalIndex = i;

						chain.Insert(0, current);
						break;
					}
				}

				if (ReferenceEquals(previousCurrent, current))
				{
					// If neither search found a predecessor, the chain is incomplete and an empty
					// list is returned instead of a partial one.
					chain.Clear();
					break;
				}
			}

			return chain;
		}
	}

	#endregion //logic helpers
}
