/*
 * Keeps compared blocks in a collection indexed by their result object and, lazily, by document
 * line. Any insert, removal, replacement or clear drops the line map and the sorted flag, so the
 * map is rebuilt on next use. One pass over the sorted blocks builds both the line map and the
 * per-line change flags; line lookup and the shifting done after an edit both rely on that map. A
 * static helper walks two collections whose blocks share result objects and merges runs of
 * adjacent, matching blocks on both sides at once, turning mixed-state runs into conflicted
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Provides an enumeration of <see cref="ComparedBlock"/> instances.
	/// </summary>
	public class ComparedBlocks : Collection<IComparedBlock>, IComparedBlocks
	{
		/// <summary>
		/// Maps each block's result object to the block and is kept in step by the Collection
		/// overrides. Adding a second item whose result is already present throws.
		/// </summary>
		private readonly Dictionary<IComparedBlockResult, IComparedBlock> index;
		/// <summary>
		/// Block index for each document line. It is built on demand by BuildResultMaps and set to
		/// null whenever the items change.
		/// </summary>
		private int[] blocksByLine;
		/// <summary>
		/// Cleared on every item change. Once true, Sort() does nothing, even when the last sort
		/// used a custom comparison.
		/// </summary>
		private bool isSorted;

		/// <summary>
		/// Fixes conflicts between blocks (occurs in 3-way compare).
		/// </summary>
		/// <param name="emitterBlocks"></param>
		/// <param name="destinationBlocks"></param>
		public static void CombineResults(ref IComparedBlocks emitterBlocks, ref IComparedBlocks destinationBlocks)
		{
			// prevA and prevB are the last blocks written to each result list, possibly widened.
			// prevIndex is the destination position of the previous emitter block's counterpart,
			// or -1.
			ComparedBlock prevA = null, prevB = null;
			int prevIndex = -1;
			ComparedBlocks resultA = new ComparedBlocks();
			ComparedBlocks resultB = new ComparedBlocks();
			// Positions of the destination blocks. A merged destination block must directly follow
			// the previous one in this order.
			Dictionary<ComparedBlock, int> blocksMapB = new Dictionary<ComparedBlock, int>(destinationBlocks.Count);
			int iBlock = 0;
			foreach (ComparedBlock block in destinationBlocks)
				blocksMapB.Add(block, iBlock++);

			foreach (ComparedBlock blockA in emitterBlocks)
			{
				// Counterparts are found through the shared result object. A null blockB means the
				// destination side has no match, so nothing is merged or added there.
				ComparedBlock blockB = (ComparedBlock)destinationBlocks.GetBlockByResult(blockA.Result);
				int idB = blockB == null ? -1 : blocksMapB[blockB];
				var stateA = blockA.Result.State;
				// Despite its name, stateB is the state of the previous emitter block.
				var stateB = prevA == null ? ComparisonState.None : prevA.Result.State;
				bool merged = false;

				if (prevA != null && prevB != null && blockB != null)
				{
					// Merging needs both states to be Common, or both to be neither Common nor
					// None with either equal states or the same StructureElementIndex.
					if ((stateA == ComparisonState.Common && stateB == ComparisonState.Common) ||
						(IsIn(stateA) && IsIn(stateB) && (stateA == stateB || prevA.StructureElementIndex == blockA.StructureElementIndex)))
					{
						// Both sides must also be contiguous: each new block starts where the
						// previous one ends, and the destination block is the next one by
						// position. Example: prevA (2,4) and blockA (4,6), both Common, with prevB
						// (10,12), blockB (12,15) and idB = prevIndex + 1, give prevA (2,6) and
						// prevB (10,15).
						if (blockA.Scope.StartLine == prevA.Scope.EndLine &&
							blockB.Scope.StartLine == prevB.Scope.EndLine &&
							idB == prevIndex + 1)
						{
							// Mixed states within one run make the merged block conflicted.
							if (stateA != stateB)
								stateA = ComparisonState.Conflicted;
							ConflictedBlock conflictedBlockA = prevA as ConflictedBlock;
							ConflictedBlock conflictedBlockB = prevB as ConflictedBlock;
							// On the first conflict in a run, the last entry of each list is
							// replaced by a new conflicted block. These new blocks start empty at
							// the previous start line, share one new result, and record the
							// previous blocks' line counts as their first bulk.
							if (conflictedBlockA == null && stateA == ComparisonState.Conflicted)
							{
								var combinedBlockResult = new ComparedBlockResult(ComparisonState.Conflicted);
								int startLineA = prevA.Scope.StartLine;
								int startLineB = prevB.Scope.StartLine;
								conflictedBlockA = new ConflictedBlock(new BlockScope(startLineA, startLineA), combinedBlockResult, new BulkMergeInfo(startLineA, 0));
								conflictedBlockB = new ConflictedBlock(new BlockScope(startLineB, startLineB), combinedBlockResult, new BulkMergeInfo(startLineB, 0));
								resultA[resultA.Count - 1] = conflictedBlockA;
								resultB[resultB.Count - 1] = conflictedBlockB;
								conflictedBlockA.BulkMergeInfo.AddBulk(prevA.Scope.EndLine - prevA.Scope.StartLine);
								conflictedBlockB.BulkMergeInfo.AddBulk(prevB.Scope.EndLine - prevB.Scope.StartLine);
								prevA = conflictedBlockA;
								prevB = conflictedBlockB;
							}
							// The scope object is replaced rather than edited. While prevA and
							// prevB are still input blocks, the new scope lands on those blocks
							// themselves.
							prevA.Scope = new BlockScope(prevA.Scope.StartLine, blockA.Scope.EndLine);
							prevB.Scope = new BlockScope(prevB.Scope.StartLine, blockB.Scope.EndLine);
							// A conflicted run records each absorbed block's line count. If the
							// absorbed block is itself conflicted, its bulk options are copied
							// instead.
							if (conflictedBlockA != null)
							{
								if (blockA is ConflictedBlock)
									conflictedBlockA.BulkMergeInfo.AddBulkOptions(((ConflictedBlock)blockA).BulkMergeInfo);
								else
									conflictedBlockA.BulkMergeInfo.AddBulk(blockA.Scope.EndLine - blockA.Scope.StartLine);
							}
							if (conflictedBlockB != null)
							{
								if (blockB is ConflictedBlock)
									conflictedBlockB.BulkMergeInfo.AddBulkOptions(((ConflictedBlock)blockB).BulkMergeInfo);
								else
									conflictedBlockB.BulkMergeInfo.AddBulk(blockB.Scope.EndLine - blockB.Scope.StartLine);
							}
							merged = true;
						}
					}
				}
				// A block that is not merged starts a new run and becomes the new previous pair.
				if (!merged)
				{
					resultA.Add(blockA);
					if (blockB != null)
						resultB.Add(blockB);
					prevA = blockA;
					prevB = blockB;
				}
				// Updated even after a merge, so the adjacency test always checks against the
				// latest destination position.
				prevIndex = idB;
			}
			// Both references now point to new collections. The input collections are only
			// enumerated, though some of their blocks may have had their scope replaced.
			emitterBlocks = resultA;
			destinationBlocks = resultB;
		}

		/// <summary>
		/// True for any state other than Common and None.
		/// </summary>
		private static bool IsIn(ComparisonState state)
		{
			return state != ComparisonState.Common && state != ComparisonState.None;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ComparedBlocks"/> class.
		/// </summary>
		public ComparedBlocks()
		{
			this.index = new Dictionary<IComparedBlockResult, IComparedBlock>();
		}

		/// <summary>
		/// Obtains a block by its comparison result.
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		public IComparedBlock GetBlockByResult(IComparedBlockResult result)
		{
			// Returns null when no block carries this result.
			this.index.TryGetValue(result, out IComparedBlock value);
			return value;
		}

		/// <summary>
		/// Obtains an index of a block for specified line of the document.
		/// </summary>
		/// <param name="lineNumber">The line to search for.</param>
		/// <returns>The index in a <see cref="ComparedBlocks"/> or -1 if line is not present in this collection.</returns>
		public int GetBlockIndexByLine(int lineNumber)
		{
			// The line map is built on first use after a change. Lines outside it, negative ones
			// included, give -1.
			this.EnsureByLinesSorted();
			if (lineNumber >= 0 && lineNumber < this.blocksByLine.Length)
			{
				return this.blocksByLine[lineNumber];
			}
			return -1;
		}

		/// <summary>
		/// Adjusts list according to caret line and odds.
		/// </summary>
		/// <param name="caretLine"></param>
		/// <param name="lineCountOdds"></param>
		public void ModifyBlocks(int caretLine, int lineCountOdds)
		{
			// An empty collection or a zero line delta changes nothing.
			if (this.Count == 0 || lineCountOdds == 0)
				return;

			// Despite its name, this holds the end line of the last block in current order.
			int maxStartLine = this[this.Count - 1].Scope.EndLine;
			this.EnsureByLinesSorted();
			// The line map, caret line and delta are passed by reference. When the helper returns
			// false nothing is shifted; otherwise it supplies the block index to grow and a lower
			// bound for shifted lines.
			if (!LineMapHelper.ShiftLines(maxStartLine, true, ref this.blocksByLine, ref caretLine, ref lineCountOdds, out int minStartLine, out int modIndex))
				return;
			// A negative index is clamped to the first block.
			modIndex = Math.Max(0, modIndex);
			ConflictedBlock conflictedBlock = this[modIndex] as ConflictedBlock;
			if (conflictedBlock != null)
				conflictedBlock.BulkMergeInfo.AddBulk(caretLine, lineCountOdds);
			// The edited block absorbs the delta at its end, and each later block moves by the
			// same delta. Example: with a delta of +2 and modIndex 1, block 1 ends two lines later
			// and blocks 2 onward start and end two lines later. These Scope edits go through
			// existing items, so the line map and sorted flag are not reset.
			this[modIndex].Scope.EndLine += lineCountOdds;
			for (int i = modIndex + 1; i < this.Count; i++)
			{
				conflictedBlock = this[i] as ConflictedBlock;
				if (conflictedBlock != null)
					conflictedBlock.BulkMergeInfo.AddBulkLine(lineCountOdds);
				// Neither bound may fall below minStartLine, which holds blocks in place after a
				// large removal.
				this[i].Scope.StartLine = Math.Max(minStartLine, this[i].Scope.StartLine + lineCountOdds);
				this[i].Scope.EndLine = Math.Max(minStartLine, this[i].Scope.EndLine + lineCountOdds);
			}
		}

		/// <summary>
		/// Does an explicit sort of collection.
		/// </summary>
		public void Sort()
		{
			// Sorts by scope comparison only when the items changed since the last sort.
			if (!this.isSorted)
			{
				this.Sort(Compare);
			}
		}

		/// <summary>
		/// Sorts the elements in the entire <see cref="ComparedBlocks"/> using the specified <see cref="Comparison{T}"/>.
		/// </summary>
		/// <param name="comparison">The <see cref="Comparison{T}"/> to use when comparing elements.</param>
		public void Sort(Comparison<IComparedBlock> comparison)
		{
			((List<IComparedBlock>)this.Items).Sort(comparison);
			// Marks the list sorted whatever comparison was used. The cast above relies on the
			// parameterless Collection<T> constructor wrapping a List<T>.
			this.isSorted = true;
		}

		/// <summary>
		/// Provides data about changed lines (not combined with bulk merge info).
		/// </summary>
		/// <returns></returns>
		public LineChangeType[] GetChangeMap()
		{
			// Always rebuilds, refreshing the line map as well. Returns one flag set per line plus
			// one slot past the last block's end.
			BuildResultMaps(true, out this.blocksByLine, out var changesInfo);
			return changesInfo;
		}


		private int Compare(IComparedBlock a, IComparedBlock b)
		{
			return a.Scope.CompareTo(b.Scope);
		}

		void ResetIndexes()
		{
			this.blocksByLine = null;
			this.isSorted = false;
		}

		private void EnsureByLinesSorted()
		{
			if (this.blocksByLine == null)
			{
				LineChangeType[] changes;
				this.BuildResultMaps(false, out this.blocksByLine, out changes);
			}
		}

		private void BuildResultMaps(bool fillChanges, out int[] indexesByLine, out LineChangeType[] result)
		{
			// Sorting first makes the running block counter match the item positions.
			this.Sort();
			int iBlock = 0;
			int prevEndLine = 0;
			// Array sizes come from the last block's end line. Either array grows later if a block
			// reaches past it.
			int totalLines = this.Count > 0 ? this[this.Count - 1].Scope.EndLine : 0;
			indexesByLine = new int[totalLines];
			result = fillChanges ? new LineChangeType[totalLines + 1] : null;
			foreach (IComparedBlock block in this)
			{
				int startLine = Math.Min(prevEndLine, block.Scope.StartLine);
				int endLine = block.Scope.EndLine;
				bool hasChanges = fillChanges && block.Result.State != ComparisonState.Common;
				if (startLine == endLine)
				{//deleted line(s)
					if (hasChanges)
					{
						SetChangeType(ref result, startLine, LineChangeType.Deleted);
						if (startLine > 0)
							SetChangeType(ref result, startLine - 1, LineChangeType.DeletedBelow);
					}
				}
				else
				{
					// Lines in the half-open range [startLine, endLine) map to this block. For
					// non-Common blocks they are also flagged Modified.
					for (int i = startLine; i < endLine; i++)
					{
						if (hasChanges)
							SetChangeType(ref result, i, LineChangeType.Modified);
						if (i >= indexesByLine.Length)
							Array.Resize(ref indexesByLine, i + 1);
						indexesByLine[i] = iBlock;
					}
				}
				prevEndLine = endLine;
				iBlock++;
			}
		}

		private void SetChangeType(ref LineChangeType[] result, int line, LineChangeType type)
		{
			if (line >= 0)
			{
				if (line >= result.Length)
					Array.Resize<LineChangeType>(ref result, line + 1);
				// Flags are combined with OR so one line can carry several change types. Negative
				// lines are ignored.
				result[line] |= type;
			}
		}

		#region Collection<ComparedBlock> Members

		protected override void ClearItems()
		{
			ResetIndexes();
			base.ClearItems();
			this.index.Clear();
		}

		protected override void InsertItem(int index, IComparedBlock item)
		{
			ResetIndexes();
			// Adding a block whose result is already indexed throws before the item is inserted.
			this.index.Add(item.Result, item);
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			ResetIndexes();
			this.index.Remove(this[index].Result);
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, IComparedBlock item)
		{
			ResetIndexes();
			// The old result is removed first, so a replacement that reuses the same result object
			// is accepted.
			this.index.Remove(this[index].Result);
			this.index.Add(item.Result, item);
			base.SetItem(index, item);
		}

		#endregion
	}
}
