using System;

namespace Devart.Common
{
  /// <summary>How the SQL lexer reads a text, in the form the studio's executors give it (Lexer's LexerBehavior constructors).</summary>
  [Flags]
  internal enum LexerBehavior
  {
    Default = 0,

    /// <summary>White space is skipped, not returned as tokens.</summary>
    SkipWhiteSpace = 0x1,

    /// <summary>Blanks are omitted: a second name of SkipWhiteSpace.</summary>
    OmitBlank = SkipWhiteSpace,

    /// <summary>Comments are skipped, not returned as tokens.</summary>
    SkipComment = 0x2,

    /// <summary>Special comments (hints, conditional comments) are skipped as comments are.</summary>
    SkipSpecialComment = 0x4,

    /// <summary>A bracketed name ([name]) is read as one identifier.</summary>
    ScanBracket = 0x8,

    /// <summary>Comments are read as tokens of their own.</summary>
    ScanComment = 0x10,

    /// <summary>A name whose opening quote or bracket is missing (name]) is read as a name.</summary>
    AllowOpenPrefix = 0x20,

    /// <summary>A name whose closing quote or bracket is missing ([name) is read as a name.</summary>
    AllowOpenSuffix = 0x40,

    /// <summary>A bracketed name ([name]) is read as one identifier (a second name of ScanBracket).</summary>
    ParseSqlServerBrackets = ScanBracket,

    /// <summary>A Unicode string (N'text') is read as one string.</summary>
    ParseUnicodeStrings = 0x80,

    /// <summary>A name in double quotes is read as one identifier.</summary>
    ParseDelimitedIdentifier = 0x100,

    /// <summary>Numbers are read as numbers.</summary>
    ParseNumerics = 0x200,

    /// <summary>The words of a statement's options (WITH ...) are read as keywords.</summary>
    OptionLexems = 0x400,

    /// <summary>Keywords keep their ids of the keyword table (Token.Id).</summary>
    TokenValues = 0x800
  }
}
