namespace Devart.SytaTor.SqlServer.Backup
{
  /// <summary>
  /// Denotes how the expiration of the backup set is specified.
  /// </summary>
  public enum BackupSetExpireType
  {
    /// <summary>
    /// Create or overwrite the backup media only after a specified number of days has elapsed, relative to today. 
    /// Corresponds to RETAINDAYS parameter of the BACKUP DATABASE Transact-SQL statement.
    /// </summary>
    ByDay,

    /// <summary>
    /// Create or overwrite the backup media only after a specified date and time.
    /// Corresponds to EXPIREDATE parameter of the BACKUP DATABASE Transact-SQL statement.
    /// </summary>
    ByDate
  }
}
