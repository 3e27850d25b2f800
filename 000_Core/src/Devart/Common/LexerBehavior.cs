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

    /// <summary>Comments are skipped, not returned as tokens.</summary>
    SkipComment = 0x2,

    /// <summary>Special comments (hints, conditional comments) are skipped as comments are.</summary>
    SkipSpecialComment = 0x4,

    /// <summary>A bracketed name ([name]) is read as one identifier.</summary>
    ScanBracket = 0x8,

    /// <summary>Comments are read as tokens of their own.</summary>
    ScanComment = 0x10
  }
}
