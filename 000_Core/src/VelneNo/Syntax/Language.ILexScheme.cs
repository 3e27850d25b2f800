using VelneNo.Syntax.Lexer;

namespace VelneNo.Syntax
{
  /// <summary>Language as the lexer's scheme (ILexScheme): its styles are its tokens.</summary>
  internal partial class Language : ILexScheme
  {
    ILexStyles ILexScheme.Styles
    {
      get { return this.Tokens() as ILexStyles; }
    }
  }
}
