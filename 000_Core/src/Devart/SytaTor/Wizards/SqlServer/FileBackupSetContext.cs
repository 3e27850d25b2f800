using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// What the restore wizard reads of backup files (RESTORE LABELONLY and HEADERONLY of each file): the media
  /// sets by their GUID with the files that hold them, and the backup sets, each joined to the media set of the
  /// file it was read from. A set that stands in several files of one media set is taken once.
  /// </summary>
  public class FileBackupSetContext : IJobGroup
  {
    private readonly Dictionary<Guid, BackupMediaSet> mediaSets = new Dictionary<Guid, BackupMediaSet>();
    private readonly List<BackupSetInfo> backups = new List<BackupSetInfo>();

    public bool IsFailed { get; set; }

    public IEnumerable<BackupSetInfo> Backups
    {
      get { return backups; }
    }

    /// <summary>The databases the backup sets are of, each once, in the order read.</summary>
    public IEnumerable<string> Databases
    {
      get
      {
        List<string> databases = new List<string>();
        foreach (BackupSetInfo backup in backups)
          if (!string.IsNullOrEmpty(backup.DatabaseName) && !databases.Exists(name => string.Equals(name, backup.DatabaseName, StringComparison.OrdinalIgnoreCase)))
            databases.Add(backup.DatabaseName);
        return databases;
      }
    }

    public bool HasMediaSet(Guid mediaSetGuid)
    {
      return mediaSets.ContainsKey(mediaSetGuid);
    }

    public void AddMediaSet(BackupMediaSet mediaSet)
    {
      Guard.ArgumentNotNull(mediaSet, "mediaSet");
      mediaSets[mediaSet.MediaSetGuid] = mediaSet;
    }

    public void AddMediaSetFamily(Guid mediaSetGuid, BackupMediaFamily mediaFamily)
    {
      Guard.ArgumentNotNull(mediaFamily, "mediaFamily");
      BackupMediaSet mediaSet;
      if (mediaSets.TryGetValue(mediaSetGuid, out mediaSet))
        mediaSet.BackupMediaList.Add(mediaFamily);
    }

    public bool HasBackupSet(Guid setUid)
    {
      return setUid != Guid.Empty && backups.Exists(backup => backup.SetUID == setUid);
    }

    /// <summary>Adds a backup set read from <paramref name="filePath"/>; its media set is the one that file belongs to.</summary>
    public void AddBackupSet(BackupSetInfo backupSet, string filePath)
    {
      Guard.ArgumentNotNull(backupSet, "backupSet");
      foreach (BackupMediaSet mediaSet in mediaSets.Values)
        if (mediaSet.BackupMediaList.Exists(family => string.Equals(family.PhysicalName, filePath, StringComparison.OrdinalIgnoreCase)))
        {
          backupSet.MediaSet = mediaSet;
          break;
        }
      backups.Add(backupSet);
    }
  }
}
