using System;
using System.Collections.Generic;
using System.Linq;
using TokenTypes = Antlr.Runtime.TokenTypes;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.LanguageService.SqlServer
{
  /// <summary>
  /// SQL Server's syntax schema (the ISyntaxSchema of the SQL provider's container). No file holds the grammar
  /// that numbers its tokens, so the numbers are the ones 027's and 004's callers name (CREATE 393, FUNCTION 854,
  /// PROC 1267, PROCEDURE 1269, TRIGGER 1638, VIEW 1710, EXEC 756, EXECUTE 758, the dot 60, the semicolon 26, the left parenthesis of
  /// TokenTypes); the other keywords of the SQL editor's lexer and the other signs follow from 2000 on, all reserved.
  /// No token sets or signifiers of the grammar are known.
  /// </summary>
  public sealed class SqlServerSyntaxSchema : SqlSyntaxSchema
  {
    public static readonly SqlServerSyntaxSchema Instance = new SqlServerSyntaxSchema();

    private static readonly Dictionary<string, int> Numbers = CreateNumbers();

    private static readonly Dictionary<int, string> Texts = Numbers.ToDictionary(pair => pair.Value, pair => pair.Key);

    private static Dictionary<string, int> CreateNumbers()
    {
      var numbers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
      {
        { "create", 393 }, { "function", 854 }, { "proc", 1267 }, { "procedure", 1269 }, { "trigger", 1638 },
        { "view", 1710 }, { "exec", 756 }, { "execute", 758 }, { ".", 60 }, { ";", 26 }, { "(", TokenTypes.LeftParenthesis }
      };
      foreach (string text in Devart.SytaTor.SqlServer.SqlServerLexer.Keywords.OrderBy(k => k).Concat(new[] { ")", ",", "*" }))
        if (!numbers.ContainsKey(text))
          numbers.Add(text, 2000 + numbers.Count);
      return numbers;
    }

    /// <summary>The number of a keyword or sign by its text; 0 for one the schema does not number.</summary>
    public override int GetTokenNumber(string text, int flags = 0)
    {
      int number;
      return text != null && Numbers.TryGetValue(text, out number) ? number : TokenTypes.Invalid;
    }

    public override IEnumerable<int> GetTokenSet(TokenSetKind kind)
    {
      return Enumerable.Empty<int>();
    }

    public override bool IsKeyword(int type)
    {
      string text;
      return Texts.TryGetValue(type, out text) && char.IsLetter(text[0]);
    }

    /// <summary>True for a name (plain or quoted); every keyword is reserved, so keywordsAllowed adds none.</summary>
    public override bool IsIdentifier(int type, bool keywordsAllowed, bool ansiQuotes = false)
    {
      return type == TokenTypes.Identifier || type == TokenTypes.QuotedIdentifier;
    }

    public override bool IsIdentifier(IToken token, bool keywordsAllowed)
    {
      return IsIdentifier(token.Type, keywordsAllowed);
    }

    public override int InsertToken => GetTokenNumber("insert");

    public override int BeginToken => GetTokenNumber("begin");

    public override int EndToken => GetTokenNumber("end");

    public override int LeftParenthesisToken => TokenTypes.LeftParenthesis;

    public override string GetTokenText(int type)
    {
      string text;
      return Texts.TryGetValue(type, out text) ? "'" + text.ToLowerInvariant() + "'" : null;
    }

    public override TokenCategory GetTokenCategories(int type, IServerInformation serverInformation = null)
    {
      return IsKeyword(type) ? TokenCategory.Keyword | TokenCategory.ReservedKeyword : TokenCategory.None;
    }

    public override bool IsReserved(int type, IServerInformation serverInformation = null) => IsKeyword(type);

    public override bool IsDataType(int type, IServerInformation serverInformation = null) => false;

    public override bool IsFunction(int type, bool withBrackets = false) => false;

    public override bool IsAsterisk(IToken token) => token.Type == GetTokenNumber("*");

    public override bool IsOpenParenthesis(int type) => type == TokenTypes.LeftParenthesis;

    public override bool IsCloseParenthesis(int type) => type == GetTokenNumber(")");

    public override bool IsComma(int type) => type == GetTokenNumber(",");

    public override bool IsDot(int type) => type == GetTokenNumber(".");

    public override bool IsDelimiter(int type) => type == GetTokenNumber(";");

    public override bool IsRowSetFunction(int type) => false;

    public override bool IsSelectStatement(int type) => type == GetTokenNumber("select");

    public override bool IsInsertValuesToken(int type) => type == GetTokenNumber("values");

    /// <summary>A local variable (@name); @@name is the server's.</summary>
    public override bool IsUserVariable(string text) => text != null && text.StartsWith("@") && !text.StartsWith("@@");

    public override string GetSignifierString(int signifier) => null;

    public override int GetSignifierNumber(int signifier) => TokenTypes.Invalid;

    public override bool GetIsSignifier(string text, int signifier) => false;
  }
}
