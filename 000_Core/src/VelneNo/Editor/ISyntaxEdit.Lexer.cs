using VelneNo.Syntax.Lexer;

namespace VelneNo.Editor
{
  internal partial interface ISyntaxEdit
  {
    ILexer Lexer { get; set; }
  }
}
