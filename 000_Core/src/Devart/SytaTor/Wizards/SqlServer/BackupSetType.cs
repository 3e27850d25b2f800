namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>The kind of a backup set, as msdb's backupset.type and RESTORE HEADERONLY's BackupType tell it.</summary>
  public enum BackupSetType
  {
    None,
    Database,
    DifferentialDatabase,
    Log,
    FileFilegroup,
    DifferentialFile,
    Partial,
    DifferentialPartial
  }
}
