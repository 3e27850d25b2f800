using Antlr.Runtime;

namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The end-of-input token type the SQL lexer (AbstractSqlLexer) gives the explicit end token it
  /// adds when the text runs out: the first token type the table's own IsEndOfInput accepts.
  /// </summary>
  internal abstract partial class CharTable
  {
    private int endTokenType = int.MinValue;

    /// <summary>
    /// A table that accepts no type in its flag table answers the ANTLR end-of-file type (-1).
    /// </summary>
    public int GetEndTokenType()
    {
      if (this.endTokenType == int.MinValue)
      {
        int found = BaseToken.EofTokenType;
        for (int token = 0; token < this.tokenFlags.Length; ++token)
        {
          if (this.IsEndOfInput(token))
          {
            found = token;
            break;
          }
        }
        this.endTokenType = found;
      }
      return this.endTokenType;
    }
  }
}
