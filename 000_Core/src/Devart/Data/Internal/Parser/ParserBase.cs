namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The base of the generated 40-token parser's table classes under the name that 100's SqlParser,
  /// 102's SqlParserTables and 086's SqlTextParser give it (the other copies of the same tables name
  /// it GeneratedParserBase, which derives from this class): the tree's recognizer over a token stream.
  /// </summary>
  internal abstract class ParserBase : Antlr.Runtime.TreeRewriteAdapter
  {
    /// <summary>
    /// The table classes declare no constructor; they start with no stream attached.
    /// </summary>
    protected ParserBase()
      : base(null)
    {
    }

    protected ParserBase(Antlr.Runtime.ITokenStream input)
      : base(input)
    {
    }

    /// <summary>
    /// A parser instance's own state (the table classes keep one in a protected field, while their
    /// tables and follow sets are static and shared).
    /// </summary>
    public class ParserState
    {
    }
  }
}
