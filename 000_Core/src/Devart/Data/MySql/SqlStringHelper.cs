using System;
using System.Collections;
using System.Data;
using System.Data.SqlTypes;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL provider's small checks and text helpers: empty and null tests, argument and
  /// connection checks, case-insensitive tables and comparisons.
  /// </summary>
  internal static class SqlStringHelper
  {
    public static bool IsEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool IsNullOrEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    /// <summary>Null, empty, or white space only.</summary>
    public static bool IsSpace(string value)
    {
      return value == null || value.Trim().Length == 0;
    }

    /// <summary>Null, DBNull, or a SQL type's null.</summary>
    public static bool IsNull(object value)
    {
      return value == null || value == DBNull.Value || (value is INullable && ((INullable)value).IsNull);
    }

    public static bool IsNullValue(object value)
    {
      return IsNull(value);
    }

    public static void CheckNotNull(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }

    public static void CheckNotNull(object value, string name, string messageKey)
    {
      if (value == null)
        throw new ArgumentNullException(name, ErrorMessages.GetString(messageKey));
    }

    public static void CheckParameter(object value, string name)
    {
      CheckNotNull(value, name);
    }

    public static void CheckProvider(IDbConnection connection)
    {
      CheckNotNull(connection, "connection");
    }

    public static void CheckConnection(IDbConnection connection)
    {
      if (connection == null)
        throw new InvalidOperationException(ErrorMessages.GetString("ConnectionNotInit"));
    }

    public static void CheckConnectionOpen(IDbConnection connection)
    {
      CheckConnection(connection);
      if (connection.State != ConnectionState.Open)
        throw new InvalidOperationException(ErrorMessages.GetString("ConnMustOpen"));
    }

    public static Hashtable CreateHashtable(bool ignoreCase)
    {
      return ignoreCase ? new Hashtable(StringComparer.OrdinalIgnoreCase) : new Hashtable();
    }

    public static bool Equals(string first, string second, bool ignoreCase)
    {
      return string.Compare(first, second, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
    }

    public static bool b(string first, string second, bool ignoreCase)
    {
      return Equals(first, second, ignoreCase);
    }

    /// <summary>A name in the one form that names are matched in: trimmed, lower case.</summary>
    public static string GetUniversalIdentifier(string name)
    {
      return name == null ? null : name.Trim().ToLowerInvariant();
    }

    public static string Normalize(string value)
    {
      return GetUniversalIdentifier(value);
    }

    /// <summary>Lower case for the ASCII letters only.</summary>
    public static string ToLowerCaseAscii(string value)
    {
      if (value == null)
        return null;
      char[] chars = value.ToCharArray();
      for (int i = 0; i < chars.Length; i++)
        chars[i] = a(chars[i]);
      return new string(chars);
    }

    public static char a(char value)
    {
      return value >= 'A' && value <= 'Z' ? (char)(value + ('a' - 'A')) : value;
    }

    /// <summary>
    /// False: the framework's DbDataAdapter reads and sets its commands through the adapter's own
    /// IDbDataAdapter members, so handing them to it as well would call back into the adapter.
    /// </summary>
    public static bool UseBaseCommandProperties()
    {
      return false;
    }
  }
}
