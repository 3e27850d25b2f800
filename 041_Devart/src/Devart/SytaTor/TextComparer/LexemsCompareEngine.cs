/*
 * Compares two texts and stores the left and right compared blocks for later retrieval. Callers
 * run Init with a parser type and both texts, then Compare, then GetResults; ReleaseData only
 * drops the texts. Compare hands the texts to CompareInternal. That method either runs a plain
 * text comparison or a structure comparison that uses one lexical parser per side over a single
 * scope spanning both texts. CreateResults then converts the raw blocks, orders the right side to
 * match the left, and combines the two sides. If Compare fails with anything other than
 * cancellation, default results are built from the line counts before the exception is rethrown.
 */
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.TextComparer
{
  internal class LexemsCompareEngine
  {
    private string _sourceText;
    private string _targetText;
    private bool _compareStructure;
    /// <summary>
    /// Converted line blocks for each side, filled by Compare or by the failure fallback and
    /// returned first by GetResults.
    /// </summary>
    private IComparedBlocks _leftConvertedResults;
    private IComparedBlocks _rightConvertedResults;
    /// <summary>
    /// Info blocks for each side. CompareInternal, as written, always sets these to new empty
    /// collections.
    /// </summary>
    private IComparedBlocks _leftBlocks;
    private IComparedBlocks _rightBlocks;
    /// <summary>
    /// Separate parser instances for the source and target texts, created in Init and passed to
    /// CompareTextInfo in the structure branch.
    /// </summary>
    private ILexicalParser _leftLexicalParser;
    private ILexicalParser _rightLexicalParser;
    private readonly ITextCompareEngineEx _textCompareEngine;

    public LexemsCompareEngine(ITextCompareEngineEx textCompareEngine) => this._textCompareEngine = textCompareEngine;

    /// <summary>
    /// Stores the texts and the structure flag, and creates one parser per side through the
    /// parameterless constructor constraint. Any failure is traced and rethrown, so the engine may
    /// be left partly initialised.
    /// </summary>
    public void Init<TLexicalParser>(
      string sourceText,
      string targetText,
      bool compareStructure = true)
      where TLexicalParser : ILexicalParser, new()
    {
      try
      {
        this._sourceText = sourceText;
        this._targetText = targetText;
        this._compareStructure = compareStructure;
        this._leftLexicalParser = (ILexicalParser) new TLexicalParser();
        this._rightLexicalParser = (ILexicalParser) new TLexicalParser();
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        throw;
      }
    }

    /// <summary>
    /// Clears only the texts. Computed blocks stay, but a later GetResults hands null texts to
    /// CompareCompletedResult.
    /// </summary>
    public void ReleaseData()
    {
      this._sourceText = (string) null;
      this._targetText = (string) null;
    }

    /// <summary>
    /// Results are copied to the fields only after CompareInternal returns, so a failure never
    /// leaves half-assigned outputs.
    /// </summary>
    public void Compare()
    {
      try
      {
        IComparedBlocks leftBlocks;
        IComparedBlocks rightBlocks;
        IComparedBlocks leftBlocksInfo;
        IComparedBlocks rightBlocksInfo;
        this.CompareInternal(this._sourceText, this._targetText, out leftBlocks, out rightBlocks, out leftBlocksInfo, out rightBlocksInfo);
        this._leftConvertedResults = leftBlocks;
        this._rightConvertedResults = rightBlocks;
        this._leftBlocks = leftBlocksInfo;
        this._rightBlocks = rightBlocksInfo;
      }
      catch (Exception ex) when (!(ex is OperationCanceledException))
      {
        // Index errors additionally log both full texts before the fallback.
        if (ex is IndexOutOfRangeException)
          Tracer.WriteInfoLine("SPT-2192:\r\n source text: '" + this._sourceText + "'\r\n targetText:\r\n'" + this._targetText + "'");
        int count1 = this.GetLineCount(this._sourceText);
        int count2 = this.GetLineCount(this._targetText);
        // The fallback is stored before rethrowing, so GetResults still returns usable default
        // blocks sized to each text's line count.
        this.CreateDefaultCompleteResult(count1, count2);
        throw;
      }
    }

    /// <summary>
    /// Returns whatever the fields hold. Before any Compare they are all null.
    /// </summary>
    internal CompareCompletedResult GetResults() => this.CreateCompareCompletedResult(this._leftConvertedResults, this._rightConvertedResults, this._leftBlocks, this._rightBlocks);

    /// <summary>
    /// Builds empty info blocks plus default converted results for the given line counts, as
    /// produced by CompareEngineUtils.GetDafaultResults.
    /// </summary>
    protected void CreateDefaultCompleteResult(int sourceLineCount, int targetLineCount)
    {
      this._leftBlocks = new ComparedBlocks();
      this._rightBlocks = new ComparedBlocks();
      CompareEngineUtils.GetDafaultResults(sourceLineCount, targetLineCount, out this._leftConvertedResults, out this._rightConvertedResults);
    }

    protected CompareCompletedResult CreateCompareCompletedResult(
      IComparedBlocks leftBlocks,
      IComparedBlocks rightBlocks,
      IComparedBlocks leftBlocksInfo,
      IComparedBlocks rightBlocksInfo)
    {
      return new CompareCompletedResult(leftBlocks, rightBlocks, leftBlocksInfo, rightBlocksInfo, this._sourceText, this._targetText);
    }

    /// <summary>
    /// With no engine, a missing text or structure comparison turned off, the simple path is used;
    /// it runs a plain text comparison only when an engine is present and both texts are given,
    /// otherwise it yields an empty result.
    /// </summary>
    protected virtual void CompareInternal(
      string sourceText,
      string targetText,
      out IComparedBlocks leftBlocks,
      out IComparedBlocks rightBlocks,
      out IComparedBlocks leftBlocksInfo,
      out IComparedBlocks rightBlocksInfo)
    {
      if (this._textCompareEngine == null || sourceText == null || targetText == null || !this._compareStructure)
      {
        leftBlocksInfo = (IComparedBlocks) new ComparedBlocks();
        rightBlocksInfo = (IComparedBlocks) new ComparedBlocks();
        ITextCompareResults rawResults;
        if (this._textCompareEngine != null && sourceText != null && targetText != null)
          rawResults = this._textCompareEngine.CompareTexts(sourceText, targetText);
        else
          rawResults = (ITextCompareResults) new TextCompareResults();
        this.CreateResults(rawResults, out leftBlocks, out rightBlocks);
      }
      else
      {
        // Structure path: each text is wrapped with its own parser, and one StructureResult covers
        // all lines of both texts. CompareTexts fills that entry's Results in place, and
        // CreateCompareResults then flattens them.
        leftBlocksInfo = (IComparedBlocks) new ComparedBlocks();
        rightBlocksInfo = (IComparedBlocks) new ComparedBlocks();
        CompareTextInfo sourceTextInfo = new CompareTextInfo(sourceText, this._leftLexicalParser);
        CompareTextInfo targetTextInfo = new CompareTextInfo(targetText, this._rightLexicalParser);
        List<StructureResult> sourceToTarget = new List<StructureResult>(1)
        {
          new StructureResult(new BlockScope(0, sourceTextInfo.Lines.Length), new BlockScope(0, targetTextInfo.Lines.Length))
        };
        this._textCompareEngine.CompareTexts((ICompareTextInfo) sourceTextInfo, (ICompareTextInfo) targetTextInfo, (IList<StructureResult>) sourceToTarget);
        this.CreateResults(this.CreateCompareResults(sourceToTarget), out leftBlocks, out rightBlocks);
      }
    }

    /// <summary>
    /// Converts raw blocks into left and right collections, then sorts the right side by scope.
    /// Ties are broken by where the same result object sits on the left. Example: two right blocks
    /// with equal scopes whose results are at left positions 3 and 1 end up in the order 1, 3.
    /// </summary>
    protected void CreateResults(ITextCompareResults rawResults, out IComparedBlocks leftBlocks, out IComparedBlocks rightBlocks)
    {
      ComparedBlocks leftResults;
      ComparedBlocks rightResults;
      CompareEngineUtils.ConvertResults(rawResults, true, out leftResults, out rightResults);
      // Maps each left result to its position. Add throws if two left blocks share one result, and
      // the sort lookup throws if a right block's result is not on the left.
      Dictionary<IComparedBlockResult, int> leftIndexMap = new Dictionary<IComparedBlockResult, int>(leftResults.Count);
      int num = 0;
      foreach (ComparedBlock comparedBlock in leftResults)
        leftIndexMap.Add(comparedBlock.Result, num++);
      rightResults.Sort((Comparison<IComparedBlock>) ((targetBlock1, targetBlock2) =>
      {
        int num3 = ((IComparable<IBlockScope>) targetBlock1.Scope).CompareTo(targetBlock2.Scope);
        if (num3 == 0)
        {
          int num5 = leftIndexMap[targetBlock1.Result];
          int num6 = leftIndexMap[targetBlock2.Result];
          num3 = num5.CompareTo(num6);
        }
        return num3;
      }));
      leftBlocks = (IComparedBlocks) leftResults;
      rightBlocks = (IComparedBlocks) rightResults;
      // CombineResults runs only after the right side is ordered, and may replace either
      // collection through the ref parameters.
      ComparedBlocks.CombineResults(ref leftBlocks, ref rightBlocks);
    }

    protected ITextCompareResults CreateCompareResults(List<StructureResult> sourceToTarget)
    {
      TextCompareResults startLineOffset = new TextCompareResults();
      int num1 = 0;
      foreach (StructureResult structureResult in sourceToTarget)
      {
        int startLine1 = structureResult.SourceScope.StartLine;
        int startLine2 = structureResult.TargetScope.StartLine;
        // Blocks are mutated in place, and each one must actually be a TextBlock for the cast to
        // succeed.
        foreach (TextBlock result in (IEnumerable<ITextBlock>) structureResult.Results)
        {
          result.EqualGroup = num1;
          result.SourceStartLine += startLine1;
          result.SourceEndLine += startLine1;
          result.TargetStartLine += startLine2;
          result.TargetEndLine += startLine2;
          startLineOffset.Add((ITextBlock) result);
        }
        ++num1;
      }
      return (ITextCompareResults) startLineOffset;
    }

    /// <summary>
    /// Counts lines by reading until LineReader returns null, so an empty text gives 0.
    /// </summary>
    private int GetLineCount(string text)
    {
      int num = 0;
      LineReader lineReader = new LineReader(text);
      while (lineReader.ReadLine() != null)
        ++num;
      return num;
    }
  }
}
