using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The language source of a SQL Server editor (SqlServerLanguageService.CreateSource): it colours the
  /// text through its lexer, reads words and statements from the editor's lines (split at GO lines)
  /// and keeps the server, repository and error provider that the document gives it.
  /// </summary>
  internal partial class SqlServerSource : IDbSource, ICodeSource, IIdentifiedByMoniker, IDisposable
  {
    private readonly SqlServerLanguageService languageService;
    private readonly SqlServerLexer lexer = new SqlServerLexer();
    private readonly SqlScriptState scriptState = new SqlScriptState();
    private readonly List<TextSpan> contours = new List<TextSpan>();
    private readonly List<ScriptTargetProvider> targetProviders = new List<ScriptTargetProvider>();
    private readonly List<ISyntaxTargetProvider> syntaxTargetProviders = new List<ISyntaxTargetProvider>();

    public SqlServerSource(SqlServerLanguageService languageService)
    {
      this.languageService = languageService;
      this.StartParseRule = StartParseRule.SqlScript;
    }

    public event EventHandler Parsed;

    public event EventHandler<EventArgs<bool>> LexerEnabledChanged { add { } remove { } }

    public object CodeColorizer
    {
      get { return this.lexer; }
    }

    public EditorSourceOptions Options
    {
      get { return EditorSourceOptions.HighlightContours | EditorSourceOptions.FragmentParsing; }
    }

    public object Container { get; set; }

    public IList<TextSpan> Contours
    {
      get { return this.contours; }
    }

    public bool IsDirty { get; set; }

    /// <summary>Its parse reads the batches and tokens only and finds no syntax errors.</summary>
    public bool HasSyntaxErrors
    {
      get { return false; }
    }

    /// <summary>The text the source reads when it is no editor's (a script file or string).</summary>
    public ITextBuffer TextBuffer { get; set; }

    public string Moniker { get; set; }

    public StartParseRule StartParseRule { get; set; }

    public IServerInformation ServerInformation { get; set; }

    public IDbDeclarationRepository Repository { get; set; }

    public IErrorProvider ErrorProvider { get; set; }

    public ISqlScriptState ScriptState
    {
      get { return this.scriptState; }
    }

    public bool CanParse
    {
      get { return this.lexer.Strings != null; }
    }

    public Devart.Shell.LanguageService.ILanguageService LanguageService
    {
      get { return this.languageService; }
    }

    private string Line(int index)
    {
      return this.lexer.Strings != null && index >= 0 && index < this.lexer.Strings.Count ? this.lexer.Strings[index] : null;
    }

    /// <summary>Splits the lines into batches at GO lines: the statement contours.</summary>
    public void Parse()
    {
      this.contours.Clear();
      int start = -1;
      int count = this.lexer.Strings == null ? 0 : this.lexer.Strings.Count;
      for (int i = 0; i <= count; i++)
      {
        string line = i < count ? this.Line(i) : null;
        bool go = line == null || string.Equals(line.Trim(), "GO", StringComparison.OrdinalIgnoreCase);
        if (!go && start < 0 && line.Trim().Length > 0)
          start = i;
        if (go && start >= 0)
        {
          int end = i - 1;
          this.contours.Add(new TextSpan(0, start, this.Line(end).Length, end));
          start = -1;
        }
      }
      this.IsDirty = false;
      if (this.Parsed != null)
        this.Parsed(this, EventArgs.Empty);
    }

    public void ParseAsync()
    {
      this.Parse();
    }

    /// <summary>The batches, then the syntax actions of the text (a script file's buffer, else the editor's lines) to the registered targets.</summary>
    public void Parse(ParseOptions options, ISqlScriptState state)
    {
      this.Parse();
      string text = this.lexer.Strings == null && this.TextBuffer != null ? this.TextBuffer.GetText() : this.TextUpTo(new Point(int.MaxValue, int.MaxValue));
      SqlServerScriptReader.Raise(this.syntaxTargetProviders, options, text);
    }

    /// <summary>The word (a name, a variable or a [quoted] name) at the position; empty when there is none.</summary>
    public string GetWord(Point position)
    {
      string line = this.Line(position.Y);
      if (line == null)
        return string.Empty;
      int start = Math.Min(position.X, line.Length);
      int end = start;
      while (start > 0 && IsWordChar(line[start - 1]))
        start--;
      while (end < line.Length && IsWordChar(line[end]))
        end++;
      return line.Substring(start, end - start);
    }

    private static bool IsWordChar(char c)
    {
      return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$' || c == '[' || c == ']';
    }

    public Guid GetLanguageId(Point position)
    {
      return this.languageService.Id;
    }

    public string GetDelimiterStatement(Point position)
    {
      return "GO";
    }

    /// <summary>The batch (between GO lines) that holds the position.</summary>
    public IScriptContext TryGetScriptContext(Point position, TextAction action)
    {
      if (this.IsDirty || this.contours.Count == 0)
        this.Parse();
      if (action == TextAction.ListMembers || action == TextAction.CompleteWord || action == TextAction.ParameterInfo || action == TextAction.QuickInfo)
        foreach (ScriptTargetProvider provider in this.targetProviders.ToArray()) // the completion's requests: the script's scope for its names
          provider.Update(this.Moniker, Tokenizer.GetTokens(this.TextUpTo(new Point(int.MaxValue, int.MaxValue)), true));
      foreach (TextSpan span in this.contours)
        if (span.Start.Y <= position.Y && position.Y <= span.End.Y)
          return new ScriptContext(span, this.scriptState) { Position = position };
      return null;
    }

    public string GetText(IScriptContext context, bool withDelimiter)
    {
      List<string> lines = new List<string>();
      for (int i = context.TextSpan.Start.Y; i <= context.TextSpan.End.Y; i++)
        lines.Add(this.Line(i));
      if (withDelimiter)
        lines.Add("GO");
      return string.Join(Environment.NewLine, lines.ToArray());
    }

    public bool IsActionEnabled(Point position, TextAction action)
    {
      return this.TryGetScriptContext(position, action) != null;
    }

    public ISqlScriptState GetScriptState(Point position, TextAction action)
    {
      return this.scriptState;
    }

    public void RegisterTargetProvider(ScriptTargetProvider provider)
    {
      this.targetProviders.Add(provider);
    }

    public void UnregisterTargetProvider(ScriptTargetProvider provider)
    {
      this.targetProviders.Remove(provider);
    }

    public void RegisterTargetProvider(ISyntaxTargetProvider provider)
    {
      this.syntaxTargetProviders.Add(provider);
    }

    public void UnregisterTargetProvider(ISyntaxTargetProvider provider)
    {
      this.syntaxTargetProviders.Remove(provider);
    }

    /// <summary>The editor disposes its source when it closes: the source lets go of the editor's lines and the target providers.</summary>
    public void Dispose()
    {
      this.lexer.SetStrings(null);
      this.targetProviders.Clear();
      this.syntaxTargetProviders.Clear();
    }

    private class ScriptContext : IScriptContext
    {
      public ScriptContext(TextSpan span, ISqlScriptState state)
      {
        this.TextSpan = span;
        this.State = state;
      }

      public TextSpan TextSpan { get; private set; }

      public ISqlScriptState State { get; private set; }

      /// <summary>Where the context was asked for (a statement's tokens may stop there).</summary>
      public Point? Position { get; set; }

      public StartParseRule StartRule
      {
        get { return StartParseRule.SqlScript; }
      }

      public bool DeclarationExpected
      {
        get { return false; }
      }
    }
  }
}
