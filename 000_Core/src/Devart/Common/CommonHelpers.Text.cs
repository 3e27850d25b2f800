using System;
using System.Collections;
using System.Data;

namespace Devart.Common
{
  /// <summary>The providers' text and table helpers (the DB2 utilities' and parameters').</summary>
  internal static partial class CommonHelpers
  {
    /// <summary>When set, a parameter reports a DBNull value as null.</summary>
    public static bool ConvertDBNullToSDT { get; set; }

    public static bool IsEmpty(string value)
    {
      return value == null || value.Trim().Length == 0;
    }

    public static bool IsNullOrEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    /// <summary>A table keyed by strings, case ignored when asked.</summary>
    public static Hashtable CreateHashtable(bool ignoreCase)
    {
      return ignoreCase ? new Hashtable(StringComparer.OrdinalIgnoreCase) : new Hashtable();
    }

    /// <summary>Reads the digits that start at pos (0 when there are none) and leaves pos after them.</summary>
    public static int ParseInt(string value, ref int pos)
    {
      int result = 0;
      while (pos < value.Length && char.IsDigit(value[pos]))
      {
        result = result * 10 + (value[pos] - '0');
        pos++;
      }
      return result;
    }

    /// <summary>The object a weak slot still holds (null when it is empty or collected).</summary>
    public static object b(WeakReference slot)
    {
      return slot == null ? null : slot.Target;
    }

    /// <summary>Puts the object in the weak slot (null empties it).</summary>
    public static void a(ref WeakReference slot, object value)
    {
      slot = value == null ? null : new WeakReference(value);
    }

    /// <summary>Refuses the step when the connection is missing or not open.</summary>
    public static void a(IDbConnection connection)
    {
      if (connection == null || connection.State != ConnectionState.Open)
        throw new InvalidOperationException("Connection must be opened.");
    }
  }
}
