using Antlr.Runtime;

namespace Devart.SytaTor.LanguageService.Lexer
{
  /// <summary>
  /// The token category that 022's Controller.cs state machines read as TokenInfo. Only three of
  /// their values match a numbering of the tree: identifier (1), quoted identifier (14) and keyword
  /// (7), the identifier/quoted/keyword rule that 023's ZalbeLiaProvider writes as token Type 15,
  /// Type 18 and ISyntaxSchema.IsKeyword. Their other values (6, 12, 20, 23, 35, 36) match no
  /// numbering (023 and 025 differ), so no token is given them: any other token is Other (0), as
  /// Controller.cs's own position token gives.
  /// </summary>
  public static class TokenInfoExtensions
  {
    public const int Other = 0;
    public const int Identifier = 1;
    public const int Keyword = 7;
    public const int QuotedIdentifier = 14;

    /// <summary>The token's category; a keyword is told only where a syntax schema is given.</summary>
    public static int TokenInfo(this IToken token, ISyntaxSchema schema = null)
    {
      if (token.Type == TokenTypes.Identifier)
        return Identifier;
      if (token.Type == TokenTypes.QuotedIdentifier)
        return QuotedIdentifier;
      return schema != null && schema.IsKeyword(token.Type) ? Keyword : Other;
    }
  }
}
