using System;

namespace Devart.SytaTor
{
  /// <summary>The base of a provider's rules for object names (ISchemaObjectNameConverter).</summary>
  public abstract class SchemaObjectNameConverter : ISchemaObjectNameConverter
  {
    public abstract string IdentQuoteBegin { get; }

    public abstract string IdentQuoteEnd { get; }

    public abstract string Validate(string name, ValidateOptions options);

    public abstract string Build(params string[] parts);

    public abstract int Compare(string name1, string name2, ValidateOptions options);

    public abstract bool IsEqual(string name1, string name2, ValidateOptions options);

    public abstract string ClearQuotes(string name);

    public abstract string DoubleStringQuote(string text);
  }
}
