namespace Devart.SytaTor.LanguageService
{
  /// <summary>
  /// A language's lexer as its provider's container gives it (no file held the interface; written from the query
  /// builder's dialog, which looks for a statement's terminator in the tokens of a text).
  /// </summary>
  public interface ITokenSourceProvider
  {
    /// <summary>The tokens of the text (skipHidden: without white space and comments).</summary>
    ISqlTokenSource GetTokens(string text, bool skipHidden = false);
  }
}
