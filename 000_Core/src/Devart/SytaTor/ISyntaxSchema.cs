using System;
using System.Collections.Generic;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor
{
  /// <summary>
  /// The token kinds of a language's grammar as the code completion reads them (the members its
  /// callers use).
  /// </summary>
  public interface ISyntaxSchema
  {
    /// <summary>The token type of a keyword or sign by its text (lower case); flags as the grammar gives them.</summary>
    int GetTokenNumber(string text, int flags = 0);

    /// <summary>The token types of a set of keywords, in the order the grammar expects them.</summary>
    IEnumerable<int> GetTokenSet(TokenSetKind kind);

    bool IsKeyword(int type);

    /// <summary>The categories of a token type (a built-in function's keyword, a data type...), on the server given or any.</summary>
    TokenCategory GetTokenCategories(int type, IServerInformation serverInformation = null);

    /// <summary>True for a name token; keywordsAllowed takes unreserved keywords as names too; ansiQuotes reads double-quoted text as a name.</summary>
    bool IsIdentifier(int type, bool keywordsAllowed, bool ansiQuotes = false);

    bool IsIdentifier(IToken token, bool keywordsAllowed);
  }
}
