/*
 * Static helpers for the data layer: deciding whether SQL-style identifiers need quoting, turning
 * column metadata into sealed ColumnInfo collections, escaping and unescaping URI data in
 * fixed-size chunks, cleaning XML text, normalizing server URLs, counting integer digits and
 * enabling TLS 1.2. The helpers are independent of each other, except that QuoteIdentifier relies
 * on NeedsQuoting, which in turn relies on IsQuoted and the lazily built ReservedWords set. That
 * set and a compiled regex are the only shared state.
 */
namespace Devart.Data
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net;
  using System.Security;
  using System.Text;
  using System.Text.RegularExpressions;
  using Devart.Data.Internal.Parser;

  /// <summary>
  /// Common helper functions.
  /// </summary>
  internal static class DataUtils
  {
    internal const int MaxIdentifierLength = 38;
    internal const int MaxNameLength = 38;
    internal const int MaxTextLength = 4000;

    /// <summary>
    /// Chunk length shared by the three chunked URI helpers, so each Uri escape or unescape call
    /// sees at most this many characters.
    /// </summary>
    private const int UriChunkSize = 65519;

    private static HashSet<string> reservedWords;

    /// <summary>
    /// Matches a low surrogate with no high surrogate before it, a high surrogate with no low
    /// surrogate after it, and control and noncharacter code units. Tab, line feed and carriage
    /// return fall outside these ranges and survive.
    /// </summary>
    private static Regex invalidXmlChars = new Regex("(?<![\\uD800-\\uDBFF])[\\uDC00-\\uDFFF]|[\\uD800-\\uDBFF](?![\\uDC00-\\uDFFF])|[\\x00-\\x08\\x0B\\x0C\\x0E-\\x1F\\x7F-\\x9F\\uFEFF\\uFFFE\\uFFFF]", RegexOptions.Compiled);

    /// <summary>
    /// Quotes the name if it needs quoting.
    /// </summary>
    public static string QuoteIdentifier(string name)
    {
      // The name is only wrapped; any double quotes already inside it are left as they are.
      if (NeedsQuoting(name))
        return "\"" + name + "\"";
      return name;
    }

    /// <summary>
    /// Returns true when the name has surrounding whitespace, is a reserved word, starts with a
    /// digit, or contains anything other than letters, digits, underscores or a '$' that is not the
    /// first character. For example, "1abc", "my col" and "$a" need quoting, while "a$b" and
    /// "Col_1" do not. Null throws; an empty string returns false.
    /// </summary>
    public static bool NeedsQuoting(string name)
    {
      if (name == null)
        throw new ArgumentNullException("name");
      // A name that is already quoted is never quoted again, whatever it contains.
      if (IsQuoted(name))
        return false;

      string trimmed = name.Trim();
      if (trimmed != name)
        return true;
      // The untrimmed name is lowercased before lookup, because the set uses the default
      // case-sensitive comparer.
      if (ReservedWords.Contains(name.ToLowerInvariant()))
        return true;

      int length = trimmed.Length;
      // Reached only when trimming changed nothing; a string of exactly two quotes fails this test
      // and returns false.
      if (length > 0 && (trimmed[0] != '"' || trimmed[length - 1] != '"'))
      {
        bool allDigits = true;
        for (int i = 0; i < length; i++)
        {
          char c = trimmed[i];
          if (allDigits && !char.IsDigit(c))
            allDigits = false;
          if (char.IsDigit(c) && i == 0)
            return true;
          if (!char.IsLetterOrDigit(c) && c != '_' && (c != '$' || i <= 0))
            return true;
        }
        if (allDigits)
          return true;
      }
      return false;
    }

    public static bool IsQuoted(string name)
    {
      if (name == null)
        return false;
      int length = name.Length;
      // Requires more than two characters, so a bare pair of quotes does not count as quoted,
      // although Unquote strips it to an empty string.
      return length > 2 && name[0] == '"' && name[length - 1] == '"';
    }

    public static string Unquote(string name)
    {
      if (string.IsNullOrEmpty(name) || name.Length < 2)
        return name;
      int last = name.Length - 1;
      if (name[0] != '"' || name[last] != '"')
        return name;
      // Removes exactly one outer pair of quotes, so "\"a\"" becomes "a".
      return name.Substring(1, last - 1);
    }

    internal static HashSet<string> ReservedWords
    {
      get
      {
        if (reservedWords == null)
          reservedWords = new HashSet<string>(KeywordTable.KeywordMap.Keys.Where(word => char.IsLetter(word[0])));
        return reservedWords;
      }
    }

    internal static void CopyColumnSchema(ColumnMetadata field, ColumnInfo column)
    {
      column.Name = field.Name;
      column.Alias = field.Name;
      column.DbType = field.DbType;
      column.AllowDBNull = field.Nullable;
      column.IsExpression = field.Computed;
      // A column is read-only when it is computed or not creatable, and a primary key always
      // counts as unique.
      column.IsReadOnly = field.Computed || !field.Createable;
      column.IsKey = field.Primary;
      column.IsUnique = field.Unique || field.Primary;
      column.NumericPrecision = (short)field.Precision;
      column.NumericScale = (short)field.Scale;
      column.Size = field.Length;
      // field.Parent must be non-null, because its name fills Table.
      column.Table = field.Parent.Name;
    }

    internal static ColumnInfoCollection BuildColumnSchema(IEnumerable<ColumnMetadata> fields)
    {
      ColumnInfoCollection columns = new ColumnInfoCollection();
      foreach (ColumnMetadata field in fields)
        columns.Add(new ColumnInfo(field));
      // Seal runs only after every field has been added.
      columns.Seal();
      return columns;
    }

    internal static bool IsUnixPlatform
    {
      get { return Environment.OSVersion.Platform == PlatformID.Unix; }
    }

    /// <summary>
    /// Escapes each chunk on its own and joins the results, so any input length is accepted. A
    /// chunk never ends between the two halves of a surrogate pair.
    /// </summary>
    public static string EscapeUriDataChunked(string value)
    {
      StringBuilder result = new StringBuilder();
      for (int start = 0; start < value.Length; )
      {
        // For a 70000-character value the first chunk is 65519 characters, or 65518 when index
        // 65518 holds a high surrogate, so that pair moves whole into the next chunk. Empty input
        // returns an empty string.
        int length = Math.Min(UriChunkSize, value.Length - start);
        if (length < value.Length - start && char.IsHighSurrogate(value[start + length - 1]))
          length--;
        result.Append(Uri.EscapeDataString(value.Substring(start, length)));
        start += length;
      }
      return result.ToString();
    }

    public static string UnescapeUriDataChunked(string value)
    {
      StringBuilder result = new StringBuilder();
      for (int start = 0; start < value.Length; )
      {
        int length = Math.Min(UriChunkSize, value.Length - start);
        if (length < value.Length - start)
        {
          // The cut moves back to the '%' of an escape it would split, and then past each escaped
          // UTF-8 continuation byte, so no escape or escaped multi-byte character is split.
          int end = start + length;
          // Traced on "%C3%A9": if the nominal cut falls just after "%C", value[end-2] is '%' and
          // end moves back two. If the cut falls just before "%A9", the loop sees '%', then 'A',
          // with another '%' three places back, and moves before "%C3".
          if (end - 1 > start && value[end - 1] == '%')
            end -= 1;
          else if (end - 2 > start && value[end - 2] == '%')
            end -= 2;
          while (end - 3 > start && value[end] == '%' && end + 1 < value.Length && "89ABab".IndexOf(value[end + 1]) >= 0 && value[end - 3] == '%')
            end -= 3;
          length = end - start;
        }
        result.Append(Uri.UnescapeDataString(value.Substring(start, length)));
        start += length;
      }
      return result.ToString();
    }

    public static string SanitizeXmlText(string text, bool escape = true)
    {
      if (!string.IsNullOrEmpty(text))
        text = invalidXmlChars.Replace(text, "");
      if (escape)
        return SecurityElement.Escape(text);
      return text;
    }

    public static string EscapeUriStringChunked(string value)
    {
      StringBuilder result = new StringBuilder();
      // The loop runs chunks+1 times, and chunks are cut at fixed offsets. The last chunk is the
      // remainder, which is empty when the length is an exact multiple of UriChunkSize.
      int chunks = value.Length / UriChunkSize;
      for (int i = 0; i <= chunks; i++)
      {
        string chunk = i < chunks ? value.Substring(UriChunkSize * i, UriChunkSize) : value.Substring(UriChunkSize * i);
        result.Append(Uri.EscapeUriString(chunk));
      }
      return result.ToString();
    }

    public static string NormalizeServerUrl(string url, string pathMarker = null)
    {
      if (string.IsNullOrEmpty(url))
        return url;

      url = url.Trim();
      // Input without an http or https prefix gets https; if the result cannot be parsed, the Uri
      // constructor throws UriFormatException.
      if (!url.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase) && !url.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
        url = "https://" + url;

      Uri uri = new Uri(url, UriKind.Absolute);
      // Query and fragment are always dropped, because the result is rebuilt from scheme,
      // authority and path only.
      if (uri.AbsolutePath != "/")
      {
        if (!string.IsNullOrEmpty(pathMarker))
        {
          string baseUrl;
          // Keeps the path up to the first occurrence of the marker, found with culture-sensitive
          // IndexOf; "/app/svc/x" with marker "/svc" becomes "/app/". Without a match the whole
          // path is kept, with a trailing slash added.
          if (uri.AbsolutePath.IndexOf(pathMarker) > -1)
            baseUrl = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath.Substring(0, uri.AbsolutePath.IndexOf(pathMarker));
          else
            baseUrl = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath;
          if (baseUrl[baseUrl.Length - 1] != '/')
            baseUrl += "/";
          uri = new Uri(baseUrl, UriKind.Absolute);
        }
        else
          uri = new Uri(uri.Scheme + "://" + uri.Authority, UriKind.Absolute);
      }
      return uri.AbsoluteUri;
    }

    public static int CountDigits(decimal value)
    {
      // Counts digits of the integer part only, ignoring sign and fraction: -123.45 gives 3 and
      // 0.5 gives 0.
      decimal rest = decimal.Floor(value < 0m ? decimal.Negate(value) : value);
      if (rest == 0m)
        return 0;
      int digits = 1;
      while ((rest = decimal.Floor(rest / 10m)) != 0m)
        digits++;
      return digits;
    }

    public static void EnableTls12()
    {
      try
      {
        // Adds TLS 1.2 to the protocols already enabled. Any exception from the setter is
        // swallowed, so callers continue with the previous setting.
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
      }
      catch
      {
      }
    }
  }
}
