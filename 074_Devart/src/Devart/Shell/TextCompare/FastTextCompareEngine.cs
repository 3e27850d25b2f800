/*
 * Turns a line-level edit script into blocks of line ranges, then refines Modified blocks down to
 * single symbols. CompareTextsInternal picks a diff engine from the comparison flags and walks its
 * route to build blocks. When symbol precision applies, it also records which target line each
 * source line was paired with. PerformSymbolPrecision uses that pairing to diff paired lines lexem
 * by lexem, marking matching and ignored symbols Unchanged and leaving the rest Modified.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.TextCompare;
using System.Runtime.CompilerServices;
using TextBlocks;
using ModifiedTextBlocks;
using CompareLengthArray = SymbolStateTables.SymbolStateTable;

namespace Devart.Shell.TextCompare
{
  public class FastTextCompareEngine : TextCompareEngineEx
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FastTextCompareEngine()
      : base(false)
    {
    }
    public override string Id
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return "Fast"; }
    }

    public override string Name
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return "Internal Fast"; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override ITextCompareResults CompareTextsInternal(List<LexemsString> sourceText, List<LexemsString> targetText, out ZalberaLine[] modifiedLineMapping) 
    {
      ComparisonState[] routLine;
      // FindSimilarLines selects the hashed engine, quick or not; otherwise each line is reduced
      // to its hash code for the integer engine.
      if (FindSimilarLines)
      {
        if (UseQuickSimilarFinding)
        {
          routLine = HashedDiff.HashedDiffEngine.QuickSimilarInstance.CompareLexemLists(sourceText, targetText);
        }
        else
        {
          routLine = HashedDiff.HashedDiffEngine.SimilarInstance.CompareLexemLists(sourceText, targetText);
        }
      }
      else
      {
        routLine = IntegerDiff.IntegerDiffEngine.Instance.CompareTexts(sourceText, targetText);
      }
      TextCompareResults res = new TextCompareResults();

      // cur* count the lines consumed so far in each text, prev* mark where the open block began,
      // and a pState of None means no block is open.
      Int32 curSourceItem = 0;
      Int32 prevSourceItem = 0;
      Int32 curTargetItem = 0;
      Int32 prevTargetItem = 0;
      ComparisonState pState = ComparisonState.None;
      // The line mapping exists only when symbol precision is on and new lines are not ignored.
      if (SymbolPrecision && !IgnoreNewLines)
        modifiedLineMapping = new ZalberaLine[sourceText.Count];
      else
        modifiedLineMapping = null;
      // The loop runs one step past the route, and that step's state None flushes the last block.
      // With concatenation, the route Unchanged, Unchanged, LineDeleted, Unchanged gives three
      // blocks: Unchanged over source 0-2 and target 0-2, then LineDeleted over source 2-3 and
      // target 2-2, then Unchanged over source 3-4 and target 2-3.
      for (int i = 0; i <= routLine.Length; i++)
      {
        ComparisonState tempState = i == routLine.Length ? ComparisonState.None : routLine[i];
        // The step that consumes source line k is the last one written at index k, so insertions
        // just before it are overwritten. Paired steps store the current target line and the
        // others store -1. The bounds check skips trailing insertions and the final None step.
        if (modifiedLineMapping != null && curSourceItem < modifiedLineMapping.Length)
          if (tempState == ComparisonState.Modified || tempState == ComparisonState.Unchanged || tempState == ComparisonState.ModifiedAndTransferred)
            modifiedLineMapping[curSourceItem] = new ZalberaLine(tempState, curTargetItem);
          else modifiedLineMapping[curSourceItem] = new ZalberaLine(tempState, -1);
        if (tempState == ComparisonState.ModifiedAndTransferred)
          tempState = ComparisonState.Modified;

        // With concatenation, an insertion or deletion next to a Modified step joins one Modified
        // block. A following insert or delete takes the Modified state, and a pending insert or
        // delete run is relabelled Modified when a Modified step arrives.
        if (ConcatinateResults)
        {
          if (pState == ComparisonState.Modified && (tempState == ComparisonState.LineInserted || tempState == ComparisonState.LineDeleted))
          {
            tempState = ComparisonState.Modified;
          }
          else if (tempState == ComparisonState.Modified && (pState == ComparisonState.LineInserted || pState == ComparisonState.LineDeleted))
          {
            pState = ComparisonState.Modified;
          }
        }

        if (tempState != pState || !ConcatinateResults)
        {
          if (pState != ComparisonState.None)
          {
            res.Add(new TextBlock(pState, prevSourceItem, curSourceItem,
              prevTargetItem, curTargetItem));
            prevSourceItem = curSourceItem;
            prevTargetItem = curTargetItem;
          }
          pState = tempState;
        }
        if (i >= routLine.Length)
          continue;

        // Counters advance by the original route step, not the relabelled state, so an absorbed
        // insertion still moves only the target index.
        switch (routLine[i])
        {
          case ComparisonState.LineInserted:
            curTargetItem++;
            break;
          case ComparisonState.LineDeleted:
            curSourceItem++;
            break;
          default:
            curSourceItem++; curTargetItem++;
            break;
        }
      }

      return res;
    }

    /// <summary>
    /// Each Modified block becomes a ModifiedTextBlock whose symbols all start Modified. Source
    /// lines in it whose mapped target line falls inside the block's target range are diffed lexem
    /// by lexem, and their ignored text and matching lexems are marked Unchanged. Nothing changes
    /// when the mapping is null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void PerformSymbolPrecision(ITextCompareResults results, List<LexemsString> sourceLines,
        List<LexemsString> targetLines, LexemStringOffset[] sourceOffsets, LexemStringOffset[] targetOffsets, Int32[] modifiedLineMapping) 
    {
      if (IgnoreNewLines)
      { 
        base.PerformSymbolPrecision(results, sourceLines, targetLines, sourceOffsets, targetOffsets, null);
        return;
      }

      if (modifiedLineMapping != null)
      { 

      for (int i = 0; i < results.Count; i++)
      {
          if (results[i].State == ComparisonState.Modified)
          {
              ModifiedTextBlock block = new ModifiedTextBlock(results[i]);
              SetLengthArrayWithValue(block.GetSourceSymbols(), sourceLines, sourceOffsets, block.SourceStartLine, block.SourceEndLine);
              SetLengthArrayWithValue(block.GetTargetSymbols(), targetLines, targetOffsets, block.TargetStartLine, block.TargetEndLine);

              // Mapped target lines only grow with the source line, because the route counters
              // only increase, so once a target passes the block's end no later line can fall
              // inside it.
              for (Int32 sourceLine = block.SourceStartLine; sourceLine < block.SourceEndLine; sourceLine++)
              {
                  Int32 targetLine = modifiedLineMapping[sourceLine];
                  if (targetLine < 0 || targetLine < block.TargetStartLine)
                      continue;
                  if (targetLine >= block.TargetEndLine)
                      break;

                  LexemsString sourceString = sourceLines[sourceLine];
                  LexemsString targetString = targetLines[targetLine];
                  // Length counts lexems; overlong lines are skipped and keep all their symbols
                  // Modified.
                  if (sourceString.Length > MaxSymbolsToCompare || targetString.Length > MaxSymbolsToCompare)
                      continue;

                  LexemStringOffset sourceOffset = sourceOffsets == null ? null : sourceOffsets[sourceLine];
                  LexemStringOffset targetOffset = targetOffsets == null ? null : targetOffsets[targetLine];

                  ComparisonState[] lexemsRouteLine = IntegerDiff.IntegerDiffEngine.Instance.CompareLexems(sourceString, targetString);
                  Int32 sLexem = 0;
                  Int32 tLexem = 0;
                  Int32 sCurPos = 0;
                  Int32 tCurPos = 0;

                  foreach (ComparisonState cState in lexemsRouteLine)
                  {
                      bool isSourceExists;
                      bool isTargetExists;

                      if (cState == ComparisonState.LineDeleted)
                      {
                          isSourceExists = true;
                          isTargetExists = false;
                      }
                      else if (cState == ComparisonState.LineInserted)
                      {
                          isSourceExists = false;
                          isTargetExists = true;
                      }
                      else
                      {
                          isSourceExists = true;
                          isTargetExists = true;
                      }

                      // Before a lexem is consumed, the ignored text recorded for it, which lies
                      // before it in the row, is marked Unchanged and the position moves past it.
                      if (isSourceExists && sourceOffset != null)
                          sCurPos = MarkIgnoredBounds(block.GetSourceSymbols(), sourceLine, sourceOffset.TrailedIgnoredBounds[sLexem].Length, sCurPos);
                      if (isTargetExists && targetOffset != null)
                          tCurPos = MarkIgnoredBounds(block.GetTargetSymbols(), targetLine, targetOffset.TrailedIgnoredBounds[tLexem].Length, tCurPos);

                      // The returned positions are dropped here because the advance below moves
                      // past every consumed lexem, whether it matched or not.
                      if (cState == ComparisonState.Unchanged)
                      {
                          MarkIgnoredBounds(block.GetSourceSymbols(), sourceLine, sourceString[sLexem].Length, sCurPos);
                          MarkIgnoredBounds(block.GetTargetSymbols(), targetLine, targetString[tLexem].Length, tCurPos);
                      }

                      if (isSourceExists)
                      {
                          sCurPos += sourceString[sLexem].Length;
                          sLexem++;
                      }
                      if (isTargetExists)
                      {
                          tCurPos += targetString[tLexem].Length;
                          tLexem++;
                      }
                  }
                  if (sourceOffset != null)
                      MarkIgnoredBounds(block.GetSourceSymbols(), sourceLine, sourceOffset.TrailingIgnoredBounds.Length, sCurPos);
                  if (targetOffset != null)
                      MarkIgnoredBounds(block.GetTargetSymbols(), targetLine, targetOffset.TrailingIgnoredBounds.Length, tCurPos);
              }

              results[i] = block;
          }
      }
     }
    }

    /// <summary>
    /// Sets ignoreLenth consecutive symbols of row line, starting at curPos, to Unchanged and
    /// returns the position just past them; a zero length returns curPos as given.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private Int32 MarkIgnoredBounds(CompareLengthArray lengths, Int32 line, Int32 ignoreLenth, Int32 curPos)
    {
        for(int i=0;i<ignoreLenth;i++)
        {
            lengths.SetState(line, curPos, ComparisonState.Unchanged);
            curPos ++;
        }
        return curPos;
    }

    /// <summary>
    /// Appends one Modified-filled row per line in [startLine, endLine), sized to the line's
    /// AllLength plus its offset's AllLength, or to the line alone when offsets is null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetLengthArrayWithValue(CompareLengthArray lengths, List<LexemsString> lines,
        LexemStringOffset[] offsets, Int32 startLine, Int32 endLine)
    {
        for(int i = startLine;i<endLine;i++)
        {
            lengths.AddFilledRow(lines[i].AllLength + (offsets != null ? offsets[i].AllLength : 0), ComparisonState.Modified);
        }
    }
  }
}
