namespace Devart.SytaTor
{
  /// <summary>The quote that opens a name or a text (ISchemaObjectNameConverter.GetQuoteKind).</summary>
  public enum QuoteKind
  {
    None,

    /// <summary>A single quote: a string literal.</summary>
    SingleQuote,

    /// <summary>A double quote: a quoted name.</summary>
    Double,

    /// <summary>A bracket: a quoted name.</summary>
    Bracket,
    Default,
    QuoteForce,
    QuoteNameIfNeeded,
    Unknown
  }
}
