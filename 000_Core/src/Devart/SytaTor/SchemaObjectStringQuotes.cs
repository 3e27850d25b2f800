namespace Devart.SytaTor
{
  /// <summary>The name converter's handling of string literals ('text', N'text', with '' for a quote inside).</summary>
  public static class SchemaObjectStringQuotes
  {
    /// <summary>Whether the text is one string literal, with or without the N prefix.</summary>
    public static bool IsStringQuoted(this ISchemaObjectNameConverter converter, string text)
    {
      if (string.IsNullOrEmpty(text))
        return false;
      string body = text.StartsWith("N'") || text.StartsWith("n'") ? text.Substring(1) : text;
      return body.Length >= 2 && body[0] == '\'' && body[body.Length - 1] == '\'';
    }

    /// <summary>The value of a string literal (its quotes off, each '' read as '); other text as it is.</summary>
    public static string ClearStringQuotes(this ISchemaObjectNameConverter converter, string text)
    {
      if (!converter.IsStringQuoted(text))
        return text;
      string body = text[0] == '\'' ? text : text.Substring(1);
      return body.Substring(1, body.Length - 2).Replace("''", "'");
    }

    /// <summary>A string literal written the plain way ('text', the N prefix dropped).</summary>
    public static string NormalizeStringValue(this ISchemaObjectNameConverter converter, string text)
    {
      return converter.IsStringQuoted(text) ? "'" + converter.ClearStringQuotes(text).Replace("'", "''") + "'" : text;
    }
  }
}
