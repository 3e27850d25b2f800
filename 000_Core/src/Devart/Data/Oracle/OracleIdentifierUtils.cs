using System;
using System.Globalization;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Oracle's names and release numbers, written from 097's callers: a name is quoted in double
  /// quotes (an inner quote doubled), an unquoted name part stands in upper case as the server
  /// keeps it, and a release ("11.2.0.2.0", or a banner that holds one) is compared as text with
  /// each number in two digits ("11.02.00.02.00" against "10.02").
  /// </summary>
  internal static partial class OracleIdentifierUtils
  {
    /// <summary>A function's result parameter is named RETURN_VALUE rather than RESULT (off: RESULT).</summary>
    public static bool UseReturnValueName;

    /// <summary>Set when a time stamp's text is read as its own kind only (no trying of the others).</summary>
    public static bool ckt;

    public static string QuoteIdentifier(string name)
    {
      if (name == null)
        return null;
      if (name.Length >= 2 && name[0] == '"' && name[name.Length - 1] == '"')
        return name;
      return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    public static string Quote(string name)
    {
      return QuoteIdentifier(name);
    }

    public static string UnquoteIdentifier(string name)
    {
      if (name != null && name.Length >= 2 && name[0] == '"' && name[name.Length - 1] == '"')
        return name.Substring(1, name.Length - 2).Replace("\"\"", "\"");
      return name;
    }

    /// <summary>One name part as the server keeps it: a quoted one without its quotes, else in upper case.</summary>
    public static string d(string part)
    {
      if (part == null)
        return null;
      part = part.Trim();
      if (part.Length >= 2 && part[0] == '"' && part[part.Length - 1] == '"')
        return UnquoteIdentifier(part);
      return part.ToUpperInvariant();
    }

    /// <summary>A dotted name with each part as the server keeps it (dots inside quotes kept).</summary>
    public static string Normalize(string name)
    {
      if (name == null)
        return null;
      StringBuilder result = new StringBuilder();
      int start = 0;
      bool quoted = false;
      for (int i = 0; i <= name.Length; i++)
      {
        if (i < name.Length && name[i] == '"')
          quoted = !quoted;
        else if (i == name.Length || (name[i] == '.' && !quoted))
        {
          if (start > 0)
            result.Append('.');
          result.Append(d(name.Substring(start, i - start)));
          start = i + 1;
        }
      }
      return result.ToString();
    }

    public static int Compare(string a, string b, bool ignoreCase, CultureInfo culture)
    {
      return string.Compare(a, b, ignoreCase, culture);
    }

    /// <summary>The first release number in the text, each of its numbers in two digits.</summary>
    public static string NormalizeVersionNumber(string version)
    {
      if (version == null)
        return "";
      int start = 0;
      for (int i = 0; i < version.Length; i++)
      {
        if (!char.IsDigit(version[i]))
          continue;
        int end = i;
        while (end < version.Length && char.IsDigit(version[end]))
          end++;
        if (end + 1 < version.Length && version[end] == '.' && char.IsDigit(version[end + 1]))
        {
          start = i;
          break;
        }
        i = end;
      }
      StringBuilder result = new StringBuilder();
      int number = start;
      for (int i = start; i <= version.Length; i++)
      {
        if (i < version.Length && char.IsDigit(version[i]))
          continue;
        if (i > number)
          result.Append(result.Length > 0 ? "." : "").Append(version.Substring(number, i - number).PadLeft(2, '0'));
        if (i == version.Length || version[i] != '.')
          break;
        number = i + 1;
      }
      return result.ToString();
    }

    public static string FormatVersion(string version)
    {
      return NormalizeVersionNumber(version);
    }

    public static string NormalizeVersion(string version)
    {
      return NormalizeVersionNumber(version);
    }
  }
}
