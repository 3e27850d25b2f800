using Devart.Data.MySql.Devart.Data.MySql98838;

namespace Devart.Data.MySql
{
  /// <summary>Name quoting for MySQL text that callers build (the Integration Services helper's table lists).</summary>
  public static class MySqlUtils
  {
    /// <summary>
    /// The name in backquotes when it must be: it is not of a plain form (a letter, digit, '_' or
    /// '$' only, not all digits) or a reserved word; otherwise as it stands.
    /// </summary>
    public static string QuoteIfNeed(string name)
    {
      if (string.IsNullOrEmpty(name))
        return name;
      bool plain = false;
      foreach (char c in name)
      {
        if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$'))
          return CollationHelper.QuoteString(name);
        if (!char.IsDigit(c))
          plain = true;
      }
      if (!plain || MySqlReservedWords.Keywords[name.ToLowerInvariant()] != null)
        return CollationHelper.QuoteString(name);
      return name;
    }

    /// <summary>The name without its backquotes or double quotes.</summary>
    public static string UnQuoteName(string name)
    {
      CollationHelper.RemoveQuotes(ref name);
      return name;
    }
  }
}
