using System;
using System.IO;

namespace Devart.Common
{
  /// <summary>
  /// One file (or folder) found by FastDirectoryEnumerator: its name, full path, attributes,
  /// size and times, copied from the WIN32_FIND_DATA of the search when it is made.
  /// </summary>
  [Serializable]
  public class FileData
  {
    public readonly FileAttributes Attributes;

    public readonly DateTime CreationTimeUtc;

    public readonly DateTime LastAccessTimeUtc;

    public readonly DateTime LastWriteTimeUtc;

    public readonly long FileSize;

    /// <summary>The name of the entry, without its folder.</summary>
    public readonly string Name;

    /// <summary>The folder and name of the entry.</summary>
    public readonly string FullName;

    public FileData(string dir, WIN32_FIND_DATA findData)
    {
      Attributes = findData.dwFileAttributes;
      CreationTimeUtc = ToDateTime(findData.ftCreationTime_dwHighDateTime, findData.ftCreationTime_dwLowDateTime);
      LastAccessTimeUtc = ToDateTime(findData.ftLastAccessTime_dwHighDateTime, findData.ftLastAccessTime_dwLowDateTime);
      LastWriteTimeUtc = ToDateTime(findData.ftLastWriteTime_dwHighDateTime, findData.ftLastWriteTime_dwLowDateTime);
      FileSize = CombineHighLowInts((uint)findData.nFileSizeHigh, (uint)findData.nFileSizeLow);
      Name = findData.cFileName;
      FullName = Path.Combine(dir, findData.cFileName);
    }

    public DateTime CreationTime
    {
      get { return CreationTimeUtc.ToLocalTime(); }
    }

    public DateTime LastAccessTime
    {
      get { return LastAccessTimeUtc.ToLocalTime(); }
    }

    public DateTime LastWriteTime
    {
      get { return LastWriteTimeUtc.ToLocalTime(); }
    }

    public override string ToString()
    {
      return Name;
    }

    private static long CombineHighLowInts(uint high, uint low)
    {
      return ((long)high << 0x20) | low;
    }

    private static DateTime ToDateTime(uint high, uint low)
    {
      return DateTime.FromFileTimeUtc(CombineHighLowInts(high, low));
    }
  }
}
