using System.Collections;
using Antlr.Runtime;

namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The recognizer members of SqlParserBase under the names that the pieces of the generated
  /// Sql92 parser (global SqlExpressionParser) call them: the obfuscated set (cpa, bof, h, cnv,
  /// cnx...), the runtime-style set (input, Match, failed, backtracking, PushFollow,
  /// followStackPointer...) and the set of the later pieces (Input, BacktrackLevel, FollowDepth...).
  /// Each name reads or sets the one state that BaseRecognizer keeps. The code-completion hooks
  /// (expected tokens, follow sets reached, decision misses) go to SqlParserBase's On* hooks, and
  /// the grammar's actions go to SqlParserActions through eMethodCallback.
  /// </summary>
  internal abstract partial class SqlParserBase
  {
    /// <summary>
    /// The completion state a parse runs in; the statement parser runs in the normal one (0), in
    /// which the grammar's actions build nodes and the completion trackers are released.
    /// </summary>
    public struct CompletionMode
    {
      private int value;

      public static implicit operator int(CompletionMode mode) => mode.value;

      public static bool operator !(CompletionMode mode) => mode.value == 0;
    }

    private CompletionMode completionMode;

    /// <summary>
    /// True while the expected-token lists of code completion are not collected (the statement
    /// parser never collects them).
    /// </summary>
    protected bool CompletionDisabled = true;

    // The token stream.
    protected ITokenStream cpa => Tree;
    protected ITokenStream input => Tree;
    protected ITokenStream Input => Tree;

    // The failed flag of a speculative parse.
    protected bool h { get { return Failed; } set { Failed = value; } }
    protected bool failed { get { return Failed; } set { Failed = value; } }

    // The error-recovery flag that keeps one error from being reported twice.
    protected bool g { get { return ErrorRecovery; } set { ErrorRecovery = value; } }

    // The backtracking level.
    protected int cnv { get { return BacktrackingLevel; } set { BacktrackingLevel = value; } }
    protected int backtracking { get { return BacktrackingLevel; } set { BacktrackingLevel = value; } }
    protected int Backtracking { get { return BacktrackingLevel; } set { BacktrackingLevel = value; } }
    protected int BacktrackLevel { get { return BacktrackingLevel; } set { BacktrackingLevel = value; } }

    // The follow stack's top, which the caller lowers after each sub-rule.
    protected int cnx { get { return FollowStackPointer; } set { FollowStackPointer = value; } }
    protected int followStackPointer { get { return FollowStackPointer; } set { FollowStackPointer = value; } }
    protected int FollowDepth { get { return FollowStackPointer; } set { FollowStackPointer = value; } }
    protected int FollowPointer { get { return FollowStackPointer; } set { FollowStackPointer = value; } }

    // The completion mode.
    protected CompletionMode cnj => completionMode;
    protected CompletionMode errorRecovery => completionMode;
    protected CompletionMode parseMode => completionMode;
    protected int CompletionState => completionMode;
    protected int ExpectationMode => completionMode;
    protected ErrorMode ErrorMode => (ErrorMode)(int)completionMode;
    protected RecoveryState RecoveryMode => (RecoveryState)(int)completionMode;
    protected ParserMode ParseMode => (ParserMode)(int)completionMode;

    // Whether the expected-token lists are skipped.
    protected bool cnl => CompletionDisabled;
    protected bool ExpectedTokensDisabled => CompletionDisabled;
    protected bool ExpectationsDisabled => CompletionDisabled;
    protected bool SuppressCompletion => CompletionDisabled;
    protected bool skipExpectedTokens => CompletionDisabled;
    protected bool fastMode => CompletionDisabled;
    protected bool IsBacktracking => CompletionDisabled;

    // The keyword table.
    protected CharTable cnf { get { return Lexicon; } set { Lexicon = value; } }

    // The backtracking levels at which a nested rule began, and the nesting depth of a rule.
    protected System.Collections.Generic.Stack<int> cnn => NestingLevels;
    protected int cnm;

    // The prediction automaton of the decision that one token cannot settle.
    protected Dfa Helper;

    // The rule memo (one dictionary a rule), which the parser sizes to its rule count.
    protected IDictionary[] m;

    // The completion trackers, released at the outermost level.
    protected readonly RuleTracker cnk = new RuleTracker();
    protected RuleTracker CompletionTracker => cnk;
    protected RuleTracker ruleTracker => cnk;
    protected RuleTracker ErrorTracker => cnk;
    protected RuleTracker Contexts => cnk;
    protected RuleTracker Tracer => cnk;
    protected RuleTracker ruleMemo => cnk;
    protected RuleTracker cno => cnk;

    /// <summary>
    /// Matches the current token against the expected type and consumes it; on a mismatch it
    /// fails a speculative parse, or recovers (reporting the error) when parsing for real.
    /// </summary>
    protected void Match(IIntStream stream, int type, TokenBitSet follow)
    {
      if (stream.LA(1) == type)
      {
        stream.Consume();
        ErrorRecovery = false;
        Failed = false;
        return;
      }
      if (BacktrackingLevel > 0)
      {
        Failed = true;
        return;
      }
      Recover(stream, type, follow);
    }

    protected void bof(IIntStream stream, int type, TokenBitSet follow) => Match(stream, type, follow);

    protected void PushFollow(TokenBitSet follow) => a(follow);

    // Consumes the current token (a matched token set).
    protected void f2() => TokenStream.Consume();
    protected void Consume() => TokenStream.Consume();
    protected void ConsumeToken() => TokenStream.Consume();

    // Reports an error.
    protected void bid(RecognitionError e) => ReportError(e);
    protected void a(RecognitionError e) => ReportError(e);
    protected void RaiseError(RecognitionError e) => ReportError(e);
    protected void SetError(RecognitionError e) => ReportError(e);
    protected void ReportParseError(RecognitionError e) => ReportError(e);
    protected void Recover(IIntStream stream, RecognitionError e) => a(stream, e);

    // The token type at a lookahead position, with keywords taken as names where tokenSet allows.
    protected int a(int index, int[] tokenSet) => MatchTokenIn(index, tokenSet);
    protected int ResolveToken(int index, int[] tokenSet) => MatchTokenIn(index, tokenSet);
    protected int CompletionToken(int index, int[] tokenSet) => MatchTokenIn(index, tokenSet);
    protected int CompletionLA(int index, int[] tokenSet) => MatchTokenIn(index, tokenSet);
    protected int LookupTokenType(int index, int[] tokenSet) => MatchTokenIn(index, tokenSet);
    protected int PickToken(int index, int[] tokenSet) => MatchTokenIn(index, tokenSet);
    protected int PredictToken(int index, int[] tokenSet) => MatchTokenIn(index, tokenSet);
    protected int PredictToken(int index, int[] tokenSet, int[] matchSet) => MatchTokenIn(index, tokenSet, matchSet);
    protected int CompletionLA(int index, int[] tokenSet, int[] matchSet) => MatchTokenIn(index, tokenSet, matchSet);
    protected int a(int index, int[] tokenSet, int[] matchSet) => MatchTokenIn(index, tokenSet, matchSet);
    protected int LookAhead(int index, int[] tokenSet, int[] matchSet) => MatchTokenIn(index, tokenSet, matchSet);
    protected int PeekTokenType(int index, int[] tokenSet, int[] matchSet) => MatchTokenIn(index, tokenSet, matchSet);

    // Code completion: the tokens expected at a decision.
    protected void a(int decision, int[] tokens, bool optional) => OnOptionalTokens(decision, tokens, optional);
    protected void ExpectTokens(int decision, int[] tokens, bool optional) => OnOptionalTokens(decision, tokens, optional);
    protected void TrackExpected(int decision, int[] tokens, bool optional) => OnOptionalTokens(decision, tokens, optional);
    protected void TraceExpected(int decision, int[] tokens, bool optional) => OnOptionalTokens(decision, tokens, optional);
    protected void TrackExpectedTokens(int decision, int[] tokens, bool optional) => OnOptionalTokens(decision, tokens, optional);

    // Code completion: a decision that found no alternative for the current token.
    protected void a(int decision, bool value) => OnFlagChanged(decision, value);
    protected void TrackExpected(int decision, bool value) => OnFlagChanged(decision, value);
    protected void TraceDecision(int decision, bool value) => OnFlagChanged(decision, value);
    protected void SkipAlternative(int decision, bool value) => OnFlagChanged(decision, value);
    protected void MarkCompletion(int decision, bool value) => OnFlagChanged(decision, value);
    protected void MarkError(int decision, bool value) => OnFlagChanged(decision, value);
    protected void CloseExpectation(int decision, bool value) => OnFlagChanged(decision, value);

    // Code completion: the follow set reached after a sub-rule.
    protected void a(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);
    protected void TraceFollow(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);
    protected void AfterRule(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);
    protected void RecordFollow(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);
    protected void ExpectFollow(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);
    protected void ExpectSet(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);
    protected void LeaveRule(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);
    protected void TrackFollow(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);
    protected void RecordMatchedSet(int decision, TokenBitSet follow) => OnFollowSetMismatch(decision, follow);

    // Code completion: the context saved at a backtracking level.
    protected void a(RuleTracker.Marker marker) { }
    protected void SetErrorMarker(RuleTracker.Marker marker) { }
    protected void RestoreContext(RuleTracker.Marker marker) { }
    protected void RestoreState(RuleTracker.Marker marker) { }

    // The grammar's actions.
    protected T a<T>(f action, object[] args) => Evaluate<T>(ToCallback(action), args);
    protected void b(f action, object[] args) => Execute(ToCallback(action), args);
    protected void b(ParserAction action, object[] args) => Execute(ToCallback(action), args);
    protected void RunAction(ParserActionKind action, object[] args) => Execute((eMethodCallback)(int)action, args);
    protected T a<T>(ParserAction action, object[] args) => Evaluate<T>(ToCallback(action), args);
    protected void Execute(ParserAction action, object[] args) => Execute(ToCallback(action), args);
    protected T Execute<T>(ParserAction action, object[] args) => Evaluate<T>(ToCallback(action), args);
    protected void ApplyAction(ParserAction action, object[] args) => Execute(ToCallback(action), args);
    protected T CreateNode<T>(ParserAction action, object[] args) => Evaluate<T>(ToCallback(action), args);
    protected void ExecuteAction(ParserActionKind action, object[] args) => Execute((eMethodCallback)(int)action, args);
    protected T RunAction<T>(ParserActionKind action, object[] args) => Evaluate<T>((eMethodCallback)(int)action, args);
    protected void ExecuteCommand(ParserCommand command, object[] args) => Execute((eMethodCallback)(int)command, args);
    protected T GetResult<T>(ParserCommand command, object[] args) => Evaluate<T>((eMethodCallback)(int)command, args);

    private static eMethodCallback ToCallback(f action)
    {
      switch ((int)action)
      {
        case 2: return eMethodCallback.CreateDbObject;
        case 5: return eMethodCallback.CreateDbName;
        case 6: return eMethodCallback.CreateQueryExpr;
        case 9: return eMethodCallback.CreateParm;
        case 12: return eMethodCallback.CreateScoping;
        default: return eMethodCallback.CreateDbObjectQue;
      }
    }

    private static eMethodCallback ToCallback(ParserAction action)
    {
      switch (action)
      {
        case ParserAction.EnterRule: return eMethodCallback.CreateDbObjectQue;
        case ParserAction.LeaveRule: return eMethodCallback.CreateDbName;
        case ParserAction.BeginStatement: return eMethodCallback.CreateCmdAnalyzer;
        case ParserAction.EndStatement: return eMethodCallback.GetResult;
        case ParserAction.BeginScope: return eMethodCallback.StatementStart;
        case ParserAction.CreateNode:
        case ParserAction.CreateExpression: return eMethodCallback.CreateDbObject;
        case ParserAction.CreateClause:
        case ParserAction.CreateClauseNode: return eMethodCallback.CreateParm;
        case ParserAction.CreateParenthesized: return eMethodCallback.CreateScoping;
        case ParserAction.CreateAlias: return eMethodCallback.CreateAli;
        default: return eMethodCallback.AddStatement;
      }
    }

    // Token texts, and the text of a scope of tokens.
    protected string d(int t) => GetText(t);
    protected string GetTokenText(int t) => GetText(t);
    protected string TokenText(int t) => GetText(t);
    protected string TokenText(IToken token) => GetText(token);
    protected string GetPrecedingText(int t) => GetText(t);
    public static string a(string separator, params object[] values) => Join(separator, values);
    public static string JoinText(string separator, params object[] values) => Join(separator, values);
    public static string FormatText(string separator, params object[] values) => Join(separator, values);

    /// <summary>
    /// Whether the rule at the current position was already tried at this backtracking level (the
    /// memo keeps no entries, so every rule is parsed again).
    /// </summary>
    protected void f3() => PushScope();
    protected void e(bool excludeDelimiter) => SetScopeEnd(excludeDelimiter);
    protected string a(bool excludeDelimiter, bool tail) => GetScopedText(excludeDelimiter, tail);

    protected bool IsRuleMemoized(int[] rules) => false;
    protected bool a(int[] rules) => IsRuleMemoized(rules);

    /// <summary>
    /// The completion context kept for each backtracking level; the statement parser keeps none.
    /// </summary>
    protected internal class RuleTracker
    {
      public class Marker
      {
      }

      public Marker b(int level) => null;
      public Marker GetMarker(int level) => null;
      public Marker Get(int level) => null;
      public void cqj(int level) { }
      public void Release(int level) { }
      public void Flush(int level) { }
      public void Store(int level) { }
      public void Trace(int level) { }
      public void Trace(bool failed, int level) { }
      public void Commit(int level) { }
      public Marker Snapshot(int level) => null;
      public void Trace(string rule, int start, int level) { }
      public void c() { }
    }
  }
}
