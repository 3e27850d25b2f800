namespace Devart.Common
{
  /// <summary>The kind of a token the Tokenizer reads.</summary>
  internal enum SqlTokenKind
  {
    Unknown,
    Empty,
    EndOfFile,
    EndOfText = EndOfFile,
    WhiteSpace,
    Comment,
    Identifier,
    Keyword,
    Quoted,
    String,
    Literal,
    Number,
    Character,
    Symbol,
    Null
  }
}
