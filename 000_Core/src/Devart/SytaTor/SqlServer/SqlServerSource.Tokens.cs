using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The source as the completion engine reads it (IDbEditorSource): the batch and script state at a position,
  /// and the editor's tokens through SQL Server's tokenizer (SqlServerTokenSourceProvider). A range's tokens are
  /// read from the text cut at its end, so a token the end falls in is cut there too. No parser builds a tree of
  /// the text, so the tree has no nodes.
  /// </summary>
  internal partial class SqlServerSource : IDbEditorSource
  {
    private static readonly SqlServerTokenSourceProvider Tokenizer = new SqlServerTokenSourceProvider();

    public ICodeTree Tree
    {
      get { return EmptyTree.Instance; }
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

    private class EmptyTree : ICodeTree
    {
      internal static readonly EmptyTree Instance = new EmptyTree();

      public ICodeNode GetNode(Point position)
      {
        return null;
      }
    }
  }
}
