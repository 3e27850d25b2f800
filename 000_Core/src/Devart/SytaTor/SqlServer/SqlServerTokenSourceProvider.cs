using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using Antlr.Runtime;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.LanguageService.SqlServer;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// SQL Server's tokenizer (ITokenSourceProvider of the SQL provider's container): the words, strings,
  /// names, variables, numbers and comments of the SQL editor's lexer (SqlServerLexer), the white space
  /// and signs between them, numbered as SqlServerSyntaxSchema gives them.
  /// </summary>
  public class SqlServerTokenSourceProvider : ITokenSourceProvider
  {
    public ISqlTokenSource GetTokens(string text, bool skipHidden = false)
    {
      var lines = new SqlTextLines(text);
      var tokens = new List<SqlToken>();
      var comment = new StringBuilder();
      Point commentStart = Point.Empty;
      for (int y = 0; y < lines.Count; y++)
      {
        string line = lines[y];
        if (comment.Length > 0)
          comment.Append('\n');
        int x = 0;
        while (x < line.Length)
        {
          int start = x;
          if (comment.Length > 0)
          {
            int end = line.IndexOf("*/", x, System.StringComparison.Ordinal);
            x = end < 0 ? line.Length : end + 2;
            comment.Append(line, start, x - start);
            if (end >= 0)
            {
              Add(tokens, skipHidden, TokenTypes.Comment, comment.ToString(), commentStart, new Point(x, y));
              comment.Clear();
            }
            continue;
          }
          Match match = SqlServerLexer.Token.Match(line, x);
          int next = match.Success ? match.Index : line.Length;
          if (x < next)
          {
            bool space = char.IsWhiteSpace(line[x]);
            x++;
            while (space && x < next && char.IsWhiteSpace(line[x]))
              x++;
            string sign = line.Substring(start, x - start);
            Add(tokens, skipHidden, space ? TokenTypes.Whitespace : SqlServerSyntaxSchema.Instance.GetTokenNumber(sign), sign, new Point(start, y), new Point(x, y));
            continue;
          }
          x = match.Index + match.Length;
          if (match.Groups["block"].Success)
          {
            commentStart = new Point(start, y);
            comment.Append(match.Value);
            continue;
          }
          Add(tokens, skipHidden, GetType(match), match.Value, new Point(start, y), new Point(x, y));
        }
      }
      if (comment.Length > 0)
        Add(tokens, skipHidden, TokenTypes.Comment, comment.ToString(), commentStart, new Point(lines[lines.Count - 1].Length, lines.Count - 1));
      return new SqlServerTokenSource(lines, tokens);
    }

    private static int GetType(Match match)
    {
      if (match.Groups["comment"].Success)
        return TokenTypes.LineComment;
      if (match.Groups["string"].Success)
        return match.Value.StartsWith("N") ? TokenTypes.UnicodeStringLiteral : TokenTypes.AsciiStringLiteral;
      if (match.Groups["ident"].Success)
        return TokenTypes.QuotedIdentifier;
      if (match.Groups["variable"].Success)
        return TokenTypes.Variable;
      if (match.Groups["number"].Success)
        return match.Value.Contains(".") ? TokenTypes.Float : TokenTypes.Integer;
      int number = SqlServerSyntaxSchema.Instance.GetTokenNumber(match.Value);
      return number != TokenTypes.Invalid ? number : TokenTypes.Identifier;
    }

    private static void Add(List<SqlToken> tokens, bool skipHidden, int type, string text, Point start, Point end)
    {
      bool hidden = type == TokenTypes.Whitespace || TokenInfo.IsComment(type);
      if (!hidden || !skipHidden)
        tokens.Add(new SqlToken(type, text, start, end, hidden));
    }
  }
}
