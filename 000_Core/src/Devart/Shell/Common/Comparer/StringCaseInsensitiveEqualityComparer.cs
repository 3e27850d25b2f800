using System;
using System.Collections.Generic;

namespace Devart.Shell.Common.Comparer
{
  /// <summary>Compares strings without regard to case (invariant culture); null equals only null.</summary>
  public class StringCaseInsensitiveEqualityComparer : IEqualityComparer<string>
  {
    public bool Equals(string x, string y)
    {
      return string.Equals(x, y, StringComparison.InvariantCultureIgnoreCase);
    }

    public int GetHashCode(string value)
    {
      return value == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(value);
    }
  }
}
