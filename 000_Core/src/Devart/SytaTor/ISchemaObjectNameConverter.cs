using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A provider's rules for object names: it validates and quotes a name, builds a qualified name from its
  /// parts, and compares names the way the server does.
  /// </summary>
  public interface ISchemaObjectNameConverter
  {
    string IdentQuoteBegin { get; }

    string IdentQuoteEnd { get; }

    string Validate(string name, ValidateOptions options);

    string Build(params string[] parts);

    int Compare(string name1, string name2, ValidateOptions options);

    bool IsEqual(string name1, string name2, ValidateOptions options);

    string ClearQuotes(string name);

    string DoubleStringQuote(string text);

    /// <summary>Validates a name as the server's rules and the quote kind asked for say.</summary>
    string Validate(string name, ValidateOptions options, QuoteKind quoteKind, IServerInformation serverInfo);

    /// <summary>Validates one part of a name (no dots read in it).</summary>
    string ValidatePureName(string name, ValidateOptions options, QuoteKind quoteKind, IServerInformation serverInfo);

    /// <summary>The text as a string literal.</summary>
    string ValidateString(string text);

    bool IsQuoted(string name);

    /// <summary>Whether the name is quoted; gives the kinds of its opening and closing quotes (None where there is none).</summary>
    bool IsQuoted(string name, out QuoteKind startQuote, out QuoteKind endQuote);

    /// <summary>The parts of a qualified name; dots outside quotes part it, and unless <paramref name="dotsOnly"/> spaces too.</summary>
    string[] Split(string name, bool dotsOnly = true);

    /// <summary>Compares two user names the way the server does.</summary>
    int CompareUserNames(string name1, string name2);
  }
}
