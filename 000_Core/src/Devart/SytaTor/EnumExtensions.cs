using System;
using System.Linq;

namespace Devart.SytaTor
{
  /// <summary>Tests on enum values (a location's type, a refactor item's kind, a check state).</summary>
  public static class EnumExtensions
  {
    /// <summary>True when the value is one of the values given.</summary>
    public static bool IsOneOf<T>(this T value, params T[] values) where T : struct, IConvertible
    {
      return values != null && values.Contains(value);
    }
  }
}
