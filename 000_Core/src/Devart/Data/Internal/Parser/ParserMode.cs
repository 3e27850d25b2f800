namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The completion state of a parse under the name that one piece of the generated Sql92 parser
  /// reads it by (SqlParserBase.CompletionMode); the statement parser runs in Normal.
  /// </summary>
  internal enum ParserMode
  {
    Normal = 0
  }
}
