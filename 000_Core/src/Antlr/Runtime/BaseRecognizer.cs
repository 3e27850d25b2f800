using System;

namespace Antlr.Runtime
{
  /// <summary>
  /// The tree's own recognizer base (TreeRewriteAdapter, SqlParserBase and the generated parsers
  /// build on it; DfaPredictor reports to it). It keeps the state that a parse shares across its
  /// rules: the follow-set stack that rules push before they call a sub-rule and pop after it
  /// (the caller decrements FollowStackPointer), the failed flag and backtracking level that
  /// speculative parsing uses instead of errors, and the error-recovery flag that keeps one error
  /// from being reported again while the parser resynchronizes.
  /// </summary>
  internal abstract class BaseRecognizer
  {
    private const int InitialFollowStackSize = 100;

    protected TokenBitSet[] Following = new TokenBitSet[InitialFollowStackSize];
    protected int FollowStackPointer = -1;
    protected bool ErrorRecovery;
    protected int LastErrorIndex = -1;
    protected int SyntaxErrors;

    private bool failedValue;
    private int backtrackingValue;

    /// <summary>
    /// Set when a rule fails while backtracking; the rule then returns at once instead of raising
    /// an error.
    /// </summary>
    public bool Failed
    {
      get { return failedValue; }
      set { failedValue = value; }
    }

    /// <summary>
    /// Zero while parsing for real; above zero while a syntactic predicate speculates.
    /// </summary>
    public int BacktrackingLevel
    {
      get { return backtrackingValue; }
      set { backtrackingValue = value; }
    }

    /// <summary>
    /// The stream the recognizer reads; null when none is attached.
    /// </summary>
    public virtual IIntStream GetRecognizer()
    {
      return null;
    }

    public virtual string[] GetTokenNames()
    {
      return null;
    }

    public virtual string GetGrammarFileName()
    {
      return null;
    }

    /// <summary>
    /// Clears the parse state and, when a stream is attached, moves it back to its start.
    /// </summary>
    public virtual void Reset()
    {
      FollowStackPointer = -1;
      ErrorRecovery = false;
      LastErrorIndex = -1;
      SyntaxErrors = 0;
      failedValue = false;
      backtrackingValue = 0;
      IIntStream input = GetRecognizer();
      if (input != null)
        input.Seek2(0);
    }

    /// <summary>
    /// Pushes the follow set of the sub-rule that is about to run.
    /// </summary>
    public void a(TokenBitSet follow)
    {
      if (FollowStackPointer + 1 >= Following.Length)
      {
        TokenBitSet[] grown = new TokenBitSet[Following.Length * 2];
        Array.Copy(Following, grown, Following.Length);
        Following = grown;
      }
      Following[++FollowStackPointer] = follow;
    }

    /// <summary>
    /// Recovers after a reported error: consumes one token when the last error stood at the same
    /// place (so the parser cannot loop), then skips tokens until one that may follow any rule on
    /// the follow stack.
    /// </summary>
    public void a(IIntStream input, RecognitionError error)
    {
      if (LastErrorIndex == input.Index())
        input.Consume();
      LastErrorIndex = input.Index();
      ConsumeUntil(input, ComputeErrorRecoverySet());
    }

    /// <summary>
    /// Reports an error once per recovery: while the parser is still recovering from an earlier
    /// error, further ones are dropped.
    /// </summary>
    public virtual void ReportError(RecognitionError error)
    {
      if (ErrorRecovery)
        return;
      SyntaxErrors++;
      ErrorRecovery = true;
      DisplayRecognitionError(GetTokenNames(), error);
    }

    /// <summary>
    /// Recovers from a token that did not match the expected type: an extra token before the
    /// expected one is dropped, a missing token is taken as present when the next token may follow
    /// it; otherwise the mismatch is raised.
    /// </summary>
    public virtual void Recover(IIntStream input, int type, TokenBitSet follow)
    {
      if (input.LA(2) == type)
      {
        MismatchedTokenException2 unwanted = new MismatchedTokenException2(type, input);
        input.Consume();
        ReportError(unwanted);
        input.Consume();
        return;
      }
      if (IsMissingToken(input, follow))
      {
        ReportError(new MismatchedTokenException2(type, input));
        return;
      }
      throw new MismatchedTokenException2(type, input);
    }

    public virtual void DisplayRecognitionError(string[] tokenNames, RecognitionError e)
    {
      Console.Error.WriteLine(GetErrorHeader(e) + " " + GetErrorMessage(e, tokenNames));
    }

    public virtual string GetErrorMessage(RecognitionError e, string[] tokenNames)
    {
      MismatchedTokenException2 mismatched2 = e as MismatchedTokenException2;
      if (mismatched2 != null)
        return "mismatched input " + GetTokenErrorDisplay(e.GetToken()) + " expecting " + GetTokenName(mismatched2.ExpectedType, tokenNames);
      MismatchedTokenException mismatched = e as MismatchedTokenException;
      if (mismatched != null)
        return "mismatched input " + GetTokenErrorDisplay(e.GetToken()) + " expecting " + GetTokenName(mismatched.ExpectedType, tokenNames);
      MismatchedSetError mismatchedSet = e as MismatchedSetError;
      if (mismatchedSet != null)
        return "mismatched input " + GetTokenErrorDisplay(e.GetToken()) + " expecting set " + mismatchedSet.ExpectedSet;
      if (e is NoViableAltError)
        return "no viable alternative at input " + GetTokenErrorDisplay(e.GetToken());
      return e.Message;
    }

    public virtual string GetErrorHeader(RecognitionError e)
    {
      return "line " + e.GetLine() + ":" + e.GetCharPosition();
    }

    private static string GetTokenErrorDisplay(IToken token)
    {
      if (token == null)
        return "<no token>";
      string text = token.Text;
      if (text == null)
        text = token.Type == -1 ? "<EOF>" : "<" + token.Type + ">";
      return "'" + text.Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "'";
    }

    /// <summary>
    /// Rule trace on entry: the rule's name and index and the current input symbol.
    /// </summary>
    public virtual void RewriteText(string text, int index, object context)
    {
      Trace("enter", text, index, context);
    }

    /// <summary>
    /// Rule trace on exit, the counterpart of RewriteText.
    /// </summary>
    public virtual void RewriteTokenText(string text, int index, object context)
    {
      Trace("exit", text, index, context);
    }

    /// <summary>
    /// The union of the follow sets of every rule on the stack: the tokens at which a resync may
    /// stop.
    /// </summary>
    protected virtual TokenBitSet ComputeErrorRecoverySet()
    {
      TokenBitSet result = new TokenBitSet();
      for (int i = FollowStackPointer; i >= 0; i--)
      {
        if (Following[i] != null)
          result.UnionWith(Following[i]);
      }
      return result;
    }

    protected virtual void ConsumeUntil(IIntStream input, TokenBitSet set)
    {
      int type = input.LA(1);
      while (type != -1 && !set.Contains(type))
      {
        input.Consume();
        type = input.LA(1);
      }
    }

    /// <summary>
    /// A missing token can be assumed when the next token is one that may follow it: in the
    /// given follow set, or (where that set allows the end of the rule, token type 1) in the
    /// follow sets of the enclosing rules.
    /// </summary>
    protected virtual bool IsMissingToken(IIntStream input, TokenBitSet follow)
    {
      if (follow == null)
        return false;
      int next = input.LA(1);
      if (follow.Contains(next))
        return true;
      if (!follow.Contains(1))
        return false;
      for (int i = FollowStackPointer; i >= 0; i--)
      {
        TokenBitSet enclosing = Following[i];
        if (enclosing == null)
          continue;
        if (enclosing.Contains(next))
          return true;
        if (!enclosing.Contains(1))
          return false;
      }
      return false;
    }

    private static string GetTokenName(int type, string[] tokenNames)
    {
      if (type == -1)
        return "EOF";
      if (tokenNames != null && type >= 0 && type < tokenNames.Length)
        return tokenNames[type];
      return type.ToString();
    }

    private void Trace(string direction, string ruleName, int ruleIndex, object inputSymbol)
    {
      Console.Out.Write(direction + " " + ruleName + " " + ruleIndex + " " + inputSymbol);
      if (failedValue)
        Console.Out.Write(" failed");
      if (backtrackingValue > 0)
        Console.Out.Write(" backtracking=" + backtrackingValue);
      Console.Out.WriteLine();
    }
  }
}
