namespace Devart.SqlBackupReader
{
  /// <summary>
  /// The kind of a database backup: full, differential (on the last full backup) or of the transaction log.
  /// The backup wizard, its script generator and the backup connections name each kind in their own words,
  /// given here as second names.
  /// </summary>
  public enum BackupType
  {
    Full,
    Database = Full,
    FullDatabase = Full,

    Diff,
    DifferentialDatabase = Diff,
    DatabaseDifferential = Diff,

    Log,
    Transaction = Log
  }
}
