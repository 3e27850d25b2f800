using System.Collections.Generic;
using System.Linq;
using Antlr.Runtime;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>The tokens of a SQL Server text read one by one (SqlServerTokenSourceProvider makes it).</summary>
  internal class SqlServerTokenSource : ISqlTokenSource
  {
    private readonly IList<SqlToken> tokens;

    private int index = -1;

    public SqlServerTokenSource(IStringListEx lines, IList<SqlToken> tokens)
    {
      TextSource = lines;
      this.tokens = tokens;
    }

    public IStringListEx TextSource { get; }

    public ICodeToken CurrentToken
    {
      get { return index >= 0 && index < tokens.Count ? tokens[index] : null; }
    }

    public bool NextToken()
    {
      if (index < tokens.Count)
        index++;
      return index < tokens.Count;
    }

    /// <summary>Without ANSI quotes a double-quoted name is read as a string.</summary>
    public ISqlTokenSource ConvertQuotedTokens(bool ansiQuotes)
    {
      return new SqlServerTokenSource(TextSource, tokens.Select(t => ansiQuotes || t.Type != TokenTypes.QuotedIdentifier || !t.Text.StartsWith("\"") ? t
        : new SqlToken(TokenTypes.AsciiStringLiteral, t.Text, t.Start, t.End, t.IsHidden)).ToList());
    }
  }
}
