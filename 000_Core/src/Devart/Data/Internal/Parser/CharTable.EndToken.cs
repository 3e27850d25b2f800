using Antlr.Runtime;

namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The end-of-input token type the SQL lexer (AbstractSqlLexer) gives the explicit end token it
  /// adds when the text runs out: the runtime's end of file (-1), on which the generated Sql92
  /// parser ends a batch (its statement list matches -1 last; IsEndOfInput's 35 is the quoted
  /// name's type there).
  /// </summary>
  internal abstract partial class CharTable
  {
    public int GetEndTokenType()
    {
      return BaseToken.EofTokenType;
    }
  }
}
