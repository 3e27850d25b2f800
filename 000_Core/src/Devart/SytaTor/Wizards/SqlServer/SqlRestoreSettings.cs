using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// What the restore wizard's pages choose and its script generator writes: the backup sets to restore, the
  /// target database and where its files go, the recovery state, the tail-log backup, and the options of the
  /// RESTORE statements.
  /// </summary>
  internal class SqlRestoreSettings
  {
    public SqlRestoreSettings()
    {
      BackupList = new List<BackupSetInfo>();
      DatabaseFiles = new List<DatabaseFileInfo>();
      StopAt = DateTime.MaxValue;
    }

    public string SourceDatabaseName { get; set; }

    public string TargetDatabaseName { get; set; }

    public List<BackupSetInfo> BackupList { get; set; }

    public List<DatabaseFileInfo> DatabaseFiles;

    public RecoveryState RecoveryState { get; set; }

    public string StandByFile { get; set; }

    /// <summary>The point in time the last log backup is restored to (STOPAT).</summary>
    public DateTime StopAt { get; set; }

    public bool CloseConnections { get; set; }

    public bool Replace { get; set; }

    public bool KeepReplication { get; set; }

    public bool RestrictedUser { get; set; }

    /// <summary>The percentage step of progress messages (STATS); 0 for none.</summary>
    public int ProgressStepSize { get; set; }

    public bool TakeTailLog { get; set; }

    public bool NoRecoveryTailLog { get; set; }

    public string TailLogFile { get; set; }

    /// <summary>A restore needs a target database and a backup set, and a file for the tail-log backup it takes.</summary>
    public bool IsValid()
    {
      return !string.IsNullOrEmpty(TargetDatabaseName) && BackupList != null && BackupList.Count > 0 &&
        (!TakeTailLog || !string.IsNullOrEmpty(TailLogFile));
    }
  }
}
