using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Makes names that none of a list of items holds yet (a modified built-in option profile saved as a copy of it, a new or added profile).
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

    /// <summary>The name itself when no item holds it (names compared without case), else "name1", "name2"... the
    /// first that is free. Without getName an item's text names it.</summary>
    public static string CreateNextName<T>(string name, IEnumerable<T> items, Func<T, string> getName)
    {
      HashSet<string> names = Names(items, getName);
      if (!names.Contains(name))
        return name;
      return GenerateName(name + "{0}", names);
    }

    /// <summary>The template with the first number from 1 that makes a name no item holds ("{0}" in the template
    /// stands for the number; without it the number is added at the end). Without getName an item's text names it;
    /// without comparer names are compared without case.</summary>
    public static string GenerateName<T>(string template, IEnumerable<T> items, Func<T, string> getName, IEqualityComparer<string> comparer)
    {
      HashSet<string> names = new HashSet<string>(Names(items, getName), comparer ?? StringComparer.OrdinalIgnoreCase);
      return GenerateName(template.Contains("{0}") ? template : template + "{0}", names);
    }

    private static string GenerateName(string format, HashSet<string> names)
    {
      for (int i = 1; ; i++)
      {
        string name = string.Format(CultureInfo.CurrentCulture, format, i);
        if (!names.Contains(name))
          return name;
      }
    }

    private static HashSet<string> Names<T>(IEnumerable<T> items, Func<T, string> getName)
    {
      HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (T item in items)
        names.Add(getName != null ? getName(item) : Convert.ToString(item, CultureInfo.CurrentCulture));
      return names;
    }
  }
}
