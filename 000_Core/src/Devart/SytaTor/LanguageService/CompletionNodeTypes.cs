namespace Devart.SytaTor.LanguageService
{
    /// <summary>The token kinds that completion items which are no keyword carry (a string item: the string literal's kind).</summary>
    public static class CompletionNodeTypes
    {
        public const int String = Antlr.Runtime.TokenTypes.AsciiStringLiteral;
    }
}
