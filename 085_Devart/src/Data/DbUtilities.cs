/*
 * Static helpers for the data provider. They decide whether an SQL identifier needs double quotes
 * and add or remove them, checking against a reserved-word set built from the parser's lexer
 * keywords. They also copy column metadata into read-only column collections, escape and unescape
 * long URI strings in pieces, strip characters XML cannot carry, normalize a server URL, count the
 * integer digits of a decimal and enable TLS 1.2. The only shared state is the reserved-word set,
 * which is built on first access and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Data.Internal.Parser;

namespace Devart.Data
{
  internal static class DbUtilities
  {
    internal const int MaxIdentifierLength = 38;

    internal const int MaxAliasLength = 38;

    internal const int MaxStringLength = 4000;

    /// <summary>
    /// Cache behind ReservedWords; stays null until that property is first read.
    /// </summary>
    private static HashSet<string> SyntaxWords;

    /// <summary>
    /// Example: my col becomes "my col"; a name that is already wrapped passes through unchanged
    /// because NeedsQuoting returns false for it.
    /// </summary>
    public static string QuoteIfNeeded(string name)
    {
      if (NeedsQuoting(name))
        return "\"" + name + "\"";
      return name;
    }

    /// <summary>
    /// Returns true for names with leading or trailing whitespace, for reserved words (looked up
    /// lower-cased), for names starting with a digit, and for names containing anything other than
    /// letters, digits, underscore, or a '$' after the first position. An empty string gives false
    /// and null throws. Examples: a$b gives false, $a and 1x give true.
    /// </summary>
    public static bool NeedsQuoting(string name)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      int len = name.Length;
      if (IsQuoted(name))
        return false;

      const char Quote = '\"';
      char chr = '\0';
      string trimmedName = name.Trim();
      if (trimmedName != name)
        return true;

      if (ReservedWords.Contains(name.ToLowerInvariant()))
        return true;

      len = trimmedName.Length;

      if (len > 0)
      {
        // If it's not wrapped, it shouldn't begin and end with a quote either.
        if ((trimmedName[0] != Quote) || (trimmedName[len - 1] != Quote))
        {
          bool allDigits = true;

          for (int i = 0; i < len; i++)
          {
            chr = trimmedName[i];
            if (allDigits)
            {
              if (!char.IsDigit(chr))
                allDigits = false;
            }

            if ((char.IsDigit(chr) && i == 0) || // If it begins with a digit.
              (!char.IsLetterOrDigit(chr) &&
              (chr != '_') && // Or if it contains a non letter, digit, underscore or "$"
              ((chr != '$') || (i <= 0)))) // Or if it contains a "$" and is not the first symbol,
                return true;       // Then it is a reserved word.
          }

          if (allDigits) // do not allow to name all digits as identifier
            return true;
        }
      }
      return false;
    }

    public static bool IsQuoted(string identifier)
    {
      if (identifier == null)
        return false;
      int len = identifier.Length;
      // The length must exceed 2, so the empty quoted name "" is not treated as quoted, although
      // Unquote still strips it to an empty string.
      if (len > 2 && identifier[0] == '"' && identifier[len - 1] == '"')
        return true;
      return false;
    }

    /// <summary>
    /// Removes one pair of surrounding double quotes only when both ends carry one; shorter or
    /// unwrapped input is returned as given, and inner quotes are left alone.
    /// </summary>
    public static string Unquote(string identifier)
    {
      if (string.IsNullOrEmpty(identifier) || identifier.Length < 2)
        return identifier;

      int qi = identifier.Length - 1;
      if (identifier[0] != '"' || identifier[qi] != '"')
        return identifier;

      return identifier.Substring(1, qi - 1);
    }

    internal static HashSet<string> ReservedWords
    {
      get
      {
        if (SyntaxWords == null)
        {
          // Only keywords whose first character is a letter enter the set, so operator and
          // punctuation tokens never force quoting.
          var words = Devart.Data.Internal.Parser.AdvancedSqlLexer.KeywordsCodes.Keys.Where(IsLetter);
          SyntaxWords = new HashSet<string>(words);
        }
        return SyntaxWords;
      }
    }

    /// <summary>
    /// Alias starts equal to Name. A column counts as read-only when it is computed or not
    /// createable, and as unique when it is unique or primary; precision and scale are narrowed to
    /// short by plain casts.
    /// </summary>
    internal static void CopyColumnProperties(ColumnMetadata attr, ColumnInfo elem)
    {
      elem.Name = attr.Name;
      elem.Alias = attr.Name;
      elem.DbType = attr.DbType;
      elem.AllowDBNull = attr.Nullable;
      elem.IsExpression = attr.Computed;
      elem.IsReadOnly = attr.Computed || !attr.Createable;
      elem.IsKey = attr.Primary;
      elem.IsUnique = attr.Unique || attr.Primary;
      elem.NumericPrecision = (short)attr.Precision;
      elem.NumericScale = (short)attr.Scale;
      elem.Size = attr.Length;
      elem.Table = attr.Parent.Name;
    }

    internal static ColumnCollection ToColumnCollection(IEnumerable<ColumnMetadata> metaData)
    {
      ColumnCollection mapping = new ColumnCollection();
      foreach (ColumnMetadata field in metaData)
        mapping.Add(new ColumnInfo(field));
      mapping.MakeReadOnly();
      return mapping;
    }

    #region Utils

    private static bool IsLetter(string symbol)
    {
      return char.IsLetter(symbol[0]);
    }

    #endregion

    internal static bool IsUnixPlatform
    {
      get
      {
        return Environment.OSVersion.Platform == PlatformID.Unix;
      }
    }

    /// <summary>
    /// Escapes in pieces of 65519 characters so no single Uri.EscapeDataString call sees more.
    /// Example: 140000 characters give parts = 2 and pieces of 65519, 65519 and 8962; an exact
    /// multiple leaves an empty last piece that adds nothing.
    /// </summary>
    public static string EscapeDataStringChunked(string data)
    {
      int chunkSize = 65519;
      StringBuilder result = new StringBuilder();
      int parts = data.Length / chunkSize;
      for (int i = 0; i <= parts; i++)
        if (i < parts)
          result.Append(Uri.EscapeDataString(data.Substring(chunkSize * i, chunkSize)));
        else
          result.Append(Uri.EscapeDataString(data.Substring(chunkSize * i)));
      return result.ToString();
    }

    /// <summary>
    /// A piece boundary of up to 65519 characters that would fall inside a run of escape sequences
    /// such as %41 is moved back before that run, and each piece is unescaped on its own.
    /// </summary>
    public static string UnescapeDataStringChunked(string data)
    {
      int chunkSize = 65519;
      StringBuilder result = new StringBuilder();
      int start = 0;
      while (start < data.Length)
      {
        int end = Math.Min(start + chunkSize, data.Length);
        int split = end;
        // Example: a piece ends at 65519 and data[65517] is '%'. The boundary steps to 65518 and
        // then 65517, and keeps stepping while an escape just before it also touches the boundary.
        // On the last piece, where split equals data.Length, nothing moves.
        while (split < data.Length && split > start && (data[split - 1] == '%' || (split >= 2 && data[split - 2] == '%') || (data[split] == '%' && split >= 3 && data[split - 3] == '%')))
          split--;
        // If the piece is all escapes and the boundary backs up to start, the original end is used
        // so the loop still advances.
        if (split == start)
          split = end;
        result.Append(Uri.UnescapeDataString(data.Substring(start, split - start)));
        start = split;
      }
      return result.ToString();
    }

    /// <summary>
    /// Matches a low surrogate with no high surrogate before it, a high surrogate with no low
    /// surrogate after it, and control characters other than tab, line feed and carriage return,
    /// plus U+007F to U+009F, U+FEFF, U+FFFE and U+FFFF.
    /// </summary>
    static Regex badXmlCharsRegex = new Regex(@"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]",
      RegexOptions.Compiled);

    /// <summary>
    /// Removes those characters, then by default escapes XML-special characters through
    /// SecurityElement.Escape; needEscape false gives only the removal.
    /// </summary>
    public static string SanitizeXml(string value, bool needEscape = true)
    {
      if (!string.IsNullOrEmpty(value))
        value = badXmlCharsRegex.Replace(value, "");

      if (needEscape)
        return System.Security.SecurityElement.Escape(value);
      else
        return value;
    }

    /// <summary>
    /// Same chunking as EscapeDataStringChunked, but Uri.EscapeUriString leaves URI-reserved
    /// characters such as '/' and '?' unescaped.
    /// </summary>
    public static string EscapeUriStringChunked(string data)
    {
      int chunkSize = 65519;
      StringBuilder result = new StringBuilder();
      int parts = data.Length / chunkSize;
      for (int i = 0; i <= parts; i++)
        if (i < parts)
          result.Append(Uri.EscapeUriString(data.Substring(chunkSize * i, chunkSize)));
        else
          result.Append(Uri.EscapeUriString(data.Substring(chunkSize * i)));
      return result.ToString();
    }

    public static string NormalizeServerUrl(string url, string apiVersion = null)
    {
      if (string.IsNullOrEmpty(url))
        return url;

      url = url.Trim();

      if (!url.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase)
        && !url.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
        url = "https://" + url;

      // Throws UriFormatException when the text, after the scheme is added, is not a valid
      // absolute URI.
      Uri uri = new Uri(url, UriKind.Absolute);

      if (uri.AbsolutePath != "/")
      {
        if (!string.IsNullOrEmpty(apiVersion))
        {
          string servicePath;
          if (uri.AbsolutePath.IndexOf(apiVersion) > -1)
            servicePath = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath.Substring(0, uri.AbsolutePath.IndexOf(apiVersion));
          else
            servicePath = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath;

          if (servicePath[servicePath.Length - 1] != '/')
            servicePath = servicePath + "/";

          uri = new Uri(servicePath, UriKind.Absolute);
        }
        else
          uri = new Uri(uri.Scheme + "://" + uri.Authority, UriKind.Absolute);
      }

      return uri.AbsoluteUri;
    }

    /// <summary>
    /// Counts the digits of the integer part of the absolute value, so values below 1 give 0.
    /// Example: -123.45 floors to 123, then 12, 1, 0, so the result is 3.
    /// </summary>
    public static int CountIntegerDigits(Decimal d)
    {
      var dInt = decimal.Floor(d < 0 ? -d : d); // abs
      if (dInt == 0)
        return 0;
      var result = 1;
      while ((dInt = decimal.Floor(dInt / 10)) != 0)
        result++;
      return result;
    }

    /// <summary>
    /// ORs TLS 1.2 into the enabled protocols while keeping those already set; any exception from
    /// the setter is swallowed, so the call never throws.
    /// </summary>
    public static void EnableTls12()
    {
      try
      {
        System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
      }
      catch
      {
      }
    }
  }
}
