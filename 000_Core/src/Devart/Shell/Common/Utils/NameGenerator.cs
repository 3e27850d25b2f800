using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Makes names that none of a list of items holds yet (a modified built-in option profile saved as a copy of it).
  /// </summary>
  public static class NameGenerator
  {
    /// <summary>The name itself when no item holds it (names compared without case), else "name (2)", "name (3)"...
    /// the first that is free.</summary>
    public static string CreateCopyOf<T>(string name, IEnumerable<T> items, Func<T, string> getName)
    {
      HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (T item in items)
        names.Add(getName(item));
      string result = name;
      for (int i = 2; names.Contains(result); i++)
        result = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", name, i);
      return result;
    }
  }
}
