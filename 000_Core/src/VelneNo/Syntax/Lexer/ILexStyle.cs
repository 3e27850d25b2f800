using System.Drawing;

namespace VelneNo.Syntax.Lexer
{
  /// <summary>One style of a scheme as the options are applied to it (SyntaxStyle implements it).</summary>
  internal interface ILexStyle
  {
    string Name { get; }

    Color ForeColor { get; set; }

    Color BackColor { get; set; }

    FontStyle FontStyle { get; set; }
  }
}
