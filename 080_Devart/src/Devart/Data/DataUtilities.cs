/*
 * Decides whether an identifier needs double quotes and adds or strips them, copies column
 * metadata into sealed collections, escapes and unescapes long strings for URIs in bounded chunks,
 * strips characters XML cannot carry, and normalizes service base URLs. NeedsQuoting checks names
 * against a reserved-word set that GetReservedKeywords builds once and keeps in a static field.
 * UnescapeDataStringChunked asks GetUnescapeChunkEnd where each chunk may end.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data;
using System.Net;
using System.Text;
using Devart.Data.Internal.Parser;
using System.Text.RegularExpressions;
using System.Security;

namespace Devart.Data
{
  static class DataUtilities
  {
    #region Fields

    internal const int MaxNumericPrecision = 38;
    internal const int MaxNumericScale = 38;
    internal const int BinaryDefaultBufferSize = 4000;    

    private static HashSet<string> _reservedKeywords;

    #endregion

    #region Methods

    /// <summary>
    /// Quotes only when NeedsQuoting says so and doubles inner quotes: my"col becomes "my""col",
    /// while col_1 comes back unchanged unless it is a reserved word.
    /// </summary>
    public static string QuoteIdentifier(string name)
    {
      if (NeedsQuoting(name))
        return "\"" + name.Replace("\"", "\"\"") + "\"";
      else
        return name;
    }

    public static bool NeedsQuoting(string name)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      int len = name.Length;

      // A name longer than two characters that already starts and ends with a double quote counts
      // as quoted and is never quoted again.
      if (ErrorMessages(name))
        return false;

      char quote = '\"';

      char ch = '\0';

      string trimmedName = name.Trim();

      if (trimmedName != name)
        return true;

      if (GetReservedKeywords().Contains(name.ToLowerInvariant()))
        return true;

      len = trimmedName.Length;
      // A name that starts and ends with a quote reaches here only when it is one or two
      // characters long, and it skips the scan unquoted.
      if (len > 0 && (trimmedName[0] != quote || trimmedName[len - 1] != quote))
      {
        bool allDigits = true;
        for (int i = 0; i < len; i++)
        {
          ch = trimmedName[i];
          if (allDigits && !Char.IsDigit(ch))
            allDigits = false;
          if (Char.IsDigit(ch) && i == 0)
            return true;
          // Letters, digits and '_' are allowed anywhere and '$' only after the first character,
          // so a$b passes while $ab, 1ab and my-col need quoting.
          if (!Char.IsLetterOrDigit(ch) && ch != '_' && (ch != '$' || i <= 0))
            return true;
        }
        if (allDigits)
          return true;
      }

      return false;
    }

    public static bool ErrorMessages(string name)
    {
      if (name == null)
        return false;

      int len = name.Length;
      if (len > 2 && name[0] == '"' && name[len - 1] == '"')
        return true;

      return false;
    }

    /// <summary>
    /// Strips one outer pair of double quotes without collapsing doubled inner ones: "a""b" becomes
    /// a""b, and a bare "" becomes empty.
    /// </summary>
    public static string RemoveIdentifierQuotes(string name)
    {
      if (String.IsNullOrEmpty(name) || name.Length < 2)
        return name;

      int strlen = name.Length - 1;
      if (name[0] != '"' || name[strlen] != '"')
        return name;

      return name.Substring(1, strlen - 1);
    }

    internal static HashSet<string> GetReservedKeywords()
    {
      // Keeps only keyword keys whose first character is a letter; the set is built on the first
      // call and reused afterwards.
      if (_reservedKeywords == null)
        _reservedKeywords = new HashSet<string>(KeywordTable.KeywordMap.Keys.Where(IsLetter));
      return _reservedKeywords;
    }

    #region Columns

    /// <summary>
    /// A computed or non-creatable column is read-only, a primary key also counts as unique, and
    /// precision and scale are narrowed to short.
    /// </summary>
    internal static void CopyColumnSchema(ColumnMetadata src, ColumnInfo dest)
    {
      dest.Name = src.Name;
      dest.Alias = src.Name;
      dest.DbType = src.DbType;
      dest.AllowDBNull = src.Nullable;
      dest.IsExpression = src.Computed;
      dest.IsReadOnly = src.Computed || !src.Createable;
      dest.IsKey = src.Primary;
      dest.IsUnique = src.Unique || src.Primary;
      dest.NumericPrecision = (short)src.Precision;
      dest.NumericScale = (short)src.Scale;
      dest.Size = src.Length;
      dest.Table = src.Parent.Name;
    }

    internal static ColumnInfoCollection BuildColumnDefinitions(IEnumerable<ColumnMetadata> columns)
    {
      ColumnInfoCollection result = new ColumnInfoCollection();
      foreach (ColumnMetadata col in columns)
        result.Add(new ColumnInfo(col));
      result.Seal();
      return result;
    }

    #endregion

    internal static bool IsRunningOnUnix => Environment.OSVersion.Platform == System.PlatformID.Unix;

    public static string EscapeDataStringChunked(string value)
    {
      // Escapes in chunks of 65519 characters, e.g. 140000 characters are processed as 65519,
      // 65519 and 8962; a chunk that would end between the two halves of a surrogate pair ends
      // one character earlier. An empty string returns empty.
      int offset = 65519;
      StringBuilder sb = new StringBuilder();
      for (int start = 0; start < value.Length; )
      {
        int length = Math.Min(offset, value.Length - start);
        if (length < value.Length - start && Char.IsHighSurrogate(value[start + length - 1]))
          length--;
        sb.Append(Uri.EscapeDataString(value.Substring(start, length)));
        start += length;
      }
      return sb.ToString();
    }

    public static string UnescapeDataStringChunked(string value)
    {
      int offset = 65519;
      StringBuilder sb = new StringBuilder();
      int start = 0;
      while (start < value.Length)
      {
        // The cut is moved back so that no %XX escape, escaped multi-byte sequence or surrogate
        // pair is split across two chunks.
        int end = GetUnescapeChunkEnd(value, start, Math.Min(start + offset, value.Length));
        sb.Append(Uri.UnescapeDataString(value.Substring(start, end - start)));
        start = end;
      }
      return sb.ToString();
    }

    private static int GetUnescapeChunkEnd(string value, int start, int end)
    {
      // A window that reaches the end of the string takes the rest whole.
      if (end >= value.Length)
        return value.Length;
      int cut = end;
      // Cutting one or two characters after a '%' would split a %XX escape, so the cut moves back
      // to that '%' and the escape starts the next chunk.
      if (cut - 1 > start && value[cut - 1] == '%')
        cut -= 1;
      else if (cut - 2 > start && value[cut - 2] == '%')
        cut -= 2;
      // Escapes whose first hex digit is 8, 9, A or B are UTF-8 continuation bytes. While the cut
      // sits on one that follows another escape, it steps back 3, so a cut at %82 in %E2%82%AC
      // moves to %E2.
      while (cut - 3 > start && value[cut] == '%' && cut + 1 < value.Length
        && "89ABab".IndexOf(value[cut + 1]) >= 0 && value[cut - 3] == '%')
        cut -= 3;
      // A high surrogate just before the cut moves to the next chunk together with its low half.
      if (cut - 1 > start && Char.IsHighSurrogate(value[cut - 1]))
        cut -= 1;
      // If backing off would leave no characters, the unadjusted end is used so the caller's loop
      // still advances.
      return cut > start ? cut : end;
    }

    public static string ToXmlSafeString(string value, bool escapeForXml = true)
    {
      // Removes unpaired surrogate halves, control characters other than tab, line feed and
      // carriage return, and U+FEFF, U+FFFE and U+FFFF. When escapeForXml is set,
      // SecurityElement.Escape then turns <, >, &, " and ' into entities.
      if (!String.IsNullOrEmpty(value))
        value = _avoidEscapeCharsRegEx.Replace(value, "");
      return escapeForXml ? SecurityElement.Escape(value) : value;
    }

    public static string EscapeUriStringChunked(string value)
    {
      int offset = 65519;
      StringBuilder sb = new StringBuilder();
      // A string of 70000 characters gives partsNum 1 and chunks of 65519 and 4481; a length that
      // is an exact multiple of 65519 ends with an empty chunk.
      var partsNum = value.Length / offset;
      for (int i = 0; i <= partsNum; i++)
        if (i < partsNum)
          sb.Append(Uri.EscapeUriString(value.Substring(offset * i, offset)));
        else
          sb.Append(Uri.EscapeUriString(value.Substring(offset * i)));
      return sb.ToString();
    }

    /// <summary>
    /// Counts the digits of the integer part with sign and fraction ignored: -123.45 gives 3, and
    /// any magnitude below 1 gives 0.
    /// </summary>
    public static int CountDigits(decimal p)
    {
      decimal m = Decimal.Floor(p < 0 ? Decimal.Negate(p) : p);

      if (m == 0)
        return 0;

      int res = 1;
      while ((m = Decimal.Floor(m / 10)) != 0)
        ++res;

      return res;
    }

    public static string NormalizeBaseUrl(string baseUrl, string apiVersionInCloud = null)
    {
      if (String.IsNullOrEmpty(baseUrl))
        return baseUrl;

      baseUrl = baseUrl.Trim();

      if (!baseUrl.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase)
        && !baseUrl.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
        baseUrl = "https://" + baseUrl;

      Uri uri = new Uri(baseUrl, UriKind.Absolute);
      // Any path other than the root is cut. With apiVersionInCloud, the path is kept up to the
      // first occurrence of that text and ends in '/', so /api/v2/items with v2 gives /api/; if
      // the text is absent, the whole path is kept. Without apiVersionInCloud, only scheme and
      // authority remain.
      if (uri.AbsolutePath != "/")
      {
        if (!String.IsNullOrEmpty(apiVersionInCloud))
        {
          string str;
          if (uri.AbsolutePath.IndexOf(apiVersionInCloud) > -1)
            str = uri.GetLeftPart(UriPartial.Authority) + uri.AbsolutePath.Substring(0, uri.AbsolutePath.IndexOf(apiVersionInCloud));
          else
            str = uri.GetLeftPart(UriPartial.Authority) + uri.AbsolutePath;
          if (str[str.Length - 1] != '/')
            str += "/";
          uri = new Uri(str, UriKind.Absolute);
        }
        else
          uri = new Uri(uri.GetLeftPart(UriPartial.Authority), UriKind.Absolute);
      }

      return uri.AbsoluteUri;
    }

    public static void EnableTls12()
    {
      try
      {
        // Adds TLS 1.2 to the protocols already enabled without dropping them; an exception leaves
        // the setting unchanged and is not reported.
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
      }
      catch
      {
      }
    }

    private static bool IsLetter(string v) => Char.IsLetter(v[0]);

    #endregion

    #region Constants

    private static Regex _avoidEscapeCharsRegEx = new Regex(@"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]", RegexOptions.Compiled);
    #endregion
  }
}
