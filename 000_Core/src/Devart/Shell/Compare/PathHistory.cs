using System;
using System.Collections.Generic;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// The paths last chosen in one browse box, newest first, without repeats (compared without
  /// regard to case) and at most MaxCount of them.
  /// </summary>
  public class PathHistory
  {
    public const int MaxCount = 26;

    private readonly List<string> paths = new List<string>();

    /// <summary>The paths, newest first.</summary>
    public string[] List
    {
      get
      {
        lock (paths)
        {
          return paths.ToArray();
        }
      }
    }

    /// <summary>Puts the path first, dropping an earlier entry of it and the oldest beyond MaxCount.</summary>
    public void Add(string path)
    {
      if (string.IsNullOrEmpty(path))
        return;
      lock (paths)
      {
        paths.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
        paths.Insert(0, path);
        if (paths.Count > MaxCount)
          paths.RemoveRange(MaxCount, paths.Count - MaxCount);
      }
    }
  }
}
