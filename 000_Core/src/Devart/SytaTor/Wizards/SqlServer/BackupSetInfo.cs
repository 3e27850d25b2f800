using System;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// One backup set that the restore wizard can restore, read from msdb's history or from a backup file's
  /// header: its kind, times, log sequence numbers and recovery forks, and the media set it is on.
  /// </summary>
  public class BackupSetInfo
  {
    public int SetId { get; set; }

    public Guid SetUID { get; set; }

    public int MediaSetId { get; set; }

    /// <summary>The set's position on its media (RESTORE ... WITH FILE = position); -1 when not known.</summary>
    public int Position { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string UserName { get; set; }

    public string DatabaseName { get; set; }

    public string ServerName { get; set; }

    public BackupSetType Type { get; set; }

    public decimal Size { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime FinishDate { get; set; }

    public decimal FirstLsn { get; set; }

    public decimal LastLsn { get; set; }

    public decimal CheckpointLsn { get; set; }

    public decimal DatabaseBackupLsn { get; set; }

    public decimal ForkPointLsn { get; set; }

    public Guid FirstRecoveryForkId { get; set; }

    public Guid LastRecoveryForkId { get; set; }

    public Guid FamilyId { get; set; }

    public decimal DifferentialBaseLsn { get; set; }

    public Guid DifferentialBaseUID { get; set; }

    public BackupMediaSet MediaSet { get; set; }
  }
}
