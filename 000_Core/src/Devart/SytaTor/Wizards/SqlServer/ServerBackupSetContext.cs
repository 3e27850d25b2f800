using System.Collections.Generic;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// What the restore wizard reads of one database's backup history on the server (msdb): its media sets, their
  /// families and its backup sets, each set joined to its media set. The three jobs that fill it run as one
  /// group, media sets first.
  /// </summary>
  public class ServerBackupSetContext : IJobGroup
  {
    private readonly Dictionary<int, BackupMediaSet> mediaSets = new Dictionary<int, BackupMediaSet>();
    private readonly List<BackupSetInfo> backups = new List<BackupSetInfo>();

    public ServerBackupSetContext(string database)
    {
      Database = database;
    }

    public string Database { get; private set; }

    public bool IsFailed { get; set; }

    public IEnumerable<BackupSetInfo> Backups
    {
      get { return backups; }
    }

    public void AddMediaSet(BackupMediaSet mediaSet)
    {
      Guard.ArgumentNotNull(mediaSet, "mediaSet");
      mediaSets[mediaSet.MediaSetId] = mediaSet;
    }

    /// <summary>A family of a media set not read is dropped.</summary>
    public void AddMediaFamily(BackupMediaFamily mediaFamily)
    {
      Guard.ArgumentNotNull(mediaFamily, "mediaFamily");
      BackupMediaSet mediaSet;
      if (mediaSets.TryGetValue(mediaFamily.MediaSetId, out mediaSet))
        mediaSet.BackupMediaList.Add(mediaFamily);
    }

    public void AddBackupSet(BackupSetInfo backupSet)
    {
      Guard.ArgumentNotNull(backupSet, "backupSet");
      BackupMediaSet mediaSet;
      if (mediaSets.TryGetValue(backupSet.MediaSetId, out mediaSet))
        backupSet.MediaSet = mediaSet;
      backups.Add(backupSet);
    }
  }
}
