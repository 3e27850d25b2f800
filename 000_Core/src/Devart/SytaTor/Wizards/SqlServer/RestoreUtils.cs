using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// The restore wizard's rules for backup sets: which sets it can restore (full and differential database
  /// backups, log backups) and which sets a restore up to a given set needs.
  /// </summary>
  public static class RestoreUtils
  {
    public static bool IsBackupSupported(BackupSetInfo backup)
    {
      return backup != null &&
        (backup.Type == BackupSetType.Database || backup.Type == BackupSetType.DifferentialDatabase || backup.Type == BackupSetType.Log);
    }

    /// <summary>
    /// True when <paramref name="later"/> can be restored right after <paramref name="earlier"/>: both are of one
    /// database (and one backup family, where both tell it), the earlier was taken first, and a differential
    /// follows a full backup, a log follows a full backup, a differential or another log.
    /// </summary>
    public static bool IsBackupsInSequenceByDates(BackupSetInfo earlier, BackupSetInfo later)
    {
      if (earlier == null || later == null || ReferenceEquals(earlier, later))
        return false;
      if (!string.Equals(earlier.DatabaseName, later.DatabaseName, StringComparison.OrdinalIgnoreCase))
        return false;
      if (earlier.FamilyId != Guid.Empty && later.FamilyId != Guid.Empty && earlier.FamilyId != later.FamilyId)
        return false;
      if (earlier.StartDate > later.StartDate)
        return false;
      switch (later.Type)
      {
        case BackupSetType.DifferentialDatabase:
          return earlier.Type == BackupSetType.Database;
        case BackupSetType.Log:
          return earlier.Type == BackupSetType.Database || earlier.Type == BackupSetType.DifferentialDatabase || earlier.Type == BackupSetType.Log;
        default:
          return false;
      }
    }

    /// <summary>
    /// The sets to restore, in restore order, to bring the database to the set at <paramref name="index"/> of
    /// <paramref name="backups"/> (ordered as taken): walking back from it, each set that the one found last
    /// can follow is taken, so the chain runs from the latest full backup before it through the latest
    /// differential on that backup and the logs after it.
    /// </summary>
    public static IList<BackupSetInfo> GetRestoreSequence(IList<BackupSetInfo> backups, int index)
    {
      Guard.ArgumentNotNull(backups, "backups");
      if (index < 0 || index >= backups.Count)
        throw new ArgumentOutOfRangeException("index");
      List<BackupSetInfo> sequence = new List<BackupSetInfo>();
      BackupSetInfo anchor = backups[index];
      sequence.Add(anchor);
      for (int i = index - 1; i >= 0 && anchor.Type != BackupSetType.Database; i--)
      {
        BackupSetInfo backup = backups[i];
        if (!IsBackupSupported(backup) || !IsBackupsInSequenceByDates(backup, anchor))
          continue;
        // A log is restored after its differential or full backup, or after the log before it; once a
        // differential is found, only its full backup is needed.
        if (anchor.Type == BackupSetType.DifferentialDatabase && backup.Type != BackupSetType.Database)
          continue;
        sequence.Insert(0, backup);
        anchor = backup;
      }
      return sequence;
    }
  }
}
