using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The short forms of ISchemaObjectNameConverter.Compare that the object model calls, and the plain form of a typed name.
  /// </summary>
  public static class SchemaObjectNameConverterExtensions
  {
    /// <summary>Validates a name that may hold several parts (database.schema.name) where <paramref name="composite"/> is set, or one name.</summary>
    public static string Validate(this ISchemaObjectNameConverter converter, string name, bool composite)
    {
      return converter.Validate(name, composite ? ValidateOptions.CompositeNameValidate : ValidateOptions.None);
    }

    public static int Compare(this ISchemaObjectNameConverter converter, string name1, string name2)
    {
      return converter.Compare(name1, name2, ValidateOptions.Comparison);
    }

    public static int Compare(this ISchemaObjectNameConverter converter, string name1, string name2, bool ignoreCase)
    {
      return converter.Compare(name1, name2, ignoreCase ? ValidateOptions.Comparison | ValidateOptions.IgnoreCase : ValidateOptions.Comparison);
    }

    /// <summary>Validates the name with the default options.</summary>
    public static string Validate(this ISchemaObjectNameConverter converter, string name)
    {
      return converter.Validate(name, ValidateOptions.Default);
    }

    /// <summary>Compares the names with their quotes taken off.</summary>
    public static int CompareUnquoted(this ISchemaObjectNameConverter converter, string name1, string name2)
    {
      return converter.Compare(converter.ClearQuotes(name1), converter.ClearQuotes(name2), ValidateOptions.Comparison);
    }

    /// <summary>The kind of quote that <paramref name="c"/> opens: a string's single quote, or a name quote (the server's own or a standard one); None otherwise.</summary>
    public static QuoteKind GetQuoteKind(this ISchemaObjectNameConverter converter, char c)
    {
      if (c == '\'')
        return QuoteKind.SingleQuote;
      if (c == '[')
        return QuoteKind.Bracket;
      string quote = converter == null ? null : converter.IdentQuoteBegin;
      if (c == '"' || (!string.IsNullOrEmpty(quote) && quote[0] == c))
        return QuoteKind.Double;
      return QuoteKind.None;
    }

    /// <summary>A name as the user typed it made plain: without the spaces around it and without its quotes.</summary>
    public static string NormalizeObjectName(this ISchemaObjectNameConverter converter, string name)
    {
      return string.IsNullOrEmpty(name) ? name : converter.ClearQuotes(name.Trim());
    }
  }
}
