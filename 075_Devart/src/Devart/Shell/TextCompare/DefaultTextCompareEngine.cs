/*
 * Computes a line diff of two lexem lists by repeatedly claiming the longest free run of equal
 * hashes as an Equal block, then labelling the rest. Hash indexes supply the entries and hash
 * buckets, and one interval tree per side holds the accepted blocks, so a match that would cross
 * one of them is rejected. A first pass seeds a sorted candidate list with each source entry's
 * best run, and a second pass re-checks and accepts candidates. FillAddedEntries then turns the
 * remaining gaps into Modified, Deleted or Added blocks.
 */
using System; using System.Collections.Generic; using System.Diagnostics;
using Devart.Shell.Compare;
using Devart.Shell.Interfaces.Compare;
namespace Devart.Shell.TextCompare {
	public class DefaultTextCompareEngine : TextCompareEngineEx {
		public DefaultTextCompareEngine()
			: base(true) {
		}
		protected override ITextCompareResults CompareTextsInternal(List<LexemsString> sourceText, List<LexemsString> targetText, out TextCompareEngineEx.LineMapping[] modifiedLineMapping) {
			modifiedLineMapping = null;
			TextBlockList blocks = new TextBlockList();
			LexemHashIndex srcPrototype = new LexemHashIndex(sourceText, IgnoreSpaces);
			LexemHashIndex dstPrototype = new LexemHashIndex(targetText, IgnoreSpaces);
			if(sourceText.Count == 0 && targetText.Count == 0) {
				blocks.Add(new DiffBlock(ComparisonState.Equal, 0, 1, 0, 1));
				srcPrototype.Dispose();
				dstPrototype.Dispose();
				return blocks;
			}
			else if(sourceText.Count == 0) {
				blocks.Add(new DiffBlock(ComparisonState.Added, 0, 0, 0, dstPrototype.entries.Count));
				srcPrototype.Dispose();
				dstPrototype.Dispose();
				return blocks;
			}
			else if(targetText.Count == 0) {
				blocks.Add(new DiffBlock(ComparisonState.Deleted, 0, srcPrototype.entries.Count, 0, 0));
				srcPrototype.Dispose();
				dstPrototype.Dispose();
				return blocks;
			}
			BSPTree<int, DiffBlock> srcTree = new BSPTree<int, DiffBlock>();
			BSPTree<int, DiffBlock> dstTree = new BSPTree<int, DiffBlock>();
			srcTree.Initialize(0, srcPrototype.entries.Count);
			dstTree.Initialize(0, dstPrototype.entries.Count);
			SortedList<IndexPair, LexemEntry> sortedEntriesCandidates = new SortedList<IndexPair, LexemEntry>(
				new LexemEntryComparer());
			int globalMaxLength = 0, globalMaxIndex = 0;
			// Runs longer than a tenth of the source, clamped to 10..50 entries, are expanded in
			// full; for example 300 entries give 30, 40 give 10 and 2000 give 50.
			int processingBound = srcPrototype.entries.Count / 10;
			if(processingBound > 50)
				processingBound = 50;
			else if(processingBound < 10)
				processingBound = 10;
			for(int i = 0; i < srcPrototype.entries.Count; i++) {
				ThreadCanceler.CheckCancel();
				// Skips an entry that lies inside the best run found so far when too few entries
				// remain for anything longer.
				if(srcPrototype.entries.Count - i < globalMaxLength &&
				   i < globalMaxIndex + globalMaxLength)
					continue;
				LexemEntry firstEntry = srcPrototype.entries[i];
				LexemEntry firstEntry2;
				int maxLength = FindMaxAvailablePart(srcTree, dstTree,
					firstEntry, srcPrototype, dstPrototype, out firstEntry2);
				if(maxLength == 0)
					continue;
				if(maxLength > globalMaxLength) {
					globalMaxLength = maxLength;
					globalMaxIndex = i;
				}
				sortedEntriesCandidates.Add(new IndexPair(maxLength, -firstEntry.ordinal), firstEntry);
				// Short runs are recorded only for their first entry, and the scan goes on at i+1;
				// long runs also record each later entry with its remaining length, and i jumps
				// past the run.
				if(maxLength <= processingBound)
					continue;
				for(int j = 1; j < maxLength; j++) {
					LexemEntry keyEntry = srcPrototype.entries[i + j];
					sortedEntriesCandidates.Add(new IndexPair(maxLength - j, -keyEntry.ordinal), keyEntry);
				}
				i += maxLength - 1;
			}
			while(sortedEntriesCandidates.Count > 0) {
				ThreadCanceler.CheckCancel();
				int sourceIndex = -1, targetIndex = -1, maxLength = 0;
				// Scans from the end of the sorted list; stale candidates are dropped or re-keyed
				// until one whose stored length still matches a fresh search is accepted.
				for(int i = sortedEntriesCandidates.Count - 1; i >= 0; i--) {
					LexemEntry keyEntry = sortedEntriesCandidates.Values[i];
					if(keyEntry.state != default(ComparisonState)) {
						sortedEntriesCandidates.RemoveAt(i);
						continue;
					}
					int length = IndexPair.ToInt(sortedEntriesCandidates.Keys[i]);
					LexemEntry firstEntry;
					int newlength = FindMaxAvailablePart(srcTree, dstTree, keyEntry, srcPrototype, dstPrototype, out firstEntry);
					if(newlength == 0)
						sortedEntriesCandidates.RemoveAt(i);
					else if(length != newlength) {
						sortedEntriesCandidates.RemoveAt(i);
						sortedEntriesCandidates.Add(new IndexPair(newlength, -keyEntry.ordinal), keyEntry);
						// Re-keying shifts positions, so i++ cancels the loop's decrement and slot
						// i is examined again.
						i++;
					}
					else {
						maxLength = newlength;
						sourceIndex = keyEntry.ordinal;
						targetIndex = firstEntry.ordinal;
						break;
					}
				}
				if(maxLength != 0)
					InsertNewBlocks(blocks, ComparisonState.Equal, srcPrototype,
						dstPrototype, srcTree, dstTree, sourceIndex, targetIndex, maxLength);
			}
			// FillAddedEntries walks the blocks with forward-only cursors, so the list is ordered
			// by source start before it runs.
			blocks.Sort(
				(left, right) => {
					return left.SourceStartLine.CompareTo(right.SourceStartLine);
				}
			);
			// Source-side gaps go first and also mark the target lines they face, so the target
			// pass only picks up target lines facing no source gap.
			FillAddedEntries(blocks, srcPrototype, dstPrototype, true);
			FillAddedEntries(blocks, dstPrototype, srcPrototype, false);
			#region For delete/insert all doc contents
			if(blocks.Count == 1) {
				ITextBlock last = blocks[0];
				if(sourceText.Count == 0)
					blocks[0] = new DiffBlock(ComparisonState.Added, last.SourceStartLine, last.SourceEndLine,
											  last.TargetStartLine, last.TargetEndLine);
				else if(targetText.Count == 0)
					blocks[0] = new DiffBlock(ComparisonState.Deleted, last.SourceStartLine, last.SourceEndLine,
											  last.TargetStartLine, last.TargetEndLine);
			}
			#endregion
			srcPrototype.Dispose();
			dstPrototype.Dispose();
			return blocks;
		}
		int FindMaxAvailablePart(BSPTree<int, DiffBlock> srcTree, BSPTree<int, DiffBlock> dstTree,
								 LexemEntry entry, LexemHashIndex srcPrototype, LexemHashIndex dstPrototype, out LexemEntry firstEntry) {
			firstEntry = null;
			// A cached match is reused only if it still does not cross the blocks around the
			// source position and none of its entries has been claimed; otherwise the cache is
			// cleared and the bucket search runs.
			if(entry.matchLength != 0) {
				DiffBlock pred, succ;
				srcTree.GetItemsAt(entry.ordinal, out pred, out succ);
				if((pred == null || !IsFragmentHasIntersection(entry.ordinal, entry.matchIndex,
																pred)) &&
				   (succ == null || !IsFragmentHasIntersection(entry.ordinal, entry.matchIndex, succ))) {
					bool equal = true;
					for(int i = 0; i < entry.matchLength; i++) {
						LexemEntry srcEntry = srcPrototype.entries[entry.ordinal + i];
						LexemEntry dstEntry = dstPrototype.entries[entry.matchIndex + i];
						if(srcEntry.state != default(ComparisonState) || dstEntry.state != default(ComparisonState)) {
							equal = false;
							break;
						}
					}
					if(equal) {
						firstEntry = dstPrototype.entries[entry.matchIndex];
						return entry.matchLength;
					}
				}
				entry.matchLength = 0;
			}
			HashBucket bucket;
			if(!dstPrototype.bucketsByHash.TryGetValue(entry.hash, out bucket))
				return 0;
			int maxLength = 0;
			IList<LexemEntry> srcE = srcPrototype.entries, dstE = dstPrototype.entries;
			// Every free target entry with the same hash is tried as a start, and the run extends
			// while both sides stay free and the hashes keep matching.
			for(int i = 0; i < bucket.entries.Count; i++) {
				ThreadCanceler.CheckCancel();
				LexemEntry cursor = bucket.entries[i];
				if(cursor.state != default(ComparisonState))
					continue;
				int srcIndex = entry.ordinal, dstIndex = cursor.ordinal;
				int curLength = 1;
				DiffBlock pred2, succ2;
				srcTree.GetItemsAt(srcIndex, out pred2, out succ2);
				if(pred2 != null && IsFragmentHasIntersection(srcIndex, dstIndex,
															   pred2))
					continue;
				if(succ2 != null && IsFragmentHasIntersection(srcIndex, dstIndex,
															   succ2))
					continue;
				++srcIndex;
				++dstIndex;
				while(srcIndex < srcE.Count && dstIndex < dstE.Count) {
					if(srcE[srcIndex].state != default(ComparisonState) || dstE[dstIndex].state != default(ComparisonState) ||
						srcE[srcIndex].hash != dstE[dstIndex].hash) break;
					++srcIndex;
					++dstIndex;
					++curLength;
				}
				// The strict comparison keeps the earliest candidate in the bucket on ties.
				if(curLength > maxLength) {
					maxLength = curLength;
					firstEntry = cursor;
				}
			}
			entry.matchLength = maxLength;
			if(firstEntry != null)
				entry.matchIndex = firstEntry.ordinal;
			return maxLength;
		}
		void FillAddedEntries(TextBlockList blocks, LexemHashIndex srcPrototype,
							  LexemHashIndex dstPrototype, bool whichIsSource) {
			int lastLine = -1, blockSize = 0, firstToCheck = 0, lastToCheck = 0;
			// Collects runs of consecutive unclaimed entries; the extra iteration at Count flushes
			// a run that reaches the end.
			for(int i = 0; i <= srcPrototype.entries.Count; i++) {
				bool addNewBlock = false;
				if(i == srcPrototype.entries.Count) addNewBlock = true;
				else {
					LexemEntry entry = srcPrototype.entries[i];
					if(entry.state != default(ComparisonState)) addNewBlock = true;
					else if(lastLine < 0) lastLine = entry.ordinal;
				}
				if(!addNewBlock) {
					++blockSize;
					continue;
				}
				if(blockSize != 0) {
					DiffBlock block1 = null, block2 = null;
					// block1 becomes the last block starting before the run and block2 the first
					// starting after it; both cursors only move forward across runs.
					while(lastToCheck < blocks.Count) {
						DiffBlock tBlock = (DiffBlock)blocks[lastToCheck];
						int tb = whichIsSource ? tBlock.SourceStartLine : tBlock.TargetStartLine;
						if(tb >= lastLine) break;
						block1 = tBlock;
						++lastToCheck;
					}
					while(firstToCheck < blocks.Count) {
						DiffBlock tBlock = (DiffBlock)blocks[firstToCheck];
						int tb = whichIsSource ? tBlock.SourceStartLine : tBlock.TargetStartLine;
						if(tb > lastLine) {
							block2 = tBlock;
							break;
						}
						++firstToCheck;
					}
					int startBlockLine = 0, finishBlockLine = dstPrototype.entries.Count;
					if(block1 != null)
						startBlockLine = whichIsSource ? block1.TargetEndLine : block1.SourceEndLine;
					if(block2 != null)
						finishBlockLine = whichIsSource ? block2.TargetStartLine : block2.SourceStartLine;
					ComparisonState state = (startBlockLine != finishBlockLine) ?
						ComparisonState.Modified : (whichIsSource ? ComparisonState.Deleted : ComparisonState.Added);
					// Indexing by lastLine + j assumes an entry's ordinal equals its position in
					// the list.
					for(int j = 0; j < blockSize; j++)
						srcPrototype.entries[j + lastLine].state = state;
					for(int j = startBlockLine; j < finishBlockLine; j++)
						dstPrototype.entries[j].state = state;
					if(whichIsSource)
						blocks.InsertBlock(new DiffBlock(state, lastLine, lastLine + blockSize,
							startBlockLine, finishBlockLine));
					else
						blocks.InsertBlock(new DiffBlock(state,
							startBlockLine, finishBlockLine, lastLine, lastLine + blockSize));
					lastLine = -1;
					blockSize = 0;
				}
			}
		}
		/// <summary>
		/// Reports whether the block and the pair of starts are ordered differently on the two
		/// sides, which would make the match cross it. Example: a block starting at source 10,
		/// target 3 crosses the pair (12, 1), since 10 &lt; 12 but 3 &gt; 1.
		/// </summary>
		bool IsFragmentHasIntersection(int srcStart, int dstStart, ITextBlock block) {
			if(block.SourceStartLine < srcStart) {
				if(block.TargetStartLine > dstStart)
					return true;
			}
			else if(block.TargetStartLine < dstStart)
				return true;
			return false;
		}
		void InsertNewBlocks(TextBlockList blocks, ComparisonState state, LexemHashIndex srcPrototype,
							 LexemHashIndex dstPrototype, BSPTree<int, DiffBlock> srcTree, BSPTree<int, DiffBlock> dstTree,
							 int srcIndex, int dstIndex, int maxLength) {
			DiffBlock block = new DiffBlock(state, srcIndex, srcIndex + maxLength, dstIndex, dstIndex + maxLength);
			// Tree insertion throws if the block overlaps an accepted block on either side.
			srcTree.Insert(block.SourceStartLine, block.SourceEndLine, block);
			dstTree.Insert(block.TargetStartLine, block.TargetEndLine, block);
			srcPrototype.ApplyBlockStates(block, false);
			dstPrototype.ApplyBlockStates(block, true);
			blocks.InsertBlock(block);
		}
		#region Overriden
		public override string Id {
			get { return "Default"; }
		}
		public override string Name {
			get { return "Internal"; }
		}
		#endregion
	}
}
