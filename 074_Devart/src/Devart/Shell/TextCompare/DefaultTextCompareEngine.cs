/*
 * Computes a line-level diff between two lexem lists by greedy longest-match selection.
 * CompareTextsInternal indexes both texts and queues each source entry under the length of its
 * longest run that matches the target. It then repeatedly takes the best still-valid run and
 * records it as an Identical block through AddMatchedBlock. FindLongestMatch finds runs through
 * the target's hash buckets and caches its result on the entry in Position and Mark. It rejects
 * runs that IsCrossing shows would cross an already matched block, which keeps matches in order on
 * both sides. Remaining gaps are then filled by AddUnmatchedBlocks, first from the source side and
 * then from the target side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Shell;
using SymbolStateTables;
using Intervals.Trees;
using LexemIndexing;
using SortComparers;
using IndexKeys;
using LexemEntries;
using Devart.Shell.Compare;
using TextBlocks;

namespace Devart.Shell.TextCompare
{
	public class DefaultTextCompareEngine : TextCompareEngineEx
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DefaultTextCompareEngine()
			: base(true)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override ITextCompareResults CompareTextsInternal(List<LexemsString> sourceText, List<LexemsString> targetText, out ZalberaLine[] modifiedLineMapping)
		{
			// Nothing below assigns modifiedLineMapping again, so callers of this engine always
			// receive null.
			modifiedLineMapping = null;
			TextCompareResults results = new TextCompareResults();
			LexemIndexer sourceIndexer = new LexemIndexer(sourceText, IgnoreSpaces);
			// Declared before the try so that, if building the target indexer throws, the finally
			// block still disposes sourceIndexer and skips the null target.
			LexemIndexer targetIndexer = null;
			try
			{
			targetIndexer = new LexemIndexer(targetText, IgnoreSpaces);
			if (0 == sourceText.Count && 0 == targetText.Count)
			{
				results.Add(new TextBlock(ComparisonState.Identical, 0, 1, 0, 1));
				return results;
			}
			// When only the target has lines, one Added block covers every target entry and the
			// source range is empty at 0; the next check is the mirror case with a Deleted block.
			if (0 == sourceText.Count)
			{
				results.Add(new TextBlock(ComparisonState.Added, 0, 0, 0, targetIndexer.Entries.Count));
				return results;
			}
			if (0 == targetText.Count)
			{
				results.Add(new TextBlock(ComparisonState.Deleted, 0, sourceIndexer.Entries.Count, 0, 0));
				return results;
			}
			IntervalTree<int, TextBlock> sourceTree = new IntervalTree<int, TextBlock>();
			IntervalTree<int, TextBlock> targetTree = new IntervalTree<int, TextBlock>();
			sourceTree.RemoveInterval(0, sourceIndexer.Entries.Count);
			targetTree.RemoveInterval(0, targetIndexer.Entries.Count);
			// Source entries are keyed by (match length, negated index). The second loop reads
			// from the end of this sorted list, so the comparer's order decides which candidate is
			// tried first.
			SortedList<IndexKey, LexemEntry> candidates = new SortedList<IndexKey, LexemEntry>(new IndexKeyComparer());
			int bestLength = 0;
			int bestStart = 0;
			// A tenth of the source entry count, clamped to 10..50: 300 entries give 30, 1000 give
			// 50 and 40 give 10.
			int blockThreshold = sourceIndexer.Entries.Count / 10;
			if (blockThreshold > 50)
			{
				blockThreshold = 50;
			}
			else if (blockThreshold < 10)
			{
				blockThreshold = 10;
			}
			for (int i = 0; i < sourceIndexer.Entries.Count; i++)
			{
				ThreadCanceler.CheckCancel();
				// An entry is skipped only when it lies inside the best run so far and too few
				// source entries remain after it to beat that run's length.
				if (sourceIndexer.Entries.Count - i >= bestLength || i >= bestStart + bestLength)
				{
					LexemEntry entry = sourceIndexer.Entries[i];
					int matchLength = FindLongestMatch(sourceTree, targetTree, entry, sourceIndexer, targetIndexer, out var _);
					if (matchLength != 0)
					{
						if (matchLength > bestLength)
						{
							bestLength = matchLength;
							bestStart = i;
						}
						// Every entry with any match is queued, not only the best one, because
						// later commits can shrink its run and the second loop revalidates it.
						candidates.Add(new IndexKey(matchLength, -entry.Index), entry);
						// A run longer than the threshold is queued entry by entry with lengths
						// counting down, and the loop then jumps past it. Example: a run of 40 at
						// i queues i+1 with 39, up to i+39 with 1, and the next i is i+40.
						if (matchLength > blockThreshold)
						{
							for (int j = 1; j < matchLength; j++)
							{
								LexemEntry followingEntry = sourceIndexer.Entries[i + j];
								candidates.Add(new IndexKey(matchLength - j, -followingEntry.Index), followingEntry);
							}
							i += matchLength - 1;
						}
					}
				}
			}
			// Each pass commits at most one block: the first candidate, scanning from the end of
			// the queue, whose stored length still equals a fresh search.
			while (candidates.Count > 0)
			{
				ThreadCanceler.CheckCancel();
				int matchSourceIndex = -1;
				int matchTargetIndex = -1;
				int matchLength = 0;
				for (int k = candidates.Count - 1; k >= 0; k--)
				{
					LexemEntry candidate = candidates.Values[k];
					// An entry that already has a state from an earlier committed block cannot
					// start a new match.
					if (candidate.State != default(ComparisonState))
					{
						candidates.RemoveAt(k);
						continue;
					}
					int storedLength = (int)candidates.Keys[k];
					int currentLength = FindLongestMatch(sourceTree, targetTree, candidate, sourceIndexer, targetIndexer, out var match);
					if (0 == currentLength)
					{
						candidates.RemoveAt(k);
					}
					else if (storedLength != currentLength)
					{
						// The run changed since the entry was queued, so it is reinserted under
						// the new length. The k++ cancels the loop's decrement, so position k is
						// examined again after the list shifts.
						candidates.RemoveAt(k);
						candidates.Add(new IndexKey(currentLength, -candidate.Index), candidate);
						k++;
					}
					else
					{
						// The stored and fresh lengths agree, so this run is committed; match is
						// the target entry where it starts.
						matchLength = currentLength;
						matchSourceIndex = candidate.Index;
						matchTargetIndex = match.Index;
						break;
					}
				}
				if (matchLength != 0)
				{
					AddMatchedBlock(results, ComparisonState.Identical, sourceIndexer, targetIndexer, sourceTree, targetTree, matchSourceIndex, matchTargetIndex, matchLength);
				}
			}
			// AddUnmatchedBlocks moves its cursors through the results only forward, so the
			// matched blocks are first ordered by source start.
			results.Sort((ITextBlock a, ITextBlock b) => a.SourceStartLine.CompareTo(b.SourceStartLine));
			// The source pass also marks the target lines each gap pairs with, so the target pass
			// only builds blocks for target lines still unclaimed.
			AddUnmatchedBlocks(results, sourceIndexer, targetIndexer, bSourceComparison: true);
			AddUnmatchedBlocks(results, targetIndexer, sourceIndexer, bSourceComparison: false);
			if (results.Count == 1)
			{
				ITextBlock singleBlock = results[0];
				if (sourceText.Count == 0)
				{
					results[0] = new TextBlock(ComparisonState.Added, singleBlock.SourceStartLine, singleBlock.SourceEndLine, singleBlock.TargetStartLine, singleBlock.TargetEndLine);
				}
				else if (targetText.Count == 0)
				{
					results[0] = new TextBlock(ComparisonState.Deleted, singleBlock.SourceStartLine, singleBlock.SourceEndLine, singleBlock.TargetStartLine, singleBlock.TargetEndLine);
				}
			}
			return results;
			}
			finally
			{
				// Runs on every exit path, including the early returns and any exception.
				sourceIndexer.Dispose();
				if (targetIndexer != null)
				{
					targetIndexer.Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int FindLongestMatch(IntervalTree<int, TextBlock> sourceBspTree, IntervalTree<int, TextBlock> targetBspTree, LexemEntry entry, LexemIndexer sourceIndexer, LexemIndexer targetIndexer, out LexemEntry bestCandidate)
		{
			bestCandidate = null;
			// Position holds the length from this entry's last search and Mark holds the target
			// start of that run. The cached run is reused only while it crosses neither
			// neighbouring block and none of its entries on either side has a state yet.
			if (0 != entry.Position)
			{
				sourceBspTree.QueryPoint(entry.Index, out var before, out var after);
				if ((before == null || !IsCrossing(entry.Index, entry.Mark, before)) && (after == null || !IsCrossing(entry.Index, entry.Mark, after)))
				{
					bool isFree = true;
					for (int i = 0; i < entry.Position; i++)
					{
						LexemEntry sourceEntry = sourceIndexer.Entries[entry.Index + i];
						LexemEntry targetEntry = targetIndexer.Entries[entry.Mark + i];
						if (sourceEntry.State != default(ComparisonState) || targetEntry.State != default(ComparisonState))
						{
							isFree = false;
							break;
						}
					}
					if (isFree)
					{
						bestCandidate = targetIndexer.Entries[entry.Mark];
						return entry.Position;
					}
				}
				// The cache is stale, so it is cleared and a full search follows.
				entry.Position = 0;
			}
			// Only target entries that share this entry's hash can start a run; without a bucket
			// the result is 0.
			if (!targetIndexer.BucketsByHash.TryGetValue(entry.Hash, out var bucket))
			{
				return 0;
			}
			int bestLength = 0;
			IList<LexemEntry> sourceEntries = sourceIndexer.Entries;
			IList<LexemEntry> targetEntries = targetIndexer.Entries;
			for (int j = 0; j < bucket.Members.Count; j++)
			{
				ThreadCanceler.CheckCancel();
				LexemEntry candidate = bucket.Members[j];
				if (candidate.State != default(ComparisonState))
				{
					continue;
				}
				int sourceIndex = entry.Index;
				int targetIndex = candidate.Index;
				// The first pair counts as matching because it shares the hash bucket; hashes are
				// compared from the next pair on.
				int length = 1;
				// Blocks just before and after this source index are checked, since pairing it
				// with this target index would put the new run out of order with them.
				sourceBspTree.QueryPoint(sourceIndex, out var blockBefore, out var blockAfter);
				if ((blockBefore != null && IsCrossing(sourceIndex, targetIndex, blockBefore)) || (blockAfter != null && IsCrossing(sourceIndex, targetIndex, blockAfter)))
				{
					continue;
				}
				// The run extends while both sides are unassigned and hashes agree, stopping at
				// the end of either list. Example: entry 5 with members at target 2 (run of 3) and
				// target 9 (run of 4) ends with length 4 and bestCandidate at 9; on ties the
				// earlier member wins.
				for (sourceIndex++, targetIndex++; sourceIndex < sourceEntries.Count && targetIndex < targetEntries.Count; sourceIndex++, targetIndex++, length++)
				{
					if (sourceEntries[sourceIndex].State != default(ComparisonState) || targetEntries[targetIndex].State != default(ComparisonState) || sourceEntries[sourceIndex].Hash != targetEntries[targetIndex].Hash)
					{
						break;
					}
				}
				if (length > bestLength)
				{
					bestLength = length;
					bestCandidate = candidate;
				}
			}
			// The result is cached for the next call; Mark keeps its old value when nothing
			// matched.
			entry.Position = bestLength;
			if (bestCandidate != null)
			{
				entry.Mark = bestCandidate.Index;
			}
			return bestLength;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddUnmatchedBlocks(TextCompareResults Results, LexemIndexer sourceHvfq, LexemIndexer targetHvfq, bool bSourceComparison)
		{
			// Collects maximal runs of entries with no state on one side. i goes up to Count
			// inclusive so that a run reaching the end is closed too. start comes from entry.Index
			// and is later used as a position in Entries, so indexes must equal positions.
			int start = -1;
			int length = 0;
			int previousIndex = 0;
			int nextIndex = 0;
			for (int i = 0; i <= sourceHvfq.Entries.Count; i++)
			{
				bool isGapEnd = false;
				if (i == sourceHvfq.Entries.Count)
				{
					isGapEnd = true;
				}
				else
				{
					LexemEntry entry = sourceHvfq.Entries[i];
					if (entry.State != default(ComparisonState))
					{
						isGapEnd = true;
					}
					else if (start < 0)
					{
						start = entry.Index;
					}
				}
				if (!isGapEnd)
				{
					length++;
					continue;
				}
				// Back-to-back assigned entries produce a zero-length gap, and no block is made
				// for it.
				if (length == 0)
				{
					start = -1;
					continue;
				}
				ITextBlock previousBlock = null;
				ITextBlock nextBlock = null;
				// previousIndex and nextIndex persist across gaps and only move forward.
				// previousBlock is the last block starting before the gap on this side, and
				// nextBlock is the first block starting after it.
				for (; previousIndex < Results.Count; previousIndex++)
				{
					ITextBlock block = Results[previousIndex];
					if ((bSourceComparison ? block.SourceStartLine : block.TargetStartLine) >= start)
					{
						break;
					}
					previousBlock = block;
				}
				for (; nextIndex < Results.Count; nextIndex++)
				{
					ITextBlock block = Results[nextIndex];
					if ((bSourceComparison ? block.SourceStartLine : block.TargetStartLine) > start)
					{
						nextBlock = block;
						break;
					}
				}
				// The paired range on the other side lies between the previous block's end and the
				// next block's start there, defaulting to 0 and that side's entry count. Example:
				// source gap 4..6 between blocks ending at target 7 and starting at target 9 pairs
				// with target 7..9, so both are Changed. Equal bounds give Deleted in the source
				// pass and Added in the target pass.
				int otherStart = 0;
				if (null != previousBlock)
				{
					otherStart = (bSourceComparison ? previousBlock.TargetEndLine : previousBlock.SourceEndLine);
				}
				int otherEnd = targetHvfq.Entries.Count;
				if (null != nextBlock)
				{
					otherEnd = (bSourceComparison ? nextBlock.TargetStartLine : nextBlock.SourceStartLine);
				}
				ComparisonState comparisonState;
				if (otherStart != otherEnd)
				{
					comparisonState = ComparisonState.Changed;
				}
				else
				{
					comparisonState = (bSourceComparison ? ComparisonState.Deleted : ComparisonState.Added);
				}
				// The other side's paired lines are marked as well, so the later pass does not
				// report them again.
				for (int k = 0; k < length; k++)
				{
					sourceHvfq.Entries[k + start].State = comparisonState;
				}
				for (int l = otherStart; l < otherEnd; l++)
				{
					targetHvfq.Entries[l].State = comparisonState;
				}
				// TextBlock takes its source range first, so the two sides are swapped back in the
				// target pass.
				if (bSourceComparison)
				{
					Results.AddResult(new TextBlock(comparisonState, start, start + length, otherStart, otherEnd));
				}
				else
				{
					Results.AddResult(new TextBlock(comparisonState, otherStart, otherEnd, start, start + length));
				}
				start = -1;
				length = 0;
			}
		}

		/// <summary>
		/// Returns true when block e and the pair (startSourceIndex, startTargetIndex) are in
		/// opposite order on the two sides. Example: e starting at source 3, target 10 crosses the
		/// pair (5, 7). A block starting at the same source index falls to the second test and
		/// crosses when its target start is lower.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsCrossing(int startSourceIndex, int startTargetIndex, ITextBlock e)
		{
			if (e.SourceStartLine < startSourceIndex)
			{
				if (e.TargetStartLine > startTargetIndex)
				{
					return true;
				}
			}
			else if (e.TargetStartLine < startTargetIndex)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Commits an equal-length run as one block with exclusive ends, so (5, 9, 4) covers source
		/// 5..9 and target 9..13. The block goes into both interval trees, where FindLongestMatch's
		/// QueryPoint finds it for crossing checks. It is also passed to each indexer, with false
		/// for the source and true for the target.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddMatchedBlock(TextCompareResults Results, ComparisonState comparisonType, LexemIndexer sourceHvfq, LexemIndexer targetHvfq, IntervalTree<int, TextBlock> sourceBspTree, IntervalTree<int, TextBlock> targetBspTree, int sourceStartIndex, int targetStartIndex, int length)
		{
			TextBlock block = new TextBlock(comparisonType, sourceStartIndex, sourceStartIndex + length, targetStartIndex, targetStartIndex + length);
			sourceBspTree.AddInterval(block.SourceStartLine, block.SourceEndLine, block);
			targetBspTree.AddInterval(block.TargetStartLine, block.TargetEndLine, block);
			sourceHvfq.ApplyResult(block, false);
			targetHvfq.ApplyResult(block, true);
			Results.AddResult(block);
		}

		/// <summary>
		/// Fixed identifier and display name for this engine.
		/// </summary>
		public override string Id
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Default";
			}
		}

		public override string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Internal";
			}
		}
	}
}
