using System;
using System.Collections;

namespace Devart.Common
{
  /// <summary>The providers' small checks and look-ups (the DB2 connection string builder's).</summary>
  internal static partial class CommonHelpers
  {
    public static bool TryGetValue(Hashtable table, object key, out object value)
    {
      value = key == null ? null : table[key];
      return value != null;
    }

    public static void CheckNotNull(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }

    /// <summary>The null check of an argument (CheckNotNull under the providers' other name).</summary>
    public static void a(object value, string name)
    {
      CheckNotNull(value, name);
    }

    public static bool ObjectsEqual(object x, object y)
    {
      return Equals(x, y);
    }
  }
}
