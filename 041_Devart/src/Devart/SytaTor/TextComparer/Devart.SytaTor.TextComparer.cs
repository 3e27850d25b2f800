/*
 * Keeps the result of a side-by-side text comparison as two lists of line-range blocks, one per
 * side, and pairs blocks across the lists by a shared result object. ComparedBlocks indexes its
 * blocks by result. It also builds a sorted line-to-block map and a per-line change map on demand,
 * and any add, remove, replace or clear makes the map stale. CombineResults merges runs of
 * touching paired blocks, wrapping mixed runs in MultiSectionComparedBlock so their inner sections
 * stay recorded. ModifyBlocks shifts block ranges after lines are inserted or removed, and
 * ScrollState records one scroll axis of an editor.
 */
using Devart.Shell;
using Devart.SytaTor.TextComparer.Internal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace Devart.SytaTor.TextComparer
{
    /// <summary>
    /// One instance is shared by the two blocks of a pair, and CombineResults finds a source
    /// block's partner by looking this object up in the target list. State can be set only through
    /// a constructor, and the default constructor gives Loading.
    /// </summary>
    public class ComparedBlockResult : IComparedBlockResult
    {
        public ComparedBlockResult()
            : this(ComparisonState.Loading)
        {
        }

        public ComparedBlockResult(ComparisonState state)
        {
            this.State = state;
        }

        public ComparisonState State { get; private set; }

        public bool IsConflicted { get; set; }
    }

    /// <summary>
    /// Besides the list, keeps a result-to-block dictionary and a cached line map. The overridden
    /// mutators keep the dictionary in step and clear the cache, so no two blocks in one list may
    /// hold the same result object.
    /// </summary>
    public class ComparedBlocks : Collection<IComparedBlock>, IComparedBlocks
    {
        /// <summary>
        /// Rebuilds both lists so each neighbouring pair of blocks that continues the previous pair
        /// on both sides becomes one block. Paired blocks keep the same order in both lists; a source
        /// block with no target partner is kept only in the source list.
        /// </summary>
        public static void CombineResults(ref IComparedBlocks sourceBlocks, ref IComparedBlocks targetBlocks)
        {
            // Track the pair kept or grown on the previous pass. prevTargetIndex is the old
            // target-list position of that pair's partner.
            ComparedBlock lastSourceBlock = null;
            ComparedBlock lastTargetBlock = null;
            int prevTargetIndex = -1;

            ComparedBlocks newSourceBlocks = new ComparedBlocks();
            ComparedBlocks newTargetBlocks = new ComparedBlocks();

            // Old positions of the target blocks, so a merged target must follow the previous one
            // directly in the old target order, not only by line numbers.
            var targetBlockIndexes = new Dictionary<ComparedBlock, int>(targetBlocks.Count);
            {
                int i = 0;
                foreach (ComparedBlock block in targetBlocks)
                {
                    targetBlockIndexes.Add(block, i++);
                }
            }
            foreach (ComparedBlock sourceBlock in sourceBlocks)
            {
                // The partner is the target block holding the same result object. When there is
                // none, targetIndex is -1 and no merge can happen.
                var targetBlock = (ComparedBlock)targetBlocks.GetBlockByResult(sourceBlock.Result);
                int targetIndex = targetBlock == null ? -1 : targetBlockIndexes[targetBlock];

                var currentSourceState = sourceBlock.Result.State;
                var lastSourceState = lastSourceBlock == null ? ComparisonState.Loading : lastSourceBlock.Result.State;
                // A merge needs a previous pair and a partner, equal states or the same
                // StructureElementIndex, and both states in one group: Identical, Moved, Ignored,
                // or the modified group. The ranges must touch on both sides, none may be empty,
                // and the target must sit at the next old index. Example: source 10-12 and 12-15,
                // both Identical, with targets 20-22 at index 4 and 22-25 at index 5, become 10-15
                // and 20-25.
                bool combine = lastSourceBlock != null && lastTargetBlock != null && targetBlock != null
                    && (currentSourceState == lastSourceState || lastSourceBlock.StructureElementIndex == sourceBlock.StructureElementIndex)
                    && ((currentSourceState == ComparisonState.Identical && lastSourceState == ComparisonState.Identical) ||
                       (currentSourceState == ComparisonState.Moved && lastSourceState == ComparisonState.Moved) ||
                       (currentSourceState == ComparisonState.Ignored && lastSourceState == ComparisonState.Ignored) ||
                        IsModified(currentSourceState) && IsModified(lastSourceState))
                    && (lastSourceBlock.Scope.EndLine == sourceBlock.Scope.StartLine
                        && lastTargetBlock.Scope.EndLine == targetBlock.Scope.StartLine
                        && !sourceBlock.Scope.IsEmpty
                        && !targetBlock.Scope.IsEmpty
                        && !lastSourceBlock.Scope.IsEmpty
                        && !lastTargetBlock.Scope.IsEmpty
                        && targetIndex == prevTargetIndex + 1);
                if (combine)
                {
                    // Only states in the modified group can differ here, such as Addition after
                    // Deletion under one structure element, and the mix is reported as
                    // Modification.
                    if (currentSourceState != lastSourceState)
                    {
                        currentSourceState = ComparisonState.Modification;
                    }
                    MultiSectionComparedBlock lastMultiSourceBlock = lastSourceBlock as MultiSectionComparedBlock;
                    MultiSectionComparedBlock lastMultiTargetBlock = lastTargetBlock as MultiSectionComparedBlock;

                    // On the first Modification merge onto a plain block, the previous pair is
                    // replaced by two multi-section blocks that share a new Modification result.
                    // Each starts as an empty range at the old start line with one section as long
                    // as the replaced block, so source 10-12 gives range 10-10 with a section of
                    // 2, widened below.
                    if (lastMultiSourceBlock == null && currentSourceState == ComparisonState.Modification)
                    {
                        var modificationResult = new ComparedBlockResult(ComparisonState.Modification);
                        int startLine = lastSourceBlock.Scope.StartLine;
                        int targetStartLine = lastTargetBlock.Scope.StartLine;
                        lastMultiSourceBlock = new MultiSectionComparedBlock(
                            new BlockScope(startLine, startLine),
                            modificationResult,
                            new StructureElementsManager(startLine, 0));
                        lastMultiTargetBlock = new MultiSectionComparedBlock(
                            new BlockScope(targetStartLine, targetStartLine),
                            modificationResult,
                            new StructureElementsManager(targetStartLine, 0));

                        // The previous pair is always the last entry of each new list, so
                        // replacing it there also swaps the old result for the new one in both
                        // dictionaries.
                        newSourceBlocks[newSourceBlocks.Count - 1] = lastMultiSourceBlock;
                        newTargetBlocks[newTargetBlocks.Count - 1] = lastMultiTargetBlock;
                        lastMultiSourceBlock.StructureElements.AddStructureElement(lastSourceBlock.Scope.EndLine - lastSourceBlock.Scope.StartLine);
                        lastMultiTargetBlock.StructureElements.AddStructureElement(lastTargetBlock.Scope.EndLine - lastTargetBlock.Scope.StartLine);
                        lastSourceBlock = lastMultiSourceBlock;
                        lastTargetBlock = lastMultiTargetBlock;
                    }

                    // Widen the earlier blocks to the end of the current pair; the current blocks
                    // are never added, so they drop out. When no wrapping happened, this edits the
                    // original block objects in place.
                    lastSourceBlock.Scope = new BlockScope(lastSourceBlock.Scope.StartLine, sourceBlock.Scope.EndLine);
                    lastTargetBlock.Scope = new BlockScope(lastTargetBlock.Scope.StartLine, targetBlock.Scope.EndLine);

                    // Only multi-section blocks record sections. Another multi-section block's
                    // sections are appended whole, while a plain block adds one section of its
                    // line count.
                    if (lastMultiSourceBlock != null)
                    {
                        if (sourceBlock is MultiSectionComparedBlock)
                        {
                            lastMultiSourceBlock.StructureElements.CombineWith(((MultiSectionComparedBlock)sourceBlock).StructureElements);
                        }
                        else
                        {
                            lastMultiSourceBlock.StructureElements.AddStructureElement(sourceBlock.Scope.EndLine - sourceBlock.Scope.StartLine);
                        }
                    }

                    if (lastMultiTargetBlock != null)
                    {
                        if (targetBlock is MultiSectionComparedBlock)
                        {
                            lastMultiTargetBlock.StructureElements.CombineWith(((MultiSectionComparedBlock)targetBlock).StructureElements);
                        }
                        else
                        {
                            lastMultiTargetBlock.StructureElements.AddStructureElement(targetBlock.Scope.EndLine - targetBlock.Scope.StartLine);
                        }
                    }

                    // The next pair must follow the target just absorbed.
                    prevTargetIndex = targetIndex;
                    continue;
                }
                // With no merge, keep the source block and its partner if it has one. A source
                // block without a partner leaves the target list alone and sets lastTargetBlock to
                // null, so the next block cannot merge onto it.
                newSourceBlocks.Add(sourceBlock);
                if (targetBlock != null)
                {
                    newTargetBlocks.Add(targetBlock);
                }
                lastSourceBlock = sourceBlock;
                lastTargetBlock = targetBlock;
                prevTargetIndex = targetIndex;
            }

            sourceBlocks = newSourceBlocks;
            targetBlocks = newTargetBlocks;
        }

        /// <summary>
        /// Addition, Deletion and Modification form one group, so such neighbours can merge into a
        /// Modification block.
        /// </summary>
        private static bool IsModified(ComparisonState state)
        {
            return state == ComparisonState.Modification || state == ComparisonState.Addition || state == ComparisonState.Deletion;
        }

        private readonly Dictionary<IComparedBlockResult, IComparedBlock> _blockResultsToBlocks;

        public ComparedBlocks()
        {
            _blockResultsToBlocks = new Dictionary<IComparedBlockResult, IComparedBlock>();
        }

        /// <summary>
        /// Returns null when no block in this list holds the result.
        /// </summary>
        public IComparedBlock GetBlockByResult(IComparedBlockResult result)
        {
            IComparedBlock block;
            _blockResultsToBlocks.TryGetValue(result, out block);
            return block;
        }

        /// <summary>
        /// Builds the map on first use after a change. Lines from 0 to the last block's end give a
        /// block index in sorted order, and any other line gives -1.
        /// </summary>
        public int GetBlockIndexByLine(int lineNumber)
        {
            InitializeLinesToBlocksMap();
            if (lineNumber >= 0 && lineNumber < _linesToBlocksMap.Length)
            {
                return _linesToBlocksMap[lineNumber];
            }
            return -1;
        }

        /// <summary>
        /// Shifts blocks after lineCountOdds lines were inserted (positive) or removed (negative)
        /// at caretLine. An empty list or a zero change does nothing.
        /// </summary>
        public void ModifyBlocks(int caretLine, int lineCountOdds)
        {
            if (Count == 0 || lineCountOdds == 0)
            {
                return;
            }
            int oldLineCount = this[Count - 1].Scope.EndLine;
            InitializeLinesToBlocksMap();

            int lineIndex, blockIndex;
            // LineMapHelper updates the map and may adjust caretLine and lineCountOdds by
            // reference. It returns the line and block where the change lands, and false stops the
            // update.
            if (!LineMapHelper.RemoveLines<int>(oldLineCount, true, ref _linesToBlocksMap, ref caretLine, ref lineCountOdds, out lineIndex, out blockIndex))
            {
                return;
            }
            // A negative block index falls back to the first block, which takes the whole change
            // on its end line.
            int modBlockIndex = Math.Max(0, blockIndex);
            var block = this[modBlockIndex] as MultiSectionComparedBlock;
            if (block != null)
            {
                block.StructureElements.ModifyStructureElement(caretLine, lineCountOdds);
            }
            this[modBlockIndex].Scope.EndLine += lineCountOdds;
            // Later blocks move by the same amount but never above lineIndex, so a removal that
            // covers them collapses them to empty ranges there. With lineIndex 10 and a change of
            // -3, a block 11-12 becomes 10-10.
            for (int i = modBlockIndex + 1; i < Count; i++)
            {
                block = this[i] as MultiSectionComparedBlock;
                if (block != null)
                {
                    block.StructureElements.MoveCaretLine(lineCountOdds);
                }
                this[i].Scope.StartLine = Math.Max(lineIndex, this[i].Scope.StartLine + lineCountOdds);
                this[i].Scope.EndLine = Math.Max(lineIndex, this[i].Scope.EndLine + lineCountOdds);
            }
        }

        /// <summary>
        /// Does nothing when no change was made since the last sort; the default order compares
        /// block scopes.
        /// </summary>
        public void Sort()
        {
            if (!isSorted)
            {
                Sort(CompareBlocks);
            }
        }

        /// <summary>
        /// A Collection&lt;T&gt; built with its default constructor wraps a List&lt;T&gt;, which
        /// makes the cast valid. Any comparison marks the list sorted, so a later Sort() keeps this
        /// order until the list changes.
        /// </summary>
        public void Sort(Comparison<IComparedBlock> comparison)
        {
            ((List<IComparedBlock>)Items).Sort(comparison);
            isSorted = true;
        }

        /// <summary>
        /// Rebuilds the line map together with the change map on every call and replaces the cached
        /// map.
        /// </summary>
        public LineChangeType[] GetChangeMap()
        {
            LineChangeType[] changeMap;
            Sort(true, out _linesToBlocksMap, out changeMap);
            return changeMap;
        }

        private int CompareBlocks(IComparedBlock a, IComparedBlock b)
        {
            return ((IComparable<IBlockScope>)a.Scope).CompareTo(b.Scope);
        }

        /// <summary>
        /// Called by every mutator, because both the line map and the order are stale once a block
        /// is added, removed or replaced.
        /// </summary>
        private void ResetSorting()
        {
            _linesToBlocksMap = null;
            isSorted = false;
        }

        private void InitializeLinesToBlocksMap()
        {
            if (_linesToBlocksMap == null)
            {
                LineChangeType[] _;
                Sort(false, out _linesToBlocksMap, out _);
            }
        }

        /// <summary>
        /// Each block's range starts at the previous block's end when that is lower. Gaps between
        /// blocks therefore go to the following block, lines from 0 on are covered, and empty
        /// blocks claim no lines.
        /// </summary>
        private void Sort(bool getChangeMap, out int[] linesToBlocksMap, out LineChangeType[] changeMap)
        {
            Sort();

            int blockIndex = 0;
            int endLine = 0;
            // The map is sized by the last block's end line. The change map has one extra slot so
            // that an empty block at that end line can be marked.
            int totalLineCount = Count > 0 ? this[Count - 1].Scope.EndLine : 0;
            linesToBlocksMap = new int[totalLineCount];
            changeMap = getChangeMap ? new LineChangeType[totalLineCount + 1] : null;
            foreach (IComparedBlock block in this)
            {
                int startLine = Math.Min(endLine, block.Scope.StartLine);
                endLine = block.Scope.EndLine;
                bool changeMapping = getChangeMap && !(block.Result.State == ComparisonState.Identical);
                if (startLine == endLine)
                {
                    if (changeMapping)
                    {
                        SetChangeType(ref changeMap, startLine, LineChangeType.AboveLineModification);
                        if (startLine > 0)
                        {
                            SetChangeType(ref changeMap, startLine - 1, LineChangeType.BelowLineModification);
                        }
                    }
                }
                else
                {
                    for (int line = startLine; line < endLine; line++)
                    {
                        if (changeMapping)
                        {
                            SetChangeType(ref changeMap, line, LineChangeType.Modification);
                        }

                        // The arrays grow if a block reaches past the last block's end line.
                        if (line >= linesToBlocksMap.Length)
                        {
                            Array.Resize(ref linesToBlocksMap, line + 1);
                        }
                        linesToBlocksMap[line] = blockIndex;
                    }
                }
                blockIndex++;
            }
        }

        /// <summary>
        /// Negative lines are ignored, and flags are OR-ed so a line touched by two blocks keeps
        /// both marks.
        /// </summary>
        private void SetChangeType(ref LineChangeType[] changeMap, int line, LineChangeType changeState)
        {
            if (line >= 0)
            {
                if (line >= changeMap.Length)
                {
                    Array.Resize(ref changeMap, line + 1);
                }
                changeMap[line] |= changeState;
            }
        }

        protected override void ClearItems()
        {
            ResetSorting();
            base.ClearItems();
            _blockResultsToBlocks.Clear();
        }

        /// <summary>
        /// Dictionary.Add throws on a result that is already present before the item goes in, so
        /// the list itself is left unchanged.
        /// </summary>
        protected override void InsertItem(int index, IComparedBlock item)
        {
            ResetSorting();
            _blockResultsToBlocks.Add(item.Result, item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            ResetSorting();
            _blockResultsToBlocks.Remove(this[index].Result);
            base.RemoveItem(index);
        }

        /// <summary>
        /// The old result is removed before the new one is added, so replacing a block with one
        /// holding the same result works.
        /// </summary>
        protected override void SetItem(int index, IComparedBlock item)
        {
            ResetSorting();
            _blockResultsToBlocks.Remove(this[index].Result);
            _blockResultsToBlocks.Add(item.Result, item);
            base.SetItem(index, item);
        }

        /// <summary>
        /// Index is a line and value is the owning block's position in sorted order; null means it
        /// must be rebuilt.
        /// </summary>
        private int[] _linesToBlocksMap;
        private bool isSorted;
    }
}

namespace Devart.SytaTor.TextComparer.Internal
{
    /// <summary>
    /// Records one scroll axis of an editor plus the caret coordinate on that axis; equality
    /// compares all five fields.
    /// </summary>
    struct ScrollState : IEquatable<ScrollState>
    {
        public readonly int ScrollMin;

        public readonly int ScrollMax;

        public readonly int PageSize;

        public readonly int ScrollPosition;

        public readonly int CaretPosition;

        public ScrollState(ITextEditor textEditor, bool isVertical)
        {
            textEditor.GetScrollInfo(isVertical, out this.ScrollMin, out this.ScrollMax, out this.PageSize, out this.ScrollPosition);
            this.CaretPosition = isVertical ? textEditor.CaretPosition.Y : textEditor.CaretPosition.X;
        }

        /// <summary>
        /// The parameter only gives this constructor its own signature, since every field is
        /// zeroed.
        /// </summary>
        private ScrollState(bool dummy)
        {
            this.ScrollMin = this.ScrollMax = this.PageSize = this.ScrollPosition = this.CaretPosition = 0;
        }

        /// <summary>
        /// True for any state whose five fields are all zero, including one read from an editor.
        /// </summary>
        public bool IsEmpty { get { return Equals(Empty); } }

        public bool Equals(ScrollState other)
        {
            return this.PageSize == other.PageSize
                && this.CaretPosition == other.CaretPosition
                && this.ScrollMin == other.ScrollMin
                && this.ScrollMax == other.ScrollMax
                && this.ScrollPosition == other.ScrollPosition;
        }

        public static ScrollState Empty = new ScrollState(dummy: false);
    }

    /// <summary>
    /// A block split into sections held by StructureElementsManager, which also answers
    /// symbol-state queries.
    /// </summary>
    class MultiSectionComparedBlock : ComparedBlock, IModifiedComparedBlock
    {
        public MultiSectionComparedBlock(IBlockScope scope, IComparedBlockResult result, StructureElementsManager structureElements) : base(scope, result)
        {
            this.StructureElements = structureElements;
        }

        public StructureElementsManager StructureElements { get; private set; }

        public ComparisonState GetSymbolState(int lineIndex, int symbolIndex)
        {
            return StructureElements.GetSymbolState(lineIndex, symbolIndex);
        }
    }
}
