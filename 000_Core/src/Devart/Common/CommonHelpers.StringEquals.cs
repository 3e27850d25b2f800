using System;

namespace Devart.Common
{
  internal static partial class CommonHelpers
  {
    /// <summary>
    /// Compares two settings' texts, a missing one as empty (099's QuickBooksConnectionStringBuilder
    /// compares its secrets case-sensitively this way).
    /// </summary>
    public static bool StringEquals(string first, string second, bool caseSensitive)
    {
      return string.Equals(first ?? "", second ?? "", caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
    }
  }
}
