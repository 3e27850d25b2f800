using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.LanguageService.SqlServer
{
  /// <summary>
  /// SQL Server's parser as the code completion reads a statement (ISqlParser): no file holds the grammar, so it
  /// follows the clauses of the statement's tokens (SqlServerSyntaxSchema's numbers) and tells its action targets
  /// of the 0x20000 prefix what the context collector reads: each clause's context where its keyword ends (the
  /// previous clause's ended), and after each token that a name is expected (16), after a name (a number, string,
  /// closing parenthesis or *) and at a statement's start also the keywords that may follow there (the keyword list);
  /// EXEC's routine parameters begin after the white space that ends its routine name.
  /// </summary>
  public class SqlServerParser : ISqlParser
  {
    private const uint Prefix = 0x20000, PushContext = 0x20003, EndContext = 0x20005, AddExpectedTokens = 0x20008;

    /// <summary>The expected token the collector reads as a name.</summary>
    private const int IdentifierExpected = 16;

    private static readonly Dictionary<string, CodeContexts> Clauses = new Dictionary<string, CodeContexts>(System.StringComparer.OrdinalIgnoreCase)
    {
      { "select", CodeContexts.SelectColumn }, { "from", CodeContexts.QueryTableSource }, { "join", CodeContexts.QueryTableSource },
      { "update", CodeContexts.Target }, { "into", CodeContexts.INSERTStatementTarget }, { "where", CodeContexts.Expression },
      { "on", CodeContexts.JoinCondition }, { "having", CodeContexts.Having }, { "set", CodeContexts.UPDATEStatementSet },
      { "exec", CodeContexts.Execute }, { "execute", CodeContexts.Execute }
    };

    /// <summary>The keywords that may follow a name of the clause (by its keyword; "" a statement's first words).</summary>
    private static readonly Dictionary<string, string> Follows = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
    {
      { "", "select insert update delete merge declare with set exec if begin create alter drop" },
      { "select", "as from into where group order union" }, { "from", "as join inner left right full cross outer where group order union" },
      { "join", "as on" }, { "where", "and or not in is like between group order union" }, { "on", "and or not in is like between join where" },
      { "having", "and or not in is like between order union" }, { "by", "asc desc having order union" }
    };

    private readonly List<ISyntaxActionTarget> targets = new List<ISyntaxActionTarget>();

    /// <summary>True for a word that a statement may start with.</summary>
    public static bool StartsStatement(string text)
    {
      return text != null && (" " + Follows[""] + " ").Contains(" " + text.ToLowerInvariant() + " ");
    }

    private readonly SqlScriptState scriptState = new SqlScriptState();

    public SqlServerParser(IServerInformation serverInformation)
    {
      this.ServerInformation = serverInformation;
    }

    public ITokenStreamEx TokenStream { get; set; }

    public ISqlScriptState ScriptState
    {
      get { return this.scriptState; }
    }

    public IServerInformation ServerInformation { get; private set; }

    public string LanguageName
    {
      get { return null; }
    }

    public void AddActionTarget(ISyntaxActionTarget target)
    {
      this.targets.Add(target);
    }

    public void RemoveActionTarget(ISyntaxActionTarget target)
    {
      this.targets.Remove(target);
    }

    public void Parse(ISqlScriptState scriptState)
    {
      this.Parse(scriptState, ParseOptions.Default);
    }

    /// <summary>Reads the stream to its end; GROUP BY and ORDER BY take their context at BY.</summary>
    public void Parse(ISqlScriptState scriptState, ParseOptions options)
    {
      SqlServerSyntaxSchema schema = SqlServerSyntaxSchema.Instance;
      string previous = null, place = "";
      bool routine = false;
      this.DoAction(AddExpectedTokens, this.TokenStream.LT(1).Start, Expected(place, true), false, null);
      for (IToken token = this.TokenStream.LT(1); token != null && token.Type != SqlToken.EofType; token = this.TokenStream.LT(1))
      {
        options.CancellationToken.ThrowIfCancellationRequested();
        string word = schema.IsKeyword(token.Type) ? token.Text.ToLowerInvariant() : null;
        CodeContexts context = CodeContexts.None;
        bool clause = word != null && Clauses.TryGetValue(word, out context);
        if (word == "by" && (previous == "group" || previous == "order"))
        {
          clause = true;
          context = previous == "group" ? CodeContexts.GroupBy : CodeContexts.OrderBy;
        }
        else if (word == "from" && previous == "delete")
        {
          context = CodeContexts.Target;
        }
        if (clause)
          this.DoAction(EndContext);
        this.TokenStream.Consume();
        if (clause && context == CodeContexts.Expression) // a WHERE's names are the columns of the statement's sources, its expression's (variables, functions) around them
          this.DoAction(PushContext, CodeContexts.SelectColumn, token.End, 0, false, false);
        if (clause)
          this.DoAction(PushContext, context, token.End, 0, false, context == CodeContexts.Expression);
        routine = clause ? context == CodeContexts.Execute : routine;
        IToken next = this.TokenStream.LT(1);
        if (routine && schema.IsIdentifier(token.Type, false) && next.Text != "." && next.Start != token.End) // EXEC's routine name ends at a white space: its parameters follow
        {
          routine = false;
          this.DoAction(EndContext);
          this.DoAction(PushContext, CodeContexts.Params, next.Start, 0, false, false);
        }
        place = token.Text == ";" ? "" : word != null && Follows.ContainsKey(word) ? word : place;
        bool name = schema.IsIdentifier(token.Type, false) || TokenInfo.IsNumber(token.Type) || TokenInfo.IsString(token.Type) || token.Text == ")" || token.Text == "*";
        this.DoAction(AddExpectedTokens, token.End, Expected(place, name || token.Text == ";"), false, null);
        previous = word ?? token.Text;
      }
    }

    /// <summary>The expected tokens: a name, with the keywords that follow the clause's names where asked.</summary>
    private static int[] Expected(string clause, bool keywords)
    {
      string words = keywords ? Follows[clause] : "";
      return words.Split(' ').Select(w => SqlServerSyntaxSchema.Instance.GetTokenNumber(w)).Where(n => n > 0).Concat(new[] { IdentifierExpected }).OrderBy(n => n).ToArray();
    }

    private void DoAction(uint action, params object[] args)
    {
      foreach (ISyntaxActionTarget target in this.targets.ToArray())
      {
        if (target.Prefix == Prefix)
          target.DoAction(action, args);
      }
    }
  }
}
