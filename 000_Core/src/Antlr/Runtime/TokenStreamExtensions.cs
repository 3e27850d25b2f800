namespace Antlr.Runtime
{
  /// <summary>
  /// The token stream's lookahead under the obfuscated name that the generated Sql92 parser calls.
  /// </summary>
  internal static class TokenStreamExtensions
  {
    public static IToken bg4(this ITokenStream stream, int k) => stream.LT(k);
  }
}
