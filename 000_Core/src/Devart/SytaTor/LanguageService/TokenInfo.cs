using Antlr.Runtime;

namespace Devart.SytaTor.LanguageService
{
    /// <summary>Tells the SQL lexer's comment, number and string kinds (TokenTypes) apart.</summary>
    public static class TokenInfo
    {
        public static bool IsComment(int type)
        {
            return type == TokenTypes.LineComment || type == TokenTypes.Comment;
        }

        public static bool IsNumber(int type)
        {
            return type == TokenTypes.Integer || type == TokenTypes.Float;
        }

        public static bool IsString(int type)
        {
            return type == TokenTypes.AsciiStringLiteral || type == TokenTypes.UnicodeStringLiteral;
        }
    }
}
