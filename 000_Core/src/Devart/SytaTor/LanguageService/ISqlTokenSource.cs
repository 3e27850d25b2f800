using Devart.Shell.LanguageService;

namespace Devart.SytaTor.LanguageService
{
    /// <summary>Tokens of a script read one by one.</summary>
    public interface ISqlTokenSource
    {
        ICodeToken CurrentToken { get; }

        /// <summary>The lines the tokens were read from; a token's place (line, column) is in them.</summary>
        Devart.Shell.IStringListEx TextSource { get; }

        /// <summary>Moves to the next token; false past the last.</summary>
        bool NextToken();

        /// <summary>The same tokens, double-quoted ones read as names when ANSI quotes are on, else as strings.</summary>
        ISqlTokenSource ConvertQuotedTokens(bool ansiQuotes);
    }
}
