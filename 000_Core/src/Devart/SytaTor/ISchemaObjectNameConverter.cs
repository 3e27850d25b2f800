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
  }
}
