using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace Devart.Common
{
  /// <summary>
  /// Small checks and conversions that the providers' connections, commands, connection strings
  /// and parsers share. The one-letter names are the forms some callers use for the same work:
  /// a(bool) makes a keyword table, a/c(string, string[, bool]) compare, a(object, string) checks
  /// for null, g(string) tests for empty, a/b on a WeakReference set and read its target.
  /// </summary>
  internal static class ConnectionHelper
  {
    public static void NotNull(object value, string name)
    {
      if (value == null)
      {
        throw new ArgumentNullException(name);
      }
    }

    public static void a(object value, string name)
    {
      NotNull(value, name);
    }

    public static bool IsNull(object value)
    {
      return value == null || value is DBNull;
    }

    public static bool IsNullOrDbNull(object value)
    {
      return IsNull(value);
    }

    public static bool IsNullOrEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool IsEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool g(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool HasText(string value)
    {
      return !string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// True for a non-empty string of decimal digits only.
    /// </summary>
    public static bool IsDigit(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return false;
      }
      foreach (char c in value)
      {
        if (c < '0' || c > '9')
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// A parameter name: letters, digits and underscores, not empty.
    /// </summary>
    public static bool IsValidName(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return false;
      }
      foreach (char c in name)
      {
        if (!char.IsLetterOrDigit(c) && c != '_')
        {
          return false;
        }
      }
      return true;
    }

    public static bool IsIP(string host)
    {
      IPAddress address;
      return !string.IsNullOrEmpty(host) && IPAddress.TryParse(host, out address);
    }

    public static bool AreEqual(string left, string right)
    {
      return AreEqual(left, right, true);
    }

    public static bool AreEqual(string left, string right, bool ignoreCase)
    {
      return string.Compare(left, right, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
    }

    public static bool c(string left, string right, bool ignoreCase)
    {
      return AreEqual(left, right, ignoreCase);
    }

    public static bool a(string left, string right)
    {
      return AreEqual(left, right, true);
    }

    public static bool EqualsIC(string left, string right)
    {
      return AreEqual(left, right, true);
    }

    public static bool CompareNoCase(string left, string right)
    {
      return AreEqual(left, right, true);
    }

    /// <summary>
    /// A keyword table: case-insensitive when ignoreCase is set.
    /// </summary>
    public static Hashtable a(bool ignoreCase)
    {
      return ignoreCase ? new Hashtable(StringComparer.OrdinalIgnoreCase) : new Hashtable();
    }

    public static bool TryGetValue(Hashtable table, string key, out object value)
    {
      value = key != null ? table[key] : null;
      return value != null;
    }

    /// <summary>
    /// Splits a ';'-separated list; a separator between two of the quote characters stays in its
    /// part. Parts are trimmed and empty ones dropped.
    /// </summary>
    public static string[] Split(string value, char[] quotes)
    {
      List<string> parts = new List<string>();
      if (string.IsNullOrEmpty(value))
      {
        return parts.ToArray();
      }
      StringBuilder part = new StringBuilder();
      char quote = '\0';
      foreach (char ch in value)
      {
        if (quote != '\0')
        {
          if (ch == quote)
          {
            quote = '\0';
          }
        }
        else if (quotes != null && Array.IndexOf(quotes, ch) >= 0)
        {
          quote = ch;
        }
        else if (ch == ';')
        {
          AddPart(parts, part);
          continue;
        }
        part.Append(ch);
      }
      AddPart(parts, part);
      return parts.ToArray();
    }

    private static void AddPart(List<string> parts, StringBuilder part)
    {
      string text = part.ToString().Trim();
      if (text.Length > 0)
      {
        parts.Add(text);
      }
      part.Length = 0;
    }

    /// <summary>
    /// Reads the decimal digits that start at index, leaving index on the first character after
    /// them; no digits give 0.
    /// </summary>
    public static int ExtractInt(string text, ref int index)
    {
      int result = 0;
      while (index < text.Length && text[index] >= '0' && text[index] <= '9')
      {
        result = checked(result * 10 + (text[index] - '0'));
        index++;
      }
      return result;
    }

    public static string BytesToHexString(byte[] bytes)
    {
      StringBuilder sb = new StringBuilder(bytes.Length * 2);
      foreach (byte b in bytes)
      {
        sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
      }
      return sb.ToString();
    }

    public static void CheckOpen(IDbConnection connection)
    {
      CheckConnection(connection);
    }

    public static void CheckConnection(IDbConnection connection)
    {
      if (connection == null)
      {
        throw new InvalidOperationException("Connection property has not been initialized.");
      }
      if (connection.State != ConnectionState.Open)
      {
        throw new InvalidOperationException("Connection must be opened.");
      }
    }

    public static object GetWeakReferenceTarget(WeakReference reference)
    {
      return reference != null ? reference.Target : null;
    }

    public static void SetWeakReferenceTarget(ref WeakReference reference, object value)
    {
      if (value == null)
      {
        reference = null;
      }
      else if (reference == null)
      {
        reference = new WeakReference(value);
      }
      else
      {
        reference.Target = value;
      }
    }

    public static object GetInstance(WeakReference reference)
    {
      return GetWeakReferenceTarget(reference);
    }

    public static void SetInstance(ref WeakReference reference, object value)
    {
      SetWeakReferenceTarget(ref reference, value);
    }

    public static object b(WeakReference reference)
    {
      return GetWeakReferenceTarget(reference);
    }

    public static void a(ref WeakReference reference, object value)
    {
      SetWeakReferenceTarget(ref reference, value);
    }

    public static bool a(WaitHandle handle, int timeout, bool exitContext)
    {
      return handle.WaitOne(timeout, exitContext);
    }

    /// <summary>
    /// True while a debugger is attached (the pools then refresh on a fixed delay).
    /// </summary>
    public static bool a()
    {
      return Debugger.IsAttached;
    }
  }
}
