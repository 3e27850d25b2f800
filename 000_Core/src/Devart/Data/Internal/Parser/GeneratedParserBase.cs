namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The parser base of the generated SQL parsers under its obfuscated name (SqlTokenParser,
  /// ParserTables, UpdateCommand2, ExpressionParser, SqlParser, GrammarParser derive from it):
  /// the tree's SqlParserBase, which 080's SqlExpressionParser derives from by its plain name.
  /// </summary>
  internal abstract class GeneratedParserBase : SqlParserBase
  {
    /// <summary>
    /// The generated table classes declare no constructor; they start with no stream attached.
    /// </summary>
    protected GeneratedParserBase()
      : base(null)
    {
    }

    protected GeneratedParserBase(Antlr.Runtime.ITokenStream input)
      : base(input)
    {
    }

    /// <summary>
    /// A parser instance's own state (the generated classes keep one in a protected field, while
    /// their tables and follow sets are static and shared).
    /// </summary>
    public class ParserState
    {
    }
  }
}
