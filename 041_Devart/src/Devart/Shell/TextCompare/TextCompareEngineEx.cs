/*
 * Compares two texts into line blocks and, optionally, symbol-level changes, leaving Id, Name and
 * the per-window line diff CompareTextsInternal to derived engines. CompareTexts first handles
 * empty inputs through CheckEmptyText; otherwise CompareChunks parses both texts into lexeme
 * lines, pairs conflict blocks that share an Id and whose line hashes still match into Cin regions
 * emitted as whole groups, and compares the stretches between them with compareByLinesFast. That
 * method slices lines into windows of about MaxCompareArea lines, cuts each window back to a
 * stable point with findLastChangedLine, and shifts window blocks into absolute positions.
 * Adjacent Modified blocks may then be joined, edges made only of ignored content become Equal
 * blocks again, and PerformSymbolPrecision refines changed blocks through compareSymbols. The
 * Ignore flags, SymbolComparison, MaxCompareArea and MaxSymbolsToCompare are read during each
 * comparison, so they must be set before calling CompareTexts.
 */
using System;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Settings live in plain fields, and each comparison builds its own TextCompareResults, so the
  /// only thing one comparison leaves behind for the next is the settings and the options written
  /// into a supplied parser.
  /// </summary>
  public abstract class TextCompareEngineEx : ITextCompareEngine, ITextCompareEngineEx
  {
    /// <summary>
    /// Fixed in the constructor: when true, compareByLinesFast compares all remaining lines as one
    /// window as soon as either side has fewer than MaxCompareArea lines left; when false, only
    /// once both sides do.
    /// </summary>
    private readonly bool m_compareLastAreasEntirely;
    /// <summary>
    /// When true, compareByLinesFast joins runs of adjacent Modified blocks and parseToBlocks
    /// reports a one-sided text as a single block instead of one block per line.
    /// </summary>
    private bool m_concatinateResults;
    private bool m_ignoreSpaces;
    private bool m_ignoreNewLines;
    private bool m_ignoreCase;
    /// <summary>
    /// Read through SymbolPrecision, which treats every value except Disabled as on, and copied
    /// into TextLexicalParserOptions by parseText.
    /// </summary>
    private SymbolComparisonType m_symbolComparison;
    private bool m_ignoreComments;
    /// <summary>
    /// Window height in lines for compareByLinesFast; also the size above which a sandbox gets a
    /// positional line map, and the base of CommentContainMaxSymbolToCompare.
    /// </summary>
    private int m_maxCompareArea;
    /// <summary>
    /// Limit for symbol refinement: a block with more lexemes than this on a side is refined line
    /// by line, and a line longer than this is marked modified as a whole.
    /// </summary>
    private int m_maxSymbolsToCompare;
    private bool m_findSimilarLines;
    private bool m_UseQuickSimilarFinding;

    #region ITextComparerEngine Members

    public abstract string Id { get; }
    public abstract string Name { get; }

    /// <summary>
    /// Line diff for one window. The lines arrive stripped of Ignore lexemes when an ignore option
    /// is on; returned block positions are treated as relative to the window start, and the mapping
    /// is read as one entry per source line whose Index is a target line, or negative when
    /// unmatched. A null mapping is tolerated by every caller here.
    /// </summary>
    protected abstract ITextCompareResults CompareTextsInternal(System.Collections.Generic.List<LexemsString> sourceText, System.Collections.Generic.List<LexemsString> targetText, out ZalberaLine[] modifiedLineMapping);


    /// <summary>
    /// Initializes a new instance of the <see cref="TextCompareEngineEx" />. 
    /// </summary>
    /// <param name="compareLastAreasEntirely">
    /// Indicating whether should compare entirely any blocks that are bigger than maximum compare area.
    /// </param>
    public TextCompareEngineEx(bool compareLastAreasEntirely)
    {
      m_compareLastAreasEntirely = compareLastAreasEntirely;
      
      // Defaults: 2000-line windows give a 100-line tail margin (2000 / 20), and whole-block
      // symbol refinement stops above 1500 lexemes per side.
      MaxCompareArea = 2000;
      MaxSymbolsToCompare = 1500;
      ConcatinateResults = true;
    }

    public bool ConcatinateResults
    {
      get { return m_concatinateResults; }
      set { m_concatinateResults = value; }
    }


    private int CommentContainMaxSymbolToCompare
    {
      get { return MaxCompareArea / 20; }
    }

    #endregion

    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// The same flags for every derived engine unless an override changes them.
    /// </summary>
    public virtual TextEngineCaps Capabilities
    {
      get { return TextEngineCaps.UsesInclusiveRepresentation | TextEngineCaps.SupportMultiThread | TextEngineCaps.CommandLineFromSettings; }
    }

    /// <summary>
    /// True unless SymbolComparison is Disabled. Setting true stores Enabled, replacing any other
    /// enabled mode that was set.
    /// </summary>
    public bool SymbolPrecision
    {
      get { return SymbolComparison != SymbolComparisonType.Disabled; }
      set
      {
        if (value)
          SymbolComparison = SymbolComparisonType.Enabled;
        else
          SymbolComparison = SymbolComparisonType.Disabled;
      }
    }

    #region ITextComparerEngine Members

    /// <summary>
    /// Wraps both strings and takes the same path as the ICompareTextInfo overload.
    /// </summary>
    public ITextCompareResults CompareTexts(string sourceText, string targetText)
    {
      return CompareTexts(new CompareTextInfo(sourceText), new CompareTextInfo(targetText));
    }

    public virtual ITextCompareControl CreateCompareControl()
    {
      throw new System.NotImplementedException();
    }

    public void RunCommandLine(string commandLineFormat, string filePath1, string filePath2, string title1, string title2)
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Copied into TextLexicalParserOptions by parseText and, like the other ignore flags, makes
    /// simplifyLines strip Ignore lexemes before lines are compared.
    /// </summary>
    public bool IgnoreSpaces
    {
      get { return m_ignoreSpaces; }
      set { m_ignoreSpaces = value; }
    }
    /// <summary>
    /// Besides triggering simplifyLines and correctTextResults, this makes isNotEqual treat every
    /// empty line as trimmable and makes sandboxes pair lines by position.
    /// </summary>
    public bool IgnoreNewLines
    {
      get { return m_ignoreNewLines; }
      set { m_ignoreNewLines = value; }
    }
    /// <summary>
    /// Copied into the parser options before parsing, so it affects the lexemes themselves.
    /// </summary>
    public bool IgnoreCase
    {
      get { return m_ignoreCase; }
      set { m_ignoreCase = value; }
    }
    public SymbolComparisonType SymbolComparison
    {
      get { return m_symbolComparison; }
      set { m_symbolComparison = value; }
    }
    /// <summary>
    /// Reaches the parser only when its options are CodeLexicalParserOptions, but it triggers
    /// simplifyLines and correctTextResults in every case.
    /// </summary>
    public bool IgnoreComments
    {
      get { return m_ignoreComments; }
      set { m_ignoreComments = value; }
    }

    public int MaxCompareArea
    {
      get { return m_maxCompareArea; }
      set { m_maxCompareArea = value; }
    }

    public int MaxSymbolsToCompare
    {
      get { return m_maxSymbolsToCompare; }
      set { m_maxSymbolsToCompare = value; }
    }

    public bool FindSimilarLines
    {
      get { return m_findSimilarLines; }
      set { m_findSimilarLines = value; }
    }
    public bool UseQuickSimilarFinding
    {
      get { return m_UseQuickSimilarFinding; }
      set { m_UseQuickSimilarFinding = value; }
    }
    #endregion

    #region IVisionTextComparerEngine Members

    /// <summary>
    /// Returns the CheckEmptyText result when either side is empty (null, empty, or starting with a
    /// NUL character); only when both have content does the chunked comparison run.
    /// </summary>
    public ITextCompareResults CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo)
    {
      ITextCompareResults diffs = CheckEmptyText(sourceInfo.Text, targetInfo.Text);

      if (diffs == null)
      {
        diffs = CompareChunks(sourceInfo, targetInfo);
      }

      return diffs;
    }

    /// <summary>
    /// Compares each pair of scopes on its own and stores the blocks on that StructureResult, with
    /// positions counted within the scope's cut text.
    /// </summary>
    public void CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo, System.Collections.Generic.IList<StructureResult> structureResults)
    {
      foreach (StructureResult structureResult in structureResults)
      {
        string sourceText = sourceInfo.GetText(structureResult.SourceScope.StartLine, structureResult.SourceScope.EndLine);
        string targetText = targetInfo.GetText(structureResult.TargetScope.StartLine, structureResult.TargetScope.EndLine);

        // The empty-text shortcut is tried only when there is a single structure result; with
        // several, an empty scope goes through CompareChunks with null text, which parses to no
        // lines.
        if (structureResults.Count == 1)
        {
          structureResult.Results = CheckEmptyText(sourceText, targetText);
          if (structureResult.Results != null)
          {
            break;
          }
        }

        // An empty scope passes null text so parseText yields an empty list; conflict blocks are
        // rebased so their line numbers match the cut text.
        CompareTextInfo sourceScopedInfo = new CompareTextInfo(
          structureResult.SourceScope.IsEmpty ? null : sourceText,
          sourceInfo.LexicalParser,
          getScopedConflictBlocks(structureResult.SourceScope, sourceInfo.ConflictBlocks));
        CompareTextInfo targetScopedInfo = new CompareTextInfo(
          structureResult.TargetScope.IsEmpty ? null : targetText,
          targetInfo.LexicalParser,
          getScopedConflictBlocks(structureResult.TargetScope, targetInfo.ConflictBlocks));
        structureResult.Results = CompareChunks(sourceScopedInfo, targetScopedInfo);
      }
    }


    /// <summary>
    /// Rebases conflict blocks into a scope and clips them to it. Example: scope 10..30 (size 20)
    /// and block 25..40 give 15..30, clipped to 15..20, so the copy starts at 15 with 5 lines. Id
    /// and Hash are copied unchanged. Null input gives null.
    /// </summary>
    private System.Collections.Generic.IList<Devart.Shell.Compare.ConflictBlock> getScopedConflictBlocks(
      BlockScope scope,
      System.Collections.Generic.IList<Devart.Shell.Compare.ConflictBlock> conflictBlocks)
    {
      if (conflictBlocks == null)
        return null;

      int scopeSize = scope.EndLine - scope.StartLine;

      System.Collections.Generic.List<Devart.Shell.Compare.ConflictBlock> scopeConflictBlocks = new System.Collections.Generic.List<Devart.Shell.Compare.ConflictBlock>();

      foreach (Devart.Shell.Compare.ConflictBlock item in conflictBlocks)
      {
        int itemStartLine = item.StartLine - scope.StartLine;
        int itemEndLine = item.EndLine - scope.StartLine;

        // A zero-line block is kept when it lies anywhere from the scope start up to and including
        // the scope end.
        if (item.LineCount == 0)
        {
          if (itemStartLine < 0)
            continue;
          if (itemStartLine > scopeSize)
            continue;
        }
        else
        {
          // A block with lines is dropped when it ends at or before the scope start or starts at
          // or after the scope end.
          if (itemEndLine <= 0 || itemStartLine >= scopeSize)
            continue;
        }

        // Surviving blocks are clipped to 0..scopeSize.
        itemStartLine = Math.Max(0, itemStartLine);
        itemEndLine = Math.Min(scopeSize, itemEndLine);

        scopeConflictBlocks.Add(new Devart.Shell.Compare.ConflictBlock(item.Id, itemStartLine, itemEndLine - itemStartLine, item.Hash));
      }

      return scopeConflictBlocks;
    }


    /// <summary>
    /// One source line's outcome from CompareTextsInternal: its comparison state and the matched
    /// target line index, negative when there is none.
    /// </summary>
    protected struct ZalberaLine
    {
      public readonly ComparisonState State;
      public readonly int Index;
      public ZalberaLine(ComparisonState state, int index)
      {
        State = state;
        Index = index;
      }
    }

    /// <summary>
    /// Alternates between sandboxes and the gaps between them. Example: source 100 lines, target
    /// 110, one sandbox at source 40..50 / target 45..60: source 0..40 is compared with target
    /// 0..45, the sandbox is emitted for 40..50 / 45..60, then 50..100 is compared with 60..110.
    /// </summary>
    private ITextCompareResults CompareChunks(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo)
    {
      TextCompareResults results = new TextCompareResults();
      // Sandboxes are built from the raw Lines and hashes before parsing, and their line numbers
      // are then used as indexes into the parsed lines.
      System.Collections.Generic.List<Cin> sandboxes = performLocalSandboxing(sourceInfo, targetInfo);
      System.Collections.Generic.List<LexemsString> sourceLines = parseText(sourceInfo);
      System.Collections.Generic.List<LexemsString> targetLines = parseText(targetInfo);

      int currentSourcePos = 0;
      int currentTargetPos = 0;
      processSandbox(sourceLines, targetLines, results, sandboxes, ref currentSourcePos, ref currentTargetPos);

      while (currentSourcePos < sourceLines.Count || currentTargetPos < targetLines.Count)
      {
        int sourceChunkLength = sourceLines.Count - currentSourcePos;
        int targetChunkLength = targetLines.Count - currentTargetPos;

        // With a sandbox pending, the gap ends where it starts; otherwise the gap runs to the end
        // of both texts, which ends the loop.
        if (sandboxes.Count > 0)
        {
          sourceChunkLength = sandboxes[0].SourceScope.StartLine - currentSourcePos;
          targetChunkLength = sandboxes[0].TargetScope.StartLine - currentTargetPos;
        }

        System.Collections.Generic.List<LexemsString> sourceChunk = getChunk(sourceLines, currentSourcePos, sourceChunkLength);
        System.Collections.Generic.List<LexemsString> targetChunk = getChunk(targetLines, currentTargetPos, targetChunkLength);
        ITextCompareResults chunkResult = compareByLinesFast(sourceChunk, targetChunk);

        // Chunk blocks are relative to the chunk, so both start positions are added before they
        // join the results.
        updateAndMergeResults(results, chunkResult, currentSourcePos, currentTargetPos);
        currentSourcePos += sourceChunkLength;
        currentTargetPos += targetChunkLength;
        processSandbox(sourceLines, targetLines, results, sandboxes, ref currentSourcePos, ref currentTargetPos);
      }
      return results;
    }

    /// <summary>
    /// Consumes, in order, each sandbox that starts exactly at the current positions and advances
    /// past it. Each becomes one TextBlockGroup spanning both scopes, refined by symbol precision
    /// when enabled; the loop stops at the first sandbox that does not start at the current
    /// positions.
    /// </summary>
    private void processSandbox(System.Collections.Generic.List<LexemsString> sourceLines,
                                System.Collections.Generic.List<LexemsString> targetLines,
                                TextCompareResults results, System.Collections.Generic.List<Cin> sandboxes,
                                ref int currentSourcePos, ref int currentTargetPos)
    {
      while (sandboxes.Count > 0)
      {
        Cin sandbox = sandboxes[0];
        if (sandbox.SourceScope.StartLine != currentSourcePos ||
            sandbox.TargetScope.StartLine != currentTargetPos)
          break;

        int sourceChunkLength = sandbox.SourceScope.EndLine - sandbox.SourceScope.StartLine;
        int targetChunkLength = sandbox.TargetScope.EndLine - sandbox.TargetScope.StartLine;

        TextCompareResults chunkResult = new TextCompareResults();
        // The group covers the whole sandbox on both sides, counted from the sandbox start.
        chunkResult.Add(new TextBlockGroup(0, sourceChunkLength, 0, targetChunkLength));

        if (SymbolPrecision)
        {
          System.Collections.Generic.List<LexemsString> sandboxSource = getChunk(sourceLines, currentSourcePos, sourceChunkLength);
          System.Collections.Generic.List<LexemsString> sandboxTarget = getChunk(targetLines, currentTargetPos, targetChunkLength);
          LexemStringOffset[] sourceOffsets = simplifyLines(ref sandboxSource);
          LexemStringOffset[] targetOffsets = simplifyLines(ref sandboxTarget);
          int[] lineMap;
          // With IgnoreNewLines, or a side larger than MaxCompareArea, lines are paired by
          // position: 3 source and 2 target lines give the map 0, 1, -1.
          if (IgnoreNewLines || sourceChunkLength > MaxCompareArea || targetChunkLength > MaxCompareArea)
          {
            lineMap = new int[sourceChunkLength];
            for (int i = 0; i < sourceChunkLength; i++)
            {
              lineMap[i] = i < targetChunkLength ? i : -1;
            }
          }
          else
          {
            ZalberaLine[] lineMapping;
            // Otherwise the derived line diff runs only for its mapping; its block results are
            // discarded.
            CompareTextsInternal(sandboxSource, sandboxTarget, out lineMapping);

            lineMap = new int[0];
            // The empty array is grown by updateLineMapping to one entry per source line, with no
            // offsets because the sandbox lists start at 0.
            updateLineMapping(ref lineMap, lineMapping, 0, 0);
          }
          // Positions are still relative to the sandbox here; updateAndMergeResults shifts them
          // afterwards.
          PerformSymbolPrecision(chunkResult, sandboxSource, sandboxTarget, sourceOffsets, targetOffsets, lineMap);
        }

        updateAndMergeResults(results, chunkResult, currentSourcePos, currentTargetPos);
        currentSourcePos += sourceChunkLength;
        currentTargetPos += targetChunkLength;
        // Removing the processed sandbox brings the next one to index 0.
        sandboxes.RemoveAt(0);
      }
    }

    private ITextCompareResults compareByLinesFast(System.Collections.Generic.List<LexemsString> sourceLines, System.Collections.Generic.List<LexemsString> targetLines)
    {
      TextCompareResults results = new TextCompareResults();

      // From here on both lists hold only kept lexemes; the offsets (null without ignore options)
      // record the removed runs for the correction and symbol passes.
      LexemStringOffset[] sourceOffsets = simplifyLines(ref sourceLines);
      LexemStringOffset[] targetOffsets = simplifyLines(ref targetLines);
      int currentScopeSourceLine = 0;
      int currentScopeTargetLine = 0;
      int[] modifiedLineMapping = null;

      while (true)
      {
        // A side is in its last area when fewer than MaxCompareArea lines remain on it.
        bool isLastSourceArea = (sourceLines.Count - currentScopeSourceLine) < MaxCompareArea;
        bool isLastTargetArea = (targetLines.Count - currentScopeTargetLine) < MaxCompareArea;

        bool compareLastAreasAsWhole;
        if (m_compareLastAreasEntirely)
          compareLastAreasAsWhole = isLastSourceArea || isLastTargetArea;
        else
          compareLastAreasAsWhole = isLastSourceArea && isLastTargetArea;

        // A side in its last area, or both sides when the last areas are compared whole, takes all
        // its remaining lines; otherwise it takes MaxCompareArea lines.
        int maxSourceChunkSize = MaxCompareArea;
        if (compareLastAreasAsWhole || isLastSourceArea)
          maxSourceChunkSize = sourceLines.Count - currentScopeSourceLine;

        int maxTargetChunkSize = MaxCompareArea;
        if (compareLastAreasAsWhole || isLastTargetArea)
          maxTargetChunkSize = targetLines.Count - currentScopeTargetLine;

        System.Collections.Generic.List<LexemsString> sourceChunk = getChunk(sourceLines, currentScopeSourceLine, maxSourceChunkSize);
        System.Collections.Generic.List<LexemsString> targetChunk = getChunk(targetLines, currentScopeTargetLine, maxTargetChunkSize);

        if (sourceChunk.Count == 0 && targetChunk.Count == 0)
          break; // Completed

        ZalberaLine[] lineMapping;
        ITextCompareResults chunkResult = CompareTextsInternal(sourceChunk, targetChunk, out lineMapping);
        // Collects each window's mapping into one array indexed by absolute source line, with
        // target indexes shifted by the window's target start.
        updateLineMapping(ref modifiedLineMapping, lineMapping, currentScopeSourceLine, currentScopeTargetLine);

        int chunkSourceLength = maxSourceChunkSize;
        int chunkTargetLength = maxTargetChunkSize;

        // A window compared whole reaches the end of both texts and is kept entire; any other
        // window is cut where its last stable stretch ends, blocks after the cut are removed from
        // chunkResult, and the next window recomputes them. A side with no cut (-1) keeps its full
        // window length.
        if (!compareLastAreasAsWhole)
        {
          int sourceChunkLastChangedLine;
          int targetChunkLastChangedLine;
          findLastChangedLine(chunkResult, lineMapping, isLastSourceArea, isLastTargetArea,
                               out sourceChunkLastChangedLine, out targetChunkLastChangedLine);
          if (sourceChunkLastChangedLine >= 0)
            chunkSourceLength = sourceChunkLastChangedLine;
          if (targetChunkLastChangedLine >= 0)
            chunkTargetLength = targetChunkLastChangedLine;
        }

        // Merged only after trimming, so dropped tail blocks never reach results.
        updateAndMergeResults(results, chunkResult, currentScopeSourceLine, currentScopeTargetLine);

        currentScopeSourceLine += chunkSourceLength;
        currentScopeTargetLine += chunkTargetLength;
      }

      // Runs after all windows, so Modified runs that span a window boundary are joined as well.
      if (ConcatinateResults)
        joinModifiedResults(results);

      // Needs the offsets, which are non-null whenever either of these flags is set.
      if (IgnoreComments || IgnoreNewLines)
        correctTextResults(results, sourceLines, targetLines, sourceOffsets, targetOffsets);

      // Runs last, on the final absolute blocks and simplified lines, with the accumulated
      // mapping.
      if (SymbolPrecision)
        PerformSymbolPrecision(results, sourceLines, targetLines, sourceOffsets, targetOffsets, modifiedLineMapping);

      return results;
    }

    /// <summary>
    /// A conflict block is rejected when it runs past the text's Lines or when the hash over its
    /// lines no longer equals its stored Hash, so the text under it has changed. A null block is
    /// never rejected.
    /// </summary>
    private bool isbadCIN(Devart.Shell.Compare.ConflictBlock block, ICompareTextInfo compareTextInfo)
    {
      if (block != null)
      {
        if (block.EndLine > compareTextInfo.Lines.Length)
          return true;

        // The predicate accepts every line, so the hash covers all lines from StartLine to
        // EndLine.
        int blockHash = HashUtils.GetHashCode(compareTextInfo.Lines, (line) => true, block.StartLine, block.EndLine);

        return (blockHash != block.Hash);
      }
      return false;
    }

    /// <summary>
    /// Builds the sandbox list: accepted source blocks are indexed by Id, each accepted target
    /// block with a matching Id becomes a Cin, overlapping entries are dropped and the rest are
    /// sorted. Both texts need conflict blocks; otherwise the list is empty.
    /// </summary>
    private System.Collections.Generic.List<Cin> performLocalSandboxing(ICompareTextInfo sourceCompareTextInfo,
                                           ICompareTextInfo targetCompareTextInfo)
    {
      System.Collections.Generic.IEnumerable<Devart.Shell.Compare.ConflictBlock> sourceConflictBlocks = sourceCompareTextInfo.ConflictBlocks;
      System.Collections.Generic.IEnumerable<Devart.Shell.Compare.ConflictBlock> targetConflictBlocks = targetCompareTextInfo.ConflictBlocks;
      System.Collections.Generic.List<Cin> cINs = new System.Collections.Generic.List<Cin>();

      if (sourceConflictBlocks != null && targetConflictBlocks != null)
      {
        System.Collections.Generic.Dictionary<System.Guid, Devart.Shell.Compare.ConflictBlock> dict = new System.Collections.Generic.Dictionary<System.Guid, Devart.Shell.Compare.ConflictBlock>();
        foreach (Devart.Shell.Compare.ConflictBlock sourceBlock in sourceConflictBlocks)
        {
          // Dictionary.Add throws ArgumentException when two accepted source blocks share an Id.
          if (!isbadCIN(sourceBlock, sourceCompareTextInfo))
            dict.Add(sourceBlock.Id, sourceBlock);
        }
        foreach (Devart.Shell.Compare.ConflictBlock targetBlock in targetConflictBlocks)
        {
          Devart.Shell.Compare.ConflictBlock sourceBlock;
          if (dict.TryGetValue(targetBlock.Id, out sourceBlock))
          {
            if (!isbadCIN(targetBlock, targetCompareTextInfo))
              cINs.Add(new Cin(sourceBlock.StartLine, sourceBlock.EndLine, targetBlock.StartLine, targetBlock.EndLine));
          }
        }

        // The overlap pass runs in target enumeration order, before Sort: a Cin is removed when it
        // equals the last kept one or starts before that one ends on either side. Example: after
        // 10..20 / 12..22, the entry 18..25 / 30..35 is removed because 18 < 20.
        int i = 0;
        Cin previousBlock = null;
        while (i < cINs.Count)
        {
          Cin block = cINs[i];
          if (previousBlock != null)
            if (block.Equals(previousBlock) ||
                block.SourceScope.StartLine < previousBlock.SourceScope.EndLine ||
                block.TargetScope.StartLine < previousBlock.TargetScope.EndLine)
            {
              cINs.RemoveAt(i);
              continue;
            }
          previousBlock = block;
          ++i;
        }
        cINs.Sort();
      }

      return cINs;
    }

    /// <summary>
    /// Shifts each chunk block in place by the chunk's start positions and appends it, so those
    /// block objects now belong to results. Example: block 3..5 in a chunk starting at source 40
    /// becomes 43..45.
    /// </summary>
    private void updateAndMergeResults(TextCompareResults results, ITextCompareResults chunkResult, int sourceOffset, int targetOffset)
    {
      foreach (ITextBlock block in chunkResult)
      {
        block.SourceStartLine += sourceOffset;
        block.SourceEndLine += sourceOffset;
        block.TargetStartLine += targetOffset;
        block.TargetEndLine += targetOffset;
        results.Add(block);
      }
    }
    /// <summary>
    /// Resizes the accumulated mapping to end exactly at this window's last source line and writes
    /// from sourceOffset on. Since windows restart at a cut, later windows overwrite the recomputed
    /// tail: a first window of 2000 cut at 1950, then a second window of 2000, resizes the array to
    /// 3950 and rewrites entries from 1950. Negative indexes stay negative.
    /// </summary>
    private void updateLineMapping(ref int[] lineMapping, ZalberaLine[] newMapping, int sourceOffset, int targetOffset)
    {
      if (newMapping != null)
      {
        Array.Resize(ref lineMapping, sourceOffset + newMapping.Length);
        for (int i = 0; i < newMapping.Length; i++)
        {
          int index = newMapping[i].Index;
          if (index >= 0)
            index += targetOffset;
          lineMapping[i + sourceOffset] = index;
        }
      }
    }

    /// <summary>
    /// Picks where the next window starts by scanning the window's blocks from the end, within the
    /// tail margin of any side not in its last area. The longest Equal block there wins, its end
    /// becomes the cut and later blocks are removed. Without one, the first Modified block met is
    /// cut at a mapped line inside it, and failing that adjustCompareResult decides. -1 means no
    /// cut on that side.
    /// </summary>
    private void findLastChangedLine(ITextCompareResults results, ZalberaLine[] lineMapping, bool isLastSourceArea, bool isLastTargetArea,
                                      out  int sourceChunkLastChangedLine, out int targetChunkLastChangedLine)
    {
      sourceChunkLastChangedLine = -1;
      targetChunkLastChangedLine = -1;
      ITextBlock changedBlock = null;
      int minSourceLine = isLastSourceArea ? 0 : (MaxCompareArea - CommentContainMaxSymbolToCompare);
      int minTargetLine = isLastTargetArea ? 0 : (MaxCompareArea - CommentContainMaxSymbolToCompare);

      int maxChunkSize = 0;

      for (int i = results.Count - 1; i >= 0; i--)
      {
        ITextBlock block = results[i];
        if (block.SourceEndLine < minSourceLine && block.TargetEndLine < minTargetLine)
          break;

        // A longer Equal block further back replaces the earlier choice, and removing all blocks
        // after it also drops a Modified block picked below. Example, margin from 1900: Equal
        // 1800..1920, Modified 1920..1925, Equal 1925..1960, Modified 1960..2000 ends with the cut
        // at 1920, since 120 lines beat 35.
        if (block.State == ComparisonState.Equal)
        {
          int chunkSize = block.SourceEndLine - block.SourceStartLine;
          if (chunkSize > maxChunkSize)
          {
            maxChunkSize = chunkSize;
            for (int j = results.Count - 1; j > i; j--)
            {
              results.RemoveAt(j);
            }
            sourceChunkLastChangedLine = block.SourceEndLine;
            targetChunkLastChangedLine = block.TargetEndLine;
          }
        }
        else if (block.State == ComparisonState.Modified && maxChunkSize == 0 && changedBlock == null)
        {
          // Taken only for the first Modified block met and only while no Equal block has been
          // chosen; blocks after it are removed, it stays.
          changedBlock = block;
          for (int j = results.Count - 1; j > i; j--)
          {
            results.RemoveAt(j);
          }
          // check one line back to reuse mapping
          if (lineMapping != null)
          {
            // Walks back through its source lines within the margin; each mapped line moves the
            // cut to just after it and its target match. The walk stops at a Similar match or once
            // the target cut is at or before the margin start, so otherwise it keeps moving the
            // cut earlier.
            for (int k = block.SourceEndLine - 1; k >= block.SourceStartLine; k--)
            {
              if (k < minSourceLine)
                break;
              ZalberaLine lmap = lineMapping[k];
              if (lmap.Index >= 0)
              {
                sourceChunkLastChangedLine = k + 1;
                targetChunkLastChangedLine = lmap.Index + 1;
                if (lmap.State == ComparisonState.Similar || targetChunkLastChangedLine <= minTargetLine)
                  break;
              }
            }
          }
        }
      }
      // Falls back to adjustCompareResult only when no mapped line was found; the Modified block
      // is then the last entry in results.
      if (changedBlock != null && sourceChunkLastChangedLine == -1 && targetChunkLastChangedLine == -1)
        adjustCompareResult(results, changedBlock, out sourceChunkLastChangedLine, out targetChunkLastChangedLine);
    }

    /// <summary>
    /// Handles a trailing Modified block with no usable cut. With 2000-line windows (limit 1900): a
    /// block starting after 1900 on both sides is removed and the next window starts at its start;
    /// one starting at or before 1900 on both sides loses 100 lines per side, not below its start,
    /// e.g. 1500..2000 / 1480..1990 becomes 1500..1900 / 1480..1890 and the cut is there. A block
    /// straddling the limit is kept and cut at its end.
    /// </summary>
    private void adjustCompareResult(ITextCompareResults results, ITextBlock changedBlock, out int sourceChunkLastChangedLine, out int targetChunkLastChangedLine)
    {
      int minChunkSize = MaxCompareArea - CommentContainMaxSymbolToCompare;

      bool sourceStartLineBeyond = changedBlock.SourceStartLine > minChunkSize;
      bool targetStartLineBeyond = changedBlock.TargetStartLine > minChunkSize;
      bool cutLastBlock = false;

      if (sourceStartLineBeyond && targetStartLineBeyond)
      {
        //block is on the edge, try with next maxCompareArea chunk
        results.Remove(changedBlock);
        cutLastBlock = true;
      }
      else if (!sourceStartLineBeyond && !targetStartLineBeyond)
      {
        changedBlock.SourceEndLine = Math.Max(changedBlock.SourceStartLine, changedBlock.SourceEndLine - CommentContainMaxSymbolToCompare);
        changedBlock.TargetEndLine = Math.Max(changedBlock.TargetStartLine, changedBlock.TargetEndLine - CommentContainMaxSymbolToCompare);
        ComparisonState state = ComparisonState.NotSet;
        // If trimming emptied a side, the last entry is replaced by a TextBlock with the matching
        // skipped state; the target side is checked first.
        if (changedBlock.TargetStartLine == changedBlock.TargetEndLine)
          state = ComparisonState.TargetChunkSkipped;
        else if (changedBlock.SourceStartLine == changedBlock.SourceEndLine)
          state = ComparisonState.SourceChunkSkipped;
        if (state != ComparisonState.NotSet)
          results[results.Count - 1] = new TextBlock(state,
                                             changedBlock.SourceStartLine, changedBlock.SourceEndLine,
                                             changedBlock.TargetStartLine, changedBlock.TargetEndLine);
      }
      sourceChunkLastChangedLine = cutLastBlock ? changedBlock.SourceStartLine : changedBlock.SourceEndLine;
      targetChunkLastChangedLine = cutLastBlock ? changedBlock.TargetStartLine : changedBlock.TargetEndLine;
    }

    /// <summary>
    /// Null, empty, and text whose first character is NUL all count as empty.
    /// </summary>
    private bool isEmptyText(string str)
    {
      return string.IsNullOrEmpty(str) || (str.Length > 0 && str[0] == '\0');
    }
    /// <summary>
    /// Parses text into one LexemsString per line after configuring the parser from the engine's
    /// settings. Null text gives an empty list. A supplied parser keeps this engine's options
    /// afterwards; a missing one is replaced by a new TextLexicalParser.
    /// </summary>
    private System.Collections.Generic.List<LexemsString> parseText(ICompareTextInfo compareTextInfo)
    {
      string text = compareTextInfo.Text;
      ILexicalParser parser = compareTextInfo.LexicalParser;

      System.Collections.Generic.List<LexemsString> lines = new System.Collections.Generic.List<LexemsString>();

      if (parser == null)
      {
        parser = new TextLexicalParser();
      }

      if (text != null)
      {
        parser.Options.IgnoreCase = IgnoreCase;
        TextLexicalParserOptions textOptions = parser.Options as TextLexicalParserOptions;
        if (textOptions != null)
        {
          textOptions.IgnoreSpaces = IgnoreSpaces;
          textOptions.SymbolComparison = SymbolComparison;

          CodeLexicalParserOptions codeOptions = textOptions as CodeLexicalParserOptions;
          if (codeOptions != null)
          {
            codeOptions.IgnoreComments = IgnoreComments;
          }
        }

        lines = parser.Parse(text);
      }

      return lines;
    }
    /// <summary>
    /// Replaces each line with only its non-Ignore lexemes and returns, per line, where the removed
    /// runs were, in units of lexeme Length. Each kept lexeme gets one bound for the ignored run
    /// before it (length 0 if none), plus one trailing bound. Example: Ignore(2), "int"(3),
    /// Ignore(1), "x"(1), Ignore(1) gives bounds (0,2) and (5,1) and trailing (7,1). Without ignore
    /// options it returns null and leaves the list alone.
    /// </summary>
    private LexemStringOffset[] simplifyLines(ref System.Collections.Generic.List<LexemsString> lines)
    {
      if (!IgnoreComments && !IgnoreSpaces && !IgnoreNewLines)
        return null;

      System.Collections.Generic.List<LexemsString> simplyfiedLines = new System.Collections.Generic.List<LexemsString>();
      LexemStringOffset[] offsets = new LexemStringOffset[lines.Count];
      for (int line = 0; line < lines.Count; line++)
      {
        LexemsString souceLine = lines[line];
        System.Collections.Generic.List<LexemItem> simplyfiedLine = new System.Collections.Generic.List<LexemItem>(souceLine.Length);
        System.Collections.Generic.List<IgnoredLexemsBounds> lexemOffsets = new System.Collections.Generic.List<IgnoredLexemsBounds>(souceLine.Length);

        int ignoreBlockStart = -1;
        int allLexemIndex = 0;
        for (int lexem = 0; lexem < souceLine.Length; lexem++)
        {
          LexemItem item = souceLine[lexem];
          // Consecutive Ignore lexemes form one run, starting at the first of them.
          if (item.Type == LexemType.Ignore)
          {
            if (ignoreBlockStart < 0)
              ignoreBlockStart = allLexemIndex;
          }
          else
          {
            if (ignoreBlockStart < 0)
              ignoreBlockStart = allLexemIndex;
            // One bound per kept lexeme keeps TrailedIgnoredBounds index-aligned with the
            // simplified line, which calculateInline relies on.
            lexemOffsets.Add(new IgnoredLexemsBounds(ignoreBlockStart, allLexemIndex - ignoreBlockStart));
            ignoreBlockStart = -1;
            simplyfiedLine.Add(item);
          }
          allLexemIndex += item.Length;
        }
        simplyfiedLines.Add(new LexemsString(simplyfiedLine.ToArray()));
        // The trailing bound has length 0 when the line ends with a kept lexeme.
        if (ignoreBlockStart < 0)
          ignoreBlockStart = allLexemIndex;
        offsets[line] = new LexemStringOffset(new IgnoredLexemsBounds(ignoreBlockStart, allLexemIndex - ignoreBlockStart), lexemOffsets.ToArray());
      }
      // The caller's variable is pointed at the new list; the list passed in is not modified.
      lines = simplyfiedLines;
      return offsets;
    }
    /// <summary>
    /// Moves lines that differ only by ignored content out of changed blocks. Modified and
    /// TargetChunkSkipped blocks are trimmed on the source side, Modified and SourceChunkSkipped on
    /// the target side, and trimmed edges become Equal blocks. A second pass removes blocks empty
    /// on both sides and turns a Modified block with one empty side into the matching skipped
    /// state.
    /// </summary>
    private void correctTextResults(TextCompareResults results, System.Collections.Generic.List<LexemsString> sourceLines,
                                System.Collections.Generic.List<LexemsString> targetLines, LexemStringOffset[] sourceOffsets, LexemStringOffset[] targetOffsets)
    {
      for (int i = 0; i < results.Count; i++)
      {
        ITextBlock result = results[i];
        if (result.State == ComparisonState.TargetChunkSkipped ||
            result.State == ComparisonState.Modified)
        {
          // checkLineChange increments i when it inserts before the block, so i still points at
          // the trimmed block and the target-side call below sees the same block.
          checkLineChange(results, sourceLines, sourceOffsets, true, ref i);
        }
        if (result.State == ComparisonState.SourceChunkSkipped ||
            result.State == ComparisonState.Modified)
        {
          checkLineChange(results, targetLines, targetOffsets, false, ref i);
        }
      }

      int index = 0;
      while (index < results.Count)
      {
        ITextBlock result = results[index];
        if (result.SourceStartLine == result.SourceEndLine &&
            result.TargetStartLine == result.TargetEndLine)
        {
          results.RemoveAt(index);
        }
        else
        {
          if (result.State == ComparisonState.Modified)
          {
            ComparisonState newState = ComparisonState.NotSet;
            if (result.SourceStartLine == result.SourceEndLine)
              newState = ComparisonState.SourceChunkSkipped;
            else if (result.TargetStartLine == result.TargetEndLine)
              newState = ComparisonState.TargetChunkSkipped;
            if (newState != ComparisonState.NotSet)
              results[index] = new TextBlock(newState, result.SourceStartLine, result.SourceEndLine,
                                           result.TargetStartLine, result.TargetEndLine);
          }

          ++index;
        }
      }
    }

    /// <summary>
    /// Trims one side of results[currentResult] to the range from getChunkLines and inserts Equal
    /// blocks for the cut-off lines, empty on the other side: one before for start..chunkStart and
    /// one after for chunkEnd..end. Example: source 10..15 trimmed to 12..15 inserts Equal source
    /// 10..12 with target TargetStartLine..TargetStartLine.
    /// </summary>
    private void checkLineChange(TextCompareResults results, System.Collections.Generic.List<LexemsString> lines, LexemStringOffset[] lexemStringOffsets, bool isSource, ref int currentResult)
    {
      ITextBlock result = results[currentResult];
      int start;
      int end;
      if (isSource)
      {
        start = result.SourceStartLine;
        end = result.SourceEndLine;
      }
      else
      {
        start = result.TargetStartLine;
        end = result.TargetEndLine;
      }
      int chunkStart;
      int chunkEnd;
      getChunkLines(lines, lexemStringOffsets, start, end, out chunkStart, out chunkEnd);

      if (chunkStart != start)
      {
        results.Insert(currentResult, new TextBlock(ComparisonState.Equal, result.SourceStartLine,
                                               isSource ? chunkStart : result.SourceStartLine,
                                               result.TargetStartLine,
                                               isSource ? result.TargetStartLine : chunkStart));
        ++currentResult;
      }
      // The trailing block goes after the trimmed one and is Equal, so the caller's loop passes
      // over it.
      if (chunkEnd != end)
      {
        results.Insert(currentResult + 1, new TextBlock(ComparisonState.Equal,
                                               isSource ? chunkEnd : result.SourceEndLine,
                                               result.SourceEndLine,
                                               isSource ? result.TargetEndLine : chunkEnd,
                                               result.TargetEndLine));
      }
      if (isSource)
      {
        result.SourceStartLine = chunkStart;
        result.SourceEndLine = chunkEnd;
      }
      else
      {
        result.TargetStartLine = chunkStart;
        result.TargetEndLine = chunkEnd;
      }
    }

    /// <summary>
    /// Finds the inner range of one block side without edge lines that count as unchanged. Scanning
    /// forward, whitespace-only and isNotEqual lines are passed, but startChunk moves past them
    /// only once an isNotEqual line has been seen. Example: a blank line with no ignored content, a
    /// line of only ignored lexemes, then a code line gives startChunk = start + 2. The backward
    /// scan sets endChunk the same way.
    /// </summary>
    private void getChunkLines(System.Collections.Generic.List<LexemsString> lines, LexemStringOffset[] lexemStringOffsets, int start, int end, out int startChunk, out int endChunk)
    {
      startChunk = start;

      bool lastNotEqual = false;
      for (int i = start; i < end; i++)
      {
        bool notEqual = isNotEqual(lines[i], lexemStringOffsets[i]);
        lastNotEqual |= notEqual;
        if (!isWhiteSpace(lines[i]) && !notEqual)
          break;
        else if (lastNotEqual)
          startChunk = i + 1;
      }
      endChunk = end;
      // If every line was trimmed, the side becomes empty at end and the backward scan is skipped.
      if (startChunk == end) // all whitespaces
        return;

      lastNotEqual = false;
      for (int i = end - 1; i >= start; i--)
      {
        bool notEqual = isNotEqual(lines[i], lexemStringOffsets[i]);
        lastNotEqual |= notEqual;
        if (!isWhiteSpace(lines[i]) && !notEqual)
          break;
        else if (lastNotEqual)
          endChunk = i;
      }
    }

    /// <summary>
    /// A line with no kept lexemes, or only an EOF lexeme, counts: always under IgnoreNewLines,
    /// otherwise only when ignored lexemes were removed from it.
    /// </summary>
    private bool isNotEqual(LexemsString x, LexemStringOffset y)
    {
      if (x.Length == 0 || (x.Length == 1 && x[0].IsEof))
      {
        return IgnoreNewLines ? true : (y.AllLength > 0);
      }
      return false;
    }


    /// <summary>
    /// A line with no lexemes counts as whitespace.
    /// </summary>
    private bool isWhiteSpace(LexemsString line)
    {
      foreach (LexemItem lexem in line)
      {
        if (!lexem.IsWhitespace)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Copies length entries from start into a new list; a range running past the end throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private System.Collections.Generic.List<LexemsString> getChunk(System.Collections.Generic.List<LexemsString> source, int start, int length)
    {
      if (start + length > source.Count)
        throw new ArgumentOutOfRangeException("length");
      System.Collections.Generic.List<LexemsString> result = new System.Collections.Generic.List<LexemsString>();

      for (int i = start; i < start + length; i++)
        result.Add(source[i]);
      return result;
    }

    /// <summary>
    /// Collapses each run of consecutive Modified blocks into one TextBlockGroup from the first
    /// block's start to the last block's end. Example: Modified 10..12, Modified 12..15, Equal
    /// gives a group 10..15 followed by the Equal block. If the run begins with a TextBlockGroup,
    /// that group is extended instead of being wrapped.
    /// </summary>
    private void joinModifiedResults(TextCompareResults results)
    {
      int i = 0;
      bool lastProcessedModified = false;
      TextBlockGroup lastBlockGroup = null;
      while (i < results.Count)
      {
        ITextBlock block = results[i];
        TextBlockGroup textBlockGroup = block as TextBlockGroup;
        bool processedModified = block.State == ComparisonState.Modified;
        if (processedModified && lastProcessedModified)
        {
          if (lastBlockGroup == null)
          {
            //group all previous modified blocks to one group
            ITextBlock lastModifiedBlock = results[i - 1];
            // The new group starts empty at the previous block's start; its ends are then set from
            // the current block.
            lastBlockGroup = new TextBlockGroup(lastModifiedBlock.SourceStartLine, lastModifiedBlock.SourceStartLine,
                             lastModifiedBlock.TargetStartLine, lastModifiedBlock.TargetStartLine);

            results[i - 1] = lastBlockGroup;
          }
          lastBlockGroup.SourceEndLine = block.SourceEndLine;
          lastBlockGroup.TargetEndLine = block.TargetEndLine;
          results.RemoveAt(i);
          continue;
        }

        ++i;
        lastBlockGroup = textBlockGroup;
        lastProcessedModified = processedModified;
      }
    }


    #endregion

    private ITextCompareResults CheckEmptyText(string sourceText, string targetText)
    {
      TextCompareResults diffs = null;
      if (isEmptyText(sourceText))
      {
        diffs = new TextCompareResults();
        // parseToBlocks passes the scanned text's scope first, so here it arrives as targetBlock.
        if (isEmptyText(targetText))
          diffs.Add(new TextBlock(ComparisonState.Equal, 0, 1, 0, 1));
        else
          parseToBlocks(targetText, delegate(IBlockScope targetBlock, IBlockScope sourceBlock) {
              diffs.Add(new TextBlock(ComparisonState.SourceChunkSkipped, sourceBlock.StartLine, sourceBlock.EndLine, targetBlock.StartLine, targetBlock.EndLine));
            });
      }
      else if (isEmptyText(targetText))
      {
        diffs = new TextCompareResults();
        parseToBlocks(sourceText, delegate(IBlockScope sourceBlock, IBlockScope targetBlock) {
            diffs.Add(new TextBlock(ComparisonState.TargetChunkSkipped, sourceBlock.StartLine, sourceBlock.EndLine, targetBlock.StartLine, targetBlock.EndLine));
          });
      }
      return diffs;
    }

    /// <summary>
    /// Splits text into lines and reports them through action as (scope in this text, scope on the
    /// other side). With ConcatinateResults off, each line but the last is reported alone against
    /// 0..0. The last stretch drops a final empty line: 3 lines ending in an empty one give 0..2
    /// against 0..0, 3 lines ending in text give 0..3 against 0..1; per-line mode with a final
    /// empty line reports nothing more.
    /// </summary>
    private void parseToBlocks(string text, System.Action<IBlockScope, IBlockScope> action)
    {
      string[] lines = StringSplitHelper.GetLines(text);
      int startLine = 0;
      int lineCount = lines.Length;

      if (!ConcatinateResults)
      {
        while (lineCount > 1)
        {
          action(new BlockScope(startLine, startLine + 1), new BlockScope(0, 0));
          --lineCount;
          ++startLine;
        }
      }

      int offset = isEmptyText(lines[lines.Length - 1]) ? 0 : 1;

      lineCount += offset - 1;
      if (lineCount > 0 || offset > 0)
        action(new BlockScope(startLine, startLine + lineCount), new BlockScope(0, offset));
    }

    /// <summary>
    /// Refines each changed block that has lines on both sides into a TextBlockGroup with
    /// symbol-level marks. Blocks within MaxSymbolsToCompare lexemes per side go to compareSymbols
    /// whole; larger ones are paired line by line. In both cases the group's two maps get per-line
    /// lengths from fillLines, then the changes from applyFineChange.
    /// </summary>
    protected virtual void PerformSymbolPrecision(ITextCompareResults results, System.Collections.Generic.List<LexemsString> sourceLines, System.Collections.Generic.List<LexemsString> targetLines,
                                  LexemStringOffset[] sourceOffsets, LexemStringOffset[] targetOffsets, int[] modifiedLineMapping)
    {
      for (int i = 0; i < results.Count; i++)
      {
        ITextBlock block = results[i];
        // Equal blocks and one-sided blocks keep their original entry.
        if (block.State != ComparisonState.Equal && block.SourceEndLine > block.SourceStartLine && block.TargetEndLine > block.TargetStartLine)
        {
          int sourceSize = symbolCount(sourceLines, block.SourceStartLine, block.SourceEndLine); 
          int targetSize = symbolCount(targetLines, block.TargetStartLine, block.TargetEndLine);

          TextBlockGroup newBlock = new TextBlockGroup(block);
          results[i] = newBlock;
          SymbolCompareResults newResults = null;
          bool[] blocks = null;
          if (sourceSize <= MaxSymbolsToCompare && targetSize <= MaxSymbolsToCompare)
          {
            newResults = compareSymbols(newBlock.SourceStartLine, newBlock.SourceEndLine, sourceLines, newBlock.TargetStartLine,
                                        newBlock.TargetEndLine, targetLines, sourceOffsets, targetOffsets);
          }
          else
          {
            // Lines are paired by offset from the block start; extra lines on the longer side
            // become whole-line changes, and each flagged entry in blocks marks a line handled
            // whole, which applyOffsets then skips.
            int sourceLinesCount = newBlock.SourceEndLine - newBlock.SourceStartLine;
            int targetLinesCount = newBlock.TargetEndLine - newBlock.TargetStartLine;
            int linesCount = Math.Max(sourceLinesCount, targetLinesCount);
            newResults = new SymbolCompareResults();

            // Missing lines are shown against an empty position at the other side's block end.
            SymbolPosition sourceEmpty = new SymbolPosition(newBlock.SourceEndLine, 0);
            SymbolPosition targetEmpty = new SymbolPosition(newBlock.TargetEndLine, 0);

            //text is too long - compare it line by line
            blocks = new bool[linesCount];
            for (int line = 0; line < linesCount; line++)
            {
              int sourceLineIndex = newBlock.SourceStartLine + line;
              int targetLineIndex = newBlock.TargetStartLine + line;

              LexemsString sourceLine = sourceLineIndex < sourceLines.Count ? sourceLines[sourceLineIndex] : null;
              LexemsString targetLine = targetLineIndex < targetLines.Count ? targetLines[targetLineIndex] : null;
              int sourceLength = sourceLine != null ? sourceLine.AllLength : 0;
              // A line's length is its kept lexemes' AllLength plus its ignored runs, matching
              // what fillLines reports.
              if (sourceOffsets != null && sourceLineIndex < sourceOffsets.Length)
                sourceLength += sourceOffsets[sourceLineIndex].AllLength;
              int targetLength = targetLine != null ? targetLine.AllLength : 0;
              if (targetOffsets != null && targetLineIndex < targetOffsets.Length)
                targetLength += targetOffsets[targetLineIndex].AllLength;

              if (line >= sourceLinesCount)
              {
                blocks[line] = true;
                // adding only target
                SymbolChange change = new SymbolChange(ComparisonState.Modified, sourceEmpty, sourceEmpty,
                                                          new SymbolPosition(newBlock.TargetStartLine + line, 0),
                                                          new SymbolPosition(newBlock.TargetStartLine + line, targetLength));
                newResults.Add(change);
              }
              else if (line >= targetLinesCount)
              {
                blocks[line] = true;
                // adding only source
                SymbolChange change = new SymbolChange(ComparisonState.Modified, new SymbolPosition(newBlock.SourceStartLine + line, 0),
                                                          new SymbolPosition(newBlock.SourceStartLine + line, sourceLength),
                                                          targetEmpty, targetEmpty);
                newResults.Add(change);
              }
              else if (sourceLength > MaxSymbolsToCompare || targetLength > MaxSymbolsToCompare)
              {
                // A pair where either line is longer than MaxSymbolsToCompare is marked modified
                // over both full lengths without comparing.
                blocks[line] = true;
                // adding as modified
                SymbolChange change = new SymbolChange(ComparisonState.Modified, new SymbolPosition(newBlock.SourceStartLine + line, 0),
                                                          new SymbolPosition(newBlock.SourceStartLine + line, sourceLength),
                                                          new SymbolPosition(newBlock.TargetStartLine + line, 0),
                                                          new SymbolPosition(newBlock.TargetStartLine + line, targetLength));
                newResults.Add(change);
              }
              else
              {
                // Other pairs get a one-line compareSymbols.
                SymbolCompareResults lineCompareResults = compareSymbols(newBlock.SourceStartLine + line, newBlock.SourceStartLine + line + 1, sourceLines, 
                  newBlock.TargetStartLine + line, newBlock.TargetStartLine + line + 1, targetLines, sourceOffsets, targetOffsets);
                newResults.AddRange(lineCompareResults);
              }
            }
          }
          // Each map receives one length per line of its side before any change is applied.
          fillLines(newBlock.wWD(), sourceLines, sourceOffsets, newBlock.SourceStartLine, newBlock.SourceEndLine);
          fillLines(newBlock.jWb(), targetLines, targetOffsets, newBlock.TargetStartLine, newBlock.TargetEndLine);
          applyFineChange(newResults, newBlock, sourceOffsets, targetOffsets, blocks);
        }
      }
    }

    /// <summary>
    /// Matches lexeme items of one source range against one target range. Each source item in cWL
    /// gets its best run from GetEqualSeqLength and becomes a candidate in sorted; candidates are
    /// then taken from the end of the list, revalidated, and accepted as Equal changes that later
    /// ones may not cross. Unmatched stretches are filled by fillSkippedGaps and positions
    /// converted by calculateInline. The finally block disposes both DocumentText objects.
    /// </summary>
    private SymbolCompareResults compareSymbols(int sourceStartLine, int sourceEndLine, System.Collections.Generic.List<LexemsString> sourceLines, int targetStartLine,
                                              int targetEndLine, System.Collections.Generic.List<LexemsString> targetLines, LexemStringOffset[] sourceOffsets,
                                              LexemStringOffset[] targetOffsets)
    {
      SymbolCompareResults results = new SymbolCompareResults();
       
      DocumentText sourceDiffText = DocumentText.SW3(sourceStartLine, sourceEndLine, sourceLines);
      DocumentText targetDiffText = DocumentText.SW3(targetStartLine, targetEndLine, targetLines);
      try
      {
       
      Rc<SymbolPosition, SymbolChange> sourceChanges = new Rc<SymbolPosition, SymbolChange>();
      Rc<SymbolPosition, SymbolChange> targetChanges = new Rc<SymbolPosition, SymbolChange>();
      // sort by index descending, one startPos for symbol will be correct
      System.Collections.Generic.SortedList<Y3<int, SymbolPosition>, Hw> sorted = new System.Collections.Generic.SortedList<Y3<int, SymbolPosition>, Hw>(new FZ<int, SymbolPosition>());

      int maxEqualLength = 0;
      int maxEqualStart = 0;

      // Run length above which inner items of a run are not looked up separately: a tenth of the
      // item count clamped to 6..20, so 30 items give 6, 150 give 15 and 500 give 20.
      int derbeg = sourceDiffText.cWL.Length / 10;
      if (derbeg > 20)
        derbeg = 20;
      else
      if (derbeg < 6)
        derbeg = 6;

      for (int i = 0; i < sourceDiffText.cWL.Length; i++)
      {
        ThreadCanceler.CheckCancel();
        // An item is looked up only while at least maxEqualLength items remain from it, or once i
        // has passed the end of the longest run found so far.
        if ((sourceDiffText.cWL.Length - i) >= maxEqualLength || i >= (maxEqualStart + maxEqualLength))
        {
          Hw te = sourceDiffText.cWL[i];
          Hw ttest;
          Hw tes;
          Hw test;
          int equalLength = GetEqualSeqLength(sourceChanges, targetChanges, te, sourceDiffText, targetDiffText, out ttest, out tes, out test);
          if (equalLength != 0)
          {
            if (equalLength > maxEqualLength)
            {
              maxEqualLength = equalLength;
              maxEqualStart = i;
            }

            sorted.Add(new Y3<int, SymbolPosition>(equalLength, SymbolPosition.WWF - te.SWZ), te);

            // For a long run, the items inside it are added with the lengths left from them (a run
            // of 25 adds 24 down to 1) and i skips to the run's last item, saving their own
            // lookups.
            if (equalLength > derbeg)
            {
              for (int j = 1; j < equalLength; j ++)
              {
                Hw te2 = sourceDiffText.cWL[i + j];
                sorted.Add(new Y3<int, SymbolPosition>( equalLength - j, SymbolPosition.WWF - te2.SWZ), te2);
              }

              i += equalLength - 1;
            }
          }
        }
      }

      // Repeats until every candidate has been accepted or dropped.
      while (sorted.Count > 0)
      {
        ThreadCanceler.CheckCancel();
        SymbolPosition startPos = new SymbolPosition();
        SymbolPosition endSourcePos = new SymbolPosition();
        SymbolPosition startPos2 = new SymbolPosition();
        SymbolPosition endTargetPos = new SymbolPosition();
        int byeLength = 0;
        // Walks from the last candidate down; stale ones are dropped or re-keyed, and the first
        // whose length still matches its key is accepted, ending the walk.
        for (int i = sorted.Count - 1; i >= 0; i--)
        {
          Hw te = sorted.Values[i];
          // An item already given a state cannot start another run.
          if (te.yW8 != ComparisonState.NotSet)
          {
            sorted.RemoveAt(i);
            continue;
          }
          int origEqualLeng = sorted.Keys[i].OWg;
          Hw endSource, endTarget, beginTarget;
          // Recomputed because earlier acceptances may have taken items this run used.
          int equalLength = GetEqualSeqLength(sourceChanges, targetChanges, te, sourceDiffText, targetDiffText, out endSource,
                                           out endTarget, out beginTarget);
          if (equalLength == 0)
          {
            sorted.RemoveAt(i);
            continue;
          }

          // The candidate is re-inserted under its new length, and i++ makes the loop look at the
          // same index again.
          if (origEqualLeng != equalLength)
          {
            sorted.RemoveAt(i);
            sorted.Add(new Y3<int, SymbolPosition>(equalLength, SymbolPosition.WWF - te.SWZ), te);
            i++;
            continue;
          }
          else
          {
            byeLength = equalLength;
            startPos = te.SWZ;
            startPos2 = beginTarget.SWZ;

            // End positions are exclusive: the position of the item after the run, or the last
            // item's position with gW4 one higher when the run reaches the end.
            if ((endSource.qWe+1) < sourceDiffText.cWL.Length)
            {
              endSourcePos = sourceDiffText.cWL[endSource.qWe+1].SWZ;
            }
            else
            {
              endSourcePos = endSource.SWZ;
              endSourcePos.gW4 = endSourcePos.gW4 + 1;
            }
            if ((endTarget.qWe + 1) < targetDiffText.cWL.Length)
            {
              endTargetPos = targetDiffText.cWL[endTarget.qWe+1].SWZ;
            }
            else
            {
              endTargetPos = endTarget.SWZ;
              endTargetPos.gW4 = endTargetPos.gW4 + 1;
            }
            break;
          }
        }
        if (byeLength != 0)
        {
          // The accepted run is recorded in both Rc collections, passed to each text's dWB and
          // added as an Equal change.
          SymbolChange change = new SymbolChange(ComparisonState.Equal, startPos, endSourcePos, startPos2, endTargetPos);
          sourceChanges.eta(change.rWV, change.mWO, change);
          targetChanges.eta(change.yWY, change.aWI, change);
          sourceDiffText.dWB(change, false);
          targetDiffText.dWB(change, true);
          results.AddResult(change);
        }
      }
      // Orders changes by rWV so fillSkippedGaps and calculateInline walk them in order; the first
      // fillSkippedGaps pass covers unmatched source stretches.
      results.Sort((left, right) =>
                                                      {
                                                        if (left.rWV < right.rWV) return -1;
                                                        if (left.rWV > right.rWV) return 1;
                                                        return 0;
                                                      });
      // fillSkippedGaps
      fillSkippedGaps(results, sourceDiffText, targetDiffText, true);
      // The second pass swaps roles to cover target stretches still without a state after the
      // first.
      fillSkippedGaps(results, targetDiffText, sourceDiffText, false);

      // source_line and target_line carry the previous change's start line so calculateInline can
      // continue a running length within one line.
      int source_length = 0, target_length = 0;
      int source_line = -1, target_line = -1;
      foreach (SymbolChange item in results)
      {
        calculateInline(sourceLines, sourceOffsets, ref item.rWV, ref item.mWO, ref source_length, ref source_line);
        calculateInline(targetLines, targetOffsets, ref item.yWY, ref item.aWI, ref target_length, ref target_line);
        source_line = item.rWV.FWh;
        target_line = item.yWY.FWh;
      }
      return results;
      }
      finally
      {
        sourceDiffText.Dispose();
        targetDiffText.Dispose();
      }
    }

    /// <summary>
    /// Turns a change's positions from lexeme indexes into offsets within the full line. The end
    /// offset adds, from the start column up to endPos.gW4, each lexeme's Length and the ignored
    /// run before it; the start offset is the running length carried from the previous change.
    /// Example with bounds (0,2),(5,1) and lexemes of length 3 and 1: columns 0 to 2 give 2+3+1+1 =
    /// 7. The sum restarts at 0 when the end line differs from currentLineIndex.
    /// </summary>
    private void calculateInline(System.Collections.Generic.List<LexemsString> sourceLines, LexemStringOffset[] sourceOffsets, ref SymbolPosition startPos, ref SymbolPosition endPos, ref int lengthFromPreviousChange, ref int currentLineIndex)
    {
      int column = startPos.gW4;
      startPos.gW4 = lengthFromPreviousChange;
      if (currentLineIndex != endPos.FWh)
      {
        lengthFromPreviousChange = 0;
        column = 0;
        currentLineIndex = endPos.FWh;
      }
      LexemsString sourceLine = sourceLines[endPos.FWh];
      // Each step adds the ignored run before lexeme col and then the lexeme, so runs between
      // lexemes are counted but the trailing run is not.
      for (int col = column; col < endPos.gW4; col++)
      {
        if (sourceOffsets != null)
          lengthFromPreviousChange += sourceOffsets[endPos.FWh].TrailedIgnoredBounds[col].Length;
        lengthFromPreviousChange += sourceLine[col].Length;
      }
      endPos.gW4 = lengthFromPreviousChange;
    }

    /// <summary>
    /// Returns the length of the best run of items from sourceDiffTextItem that equal target items
    /// one for one (same GWN, yW8 still NotSet on both sides) without crossing an accepted change,
    /// and outputs the run's last items and first target item. A run cached in hWC, GWS and FWr is
    /// reused while still valid; otherwise the target items found through gWa are tried and the
    /// longest run is cached.
    /// </summary>
    private int GetEqualSeqLength(Rc<SymbolPosition, SymbolChange> sourceChanges, Rc<SymbolPosition, SymbolChange> targetChanges, Hw sourceDiffTextItem, DocumentText sourceDiffText, DocumentText targetDiffText, out Hw endSource, out Hw endTarget, out Hw beginTarget)
    {
      endSource = null;
      endTarget = null;
      beginTarget = null;

      lG change;
      // A non-zero hWC is a run length cached by an earlier call.
      if (sourceDiffTextItem.hWC != 0)
      {
        SymbolChange previousModifiedSymbol = null;
        SymbolChange nextModifiedSymbol = null;
        sourceChanges.Oty(sourceDiffTextItem.SWZ, out previousModifiedSymbol, out nextModifiedSymbol);
        // The cached pairing must not cross the accepted changes found on either side of the
        // item's position.
        if (previousModifiedSymbol == null || !checkHasSymbolChangeBeetween(sourceDiffTextItem.SWZ, sourceDiffTextItem.FWr, previousModifiedSymbol))
        {
          if (nextModifiedSymbol == null || !checkHasSymbolChangeBeetween(sourceDiffTextItem.SWZ, sourceDiffTextItem.FWr, nextModifiedSymbol))
          {
            bool good = true;

            // Every cached pair must still have no state; one taken item invalidates the cache.
            for (int i = 0; i < sourceDiffTextItem.hWC; ++i)
            {
              ThreadCanceler.CheckCancel();
              Hw sourceDiffTextItemIncrement = sourceDiffText.cWL[sourceDiffTextItem.qWe + i];
              Hw targetDiffTextItemIncrement = targetDiffText.cWL[sourceDiffTextItem.GWS + i];

              if (sourceDiffTextItemIncrement.yW8 != ComparisonState.NotSet ||
                  targetDiffTextItemIncrement.yW8 != ComparisonState.NotSet)
              {
                good = false;
                break;
              }

              endSource = sourceDiffTextItemIncrement;
              endTarget = targetDiffTextItemIncrement;
            }

            if (good)
            {
              beginTarget = targetDiffText.cWL[sourceDiffTextItem.GWS];
              return sourceDiffTextItem.hWC;
            }
          }
        }

        // reset cached items
        sourceDiffTextItem.hWC = 0;
      }

      endSource = null;
      endTarget = null;
      // No target item shares this item's GWN, so there is no run.
      if (!targetDiffText.gWa.TryGetValue(sourceDiffTextItem.GWN, out change))
        return 0;

      int textLength = 0;

      Hw[] x2 = sourceDiffText.cWL;
      Hw[] x3 = targetDiffText.cWL;

      // Candidates are the sWo entries of NWy from IWu on, each an index into the target cWL.
      for (int j = 0; j < change.sWo; j++)
      {
        ThreadCanceler.CheckCancel();
        Hw targetDiffTextItem = targetDiffText.cWL[targetDiffText.NWy[change.IWu + j]];
        // Target items that already have a state cannot start a run; a candidate whose pairing
        // crosses an accepted change is skipped.
        if (targetDiffTextItem.yW8 == ComparisonState.NotSet)
        {
          int currentSourceDiffTextPos = sourceDiffTextItem.qWe + 0;
          int currentTargetDiffTextPos = targetDiffTextItem.qWe + 0;

          int length = 1;
          SymbolPosition lastSourcePos = x2[currentSourceDiffTextPos].SWZ;
          SymbolPosition lastTargetPos = x3[currentTargetDiffTextPos].SWZ;

          SymbolChange lastSourceChange = null; SymbolChange lastTargetChange = null;
          sourceChanges.Oty(lastSourcePos, out lastSourceChange, out lastTargetChange);

          if (lastSourceChange != null && checkHasSymbolChangeBeetween(lastSourcePos, lastTargetPos, lastSourceChange))
            continue;
          if (lastTargetChange != null && checkHasSymbolChangeBeetween(lastSourcePos, lastTargetPos, lastTargetChange))
            continue;

          currentSourceDiffTextPos++;
          currentTargetDiffTextPos++;
          // Extends while both next items have no state and have equal GWN.
          while (currentSourceDiffTextPos < x2.Length && currentTargetDiffTextPos < x3.Length)
          {
            Hw sourceDiffTextTe = x2[currentSourceDiffTextPos];
            Hw targetDiffTextTe = x3[currentTargetDiffTextPos];
            if (sourceDiffTextTe.yW8 != ComparisonState.NotSet ||
                targetDiffTextTe.yW8 != ComparisonState.NotSet ||
                !sourceDiffTextTe.GWN.Equals(targetDiffTextTe.GWN))
              break;

            currentSourceDiffTextPos++;
            currentTargetDiffTextPos++;
            length++;
          }
          // Only a strictly longer run replaces the best, so the first of equally long runs is
          // kept.
          if (length > textLength)
          {
            textLength = length;
            beginTarget = targetDiffTextItem;
            endSource = x2[currentSourceDiffTextPos - 1];
            endTarget = x3[currentTargetDiffTextPos - 1];
          }
        }
      }
      // cache result
      sourceDiffTextItem.hWC = textLength;
      // hWC is now 0 when nothing was found, which makes the next call recompute.
      if (beginTarget != null)
      {
        sourceDiffTextItem.GWS= beginTarget.qWe;
        sourceDiffTextItem.FWr = beginTarget.SWZ;
      }
      return textLength;
    }

    /// <summary>
    /// True when pairing sourcePos with targetPos would cross change: rWV lies before sourcePos
    /// while yWY lies after targetPos, or rWV is at or after sourcePos while yWY lies before
    /// targetPos. Example: a change at source (2,0) and target (5,0) is crossed by pairing (3,0)
    /// with (1,0).
    /// </summary>
    private bool checkHasSymbolChangeBeetween(SymbolPosition sourcePos, SymbolPosition targetPos, SymbolChange change)
    {
      if (change.rWV < sourcePos)
      {
        if (change.yWY > targetPos)
          return true;
      }
      else
      {
        if (change.yWY < targetPos)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Turns each maximal run of items without a state in source into a change against the target
    /// range between the neighbouring changes in results: Modified when that range is non-empty,
    /// otherwise a one-sided skip. fillSource chooses which positions of each change are read and
    /// how the new change is built. The run's items and the target items inside the range get the
    /// new state in yW8.
    /// </summary>
    private void fillSkippedGaps(SymbolCompareResults results, DocumentText source, DocumentText target, bool fillSource)
    {
      int sourceStartIndex = -1;
      SymbolPosition sourceStartPos = new SymbolPosition(-1, -1);
      int currentChange = 0;
      int currentSourceResult = 0;
      int currentNextResult = 0;
      // The extra iteration at index == Length closes a run that reaches the end, using the
      // position just past the last item.
      for (int index = 0; index <= source.cWL.Length; index++)
      {
        bool end = false;
        SymbolPosition sourcePos = new SymbolPosition();
        if (index == source.cWL.Length)
        {
          end = true;
          if (source.cWL.Length == 0)
            sourcePos = new SymbolPosition(source.OW9, 0);
          else
          {
            sourcePos = source.cWL[source.cWL.Length - 1].SWZ;
            sourcePos.gW4++;
          }
        }
        else
        {
          Hw symbol = source.cWL[index];
          if (symbol.yW8 != ComparisonState.NotSet)
          {
            end = true;
            sourcePos = symbol.SWZ;
          }
          else
          {
            if (sourceStartIndex < 0)
            {
              sourceStartIndex = symbol.qWe;
              sourceStartPos = symbol.SWZ;
            }
          }
        }
        if (end)
        {
          // Reaching an item with a state, or the end, with no pending run just clears the run
          // start.
          if (currentChange == 0)
          {
            sourceStartIndex = -1;
            continue;
          }
          // modified
          SymbolChange targetChange = null, sourceChange = null;
          // The previous change is the last one positioned before the run start; both cursors only
          // move forward during a pass.
          while (currentSourceResult < results.Count)
          {
            SymbolChange change = results[currentSourceResult];
            SymbolPosition symbolPosition = fillSource ? change.rWV : change.yWY;
            if (symbolPosition >= sourceStartPos)
              break;
            targetChange = change;
            currentSourceResult++;
          }
          for (; currentNextResult < results.Count; currentNextResult++)
          {
            SymbolChange change = results[currentNextResult];
            SymbolPosition symbolPosition = fillSource ? change.rWV : change.yWY;
            if (symbolPosition > sourceStartPos)
            {
              sourceChange = change;
              break;
            }
          }
          // The target range starts at the previous change's end on the other side, or at the
          // target's first item, or at its OW9 line when it has no items.
          SymbolPosition startPos;
          if (targetChange != null)
            startPos = fillSource ? targetChange.aWI : targetChange.mWO;
          else if (target.cWL.Length == 0)
            startPos = new SymbolPosition(target.OW9, 0);
          else
            startPos = target.cWL[0].SWZ;
          SymbolPosition endPos;
          if (sourceChange != null)
            endPos = fillSource ? sourceChange.yWY : sourceChange.rWV;
          else if (target.cWL.Length == 0)
            endPos = new SymbolPosition(target.OW9, 0);
          else
          {
            endPos = target.cWL[target.cWL.Length - 1].SWZ;
            endPos.gW4++;
          }
          ComparisonState compType;
          // Example: the previous change ends at target (4,3) and the next starts at (4,3), so the
          // range is empty and a source-side run becomes TargetChunkSkipped.
          if (startPos != endPos)
            compType = ComparisonState.Modified;
          else
            compType = fillSource ? ComparisonState.TargetChunkSkipped : ComparisonState.SourceChunkSkipped;
          for (int i = 0; i < currentChange; i++)
          {
            source.cWL[i + sourceStartIndex].yW8 = compType;
          }
          // Target items are marked when their position is at or after startPos and before endPos.
          for (int i = 0; i < target.cWL.Length; i++)
          {
            Hw symbol = target.cWL[i];
            if (symbol.SWZ.CompareTo(startPos) < 0)
              continue;
            if (symbol.SWZ.CompareTo(endPos) >= 0)
              break;
            symbol.yW8 = compType;
          }
          // The source and target ranges go into the constructor slots for the side being filled.
          if (fillSource)
            results.AddResult(new SymbolChange(compType, sourceStartPos, sourcePos, startPos, endPos));
          else
            results.AddResult(new SymbolChange(compType, startPos, endPos, sourceStartPos, sourcePos));
          sourceStartIndex = -1;
          currentChange = 0;
        }
        else
          currentChange++;
      }
    }

    /// <summary>
    /// Calls ttg once per line with the line's full length, kept lexemes plus ignored runs.
    /// </summary>
    private void fillLines(HF symbolMap, System.Collections.Generic.List<LexemsString> lines, LexemStringOffset[] lexemStringOffsets, int startLine, int endLine)
    {
      for (int line = startLine; line < endLine; line++)
      {
        symbolMap.ttg(lines[line].AllLength + ((lexemStringOffsets != null) ? lexemStringOffsets[line].AllLength : 0));
      }
    }
    /// <summary>
    /// Sums lexeme counts of lines from start through end, skipping indexes past the list.
    /// </summary>
    private int symbolCount(System.Collections.Generic.List<LexemsString> lines, int start, int end)
    {
      int count = 0;
      for (int i = start; i <= end && i < lines.Count; i++)
        count += lines[i].Length;
      return count;
    }
    /// <summary>
    /// Writes every non-Equal change's ranges into the group's two maps as Modified, then writes
    /// the ignored runs as Equal, so for those positions the Equal DtK calls come last.
    /// </summary>
    private void applyFineChange(SymbolCompareResults results, TextBlockGroup block, LexemStringOffset[] sourceOffsets, LexemStringOffset[] targetOffsets, bool[] blocks)
    {
      foreach (SymbolChange symbolChange in results)
      {
        if (symbolChange.rW6 != ComparisonState.Equal)
        {
          applyTextChanges(block.wWD(), symbolChange.rWV, symbolChange.mWO, ComparisonState.Modified);
          applyTextChanges(block.jWb(), symbolChange.yWY, symbolChange.aWI, ComparisonState.Modified);
        }
      }
      if (sourceOffsets != null)
        applyOffsets(block.wWD(), sourceOffsets, block.SourceStartLine, block.SourceEndLine, blocks);
      if (targetOffsets != null)
        applyOffsets(block.jWb(), targetOffsets, block.TargetStartLine, block.TargetEndLine, blocks);
    }

    /// <summary>
    /// For each line not flagged in blocks, writes the trailing ignored run and each run before a
    /// kept lexeme as Equal, at the full-line offsets recorded by simplifyLines.
    /// </summary>
    private void applyOffsets(HF gap, LexemStringOffset[] offsets, int startLine, int endLine, bool[] blocks)
    {
      for (int line = startLine; line < endLine; line++)
      {
        // Lines handled whole in PerformSymbolPrecision stay fully Modified.
        if (blocks != null)
        {
          int lineNr = line - startLine;
          if (lineNr < blocks.Length)
            if (blocks[lineNr])
              continue;
        }
        LexemStringOffset offset = offsets[line];
        SymbolPosition startPos = new SymbolPosition(line, offset.TrailingIgnoredBounds.StartIndex);
        SymbolPosition endPos = new SymbolPosition(line, offset.TrailingIgnoredBounds.EndIndex);
        applyTextChanges(gap, startPos, endPos, ComparisonState.Equal);
        foreach (IgnoredLexemsBounds lexemOffset in offset.TrailedIgnoredBounds)
        {
          startPos = new SymbolPosition(line, lexemOffset.StartIndex);
          endPos = new SymbolPosition(line, lexemOffset.EndIndex);
          applyTextChanges(gap, startPos, endPos, ComparisonState.Equal);
        }
      }
    }

    private void applyTextChanges(HF symbolMap, SymbolPosition startPos, SymbolPosition endPos, ComparisonState changeType)
    {
      for (int i = startPos.FWh; i <= endPos.FWh; i++)
      {
        int start = i == startPos.FWh ? startPos.gW4 : 0;
        int end = i == endPos.FWh ? endPos.gW4 : symbolMap.BtU(i);
        for (int j = start; j < end; j++)
          symbolMap.DtK(i, j, changeType);
      }
    }

    /// <summary>
    /// A run of ignored content in a line: start and length, with EndIndex one past its end.
    /// </summary>
    public struct IgnoredLexemsBounds
    {
      private int m_startIndex;
      private int m_length;
      public IgnoredLexemsBounds(int startIndex, int length)
      {
        m_startIndex = startIndex;
        m_length = length;
      }

      public int Length
      {
        get { return m_length; }
      }
      internal int StartIndex
      {
        get { return m_startIndex; }
      }
      internal int EndIndex
      {
        get { return m_startIndex + m_length; }
      }
    }

    /// <summary>
    /// Ignored runs of one line as built by simplifyLines: one bound before each kept lexeme and
    /// one trailing bound after the last.
    /// </summary>
    public class LexemStringOffset
    {
      private IgnoredLexemsBounds m_trailingIgnoredBounds;
      private IgnoredLexemsBounds[] m_trailedIgnoredBounds;
      public LexemStringOffset(IgnoredLexemsBounds trailingIgnoredBounds, IgnoredLexemsBounds[] trailedIgnoredBounds)
      {
        m_trailingIgnoredBounds = trailingIgnoredBounds;
        m_trailedIgnoredBounds = trailedIgnoredBounds;
      }

      public IgnoredLexemsBounds TrailingIgnoredBounds
      {
        get { return m_trailingIgnoredBounds; }
      }
      public IgnoredLexemsBounds[] TrailedIgnoredBounds
      {
        get { return m_trailedIgnoredBounds; }
      }

      /// <summary>
      /// Total ignored length of the line; the simplifyLines example gives 2+1+1 = 4.
      /// </summary>
      public int AllLength
      {
        get
        {
          int length = TrailingIgnoredBounds.Length;
          foreach (IgnoredLexemsBounds lexemOffset in TrailedIgnoredBounds)
          {
            length += lexemOffset.Length;
          }
          return length;
        }
      }
    }

    /// <summary>
    /// Source and target line ranges taken from two conflict blocks with the same Id.
    /// </summary>
    private class Cin : IComparable<Cin>, IEquatable<Cin>
    {
      private BlockScope m_sourceScope;
      private BlockScope m_targetScope;
      public Cin(int sourceStart, int sourceEnd, int targetStart, int targetEnd)
      {
        // An end before its start is raised to the start, giving an empty scope.
        if (sourceEnd < sourceStart)
          sourceEnd = sourceStart;
        if (targetEnd < targetStart)
          targetEnd = targetStart;
        SourceScope = new BlockScope(sourceStart, sourceEnd);
        TargetScope = new BlockScope(targetStart, targetEnd);
      }
      public BlockScope SourceScope
      {
        get { return m_sourceScope; }
        private set { m_sourceScope = value; }
      }
      public BlockScope TargetScope
      {
        get { return m_targetScope; }
        private set { m_targetScope = value; }
      }
      /// <summary>
      /// Orders by source scope, then target scope; Equals is defined through this order.
      /// </summary>
      public int CompareTo(Cin right)
      {
        int value = SourceScope.CompareTo(right.SourceScope);
        if (value == 0)
          value = TargetScope.CompareTo(right.TargetScope);
        return value;
      }
      public bool Equals(Cin other)
      {
        return CompareTo(other) == 0;
      }
    }

  }
}
