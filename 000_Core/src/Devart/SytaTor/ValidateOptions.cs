using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// How a schema object name converter checks, quotes and compares object names.
  /// </summary>
  [Flags]
  public enum ValidateOptions : long
  {
    None = 0,
    AddDelimiters = 0x1,
    All = 0x2,
    Auto = 0x4,
    Comparison = 0x8,
    Cut = 0x10,
    Default = 0x20,
    DefaultFull = 0x40,
    Full = 0x80,
    IgnoreCase = 0x100,
    IrregularIdentifiersIgnoreCase = 0x200,
    Name = 0x400,
    NoSchemaOnError = 0x800,
    NoSchemaOnWarn = 0x1000,
    ObjectTypeFlags = 0x2000,
    PartialQualifiedName = 0x4000,
    Quote = 0x8000,
    QuoteIfEmptySchemaName = 0x10000,
    QuoteIfKeyword = 0x20000,
    QuoteIfNeeded = 0x40000,
    QuoteIfNotCaseSensitive = 0x80000,
    QuotedIdentifier = 0x100000,
    SingleName = 0x200000,
    Strict = 0x400000,
    SupportNonLatinSymbols = 0x800000,
    ValidateKeywords = 0x1000000,
    AddBrackets = 0x2000000,
    IsCaseSensitive = 0x4000000,
    /// <summary>The name may be given quoted (second name of QuotedIdentifier).</summary>
    QuotedString = QuotedIdentifier,
    /// <summary>A keyword is quoted (second name of QuoteIfKeyword).</summary>
    KeywordQuoted = QuoteIfKeyword,
    /// <summary>A name with characters an identifier may not hold is quoted (second name of QuoteIfNeeded).</summary>
    HaveInvalidCharsQuoted = QuoteIfNeeded,
    /// <summary>An identifier is quoted where it needs it (third name of QuoteIfNeeded).</summary>
    IdentifierQuote = QuoteIfNeeded,
    /// <summary>Only what the name needs is changed: it is quoted where it must be (fourth name of QuoteIfNeeded).</summary>
    Minor = QuoteIfNeeded,
    /// <summary>Letters of other alphabets may stand in a name unquoted (second name of SupportNonLatinSymbols).</summary>
    UnicodeCommon = SupportNonLatinSymbols,
    AllowBrackets = 0x8000000,
    BareSyntax = 0x10000000,
    ForceQuote = 0x20000000,
    IdentifiersAndShorthands = 0x40000000,
    IgnoreQuotes = 0x80000000,
    PreserveQuoted = 0x100000000,
    QuoteDigitStart = 0x200000000,
    BracketName = 0x400000000,
    Description = 0x800000000,
    DisableCompatibilityLevel = 0x1000000000,
    EnableSpaces = 0x2000000000,
    EnableSystemKeyword = 0x4000000000,
    EncloseFullyNamesOnly = 0x8000000000,
    IgnoreEmptyParts = 0x10000000000,
    IgnoreOnEmptyOrLongIdentifier = 0x20000000000,
    Keyword = 0x40000000000,
    TransformReservedWords = 0x80000000000,
    Trim = 0x100000000000,
    UseQuotedString = 0x200000000000,
    ValidateBrackets = 0x400000000000,
    /// <summary>The name may hold several parts (database.schema.name), each validated.</summary>
    CompositeNameValidate = 0x800000000000,
    /// <summary>A server name before the database is dropped.</summary>
    SkipServerName = 0x1000000000000,
    /// <summary>The name is checked as the server of the connection takes it (a snippet's database name).</summary>
    ServerValidation = 0x2000000000000,
    /// <summary>The name is given in upper case where the server folds names so (the source control's scripts folder database name).</summary>
    Uppercase = 0x4000000000000,
    /// <summary>Quotes around the name are taken off.</summary>
    Unquote = 0x8000000000000,
    /// <summary>Spaces around the name are dropped (second name of Trim).</summary>
    TrimSpaces = Trim,
    /// <summary>Runs of white space inside a name count as one space.</summary>
    NormalizeSpaces = 0x10000000000000,
    /// <summary>A schema object's name part, quoted where it needs it (fifth name of QuoteIfNeeded).</summary>
    SchemaObjectName = QuoteIfNeeded,
    /// <summary>White space around the name is dropped (004's link conditions; third name of Trim).</summary>
    OmitWhitespace = Trim,
    /// <summary>The name is always quoted (004's select fields; second name of ForceQuote).</summary>
    DoubleQuoteAlways = ForceQuote,
    /// <summary>The name is quoted (054's summary history; second name of Quote).</summary>
    AddQuotes = Quote,
    /// <summary>The name's case is checked as the server takes it (054's summary history; second name of ServerValidation).</summary>
    ValidateCase = ServerValidation,
    /// <summary>Options of 004's callers that a provider's converter reads: no null is given back, parentheses around the name are dropped, the name is cleaned of quotes and of a fragment beyond its own, escape symbols are added, square brackets are used without checking for special characters.</summary>
    NullFree = 0x20000000000000,
    OmitParenthesis = 0x40000000000000,
    Clean = 0x80000000000000,
    RemoveExtraFragment = 0x100000000000000,
    AddEscapeSymbols = 0x200000000000000,
    UseSquareBracketsWithoutCheckSpecial = 0x400000000000000
  }
}
