using System.Collections.Generic;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>Orders backup sets as they were taken: by start date, then by their first log sequence number.</summary>
  public class BackupSetComparer : IComparer<BackupSetInfo>
  {
    public int Compare(BackupSetInfo x, BackupSetInfo y)
    {
      if (ReferenceEquals(x, y))
        return 0;
      if (x == null)
        return -1;
      if (y == null)
        return 1;
      int result = x.StartDate.CompareTo(y.StartDate);
      return result != 0 ? result : x.FirstLsn.CompareTo(y.FirstLsn);
    }
  }
}
