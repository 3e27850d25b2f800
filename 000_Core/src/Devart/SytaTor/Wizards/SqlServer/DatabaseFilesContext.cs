using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// The files of one database as its latest full backup among the given sets lists them; the job that reads
  /// them runs on that backup (null when the database has no full backup there).
  /// </summary>
  internal class DatabaseFilesContext : IJobGroup
  {
    private readonly List<DatabaseFileInfo> databaseFiles = new List<DatabaseFileInfo>();

    public DatabaseFilesContext(string database, IEnumerable<BackupSetInfo> backups)
    {
      Database = database;
      if (backups != null)
        foreach (BackupSetInfo backup in backups)
          if (backup.Type == BackupSetType.Database && backup.MediaSet != null && backup.MediaSet.BackupMediaList.Count > 0 &&
              string.Equals(backup.DatabaseName, database, StringComparison.OrdinalIgnoreCase) &&
              (BackupSetInfo == null || backup.StartDate > BackupSetInfo.StartDate))
            BackupSetInfo = backup;
    }

    public string Database { get; private set; }

    public BackupSetInfo BackupSetInfo { get; private set; }

    public List<DatabaseFileInfo> DatabaseFiles
    {
      get { return databaseFiles; }
    }

    public bool IsFailed { get; set; }
  }
}
