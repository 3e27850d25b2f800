namespace Antlr.Runtime
{
    /// <summary>
    /// The token kinds: the Antlr runtime's own (as in the served Antlr3.Runtime) and the SQL lexer's
    /// kinds that 023's completion reads under this name. No lexer in the tree numbers the SQL
    /// tokens as 023 does, so the SQL kinds are written from 023's callers: identifier 15 and quoted
    /// identifier 18 (023's IdentifierTokenType/QuotedIdentifierTokenType), whitespace 13, the rest
    /// on numbers none of 023's readers takes for another kind.
    /// </summary>
    public static class TokenTypes
    {
        public const int EndOfFile = -1;
        public const int Invalid = 0;
        public const int EndOfRule = 1;
        public const int Down = 2;
        public const int Up = 3;
        public const int Min = 4;

        public const int LineComment = 5;
        public const int Comment = 6;
        public const int Integer = 7;
        public const int Float = 8;
        public const int AsciiStringLiteral = 9;
        public const int UnicodeStringLiteral = 10;
        public const int LeftParenthesis = 11;
        public const int Reserved = 12;
        public const int Whitespace = 13;
        public const int Identifier = 15;
        public const int QuotedIdentifier = 18;
        public const int Placeholder = 19;
        public const int Variable = 22;
    }
}
