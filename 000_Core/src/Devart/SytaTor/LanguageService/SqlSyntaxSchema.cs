using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.LanguageService
{
  /// <summary>
  /// The syntax schema of a SQL dialect: the ISyntaxSchema that a SQL language service registers,
  /// with the SQL token kinds the code completion asks for (the members its callers use). The
  /// grammar that gives the token numbers is in no file.
  /// </summary>
  public abstract class SqlSyntaxSchema : ISyntaxSchema
  {
    public abstract int GetTokenNumber(string text, int flags = 0);

    public abstract System.Collections.Generic.IEnumerable<int> GetTokenSet(TokenSetKind kind);

    public abstract bool IsKeyword(int type);

    public abstract bool IsIdentifier(int type, bool keywordsAllowed, bool ansiQuotes = false);

    public abstract bool IsIdentifier(IToken token, bool keywordsAllowed);

    public abstract int InsertToken { get; }

    public abstract int BeginToken { get; }

    public abstract int EndToken { get; }

    public abstract int LeftParenthesisToken { get; }

    /// <summary>The text of a token type as the grammar names it (a keyword in quotes).</summary>
    public abstract string GetTokenText(int type);

    public abstract TokenCategory GetTokenCategories(int type, IServerInformation serverInformation = null);

    public abstract bool IsReserved(int type, IServerInformation serverInformation = null);

    public abstract bool IsDataType(int type, IServerInformation serverInformation = null);

    /// <summary>withBrackets: only functions called with brackets.</summary>
    public abstract bool IsFunction(int type, bool withBrackets = false);

    public abstract bool IsAsterisk(IToken token);

    public abstract bool IsOpenParenthesis(int type);

    public abstract bool IsCloseParenthesis(int type);

    public abstract bool IsComma(int type);

    public abstract bool IsDot(int type);

    public abstract bool IsDelimiter(int type);

    public abstract bool IsRowSetFunction(int type);

    public abstract bool IsSelectStatement(int type);

    public abstract bool IsInsertValuesToken(int type);

    public abstract bool IsUserVariable(string text);

    /// <summary>Whether the dialect qualifies names with a schema (the query builder's options offer it then).</summary>
    public virtual bool IsSchemaSupported => true;

    /// <summary>The join types the dialect writes (the query builder's join menu offers these).</summary>
    public virtual System.Collections.Generic.IList<StatementExpressions.JoinType> Joins => new[] { StatementExpressions.JoinType.InnerJoin, StatementExpressions.JoinType.LeftJoin, StatementExpressions.JoinType.RightJoin, StatementExpressions.JoinType.FullJoin, StatementExpressions.JoinType.CrossJoin };

    /// <summary>The text of a signifier (a quote, a function call's bracket...) by its number.</summary>
    public abstract string GetSignifierString(int signifier);

    /// <summary>The token type a signifier is lexed as.</summary>
    public abstract int GetSignifierNumber(int signifier);

    /// <summary>True when the text is the signifier's.</summary>
    public abstract bool GetIsSignifier(string text, int signifier);
  }
}
