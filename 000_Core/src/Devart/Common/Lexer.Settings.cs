namespace Devart.Common
{
  /// <summary>
  /// The symbol-table codes that set the lexer up instead of naming an operator (the values the
  /// constructor's switch reads): a dialect's table maps a character to one of them (DB2's
  /// LexerTables maps the double quote to QuoteCharSetting).
  /// </summary>
  internal sealed partial class Lexer
  {
    internal const int QuoteCharSetting = 10002;
  }
}
