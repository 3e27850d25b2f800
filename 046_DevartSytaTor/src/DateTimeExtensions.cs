/*
 * Tests whether a DateTime lies strictly between two bounds that may be given in either order.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor {
  public static class DateTimeExtensions {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool BelongToInterval(this DateTime value, DateTime x, DateTime y) {
      Guard.ArgumentNotNull(value, "value");
      Guard.ArgumentNotNull(x, "x");
      Guard.ArgumentNotNull(y, "y");
      // Either bound can be the lower one. Values equal to a bound return false, so x equal to y
      // always returns false.
      if (x < y)
        return value > x && value < y;
      return value > y && value < x;
    }
  }
}
