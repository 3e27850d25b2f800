using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>The devices a backup was written to; a restore reads them all (RESTORE ... FROM DISK = ..., DISK = ...).</summary>
  public class BackupMediaSet
  {
    /// <summary>msdb's media_set_id; -1 for a media set read from a file.</summary>
    public int MediaSetId { get; set; }

    public Guid MediaSetGuid { get; set; }

    public int MediaFamilyCount { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public List<BackupMediaFamily> BackupMediaList { get; set; } = new List<BackupMediaFamily>();
  }
}
