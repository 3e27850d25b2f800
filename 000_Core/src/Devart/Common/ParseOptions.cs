using System;

namespace Devart.Common
{
  /// <summary>Switches of the Tokenizer, single bits combined with | (SkipWhiteSpace and SkipWhitespace are one switch).</summary>
  [Flags]
  internal enum ParseOptions
  {
    None = 0,
    SkipWhitespace = 0x1,
    SkipWhiteSpace = SkipWhitespace,
    SkipComments = 0x2,
    QuotedStrings = 0x4,
    QuotedNames = 0x8,
    IncludeStringQuotes = 0x10,
    IncludeIdentifierQuotes = 0x20,
    UpperCase = 0x40,
    LowerCase = 0x80,
    BackslashEscape = 0x100,
    DoubledStringQuotes = 0x200,
    DoubledIdentifierQuotes = 0x400,
    DashInIdentifiers = 0x800,
    DollarQuoting = 0x1000,
    KeepSymbols = 0x2000,
    Keywords = 0x4000,
    Lenient = 0x8000,
    NamedParameters = 0x10000,
    NoText = 0x20000,
    QuotedPrefix = 0x40000,
    SkipStringValue = 0x80000,
    SplitLines = 0x100000,
    SuffixedNumberAsIdentifier = 0x200000
  }
}
