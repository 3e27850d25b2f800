/*
 * Builds completion contexts for SQL text at caret positions: ProcessContextsAsync groups entries
 * by position and two helper flags, and ProcessGroupAsync takes each group through a precheck,
 * custom contexts, statement tokenizing, syntax detection and code detection, in that order. Each
 * entry's Status moves from UpdateSyntaxContext to UpdateCodeContext to CodeContextUpdated, and a
 * later step does fresh detection only for entries left in the status that the earlier step set.
 * Entries that get no fresh detection copy their parts from the controller's current context.
 * TryUpdateContextForward and TryUpdateContextBackward instead copy the current context after a
 * one-column move and re-detect only its syntax context.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

namespace ZalbeLiaContexts
{
  internal class SqlCompletionContextProcessor
  {
    /// <summary>
    /// The two TextAction values select statement detection with or without statement bounds,
    /// chosen in GetStatementTokensAsync by the helper's IncludeStatementBorders flag.
    /// </summary>
    private const TextAction StatementWithBounds = (TextAction) 10;
    private const TextAction StatementWithoutBounds = (TextAction) 9;
    /// <summary>
    /// Entries whose controller has this feature are left out of grouping in ProcessContextsAsync
    /// and get no context there.
    /// </summary>
    private const ZalbeLiaFeature SkippedFeature = (ZalbeLiaFeature) 5;

    private IZalbeLiaWindowHost windowHost;
    private IZalbeLiaEnvironmentDescriptor environment;
    private SyntaxContextDetector syntaxContextDetector;
    private CodeContextDetector codeContextDetector;
    private TaskFactory taskFactory;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlCompletionContextProcessor(IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor environment, SyntaxContextDetector syntaxContextDetector, CodeContextDetector codeContextDetector)
    {
      this.windowHost = windowHost;
      this.environment = environment;
      this.syntaxContextDetector = syntaxContextDetector;
      this.codeContextDetector = codeContextDetector;
      // The factory's scheduler runs at most one task at a time.
      LimitedConcurrencyLevelTaskScheduler levelTaskScheduler = new LimitedConcurrencyLevelTaskScheduler(1);
      this.taskFactory = new TaskFactory((TaskScheduler) levelTaskScheduler);
    }

    /// <summary>
    /// Cast through object, so a host CodeSource that is not a Source fails here with an
    /// InvalidCastException.
    /// </summary>
    private Source CodeSource => (Source) (object) this.windowHost.CodeSource;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool PreUpdateCheck(List<ContextProcessData> dataList, Point position)
    {
      bool flag = false;
      foreach (ContextProcessData data in dataList)
      {
        if (data.Helper.PreUpdateCheck(position))
        {
          data.Status = ContextStatus.UpdateSyntaxContext;
          flag = true;
        }
      }
      return flag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CreateCustomContexts(List<ContextProcessData> dataList, Point position)
    {
      bool flag = false;
      foreach (ContextProcessData data in dataList)
      {
        EntireContext customContext = data.Helper.CreateCustomContext(position, this.environment);
        if (customContext != null)
          data.Context = customContext;
        else
        {
          data.Context = null;
          flag = true;
        }
      }
      return flag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FillSyntaxContexts(List<ContextProcessData> dataList, ITokenStreamEx tokens, ISqlScriptState scriptState, bool needCutText)
    {
      List<ContextProcessData> contextProcessDataList = new List<ContextProcessData>(dataList.Count);
      foreach (ContextProcessData data in dataList)
      {
        if (data.Status == ContextStatus.UpdateSyntaxContext && data.Helper.NeedDetectSyntaxContext(data.Context.StatementSpan, data.Context.Position))
          contextProcessDataList.Add(data);
        else
          data.Context.SyntaxContext = data.Controller.CurrentContext != null ? data.Controller.CurrentContext.SyntaxContext : (ISyntaxContext) null;
      }
      if (contextProcessDataList.Count <= 0)
        return;
      this.syntaxContextDetector.FillSyntaxContext(contextProcessDataList, tokens, scriptState, needCutText);
      foreach (ContextProcessData data in contextProcessDataList)
      {
        data.Status = ContextStatus.UpdateCodeContext;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ITokenStreamEx GetScriptTokens(Point start, Point end)
    {
      // The script context is requested with bounds before the tokens are read; its return value
      // is not kept.
      this.CodeSource.GetScriptContext(start, StatementWithBounds);
      return this.CodeSource.GetTokens(start, end, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ITokenStreamEx GetTokens(Point start, Point end, bool includeBounds = true) => this.CodeSource.GetTokens(start, end, includeBounds);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task<Tuple<TextSpan, ITokenStreamEx>> GetStatementTokensAsync(
      Point location,
      bool cutTextToLocation,
      bool includeBounds,
      bool forCodeContext)
    {
      Source source = this.CodeSource;
      IScriptContext scriptContext = await source.GetScriptContextAsync(location, includeBounds ? StatementWithBounds : StatementWithoutBounds);
      TextSpan textSpan = scriptContext != null ? scriptContext.TextSpan : (TextSpan) null;
      bool ansiQuotes = scriptContext != null && scriptContext.State?.AnsiQuotes == true;
      return Tuple.Create<TextSpan, ITokenStreamEx>(textSpan, source.IsErrorLimitExceeded ? (ITokenStreamEx) null : (ITokenStreamEx) new TokenStream(source.GetTokenSource(scriptContext, cutTextToLocation).ConvertQuotedTokens(ansiQuotes), false));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FillCodeContext(
      ContextProcessData data,
      ITokenStreamEx tokens,
      TextSpan statementSpan,
      Point position,
      bool ansiQuotes)
    {
      if (data.Status == ContextStatus.UpdateCodeContext && data.Helper.NeedDetectCodeContext(data.Context.SyntaxContext))
      {
        List<CriteriaInfo> searchCriteria = data.Context.SyntaxContext.SearchCriteria;
        bool flag = searchCriteria != null && searchCriteria.Count > 0;
        // A valid CutOffset replaces the passed tokens with a stream from the statement start up
        // to that offset.
        if (!data.CutOffset.IsInvalidPoint())
          tokens = this.GetScriptTokens(statementSpan.Start, data.CutOffset);
        data.Context.CodeContext = this.codeContextDetector.DetectContext(tokens, this.GetScriptTokens(tokens.EofPosition, new Point(int.MaxValue, int.MaxValue)), position, flag, ansiQuotes, data.Controller.Feature);
        data.Status = ContextStatus.CodeContextUpdated;
      }
      else
      {
        if (data.Controller.CurrentContext != null)
        {
          // When the helper resets the code context, the entry is marked CodeContextUpdated with a
          // null code context; otherwise it copies the current code context and keeps its status.
          if (data.Helper.ResetCodeContext(data.Context.SyntaxContext))
          {
            data.Context.CodeContext = (ICodeContext) null;
            data.Status = ContextStatus.CodeContextUpdated;
            return;
          }
          data.Context.CodeContext = data.Controller.CurrentContext.CodeContext;
        }
        else
          data.Context.CodeContext = (ICodeContext) null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task ProcessGroupAsync(
      List<ContextProcessData> dataList,
      SqlCompletionContextProcessor.ContextKey contextKey)
    {
      Point position = contextKey.Position;
      // Both checks must pass to continue: at least one entry must need a syntax update, and at
      // least one must lack a custom context. Entries whose helper supplied a custom context keep
      // it.
      if (!this.PreUpdateCheck(dataList, position) || !this.CreateCustomContexts(dataList, position))
        return;
      Tuple<TextSpan, ITokenStreamEx> statement = await this.GetStatementTokensAsync(position, contextKey.NeedCutText, contextKey.IncludeBounds, false);
      ITokenStreamEx tokens = statement.Item2;
      TextSpan statementSpan = statement.Item1;
      if (tokens == null)
        return;
      ISqlScriptState scriptState = this.environment.GetScriptState(position);
      // Only entries with no custom context go on to detection.
      dataList = dataList.FindAll(data => data.Context == null);
      // Every entry without a custom context gets a fresh context here.
      foreach (ContextProcessData data in dataList)
      {
        data.Context = new EntireContext();
        data.Context.Position = position;
        data.Context.StatementSpan = statementSpan;
        data.Context.Host = this.windowHost;
        data.Context.Environment = this.environment;
        // RelativePosition starts at the caret; UpdateSyntaxContext later sets it to the entry's
        // absolute position.
        data.RelativePosition = position;
      }
      this.FillSyntaxContexts(dataList, tokens, scriptState, contextKey.NeedCutText);
      foreach (ContextProcessData data in dataList)
      {
        // Tokens are fetched again for each entry, with the same position and flags as the first
        // call.
        Tuple<TextSpan, ITokenStreamEx> codeStatement = await this.GetStatementTokensAsync(position, contextKey.NeedCutText, contextKey.IncludeBounds, true);
        this.FillCodeContext(data, codeStatement.Item2, codeStatement.Item1, position, scriptState.AnsiQuotes);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task ProcessContextsAsync(List<ContextProcessData> dataList)
    {
      Dictionary<SqlCompletionContextProcessor.ContextKey, List<ContextProcessData>> groups = new Dictionary<SqlCompletionContextProcessor.ContextKey, List<ContextProcessData>>();
      foreach (ContextProcessData data in dataList)
      {
        // A group key is position plus both helper flags, so two entries at one point land in
        // separate groups if they differ in either flag. Groups are awaited one after another,
        // never at the same time.
        if (data.Controller.Feature != SkippedFeature && data.Helper != null)
        {
          SqlCompletionContextProcessor.ContextKey key = new SqlCompletionContextProcessor.ContextKey(data.AbsolutePosition, data.Helper.NeedCutTextToPosition, data.Helper.IncludeStatementBorders);
          List<ContextProcessData> contextProcessDataList;
          if (!groups.TryGetValue(key, out contextProcessDataList))
            groups[key] = contextProcessDataList = new List<ContextProcessData>();
          contextProcessDataList.Add(data);
        }
      }
      foreach (KeyValuePair<SqlCompletionContextProcessor.ContextKey, List<ContextProcessData>> group in groups)
        await this.ProcessGroupAsync(group.Value, group.Key);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateSyntaxContext(ContextProcessData data, bool forward)
    {
      ISyntaxContext syntaxContext = data.Context.SyntaxContext;
      if (syntaxContext == null)
        return;
      Point absolutePosition = data.AbsolutePosition;
      Point end = syntaxContext.End;
      end.X += forward ? 1 : -1;
      if (new TextSpan(syntaxContext.Start, end).Contains(absolutePosition) == 0)
      {
        ITokenStreamEx tokens = this.GetTokens(syntaxContext.Start, end);
        data.RelativePosition = absolutePosition;
        ISqlScriptState scriptState = this.environment.GetScriptState(absolutePosition);
        this.syntaxContextDetector.FillSyntaxContext(new List<ContextProcessData>()
        {
          data
        }, tokens, scriptState, false);
        SyntaxContext syntaxContext1 = data.Context.SyntaxContext as SyntaxContext;
        if (syntaxContext1 != null && syntaxContext1.Start == syntaxContext.Start)
          syntaxContext1.StoreInitialData(syntaxContext);
        else
          data.Context.SyntaxContext = (ISyntaxContext) null;
      }
      else
        data.Context.SyntaxContext = (ISyntaxContext) null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TryUpdateContext(ContextProcessData data, Point position, bool forward)
    {
      EntireContext currentContext = data.Controller.CurrentContext;
      if (currentContext != null)
      {
        data.Context = new EntireContext(currentContext);
        data.Context.Position = position;
        this.UpdateSyntaxContext(data, forward);
      }
      if (currentContext != null && data.Context.SyntaxContext != null)
        return false;
      data.Context = (EntireContext) null;
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TryUpdateContextForward(ContextProcessData data, Point position)
    {
      return this.TryUpdateContext(data, position, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TryUpdateContextBackward(ContextProcessData data, Point position)
    {
      return this.TryUpdateContext(data, position, false);
    }

    /// <summary>
    /// Key for grouping in ProcessContextsAsync; it overrides Equals and GetHashCode over all three
    /// fields so that equal keys share one dictionary entry.
    /// </summary>
    private struct ContextKey
    {
      public Point Position;
      public bool NeedCutText;
      public bool IncludeBounds;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ContextKey(Point position, bool needCutText, bool includeBounds)
      {
        this.Position = position;
        this.NeedCutText = needCutText;
        this.IncludeBounds = includeBounds;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override int GetHashCode() => this.Position.GetHashCode() ^ this.NeedCutText.GetHashCode() << 29 ^ this.IncludeBounds.GetHashCode() << 30;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override bool Equals(object obj)
      {
        bool flag = false;
        // Any object that is not a ContextKey, null included, is unequal.
        if (obj is SqlCompletionContextProcessor.ContextKey)
        {
          SqlCompletionContextProcessor.ContextKey other = (SqlCompletionContextProcessor.ContextKey) obj;
          flag = this.Position.Equals((object) other.Position) && this.NeedCutText == other.NeedCutText && this.IncludeBounds == other.IncludeBounds;
        }
        return flag;
      }
    }
  }
}
