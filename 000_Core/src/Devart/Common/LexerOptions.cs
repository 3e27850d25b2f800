using System;

namespace Devart.Common
{
  /// <summary>
  /// Switches of the Lexer; single bits, combined with |. The one-letter members are the same bits
  /// under the short names that some callers use (matched against the DB2 copy of the lexer, 083,
  /// which tests the letters where this lexer tests the names).
  /// </summary>
  [Flags]
  internal enum LexerOptions
  {
    Default = 0,
    SkipWhitespace = 0x1,
    SkipComments = 0x2,
    KeepStringQuotes = 0x4,
    KeepIdentifierQuotes = 0x8,
    UpperCaseIdentifiers = 0x10,
    LowerCaseIdentifiers = 0x20,
    BackslashEscapes = 0x40,
    DiscardValues = 0x80,
    DoubledIdentifierQuotes = 0x100,
    DoubledStringQuotes = 0x200,
    SplitWhitespaceAtNewLine = 0x400,
    DiscardStrings = 0x800,
    HyphenInIdentifiers = 0x1000,
    DigitLeadingIdentifiers = 0x2000,
    QuoteNotation = 0x4000,
    SplitStatements = 0x8000,
    OpenCloseComment = 0x10000,
    ParameterMarkers = 0x20000,

    a = SkipWhitespace,
    b = SkipComments,
    c = KeepStringQuotes,
    d = KeepIdentifierQuotes,
    e = UpperCaseIdentifiers,
    f = LowerCaseIdentifiers,
    g = BackslashEscapes,
    h = DiscardValues,
    i = DoubledIdentifierQuotes,
    j = DoubledStringQuotes,
    k = SplitWhitespaceAtNewLine,
    l = DiscardStrings,
    m = HyphenInIdentifiers,
    n = DigitLeadingIdentifiers,
    o = QuoteNotation
  }
}
