/*
 * Fills syntax and code context for a batch of ContextProcessData entries at one request position.
 * xIOo resolves the script context for that position, gives every entry a fresh EntireContext
 * covering the statement, and runs syntax detection over the statement's tokens. It then runs
 * code-context detection entry by entry. The order matters: FillCodeContext only handles entries
 * whose Status was set by FillSyntaxContext and whose SyntaxContext the detector filled.
 * Cancellation is checked before the script lookup and before each code-context step, and the
 * exception propagates to the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features;
using Devart.Shell;
using ContextProcessData = Devart.SytaTor.ZalbeLia.Core.ContextDetection.ContextProcessData;
namespace yIqT
{
  internal class CIOG
  {
    private readonly IIocContainer container;
    private readonly IZalbeLiaWindowHost windowHost;
    private readonly IZalbeLiaEnvironmentDescriptor environment;
    private readonly CancellationToken cancellationToken;

    public CIOG(IIocContainer container, IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor environment, CancellationToken cancellationToken)
    {
      this.container = container;
      this.windowHost = windowHost;
      this.environment = environment;
      this.cancellationToken = cancellationToken;
    }

    /// <summary>
    /// If no script context is found, this returns early and leaves every entry unchanged.
    /// Otherwise each entry's previous Context is replaced and its RelativePosition is reset to the
    /// request point.
    /// </summary>
    public void xIOo(List<ContextProcessData> a, EI9V c)
    {
      Point point = c.PI9Q();
      IScriptContext scriptContext = GetScriptContext(point, c.KI9u());
      if (scriptContext == null)
        return;
      foreach (ContextProcessData contextProcessData in a)
      {
        contextProcessData.Context = new EntireContext()
        {
          Position = point,
          StatementSpan = scriptContext.TextSpan
        };
        contextProcessData.RelativePosition = point;
      }
      // The script state is read for the same point and later passed to code-context detection for
      // every entry.
      ISqlScriptState scriptState = environment.GetScriptState(point);
      FillSyntaxContext(a, CreateStatementTokenStream(scriptContext, c.aI9F(), false), c.aI9F());
      FillCodeContext(a, scriptContext, c, scriptState);
    }

    private IDbEditorSource GetEditorSource()
    {
      return (IDbEditorSource) windowHost.EditorSource;
    }

    /// <summary>
    /// The detector is created only for a non-empty list. Every entry is then marked
    /// UpdateCodeContext, whatever the detector produced for it.
    /// </summary>
    private void FillSyntaxContext(List<ContextProcessData> dataList, ITokenStreamEx tokenStream, bool flag)
    {
      if (dataList.Count > 0)
      {
        SyntaxContextDetector contextDetector = new SyntaxContextDetector(container, cancellationToken);
        contextDetector.FillSyntaxContext(dataList, tokenStream, flag);
      }
      dataList.ForEach((Action<ContextProcessData>) (data => data.Status = ContextStatus.UpdateCodeContext));
    }

    private ITokenStreamEx CreateTokenStream(Point start, Point end)
    {
      return (ITokenStreamEx) new TokenStream(GetEditorSource().GetTokenSource(start, end));
    }

    /// <summary>
    /// Any feature other than MemberList or AlertList maps to ParameterInfoList.
    /// </summary>
    private TextAction GetTextAction(ZalbeLiaFeature feature)
    {
      TextAction textAction;
      switch (feature)
      {
        case ZalbeLiaFeature.MemberList:
          textAction = TextAction.MemberList;
          break;
        case ZalbeLiaFeature.AlertList:
          textAction = TextAction.AlertList;
          break;
        default:
          textAction = TextAction.ParameterInfoList;
          break;
      }
      return textAction;
    }

    /// <summary>
    /// Quoted tokens are converted according to the statement's AnsiQuotes setting. The syntax pass
    /// keeps hidden tokens (false), while the code-context fallback skips them (true).
    /// </summary>
    private TokenStream CreateStatementTokenStream(IScriptContext scriptContext, bool flag, bool skipHiddenTokens)
    {
      TokenStream tokenStream = new TokenStream(((IDbEditorSource) windowHost.EditorSource).GetTokenSource(scriptContext, flag).ConvertQuotedTokens(scriptContext.State.AnsiQuotes));
      tokenStream.AssignBehavior(new TokenStreamBehavior()
      {
        SkipHiddenTokens = skipHiddenTokens
      });
      return tokenStream;
    }

    private IScriptContext GetScriptContext(Point position, ZalbeLiaFeature feature)
    {
      cancellationToken.ThrowIfCancellationRequested();
      return ((IDbEditorSource) windowHost.EditorSource).GetScriptContext(position, GetTextAction(feature));
    }

    private void FillCodeContext(List<ContextProcessData> dataList, IScriptContext scriptContext, EI9V request, ISqlScriptState scriptState)
    {
      VI9W vi9W = new VI9W(container, windowHost, cancellationToken);
      foreach (ContextProcessData contextProcessData in dataList)
      {
        cancellationToken.ThrowIfCancellationRequested();
        // Processing stops at the first entry that is not marked for code-context update or has no
        // syntax context, so entries after it keep their current status.
        if (contextProcessData.Status != ContextStatus.UpdateCodeContext || contextProcessData.Context.SyntaxContext == null)
          break;
        // With a valid CutOffset, the first stream runs from the statement start to that offset.
        // Otherwise it is the whole statement with hidden tokens skipped.
        ITokenStreamEx cutOffTokenStream = !contextProcessData.CutOffset.IsInvalidPoint() ? CreateTokenStream(scriptContext.TextSpan.Start, contextProcessData.CutOffset) : (ITokenStreamEx) CreateStatementTokenStream(scriptContext, request.aI9F(), true);
        // The second stream starts where the first one ends and runs to the end of the text, using
        // int.MaxValue coordinates as an open upper bound.
        ITokenStreamEx texTokenStrem = CreateTokenStream(cutOffTokenStream.EofPosition, new Point(int.MaxValue, int.MaxValue));
        List<CriteriaInfo> searchCriteria = contextProcessData.Context.SyntaxContext.SearchCriteria;
        // This flag is true only for a non-null, non-empty criteria list; a null or empty list
        // gives false.
        bool flag = searchCriteria != null && searchCriteria.Count > 0;
        contextProcessData.Context.CodeContext = vi9W.UI9i(cutOffTokenStream, texTokenStrem, contextProcessData.RelativePosition, flag, scriptState, contextProcessData.Request.Feature);
        contextProcessData.Status = ContextStatus.CodeContextUpdated;
      }
    }
  }
}
