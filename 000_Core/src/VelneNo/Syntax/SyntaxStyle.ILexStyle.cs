using System.Drawing;
using VelneNo.Syntax.Lexer;

namespace VelneNo.Syntax
{
  /// <summary>SyntaxStyle as a lexer style (ILexStyle): its font style is its TextStyle.</summary>
  internal partial class SyntaxStyle : ILexStyle
  {
    FontStyle ILexStyle.FontStyle
    {
      get { return this.TextStyle; }
      set { this.TextStyle = value; }
    }
  }
}
