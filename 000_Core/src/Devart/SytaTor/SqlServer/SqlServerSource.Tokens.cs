using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.LanguageService.SqlServer;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The source as the completion engine reads it (IDbEditorSource): the batch and script state at a position,
  /// and the editor's tokens through SQL Server's tokenizer (SqlServerTokenSourceProvider). A range's tokens are
  /// read from the text cut at its end, so a token the end falls in is cut there too. No parser builds a tree of
  /// the text: the tree holds the text's node and its BEGIN ... END blocks, found on its tokens.
  /// </summary>
  internal partial class SqlServerSource : IDbEditorSource
  {
    private static readonly SqlServerTokenSourceProvider Tokenizer = new SqlServerTokenSourceProvider();

    public ICodeTree Tree
    {
      get { return new BlockTree(this); }
    }

    public IScriptContext GetScriptContext(Point position)
    {
      return this.TryGetScriptContext(position, TextAction.Default);
    }

    public IScriptContext GetScriptContext(Point position, TextAction action)
    {
      return this.TryGetScriptContext(position, action);
    }

    public ISqlScriptState GetScriptState(Point position)
    {
      return this.scriptState;
    }

    public ISqlTokenSource GetTokenSource()
    {
      return this.GetTokenSource(Point.Empty, new Point(int.MaxValue, int.MaxValue));
    }

    /// <summary>The tokens that end after start, read from the text up to end.</summary>
    public ISqlTokenSource GetTokenSource(Point start, Point end)
    {
      ISqlTokenSource all = Tokenizer.GetTokens(this.TextUpTo(end));
      return this.Select(all, token => ComparePoints(token.End, start) > 0, false);
    }

    public ISqlTokenSource GetTokenSource(IScriptContext scriptContext, bool entireStatement)
    {
      ScriptContext context = scriptContext as ScriptContext;
      bool cut = !entireStatement && context != null && context.Position.HasValue;
      return this.GetTokenSource(scriptContext.TextSpan.Start, cut ? context.Position.Value : scriptContext.TextSpan.End);
    }

    /// <summary>The tokens that start before the position, the last first (the first NextToken gives the token at the position).</summary>
    public ISqlTokenSource GetReverseTokens(Point position)
    {
      ISqlTokenSource all = Tokenizer.GetTokens(this.TextUpTo(new Point(int.MaxValue, int.MaxValue)));
      return this.Select(all, token => ComparePoints(token.Start, position) < 0, true);
    }

    private ISqlTokenSource Select(ISqlTokenSource source, Func<SqlToken, bool> take, bool reverse)
    {
      List<SqlToken> tokens = new List<SqlToken>();
      while (source.NextToken())
      {
        if (take((SqlToken)source.CurrentToken))
          tokens.Add((SqlToken)source.CurrentToken);
      }
      if (reverse)
        tokens.Reverse();
      return new SqlServerTokenSource(source.TextSource, tokens);
    }

    /// <summary>The editor's text up to the position.</summary>
    private string TextUpTo(Point end)
    {
      StringBuilder text = new StringBuilder();
      int count = this.lexer.Strings == null ? 0 : this.lexer.Strings.Count;
      for (int i = 0; i < count && i <= end.Y; i++)
      {
        string line = this.Line(i);
        if (i > 0)
          text.Append('\n');
        text.Append(i == end.Y ? line.Substring(0, Math.Min(Math.Max(end.X, 0), line.Length)) : line);
      }
      return text.ToString();
    }

    private static int ComparePoints(Point a, Point b)
    {
      return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
    }

    /// <summary>
    /// The blocks of the text, found on its tokens when a node is asked for: BEGIN and CASE open a block, END closes
    /// the innermost one, and TRY or CATCH after BEGIN or END belongs to the keyword; BEGIN TRAN (DISTRIBUTED,
    /// DIALOG, CONVERSATION) opens none, END CONVERSATION closes none, GO leaves the batch's open blocks.
    /// </summary>
    private class BlockTree : ICodeTree
    {
      private static readonly HashSet<string> NoBlock = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "TRAN", "TRANSACTION", "DISTRIBUTED", "DIALOG", "CONVERSATION" };

      private readonly SqlServerSource source;

      internal BlockTree(SqlServerSource source)
      {
        this.source = source;
      }

      /// <summary>The innermost block whose keywords or body hold the position (an open block runs to the end); outside all, the text's node.</summary>
      public ICodeNode GetNode(Point position)
      {
        SqlServerSyntaxSchema schema = SqlServerSyntaxSchema.Instance;
        var tokens = new List<ICodeToken>();
        for (ISqlTokenSource all = this.source.GetTokenSource(); all.NextToken();)
        {
          if (!all.CurrentToken.IsHidden)
            tokens.Add(all.CurrentToken);
        }
        var starts = new List<ICodeToken[]>();
        var stops = new List<ICodeToken[]>();
        var parents = new List<int>();
        var open = new Stack<int>();
        for (int i = 0; i < tokens.Count; i++)
        {
          int type = tokens[i].Type;
          string next = i + 1 < tokens.Count ? tokens[i + 1].Text : string.Empty;
          bool block = next.Equals("TRY", StringComparison.OrdinalIgnoreCase) || next.Equals("CATCH", StringComparison.OrdinalIgnoreCase);
          ICodeToken[] keyword = tokens.GetRange(i, block ? 2 : 1).ToArray();
          if (type == schema.GetTokenNumber("go"))
            open.Clear();
          else if (type == schema.BeginToken && !NoBlock.Contains(next) || type == schema.GetTokenNumber("case"))
          {
            parents.Add(open.Count > 0 ? open.Peek() : -1);
            open.Push(starts.Count);
            starts.Add(type == schema.BeginToken ? keyword : new[] { tokens[i] });
            stops.Add(null);
          }
          else if (type == schema.EndToken && open.Count > 0 && !next.Equals("CONVERSATION", StringComparison.OrdinalIgnoreCase))
            stops[open.Pop()] = keyword;
        }
        var nodes = new SqlSyntaxNode[starts.Count];
        SqlSyntaxNode found = new SqlSyntaxNode(null, null, null), root = found;
        for (int k = 0; k < nodes.Length; k++)
        {
          nodes[k] = new SqlSyntaxNode(parents[k] < 0 ? root : nodes[parents[k]], starts[k], stops[k]);
          if (ComparePoints(position, starts[k][0].TextSpan.Start) >= 0 && (stops[k] == null || ComparePoints(position, nodes[k].EndPoint) <= 0))
            found = nodes[k];
        }
        return found;
      }
    }
  }
}
