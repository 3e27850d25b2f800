namespace Devart.SytaTor.LanguageService
{
    /// <summary>The SQL lexer's kinds of tokens that no keyword or literal is (values: Antlr.Runtime.TokenTypes).</summary>
    public enum SpecialType
    {
        Undefined = Antlr.Runtime.TokenTypes.Invalid,
        LineComment = Antlr.Runtime.TokenTypes.LineComment,
        Comment = Antlr.Runtime.TokenTypes.Comment,
        Whitespace = Antlr.Runtime.TokenTypes.Whitespace
    }
}
