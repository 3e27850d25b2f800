using VelneNo.Editor.TextSource;
using VelneNo.Syntax.Lexer;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A lexer that parses the whole text rather than line by line: the edit hands it its lines
  /// (Strings) before a parse, and uses its outline and line styles.
  /// </summary>
  internal interface ISyntaxParser : ILexer
  {
    ITextStrings Strings { get; set; }
  }
}
