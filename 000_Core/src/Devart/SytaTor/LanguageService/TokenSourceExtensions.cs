using System.Collections.Generic;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.LanguageService
{
  /// <summary>A token source read as a sequence (no file held it; written from its callers, which read the lexer's tokens with LINQ).</summary>
  public static class TokenSourceExtensions
  {
    /// <summary>The tokens left in the source, read to its end.</summary>
    public static IEnumerable<IToken> AsEnumerable(this ISqlTokenSource source)
    {
      while (source.NextToken())
        yield return (IToken)source.CurrentToken;
    }
  }
}
