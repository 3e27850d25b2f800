/*
 * Works out the code-completion context at the caret for SQL text. DetectContext parses the tokens
 * up to the caret with this object attached as the parser's action target. The parser's DoAction
 * and OnSyntaxError callbacks then build shared state: a stack of named priority scopes, a stack
 * of base contexts with depths, and branches of action nodes, each holding the tokens that may
 * follow a position. BeginMergeActions and StartNewActionsBranch fork branches, and
 * EndMergeActions folds them back. After the parse, CollectKeywords turns the nodes at the caret
 * into keyword items, expanded into multi-word phrases for member lists, and DetectContext wraps
 * them with the top base context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using Antlr.Runtime;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Implements ISyntaxActionTargetEx so the parser can call back into it during ParseUpToCaret.
  /// State lives in fields across callbacks and calls, so overlapping DetectContext calls on one
  /// instance would share it.
  /// </summary>
  public class CodeContextDetector : ISyntaxActionTargetEx
  {
    private IIocContainer FContainer;
    private IDbLanguageService FLanguageService;
    private IZalbeLiaFactory FContextFactory;
    private ISqlParser FParser;
    private SqlSyntaxSchema FSyntSchema;
    private bool supportsClauseComplete;
    private bool changeseek;
    /// <summary>
    /// Caret of the current parse; ClampToCaret maps later positions onto it and IsBeforeCaret
    /// tests against it.
    /// </summary>
    private Point FSeekCaret;
    /// <summary>
    /// Set by AddActionNode when it rejects a pending node, so the matching CompletePendingNode
    /// call is ignored; cleared by the next AddActionNode.
    /// </summary>
    private bool fReparse;
    /// <summary>
    /// Branch receiving nodes right now: the root scope, or the branch opened by the latest
    /// StartNewActionsBranch.
    /// </summary>
    private ParseBranch fScope;
    private ICodeFormatter formatter;
    /// <summary>
    /// Named scopes opened and closed by the parser; GetKeywordsComparer picks the one enclosing
    /// the caret.
    /// </summary>
    private Stack<PendingScope> knownContexts = new Stack<PendingScope>();
    /// <summary>
    /// Entries are pushed in non-decreasing position order with growing depth, and only at or
    /// before the caret.
    /// </summary>
    private Stack<ScopeEntry> baseContexts = new Stack<ScopeEntry>();
    private ParseBranch scope = new ParseBranch();
    /// <summary>
    /// One list of sibling branches per nested merge level.
    /// </summary>
    private Stack<List<ParseBranch>> mergeScopes = new Stack<List<ParseBranch>>();
    /// <summary>
    /// Non-null only between StartNewActionsBranch and EndMergeActions; holds depths from
    /// GetBaseContextDepth that EndBaseContext pops in reverse order.
    /// </summary>
    private Stack<int> lastStackSizes;
    /// <summary>
    /// When true, CompletePendingNode may prepend token 1 to a finished node; reset to true per
    /// parse and toggled by two action ids.
    /// </summary>
    private bool skip = true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CodeContextDetector(IIocContainer container, IZalbeLiaFactory contextFactory, IDbLanguageService languageService)
    {
      FContainer = container;
      FContextFactory = contextFactory;
      FLanguageService = languageService;
      // Parser and formatter are created once and reused on every DetectContext call.
      FParser = languageService.CreateParser();
      formatter = languageService.CreateFormatter();
      FSyntSchema = (SqlSyntaxSchema)languageService.SyntaxSchema;
      fScope = scope;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ICodeContext DetectContext(ITokenStreamEx cuttedStream, ITokenStreamEx tokensAfter, Point positionInText, bool isIdentifierTyping, bool ansiQuotes, ZalbeLiaFeature feature)
    {
      // Parsing fills fScope, the context stacks and the flags through DoAction callbacks;
      // everything below reads that state.
      ParseUpToCaret(positionInText, cuttedStream, ansiQuotes);
      // tokensAfter.LA(1) is the first token after the caret, used to trim multi-word phrases.
      CompletionModel.KeywordSortList ctx = CollectKeywords(positionInText, tokensAfter.LA(1), feature);
      // The top base context is used only when a collected token set the pending flag, or for
      // quick info; otherwise the context gets an empty base name.
      var why = baseContexts.Count > 0 && (ctx.GetPending() || feature == ZalbeLiaFeature.QuickInfo) ? baseContexts.Peek() : null;
      string baseName = why != null ? why.name : string.Empty;
      var tx = FContextFactory.CreateContext(baseName);
      tx.Keywords = Algorithms.TypedAs<Devart.SytaTor.ICompletionItem>(ctx);
      tx.SetProperty("Supported", IsSupported(ctx));
      tx.SetProperty("SupportsClauseComplete", supportsClauseComplete && !isIdentifierTyping);
      // Only ever raises the flag; a context the factory already flagged is left as is.
      if (ctx.DeclarationExpected && !ZalbeLiaExtensionUtils.GetFlag(tx, "DeclarationExpected"))
        tx.SetProperty("DeclarationExpected", ctx.DeclarationExpected);
      if (why != null && why.typeFilter != null)
        ((CodeContext)tx).AddType(why.typeFilter, null, null, why.scopeFilter, null);
      // Cleared per call so the next call starts from an empty base-context stack.
      baseContexts.Clear();
      supportsClauseComplete = false;
      return tx;
    }

    /// <summary>
    /// True for three specific token ids; CollectKeywords ORs the result over all collected tokens
    /// into the list's pending flag.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsPendingToken(int a)
    {
      switch (a)
      {
        case 13:
        case 17:
          return true;
      }
      return a == 43;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseUpToCaret(Point a, ITokenStreamEx c, bool d)
    {
      FSeekCaret = a;
      // Reset per parse so values from a previous call don't leak into node creation.
      changeseek = false;
      skip = true;
      SqlParser e = (SqlParser)FParser;
      e.ScriptState.AnsiQuotes = d;
      e.TokenStream = c;
      ParseOptions f = ParseOptions.Default;
      f.Mode = ParseMode.ThrowIfError;
      f.Request = ParseRequest.GetAssists;
      // Attached only for this parse; finally detaches it even when Parse throws, so the parser
      // keeps no stale target.
      FParser.AddActionTarget(this);
      try
      {
        FParser.Parse(e.ScriptState, f);
      }
      finally
      {
        FParser.RemoveActionTarget(this);
      }
    }

    /// <summary>
    /// Pops known scopes from the newest down until one starts at or before a and either ends at or
    /// after it or is still open; non-matching popped scopes are discarded. Returns that scope's
    /// comparer from IKeywordsPriorityManager, or null when no scope matches or no manager is
    /// registered. Example: a scope at (1,0) closed at (1,9) under an open one at (2,0); caret
    /// (2,4) matches the open one at once.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IComparer<int> GetKeywordsComparer(Point a)
    {
      PendingScope ctx = null;
      while (knownContexts.Count > 0)
      {
        var b = knownContexts.Pop();
        if (PointComparer.ComparePoints(b.GetStartPoint(), a) <= 0 && (PointComparer.ComparePoints(b.GetEndPoint(), a) >= 0 || !b.IsClosed()))
        {
          ctx = b;
          break;
        }
      }
      IComparer<int> comparer = null;
      if (ctx != null && FContainer.IsRegistered<IKeywordsPriorityManager>())
      {
        comparer = FContainer.Resolve<IKeywordsPriorityManager>().GetComparer(ctx.GetScopeName());
      }
      return comparer;
    }

    /// <summary>
    /// Each node's tokens form one sort group, bracketed by MarkSortStart and SortNewKeywords.
    /// Keyword items are added only for ListMembers and Code; other features still get the pending
    /// and DeclarationExpected flags.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private CompletionModel.KeywordSortList CollectKeywords(Point a, int c, ZalbeLiaFeature d)
    {
      var b = CollectNodesAtCaret(a);
      var k = GetKeywordsComparer(a);
      var result = new CompletionModel.KeywordSortList(FContextFactory, k);
      var textCase = formatter.Options.GetValue<TextCase>("TextCase_Keyword");
      bool f = d == ZalbeLiaFeature.ListMembers || d == ZalbeLiaFeature.Code;
      // Phrase tracking is done only for member lists; a null index also skips ExpandPhrases.
      PhraseIndex tokenscans = d == ZalbeLiaFeature.ListMembers ? new PhraseIndex(c) : null;
      foreach (ActionNode cx in b)
      {
        int[] hh = cx.tokens;
        result.MarkSortStart();
        foreach (int curToken in hh)
        {
          if (f)
          {
            // Phrases are collected for every token, not only keywords.
            tokenscans?.CollectPhrases(cx, curToken);
            // Hidden tokens and duplicates across nodes are skipped; the first node offering a
            // token wins.
            if (FSyntSchema.IsKeyword(curToken) && !FSyntSchema.IsHidden(curToken) && !result.ContainsToken(curToken))
            {
              result.AddKeyword(CreateKeywordItem(textCase, curToken));
            }
          }
          // Both flags accumulate over all nodes, so one matching token anywhere sets them.
          result.SetPending(result.GetPending() | IsPendingToken(curToken));
          result.DeclarationExpected |= curToken == 44;
        }
        result.SortNewKeywords();
      }
      result.W4HHIDOF4i();
      if (tokenscans != null)
      {
        ExpandPhrases(result, tokenscans, textCase);
      }
      return result;
    }

    /// <summary>
    /// Pops the root scope's nodes from the newest down, dropping those after the caret. The first
    /// node at or before the caret fixes a position; further nodes are taken only while they share
    /// it, so the result holds the nodes at the latest position not past the caret. A node with
    /// stopsCollection ends the scan untaken. Example: top-down (5,2),(3,4),(3,4),(2,0) with caret
    /// (4,0) yields both (3,4) nodes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<ActionNode> CollectNodesAtCaret(Point a)
    {
      Point? b;
      try
      {
        b = null;
        var ret = new List<ActionNode>();
        while (scope.GetCount() > 0)
        {
          ActionNode x = scope.PopNode();
          if (x.position.Y < a.Y || x.position.Y == a.Y && x.position.X <= a.X)
          {
            if (x.stopsCollection)
            {
              break;
            }
            if (!b.HasValue)
            {
              b = x.position;
            }
            else if (x.position != b.Value)
            {
              break;
            }
            ret.Add(x);
          }
        }
        return ret;
      }
      finally
      {
        // Runs even if popping throws, so the next parse starts with an empty branch.
        fScope.Reset();
      }
    }

    /// <summary>
    /// True when the node lies strictly after c in line-then-column order.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsAfter(ActionNode a, Point c)
    {
      Point b = a.position;
      return b.Y > c.Y || b.Y == c.Y && b.X > c.X;
    }

    /// <summary>
    /// Display text is the schema's ANTLR token name with single quotes trimmed, recased by the
    /// formatter. Two or more tokens become one multi-word item whose id and categories come from
    /// the first token.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private KeywordItem CreateKeywordItem(TextCase a, params int[] phrase)
    {
      if (phrase.Length > 1)
      {
        var wordsaggregated = new string[phrase.Length];
        for (int curIndex = 0; curIndex < phrase.Length; curIndex++)
        {
          wordsaggregated[curIndex] = formatter.FormatWordCase(FSyntSchema.AntlrTokenNames[phrase[curIndex]].Trim('\''), a);
        }
        return new KeywordItems.MultiWordKeywordItem(phrase[0], wordsaggregated, FSyntSchema.GetTokenCategories(phrase[0]));
      }
      return new KeywordItem(phrase[0], formatter.FormatWordCase(FSyntSchema.AntlrTokenNames[phrase[0]].Trim('\''), a), FSyntSchema.GetTokenCategories(phrase[0]));
    }

    /// <summary>
    /// Positions past the caret collapse onto it; e.g. caret (4,3) maps (6,0) to (4,3) and leaves
    /// (4,1) alone.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private Point ClampToCaret(Point a)
    {
      if (PointComparer.ComparePoints(a, FSeekCaret) <= 0)
      {
        return a;
      }
      return FSeekCaret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsBeforeCaret(Point a)
    {
      // Inclusive: a position equal to the caret counts as before it.
      return a.Y < FSeekCaret.Y || a.Y == FSeekCaret.Y && !(a.X > FSeekCaret.X);
    }

    /// <summary>
    /// Allows a push when the stack is empty or its top lies at or before a, keeping position
    /// order; c returns the current top or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CanPushBaseContext(Point a, out ScopeEntry c)
    {
      c = null;
      if (baseContexts.Count > 0)
      {
        c = baseContexts.Peek();
      }
      return c == null || c.position.Y < a.Y || c.position.Y == a.Y && !(c.position.X > a.X);
    }

    /// <summary>
    /// Returns the top depth, 0 when empty; inside a merge branch the value is also stacked for
    /// EndBaseContext, which then pops it instead of using its own argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int GetBaseContextDepth()
    {
      int num = baseContexts.Count > 0 ? baseContexts.Peek().depth : 0;
      if (lastStackSizes != null)
      {
        lastStackSizes.Push(num);
      }
      return num;
    }

    /// <summary>
    /// Closed scopes on top are discarded first, so the new scope sits above the nearest still-open
    /// one.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BeginKnownContext(string a, Point c)
    {
      while (knownContexts.Count > 0 && knownContexts.Peek().IsClosed())
      {
        knownContexts.Pop();
      }
      knownContexts.Push(new PendingScope(a, c));
    }

    /// <summary>
    /// Closes the top scope at a; with no scope the call does nothing. Closed scopes stay until
    /// BeginKnownContext or GetKeywordsComparer removes them.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EndKnownContext(Point a)
    {
      if (knownContexts.Count > 0)
      {
        PendingScope b = knownContexts.Peek();
        b.SetEndPoint(a);
        b.SetClosed(true);
      }
    }

    /// <summary>
    /// Pushes one level deeper than the top, or at depth 1 on an empty stack, only if c is at or
    /// before the caret and not before the top's position.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushBaseContext(string a, Point c)
    {
      ScopeEntry why = null;
      if (IsBeforeCaret(c) && CanPushBaseContext(c, out why))
      {
        int num = why != null ? why.depth + 1 : 1;
        why = new ScopeEntry(c, a, num);
        baseContexts.Push(why);
      }
    }

    /// <summary>
    /// Pushes the top entry's name one level deeper at the clamped a[0]; needs a non-empty stack.
    /// Optional a[1] and a[2] become the type and scope filters, null when not BitSets;
    /// DetectContext passes them to AddType.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PushDerivedBaseContext(object[] a)
    {
      Point point = ClampToCaret((Point)a[0]);
      ScopeEntry why = null;
      if (IsBeforeCaret(point) && baseContexts.Count > 0 && CanPushBaseContext(point, out why))
      {
        int num = why.depth + 1;
        var v = new ScopeEntry(point, why.name, num);
        if (a.Length > 1)
        {
          v.typeFilter = a[1] as BitSet;
          if (a.Length > 2)
          {
            v.scopeFilter = a[2] as BitSet;
          }
        }
        baseContexts.Push(v);
      }
    }

    /// <summary>
    /// With a false, removes only the top entry. With a true and c &gt;= 0, removes entries deeper
    /// than c, and those at depth c as well when d is set; a negative c removes nothing. Example:
    /// depths 1,2,3 with c=1 leave depth 1 when d is false and empty the stack when d is true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PopBaseContexts(bool a, int c, bool d)
    {
      if (baseContexts.Count > 0)
      {
        if (!a)
        {
          baseContexts.Pop();
          return;
        }
        if (c >= 0)
        {
          ScopeEntry why = null;
          while (baseContexts.Count > 0)
          {
            why = baseContexts.Peek();
            if (why.depth <= c && (!d || why.depth != c))
            {
              break;
            }
            baseContexts.Pop();
          }
        }
      }
    }

    /// <summary>
    /// With arguments, the target depth is the value saved by GetBaseContextDepth inside a merge
    /// branch, else a[0]; a[1] optionally makes the pop include that depth. With no arguments only
    /// the top entry is removed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EndBaseContext(object[] a)
    {
      bool flag = a.Length != 0;
      bool flag1 = false;
      int num;
      if (flag)
      {
        num = lastStackSizes != null ? lastStackSizes.Pop() : (int)a[0];
        if (a.Length > 1)
        {
          flag1 = (bool)a[1];
        }
        PopBaseContexts(flag, num, flag1);
      }
      else if (baseContexts.Count > 0)
      {
        num = baseContexts.Peek().depth - 1;
        PopBaseContexts(flag, num, flag1);
      }
    }

    /// <summary>
    /// Finalises the pending node on top of the branch when it sits at a; ignored after
    /// AddActionNode rejected a pending node, or when the top is not pending or lies elsewhere.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CompletePendingNode(Point a, bool c)
    {
      if (fReparse)
      {
        return;
      }
      ActionNode va = fScope.PeekNode();
      if (va.isPending && va.position == a)
      {
        fScope.PopNode();
        va.isPending = false;
        // With c and skip set and tokens that don't start with 1, token 1 is prepended, making
        // IsEmptyOrMarked true; e.g. {7,9} becomes {1,7,9}.
        if (!va.IsEmptyOrMarked() & c && skip)
        {
          int[] vb = va.tokens;
          int vc = vb.Length;
          int[] vd = new int[vc + 1];
          Array.Copy(vb, 0, vd, 1, vc);
          vd[0] = 1;
          va.tokens = vd;
        }
        if (fScope.GetCount() > 0)
        {
          // Pending error-free nodes below are dropped before the node goes back, so it ends up
          // above a non-pending or error node.
          GetLastNode(true, fScope);
        }
        fScope.PushNode(va);
      }
    }

    /// <summary>
    /// A non-pending node first clears pending error-free nodes off the top. The new node is
    /// rejected when the top lies after a, or at a with tokens not starting with 1 or an error
    /// there; rejecting a pending node sets fReparse.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddActionNode(Point a, int[] c, bool d, int[][] e)
    {
      fReparse = false;
      var lastToken = GetLastNode(!d, fScope);
      if (!IsSuperseded(lastToken, a))
      {
        // changeseek becomes the node's stopsCollection flag.
        var y = new ActionNode(a, c, d, changeseek, e);
        fScope.PushNode(y);
      }
      else
      {
        fReparse = d;
      }
    }

    /// <summary>
    /// Example: a top node at (3,10) supersedes a new node at (3,5), never one at (3,12); at (3,10)
    /// HasMarkOrError decides.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsSuperseded(ActionNode a, Point c)
    {
      if (a == null)
      {
        return false;
      }
      Point r = a.position;
      if (r.Y <= c.Y && (r.Y != c.Y || r.X <= c.X))
      {
        return r == c && HasMarkOrError(a);
      }
      return true;
    }

    /// <summary>
    /// True when the node has tokens not starting with 1, or an error is recorded at its position.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool HasMarkOrError(ActionNode a)
    {
      return !a.IsEmptyOrMarked() || fScope.ContainsErrorAt(a.position);
    }

    /// <summary>
    /// Returns the top node, or null on an empty branch. With a set, pending error-free nodes are
    /// popped first, so this changes the branch and returns a non-pending or error node, or null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private ActionNode GetLastNode(bool a, ParseBranch c)
    {
      if (c.GetCount() == 0)
      {
        return null;
      }
      ActionNode b = c.PeekNode();
      if (a)
      {
        while (b.isPending && b.error == null)
        {
          c.PopNode();
          if (c.GetCount() > 0)
          {
            b = c.PeekNode();
          }
          else
          {
            b = null;
            break;
          }
        }
      }
      return b;
    }

    /// <summary>
    /// The action ids DoAction handles lie just above this value.
    /// </summary>
    public uint Prefix
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return 131072u;
      }
    }

    /// <summary>
    /// Branches started until EndMergeActions are collected in this level's list.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BeginMergeActions()
    {
      mergeScopes.Push(new List<ParseBranch>());
    }

    /// <summary>
    /// Each sibling branch is seeded with the last non-pending node of the root scope, or of the
    /// enclosing level's latest branch when merges nest, so alternatives continue from the same
    /// preceding node. Depths recorded for the previous branch are discarded.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartNewActionsBranch(string branchName)
    {
      if (lastStackSizes != null)
      {
        lastStackSizes.Clear();
      }
      lastStackSizes = new Stack<int>();
      ParseBranch b = scope;
      if (mergeScopes.Count > 1)
      {
        var topBranches = mergeScopes.Pop();
        var prevBranches = mergeScopes.Peek();
        b = prevBranches[prevBranches.Count - 1];
        mergeScopes.Push(topBranches);
      }
      // This also pops pending error-free nodes off the source branch.
      ActionNode c = GetLastNode(true, b);
      fScope = new ParseBranch();
      mergeScopes.Peek().Add(fScope);
      if (c != null)
      {
        fScope.PushNode(c);
      }
    }

    /// <summary>
    /// Folds the closing level's branches into the enclosing branch or the root scope. Nodes of
    /// each branch are gathered, stably sorted by position and pushed, then a summary node at the
    /// farthest position is added: token 1 when a branch ended there with an empty or marked node,
    /// else token 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EndMergeActions()
    {
      if (lastStackSizes != null)
      {
        lastStackSizes.Clear();
      }
      lastStackSizes = null;
      List<ParseBranch> topScopes = mergeScopes.Pop();
      if (mergeScopes.Count > 0)
      {
        List<ParseBranch> prevScopes = mergeScopes.Peek();
        fScope = prevScopes[prevScopes.Count - 1];
      }
      else
      {
        fScope = scope;
      }
      List<ActionNode> topScope = new List<ActionNode>(mergeScopes.Count * 2);
      // Bottom nodes each branch shares with a non-empty target: the seed from
      // StartNewActionsBranch, already present there, so it is not copied again.
      int i = fScope.GetCount() > 0 ? 1 : 0;
      bool f = false;
      Point v = Point.Empty;
      foreach (var sc in topScopes)
      {
        if (sc.GetCount() > i)
        {
          int toStart = topScope.Count;
          ActionNode x = sc.PopNode();
          Point y = x.position;
          // v tracks the farthest top position over all branches; moving it forward drops f
          // gathered for shorter branches.
          if (v.Y < y.Y || (v.Y == y.Y && v.X < y.X))
          {
            v = y;
            f = false;
          }
          f |= v == y && x.IsEmptyOrMarked();
          topScope.Add(x);
          bool bPD = x.error != null;
          while (sc.GetCount() > i)
          {
            x = sc.PopNode();
            // f is also set by an empty or marked node at v reached from the top through an
            // unbroken run of error nodes at v.
            f |= (v == x.position && x.IsEmptyOrMarked()) & bPD;
            bPD &= x.error != null && v == x.position;
            // Inserting at toStart keeps this branch's bottom-to-top order.
            topScope.Insert(toStart, x);
          }
          if (i > 0)
          {
            // The seed node left in the branch counts too.
            f |= sc.PeekNode().IsEmptyOrMarked();
          }
        }
      }
      // Stable sort keeps branch order for equal positions; pushing in ascending order leaves the
      // latest position on top.
      Algorithms.StableSortInPlace(topScope, new PointOrderComparer());
      foreach (var kx in topScope)
      {
        fScope.PushNode(kx);
      }
      if (topScope.Count > 0)
      {
        // new int[1] is {0}, which IsEmptyOrMarked doesn't count, so the summary node is marked
        // only when f is set; it carries the last node's phrases.
        var kl = new ActionNode(topScope[topScope.Count - 1].position, f ? new int[] { 1 } : new int[1], false, changeseek, topScope[topScope.Count - 1].GetPhrases());
        fScope.PushNode(kl);
      }
    }

    /// <summary>
    /// Dispatches parser callbacks by id, clamping incoming positions to the caret. Returns a value
    /// only for the depth and changeseek queries, null otherwise; unknown ids are ignored.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object DoAction(uint actionId, object[] parameters)
    {
      object obj = null;
      switch (actionId)
      {
        case 131073:
          BeginKnownContext(parameters[0].ToString(), ClampToCaret((Point)parameters[1]));
          break;
        case 131074:
          EndKnownContext(ClampToCaret((Point)parameters[0]));
          break;
        case 131079:
          obj = GetBaseContextDepth();
          break;
        case 131075:
          PushBaseContext(parameters[0].ToString(), ClampToCaret((Point)parameters[1]));
          break;
        case 131076:
          PushDerivedBaseContext(parameters);
          break;
        case 131077:
          EndBaseContext(parameters);
          break;
        case 131080:
          AddActionNode(ClampToCaret((Point)parameters[0]), (int[])parameters[1], parameters.Length == 4 ? (bool)parameters[2] : false, (int[][])parameters[3]);
          break;
        case 131082:
          CompletePendingNode(ClampToCaret((Point)parameters[0]), (bool)parameters[1]);
          break;
        case 131084:
          skip = true;
          break;
        case 131083:
          skip = false;
          break;
        case 131081:
          obj = changeseek;
          break;
        case 131078:
          supportsClauseComplete = (bool)parameters[0];
          break;
      }
      return obj;
    }

    /// <summary>
    /// Attaches the error to the newest node of the current branch; errors arriving before any node
    /// exists are dropped.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSyntaxError(IError error)
    {
      if (fScope.GetCount() > 0)
      {
        fScope.RecordError(error);
      }
    }

    public Point StartPosition
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set;
    }

    /// <summary>
    /// Reports true for any list; the result is stored as the Supported property.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsSupported(CompletionModel.KeywordSortList keywords)
    {
      return true;
    }

    /// <summary>
    /// Wraps a token sequence so PhraseSet dedupes phrases by content.
    /// </summary>
    private class TokenPhrase
    {
      public TokenPhrase(int[] a)
      {
        SetTokens(a);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public int[] GetTokens()
      {
        return tokens;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void SetTokens(int[] c)
      {
        tokens = c;
      }

      /// <summary>
      /// Cached after first use, which holds because tokens are set only in the constructor. Starts
      /// from the length and folds in each token as h*314159+t; e.g. {5} gives 1*314159+5 = 314164.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public override int GetHashCode()
      {
        if (hashCode.HasValue)
        {
          return hashCode.Value;
        }
        int num4 = GetTokens().Length;
        for (int num = 0; num < GetTokens().Length; num++)
        {
          num4 = num4 * 314159 + GetTokens()[num];
        }
        hashCode = num4;
        return num4;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override bool Equals(object obj)
      {
        // Equal when both hold the same tokens in the same order.
        if ((object)this == obj)
        {
          return true;
        }
        if (obj is TokenPhrase other)
        {
          return other.GetTokens().Length == GetTokens().Length && Enumerable.SequenceEqual(other.GetTokens(), GetTokens());
        }
        return false;
      }

      private int? hashCode;
      private int[] tokens;
    }

    /// <summary>
    /// Distinct phrases for one keyword token. Once inactive it ignores new phrases and
    /// ExpandPhrases skips it; complete is set when a phrase's second token is the token after the
    /// caret, and keeps the bare keyword.
    /// </summary>
    private class PhraseSet : HashSet<TokenPhrase>
    {
      public PhraseSet()
      {
        SetActive(true);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool IsActive()
      {
        return active;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void SetActive(bool a)
      {
        active = a;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool IsComplete()
      {
        return complete;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void SetComplete(bool a)
      {
        complete = a;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void AddPhrase(int[] a)
      {
        if (IsActive())
        {
          Add(new TokenPhrase(a));
        }
      }

      private bool active;
      private bool complete;
    }

    /// <summary>
    /// Maps each scanned token to the phrases it may start, trimmed against nextToken, the token
    /// after the caret.
    /// </summary>
    private class PhraseIndex : Dictionary<int, PhraseSet>
    {
      public PhraseIndex(int a)
      {
        nextToken = a;
      }

      private int nextToken;

      /// <summary>
      /// Needs the node's phrases ordered by first token, as Array.BinarySearch requires. No
      /// phrases, or none starting with c, deactivates c's set, so that keyword later stays on its
      /// own.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void CollectPhrases(ActionNode a, int c)
      {
        int num = a.GetPhrases() == null ? -1 : Array.BinarySearch(a.GetPhrases(), new int[1]
        {
          c
        }, FirstTokenComparer.Instance());
        // BinarySearch may land on any match; this steps back to the first phrase starting with c.
        for (; num - 1 >= 0; num--)
        {
          if (a.GetPhrases()[num - 1][0] != c)
          {
            break;
          }
        }
        var v = GetOrAddPhraseSet(c);
        if (num < 0)
        {
          v.SetActive(false);
          return;
        }
        for (int i = num; i < a.GetPhrases().Length; i++)
        {
          int[] i2 = a.GetPhrases()[i];
          if (i2[0] != c)
          {
            break;
          }
          // k is where the next token sits in the phrase, -1 if absent. Absent, or 0 when it
          // equals c: the whole phrase is kept. Beyond 1: only the part before it, e.g. {c,X,Y}
          // with next token Y gives {c,X}. At 1: nothing is added but the set becomes complete.
          int k = Algorithms.FirstIndexOf(i2, nextToken);
          if (k <= 0)
          {
            v.AddPhrase(i2);
          }
          else if (k > 1)
          {
            v.AddPhrase(i2.Take(k).ToArray());
          }
          else if (k == 1)
          {
            v.SetComplete(true);
          }
        }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public PhraseSet GetOrAddPhraseSet(int i)
      {
        PhraseSet z;
        if (!TryGetValue(i, out z))
        {
          Add(i, z = new PhraseSet());
        }
        return z;
      }

      /// <summary>
      /// Compares first tokens only, so a one-token probe {c} matches any phrase starting with c.
      /// </summary>
      private class FirstTokenComparer : IComparer<int[]>
      {
        private static FirstTokenComparer instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private FirstTokenComparer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FirstTokenComparer()
        {
          instance = new FirstTokenComparer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FirstTokenComparer Instance()
        {
          return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(int[] a, int[] c)
        {
          return a[0] - c[0];
        }
      }
    }

    /// <summary>
    /// Line first, then column.
    /// </summary>
    private class PointOrderComparer : IComparer<ActionNode>
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Compare(ActionNode a, ActionNode c)
      {
        int num = a.position.Y - c.position.Y;
        if (num == 0)
        {
          num = a.position.X - c.position.X;
        }
        return num;
      }
    }

    /// <summary>
    /// Base-context entry: start position, base name handed to the context factory, nesting depth
    /// and optional filters.
    /// </summary>
    private class ScopeEntry
    {
      public Point position;
      public string name;
      public BitSet typeFilter;
      public BitSet scopeFilter;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ScopeEntry(Point a, string c, int d)
      {
        position = a;
        name = c;
        depth = d;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override string ToString()
      {
        return name;
      }

      public int depth = -1;
    }

    /// <summary>
    /// Tokens that may come at a position, with optional phrases, a pending flag until
    /// CompletePendingNode finalises it, and any syntax error recorded on it.
    /// </summary>
    private class ActionNode
    {
      public Point position;
      public int[] tokens;
      public IError error;
      public bool isPending;
      public bool stopsCollection;
      private int[][] phrases;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ActionNode(Point a, int[] c, bool d, bool e, int[][] f)
      {
        position = a;
        tokens = c;
        isPending = d;
        stopsCollection = e;
        SetPhrases(f);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public int[][] GetPhrases()
      {
        return phrases;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void SetPhrases(int[][] a)
      {
        phrases = a;
      }

      /// <summary>
      /// True for no tokens or a leading token 1, the mark CompletePendingNode and EndMergeActions
      /// use.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool IsEmptyOrMarked()
      {
        return tokens.Length == 0 || tokens[0] == 1;
      }
    }

    /// <summary>
    /// Node stack plus the positions of nodes with errors; PushNode and PopNode keep the set in
    /// step so ContainsErrorAt needs no scan.
    /// </summary>
    private class ParseBranch
    {
      private Stack<ActionNode> nodes = new Stack<ActionNode>();
      private SortedSet<Point> errorPoints = new SortedSet<Point>(new PointComparer());

      [MethodImpl(MethodImplOptions.NoInlining)]
      public int GetCount()
      {
        return nodes.Count;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void PushNode(ActionNode a)
      {
        if (a.error != null)
        {
          errorPoints.Add(a.position);
        }
        nodes.Push(a);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ActionNode PopNode()
      {
        ActionNode p = nodes.Pop();
        if (p.error != null)
        {
          errorPoints.Remove(p.position);
        }
        return p;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ActionNode PeekNode()
      {
        return nodes.Peek();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool ContainsErrorAt(Point pos)
      {
        return errorPoints.Contains(pos);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Reset()
      {
        nodes.Clear();
        errorPoints.Clear();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void RecordError(IError error)
      {
        // Assumes at least one node; OnSyntaxError checks that.
        ActionNode y = nodes.Peek();
        y.error = error;
        errorPoints.Add(y.position);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ActionNode[] ToNodeArray()
      {
        return nodes.ToArray();
      }
    }

    /// <summary>
    /// A named priority scope from a start to an end point; open until EndKnownContext closes it.
    /// </summary>
    private class PendingScope
    {
      private string scopeName;
      private Point startPoint;
      private Point endPoint;
      private bool closed;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public PendingScope(string a, Point c)
      {
        SetScopeName(a);
        SetStartPoint(c);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public string GetScopeName()
      {
        return scopeName;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void SetScopeName(string q)
      {
        scopeName = q;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public Point GetStartPoint()
      {
        return startPoint;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void SetStartPoint(Point c)
      {
        startPoint = c;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public Point GetEndPoint()
      {
        return endPoint;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void SetEndPoint(Point a)
      {
        endPoint = a;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool IsClosed()
      {
        return closed;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public void SetClosed(bool a)
      {
        closed = a;
      }
    }

    /// <summary>
    /// One phrase and no complete flag: the keyword item is replaced by that phrase. Otherwise all
    /// phrases are inserted after the keyword, sorted by text, and the bare keyword is kept only if
    /// complete or all phrases share one second token. Keywords without an active set are left
    /// alone.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ExpandPhrases(CompletionModel.KeywordSortList retVal, PhraseIndex tokenscans, TextCase keywordCase)
    {
      for (int i = 0; i < retVal.Count; i++)
      {
        PhraseSet sx;
        if (tokenscans.TryGetValue(retVal[i].Token, out sx) && sx.IsActive())
        {
          if (sx.Count == 1 && !sx.IsComplete())
          {
            retVal[i] = CreateKeywordItem(keywordCase, sx.First().GetTokens());
            continue;
          }
          int count = 0;
          int alternative = 0;
          bool leaveSingleKeyword = true;
          // The lambda runs lazily when InsertRange enumerates the sorted sequence; count,
          // alternative and leaveSingleKeyword are valid only after that, so the check below must
          // follow InsertRange.
          IEnumerable<KeywordItem> bysw = sx.Select(delegate (TokenPhrase p)
          {
            int num = count;
            count = num + 1;
            if (alternative == 0)
            {
              alternative = p.GetTokens()[1];
            }
            else
            {
              leaveSingleKeyword &= (alternative == p.GetTokens()[1]);
            }
            return CreateKeywordItem(keywordCase, p.GetTokens());
          });
          retVal.InsertRange(i + 1, bysw.OrderBy(item => item.Text));
          if (!(sx.IsComplete() || leaveSingleKeyword))
          {
            retVal.RemoveAt(i);
            i = i - 1;
          }
          // Skips the inserted items; e.g. keyword at 3 with 2 phrases: kept, i becomes 5;
          // removed, they sit at 3 and 4, i becomes 2 then 4, and the loop continues at 5.
          i = i + count;
        }
      }
    }
  }
}
