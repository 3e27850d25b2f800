using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Threading;

namespace Devart.Common
{
  /// <summary>
  /// Small checks and conversions that the provider's classes share: empty strings, argument and state checks,
  /// keyword tables, integers read from a version string, weak references to the registered monitor.
  /// </summary>
  internal static class ConnectionStringHelper
  {
    /// <summary>Whether keys of the provider's tables compare with case (they do not).</summary>
    public static bool IsCaseSensitive
    {
      get { return false; }
    }

    public static bool IsNullOrEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool IsEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool StringIsEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool IsEmptyString(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool g(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    /// <summary>Whether a string is empty or holds only white space.</summary>
    public static bool IsBlank(string value)
    {
      return value == null || value.Trim().Length == 0;
    }

    public static bool IsNull(object value)
    {
      return value == null || value is DBNull;
    }

    public static bool IsLetter(char c)
    {
      return char.IsLetter(c);
    }

    public static bool IsAllDigits(string value)
    {
      if (string.IsNullOrEmpty(value))
        return false;
      foreach (char c in value)
        if (!char.IsDigit(c))
          return false;
      return true;
    }

    public static bool TryParseInt(string value, out int result)
    {
      return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
    }

    public static string ToLowerInvariant(string value)
    {
      return value == null ? null : value.ToLowerInvariant();
    }

    public static string d(string value)
    {
      return value == null ? null : value.Trim();
    }

    public static bool CompareStrings(string a, string b, bool ignoreCase)
    {
      return string.Compare(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
    }

    public static bool AreEqual(string a, string b)
    {
      return string.Equals(a, b, StringComparison.Ordinal);
    }

    public static void CheckArgumentNull(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }

    public static void ThrowIfNull(object value, string name)
    {
      CheckArgumentNull(value, name);
    }

    public static void a(object value, string name)
    {
      CheckArgumentNull(value, name);
    }

    /// <summary>A keyword table (keys compared without case when asked).</summary>
    public static Hashtable a(bool ignoreCase)
    {
      return ignoreCase ? new Hashtable(StringComparer.OrdinalIgnoreCase) : new Hashtable();
    }

    /// <summary>Whether the runtime is Mono.</summary>
    public static bool IsMono()
    {
      return Type.GetType("Mono.Runtime") != null;
    }

    /// <summary>Whether delegates with several targets can be called through their invocation list (they can on every runtime this builds for).</summary>
    public static bool AreMulticallDlgtMethodsAvail()
    {
      return true;
    }

    public static bool TryGetValue(Hashtable table, string key, out object value)
    {
      value = table[key];
      return value != null;
    }

    public static bool TryGetValue(Hashtable table, string key, out int value)
    {
      object found = table[key];
      value = found is int ? (int)found : -1;
      return found is int;
    }

    /// <summary>Reads the digits at index (skipping what is not a digit first) and moves index past them.</summary>
    public static int ReadInt(string text, ref int index)
    {
      while (index < text.Length && !char.IsDigit(text[index]))
        index++;
      int value = 0;
      while (index < text.Length && char.IsDigit(text[index]))
        value = value * 10 + (text[index++] - '0');
      return value;
    }

    public static string[] Split(string value, char[] quotes)
    {
      ArrayList parts = new ArrayList();
      if (!string.IsNullOrEmpty(value))
        foreach (string part in value.Split(','))
        {
          string trimmed = part.Trim();
          if (trimmed.Length > 0)
            parts.Add(quotes != null ? trimmed.Trim(quotes) : trimmed);
        }
      return (string[])parts.ToArray(typeof(string));
    }

    public static void CheckOpen(IDbConnection connection)
    {
      if (connection == null || connection.State != ConnectionState.Open)
        throw new InvalidOperationException("Connection must be opened.");
    }

    public static void CheckTransactionNeed(IDbConnection connection)
    {
      if (connection == null)
        throw new InvalidOperationException("This transaction has completed; it is no longer usable.");
      CheckOpen(connection);
    }

    public static object GetRefTarget(WeakReference reference)
    {
      return reference == null ? null : reference.Target;
    }

    public static void SetRefTarget(ref WeakReference reference, object value)
    {
      reference = value == null ? null : new WeakReference(value);
    }

    public static T Exchange<T>(ref T location, T value) where T : class
    {
      return Interlocked.Exchange(ref location, value);
    }
  }
}
