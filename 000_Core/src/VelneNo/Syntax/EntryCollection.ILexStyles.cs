using VelneNo.Syntax.Lexer;

namespace VelneNo.Syntax
{
  /// <summary>EntryCollection as a lexer scheme's styles (ILexStyles): the style at an index.</summary>
  internal partial class EntryCollection : ILexStyles
  {
    ILexStyle ILexStyles.this[int index]
    {
      get { return (ILexStyle)this[index]; }
    }
  }
}
