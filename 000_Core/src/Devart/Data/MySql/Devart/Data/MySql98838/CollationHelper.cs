using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using System.Text;

namespace Devart.Data.MySql.Devart.Data.MySql98838
{
  /// <summary>
  /// The MySQL provider's text helpers: server version numbers (5.5.3 is 50503), the escaping of
  /// values written into SQL text and LOAD DATA streams, backquoted names, routine names given as
  /// "procedure name" or "function name", and the mapping of field types to parameter types and
  /// .NET types.
  /// </summary>
  internal static partial class CollationHelper
  {
    internal enum ProcedureKind
    {
      Any,
      Procedure,
      Function
    }

    #region Server versions

    /// <summary>
    /// The leading "major.minor.patch" of a server version string as one number, major * 10000 +
    /// minor * 100 + patch ("5.5.5-10.11.6-MariaDB" gives 50505); 0 for an empty or wrong string.
    /// </summary>
    public static int ParseVersion(string version)
    {
      if (string.IsNullOrEmpty(version))
        return 0;
      int[] parts = new int[3];
      int part = 0;
      bool digits = false;
      foreach (char c in version)
      {
        if (c >= '0' && c <= '9')
        {
          parts[part] = parts[part] * 10 + (c - '0');
          digits = true;
        }
        else if (c == '.' && digits && part < 2)
        {
          part++;
          digits = false;
        }
        else
          break;
      }
      return parts[0] * 10000 + parts[1] * 100 + parts[2];
    }

    public static int GetServerVersion(string version)
    {
      return ParseVersion(version);
    }

    public static int GetVersionNumber(string version)
    {
      return ParseVersion(version);
    }

    /// <summary>The version number of the server version string a session reports.</summary>
    public static int GetFlagValue(string version)
    {
      return ParseVersion(version);
    }

    /// <summary>The server version number of a version string (the collation tables' scale).</summary>
    public static int g(string version)
    {
      return ParseVersion(version);
    }

    /// <summary>
    /// A version string in the form that compares as text ("5.1.7-log" gives "05.01.07").
    /// </summary>
    public static string NormalizeVersion(string version)
    {
      int number = ParseVersion(version);
      return string.Format(CultureInfo.InvariantCulture, "{0:00}.{1:00}.{2:00}", number / 10000, number / 100 % 100, number % 100);
    }

    public static string Unmask(string version)
    {
      return NormalizeVersion(version);
    }

    /// <summary>A version number as text: 50503 gives "5.5.3".</summary>
    public static string FormatServerVersion(int version)
    {
      return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", version / 10000, version / 100 % 100, version % 100);
    }

    #endregion

    #region Statement text

    /// <summary>
    /// Whether a statement gives rows (SELECT, SHOW, DESCRIBE, EXPLAIN, a parenthesized SELECT),
    /// so that an affected-row count of 0 reads as "none".
    /// </summary>
    public static bool IsQuery(string text)
    {
      if (string.IsNullOrEmpty(text))
        return false;
      string t = text.TrimStart(' ', '\t', '\r', '\n', '(');
      foreach (string word in new[] { "select", "show", "describe", "desc", "explain", "with" })
      {
        if (t.Length >= word.Length && string.Compare(t, 0, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0
          && (t.Length == word.Length || !char.IsLetterOrDigit(t[word.Length])))
          return true;
      }
      return false;
    }

    public static bool a(string text)
    {
      return IsQuery(text);
    }

    /// <summary>"procedure name" is a procedure, "function name" a function, anything else Any.</summary>
    public static ProcedureKind GetRoutineType(string name)
    {
      string t = (name ?? string.Empty).TrimStart();
      if (StartsWithWord(t, "procedure"))
        return ProcedureKind.Procedure;
      if (StartsWithWord(t, "function"))
        return ProcedureKind.Function;
      return ProcedureKind.Any;
    }

    /// <summary>The routine name without its leading "procedure" or "function".</summary>
    public static string RemoveRoutineDeclaration(string name)
    {
      string t = (name ?? string.Empty).TrimStart();
      int space = t.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
      return space < 0 ? string.Empty : t.Substring(space).Trim();
    }

    private static bool StartsWithWord(string text, string word)
    {
      return text.Length > word.Length && string.Compare(text, 0, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0
        && char.IsWhiteSpace(text[word.Length]);
    }

    /// <summary>
    /// Splits "schema.name" at the first dot outside backquotes or double quotes; schema is null
    /// when there is none. The parts keep their quotes.
    /// </summary>
    public static void BreakUpCompositeName(string composite, out string schema, out string name)
    {
      schema = null;
      name = composite;
      if (composite == null)
        return;
      char quote = '\0';
      for (int i = 0; i < composite.Length; i++)
      {
        char c = composite[i];
        if (quote != '\0')
        {
          if (c == quote)
            quote = '\0';
        }
        else if (c == '`' || c == '"')
          quote = c;
        else if (c == '.')
        {
          schema = composite.Substring(0, i).Trim();
          name = composite.Substring(i + 1).Trim();
          return;
        }
      }
    }

    public static void parse_table_name(string composite, out string schema, out string name)
    {
      BreakUpCompositeName(composite, out schema, out name);
    }

    /// <summary>Takes the backquotes or double quotes off a name (a doubled quote inside stands for one).</summary>
    public static void RemoveQuotes(ref string name)
    {
      if (name != null && name.Length >= 2 && (name[0] == '`' || name[0] == '"') && name[name.Length - 1] == name[0])
      {
        string q = name[0].ToString();
        name = name.Substring(1, name.Length - 2).Replace(q + q, q);
      }
    }

    /// <summary>A name in backquotes (an inner backquote doubled); a name already quoted stays.</summary>
    public static string QuoteString(string name)
    {
      if (string.IsNullOrEmpty(name))
        return name;
      if (name.Length >= 2 && name[0] == '`' && name[name.Length - 1] == '`')
        return name;
      return "`" + name.Replace("`", "``") + "`";
    }

    public static string QuoteIdentifier(string name)
    {
      return QuoteString(name);
    }

    public static string GetFullQuotedName(string name)
    {
      return QuoteString(name);
    }

    public static string Normalize(string name)
    {
      return QuoteString(name);
    }

    public static string norm_name(string name)
    {
      return QuoteString(name);
    }

    /// <summary>A name as it stands without quotes (the loader's column names).</summary>
    public static string get_path(string name)
    {
      RemoveQuotes(ref name);
      return name;
    }

    /// <summary>The table filters of a command builder: the ';'-separated list, each part trimmed.</summary>
    public static string[] SplitFilters(string value)
    {
      List<string> result = new List<string>();
      foreach (string part in value.Split(';'))
      {
        if (part.Trim().Length > 0)
          result.Add(part.Trim());
      }
      return result.ToArray();
    }

    #endregion

    #region Escaping

    private static string EscapeOf(int c)
    {
      switch (c)
      {
        case 0: return "\\0";
        case '\n': return "\\n";
        case '\r': return "\\r";
        case '\t': return "\\t";
        case '\\': return "\\\\";
        case '\'': return "\\'";
        case '"': return "\\\"";
        case 0x1A: return "\\Z";
      }
      return null;
    }

    /// <summary>
    /// The bytes of a string literal's or a LOAD DATA field's value with the characters that end
    /// or break it escaped by a backslash (NUL, line breaks, tab, backslash, quotes, Ctrl+Z). The
    /// array itself is answered when nothing needed escaping.
    /// </summary>
    public static byte[] a(byte[] value, int length)
    {
      int extra = 0;
      for (int i = 0; i < length; i++)
        if (EscapeOf(value[i]) != null)
          extra++;
      if (extra == 0)
        return value;
      byte[] result = new byte[length + extra];
      int j = 0;
      for (int i = 0; i < length; i++)
      {
        string escape = EscapeOf(value[i]);
        if (escape == null)
          result[j++] = value[i];
        else
        {
          result[j++] = (byte)'\\';
          result[j++] = (byte)escape[1];
        }
      }
      return result;
    }

    /// <summary>The escaped text of a string (see a(byte[], int)).</summary>
    public static void a(ref string value)
    {
      StringBuilder sb = null;
      for (int i = 0; i < value.Length; i++)
      {
        string escape = EscapeOf(value[i]);
        if (escape != null && sb == null)
          sb = new StringBuilder(value, 0, i, value.Length + 16);
        if (sb != null)
        {
          if (escape != null)
            sb.Append(escape);
          else
            sb.Append(value[i]);
        }
      }
      if (sb != null)
        value = sb.ToString();
    }

    /// <summary>Escaped characters in the default encoding's bytes.</summary>
    public static byte[] a(char[] value)
    {
      return bpf(new string(value));
    }

    /// <summary>An escaped string in the default encoding's bytes.</summary>
    public static byte[] bpf(string value)
    {
      a(ref value);
      return Encoding.Default.GetBytes(value);
    }

    public static byte[] escape_string_as_bytes(byte[] value, int length)
    {
      byte[] result = a(value, length);
      if (result == value && length != value.Length)
      {
        result = new byte[length];
        Array.Copy(value, result, length);
      }
      return result;
    }

    public static byte[] escape_string_as_bytes(string value)
    {
      return bpf(value);
    }

    /// <summary>A time of day or interval as a quoted TIME literal ('-hh:mm:ss.ffffff').</summary>
    public static string a(TimeSpan value)
    {
      StringBuilder sb = new StringBuilder("'");
      if (value < TimeSpan.Zero)
      {
        sb.Append('-');
        value = value.Negate();
      }
      sb.Append(((long)value.TotalHours).ToString("00", CultureInfo.InvariantCulture));
      sb.Append(':').Append(value.Minutes.ToString("00", CultureInfo.InvariantCulture));
      sb.Append(':').Append(value.Seconds.ToString("00", CultureInfo.InvariantCulture));
      long fraction = value.Ticks % TimeSpan.TicksPerSecond;
      if (fraction != 0)
        sb.Append('.').Append((fraction / 10).ToString("000000", CultureInfo.InvariantCulture));
      return sb.Append('\'').ToString();
    }

    #endregion

    #region Values

    /// <summary>Whether year-month-day is no date of the calendar (MySQL's zero dates are such).</summary>
    public static bool IsInvalidDate(int year, int month, int day)
    {
      return year < 1 || year > 9999 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month);
    }

    private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";

    /// <summary>
    /// Whether the XML element of a value is nil (xsi:nil="true"), as WriteNull writes a null
    /// value; a nil element is read past.
    /// </summary>
    public static bool ReadNull(XmlReader reader)
    {
      string nil = reader.GetAttribute("nil", XsiNamespace);
      if (nil == null || !XmlConvert.ToBoolean(nil))
        return false;
      reader.Skip();
      return true;
    }

    /// <summary>Marks the XML element of a null value nil.</summary>
    public static void WriteNull(XmlWriter writer)
    {
      writer.WriteAttributeString("xsi", "nil", XsiNamespace, "true");
    }

    public static bool a(XmlReader reader)
    {
      return ReadNull(reader);
    }

    public static void a(XmlWriter writer)
    {
      WriteNull(writer);
    }

    #endregion

    #region Types

    /// <summary>The DbType of a result column's field type.</summary>
    public static DbType a(MySqlFieldType type)
    {
      switch (type)
      {
        case MySqlFieldType.Tiny: return DbType.SByte;
        case MySqlFieldType.UTiny: return DbType.Byte;
        case MySqlFieldType.Boolean:
        case MySqlFieldType.TinyBoolean: return DbType.Boolean;
        case MySqlFieldType.Short: return DbType.Int16;
        case MySqlFieldType.UShort: return DbType.UInt16;
        case MySqlFieldType.Int24:
        case MySqlFieldType.Long: return DbType.Int32;
        case MySqlFieldType.UInt24:
        case MySqlFieldType.ULong: return DbType.UInt32;
        case MySqlFieldType.LongLong: return DbType.Int64;
        case MySqlFieldType.ULongLong: return DbType.UInt64;
        case MySqlFieldType.Year: return DbType.Int16;
        case MySqlFieldType.Float: return DbType.Single;
        case MySqlFieldType.Double: return DbType.Double;
        case MySqlFieldType.Decimal:
        case MySqlFieldType.NewDecimal: return DbType.Decimal;
        case MySqlFieldType.Date:
        case MySqlFieldType.NewDate:
        case MySqlFieldType.PreparedDate: return DbType.Date;
        case MySqlFieldType.Time:
        case MySqlFieldType.PreparedTime: return DbType.Time;
        case MySqlFieldType.DateTime:
        case MySqlFieldType.TimeStamp:
        case MySqlFieldType.PreparedDateTime:
        case MySqlFieldType.PreparedTimeStamp: return DbType.DateTime;
        case MySqlFieldType.Bit:
        case MySqlFieldType.Binary:
        case MySqlFieldType.VarBinary:
        case MySqlFieldType.TinyBlob:
        case MySqlFieldType.MediumBlob:
        case MySqlFieldType.LongBlob:
        case MySqlFieldType.Blob:
        case MySqlFieldType.Geometry: return DbType.Binary;
        case MySqlFieldType.Guid: return DbType.Guid;
      }
      return DbType.String;
    }

    /// <summary>The .NET type of a column's DbType (unsigned and one-digit boolean columns considered).</summary>
    public static Type a(DbType type, bool unsigned, int length, bool tinyBoolean)
    {
      switch (type)
      {
        case DbType.Boolean: return typeof(bool);
        case DbType.SByte:
        case DbType.Byte: return tinyBoolean && length == 1 ? typeof(bool) : unsigned ? typeof(byte) : typeof(sbyte);
        case DbType.Int16: return unsigned ? typeof(ushort) : typeof(short);
        case DbType.UInt16: return typeof(ushort);
        case DbType.Int32: return unsigned ? typeof(uint) : typeof(int);
        case DbType.UInt32: return typeof(uint);
        case DbType.Int64: return unsigned ? typeof(ulong) : typeof(long);
        case DbType.UInt64: return typeof(ulong);
        case DbType.Single: return typeof(float);
        case DbType.Double: return typeof(double);
        case DbType.Decimal: return typeof(decimal);
        case DbType.Date:
        case DbType.DateTime: return typeof(DateTime);
        case DbType.Time: return typeof(TimeSpan);
        case DbType.Binary: return typeof(byte[]);
        case DbType.Guid: return typeof(Guid);
      }
      return typeof(string);
    }

    /// <summary>The parameter type of a result column's field type.</summary>
    public static MySqlType ToMySqlType(MySqlFieldType type)
    {
      switch (type)
      {
        case MySqlFieldType.Tiny:
        case MySqlFieldType.UTiny:
        case MySqlFieldType.Boolean:
        case MySqlFieldType.TinyBoolean: return MySqlType.TinyInt;
        case MySqlFieldType.Short:
        case MySqlFieldType.UShort: return MySqlType.SmallInt;
        case MySqlFieldType.Int24:
        case MySqlFieldType.UInt24:
        case MySqlFieldType.Long:
        case MySqlFieldType.ULong: return MySqlType.Int;
        case MySqlFieldType.LongLong:
        case MySqlFieldType.ULongLong: return MySqlType.BigInt;
        case MySqlFieldType.Year: return MySqlType.Year;
        case MySqlFieldType.Float: return MySqlType.Float;
        case MySqlFieldType.Double: return MySqlType.Double;
        case MySqlFieldType.Decimal:
        case MySqlFieldType.NewDecimal: return MySqlType.Decimal;
        case MySqlFieldType.Date:
        case MySqlFieldType.NewDate:
        case MySqlFieldType.PreparedDate: return MySqlType.Date;
        case MySqlFieldType.Time:
        case MySqlFieldType.PreparedTime: return MySqlType.Time;
        case MySqlFieldType.DateTime:
        case MySqlFieldType.PreparedDateTime: return MySqlType.DateTime;
        case MySqlFieldType.TimeStamp:
        case MySqlFieldType.PreparedTimeStamp: return MySqlType.TimeStamp;
        case MySqlFieldType.Bit: return MySqlType.Bit;
        case MySqlFieldType.Binary: return MySqlType.Binary;
        case MySqlFieldType.VarBinary: return MySqlType.VarBinary;
        case MySqlFieldType.TinyBlob:
        case MySqlFieldType.MediumBlob:
        case MySqlFieldType.LongBlob:
        case MySqlFieldType.Blob: return MySqlType.Blob;
        case MySqlFieldType.Geometry: return MySqlType.Geometry;
        case MySqlFieldType.Guid: return MySqlType.Guid;
        case MySqlFieldType.Json: return MySqlType.Json;
        case MySqlFieldType.Text: return MySqlType.Text;
        case MySqlFieldType.String: return MySqlType.Char;
      }
      return MySqlType.VarChar;
    }

    /// <summary>The .NET type of a parameter type (unsigned, a one-wide boolean, TINYINT(1) as boolean).</summary>
    public static Type GetDataType(MySqlType type, bool unsigned, int length, bool tinyBoolean)
    {
      switch (type)
      {
        case MySqlType.TinyInt: return tinyBoolean || length == 1 ? typeof(bool) : unsigned ? typeof(byte) : typeof(sbyte);
        case MySqlType.SmallInt: return unsigned ? typeof(ushort) : typeof(short);
        case MySqlType.Int: return unsigned ? typeof(uint) : typeof(int);
        case MySqlType.BigInt: return unsigned ? typeof(ulong) : typeof(long);
        case MySqlType.Year: return typeof(short);
        case MySqlType.Float: return typeof(float);
        case MySqlType.Double: return typeof(double);
        case MySqlType.Decimal: return typeof(decimal);
        case MySqlType.Date:
        case MySqlType.DateTime:
        case MySqlType.TimeStamp: return typeof(DateTime);
        case MySqlType.Time: return typeof(TimeSpan);
        case MySqlType.Bit: return length == 1 ? typeof(bool) : typeof(long);
        case MySqlType.Binary:
        case MySqlType.VarBinary:
        case MySqlType.Blob:
        case MySqlType.Geometry: return typeof(byte[]);
        case MySqlType.Guid: return typeof(Guid);
      }
      return typeof(string);
    }

    /// <summary>The parameter type of a .NET type (the loader's columns, the command builder's parameters).</summary>
    public static MySqlType TypeToMySqlType(Type type)
    {
      switch (Type.GetTypeCode(type))
      {
        case TypeCode.Boolean:
        case TypeCode.SByte:
        case TypeCode.Byte: return MySqlType.TinyInt;
        case TypeCode.Int16:
        case TypeCode.UInt16: return MySqlType.SmallInt;
        case TypeCode.Int32:
        case TypeCode.UInt32: return MySqlType.Int;
        case TypeCode.Int64:
        case TypeCode.UInt64: return MySqlType.BigInt;
        case TypeCode.Single: return MySqlType.Float;
        case TypeCode.Double: return MySqlType.Double;
        case TypeCode.Decimal: return MySqlType.Decimal;
        case TypeCode.DateTime: return MySqlType.DateTime;
      }
      if (type == typeof(TimeSpan))
        return MySqlType.Time;
      if (type == typeof(byte[]))
        return MySqlType.Blob;
      if (type == typeof(Guid))
        return MySqlType.Guid;
      return MySqlType.VarChar;
    }

    /// <summary>
    /// Whether a value of the type is read as the union of the types a column may hold (an
    /// object column: its values are given as they come).
    /// </summary>
    public static bool IsUnionType(Type type)
    {
      return type == typeof(object);
    }

    #endregion
  }
}
