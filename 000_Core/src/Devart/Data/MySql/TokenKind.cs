namespace Devart.Data.MySql
{
  /// <summary>
  /// The kind of a token of the MySQL provider's SQL text: the end of the text, a symbol, a
  /// keyword, an identifier or parameter name, or a number. The statement preparer names them
  /// a (symbol), c (keyword), d (parameter) and e (number).
  /// </summary>
  internal enum TokenKind
  {
    EOF,
    Symbol,
    Keyword,
    Id,
    Number,
    a = Symbol,
    c = Keyword,
    d = Id,
    e = Number
  }
}
