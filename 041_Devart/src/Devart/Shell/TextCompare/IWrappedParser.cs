using System;

namespace Devart.Shell.TextCompare
{
    /// <summary>
    /// Forward-only token reader: Token, Line, TokenType and IsCompoundToken describe the current
    /// token only after NextToken has returned true. Dispose when done.
    /// </summary>
    public interface IWrappedParser : IDisposable
    {
        /// <summary>
        /// returns token type
        /// </summary>
        LexemType TokenType { get; }
        /// <summary>
        /// returns current token
        /// </summary>
        string Token { get; }
        /// <summary>
        /// returns line for current token in text
        /// </summary>
        int Line { get; }
        /// <summary>
        /// returns whether current token is compound (for block comment token)
        /// </summary>
        bool IsCompoundToken { get; }
        /// <summary>
        /// Gets current options instance
        /// </summary>
        ILexicalParserOptions Options { get; set; }
        /// <summary>
        /// returns true in case when lexical parser found and initialize next token (can be retrieved via public properties "Token", "Line", TokenType")
        /// </summary>
        bool NextToken();

    }

    /// <summary>
    /// Defines lexem type in text
    /// </summary>
    public enum LexemType : byte
    {
        /// <summary>
        /// Backing type is byte, so the values 0 through 8 follow declaration order; reordering
        /// changes stored or compared values.
        /// </summary>
        Keyword,
        Number,
        Identifier,
        String,
        Chars,
        Comment,
        Directive,
        Region,
        /// <summary>
        /// Tokens of this type are meant to be skipped when comparing.
        /// </summary>
        Ignore
    }
}
