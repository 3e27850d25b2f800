/*
 * Keeps the blocks produced by a text comparison, each pairing a line scope with a result, and
 * answers which block owns a given line. ComparedBlocks indexes blocks by their result object and
 * lazily builds a line-to-block map after sorting by start line; any insert, removal, replacement
 * or clear through the collection drops that map. ModifyBlocks shifts scopes when lines are added
 * or removed at a caret line, and GetChangeMap yields per-line change flags. CombineResults merges
 * adjacent matching blocks in a source list together with their counterparts in a destination
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Devart.Shell;
using Devart.Shell.TextCompare;
using ArrayRanges;
using ModifiedBlocks;
using SymbolStateTables;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Pairs a line scope with a comparison result; a null for either throws.
	/// </summary>
	public class ComparedBlock : IComparedBlock, IComparable<IComparedBlock>
	{
		[System.Diagnostics.DebuggerStepThrough]
		public ComparedBlock(IBlockScope scope, IComparedBlockResult result)
		{
			if (scope == null)
				throw new ArgumentNullException("scope");
			if (result == null)
				throw new ArgumentNullException("result");

			this.Scope = scope;
			this.Result = result;
		}

		#region IComparedBlock Members

		public IBlockScope Scope { [System.Diagnostics.DebuggerStepThrough] get; [System.Diagnostics.DebuggerStepThrough] internal set; }

		public IComparedBlockResult Result { [System.Diagnostics.DebuggerStepThrough] get; [System.Diagnostics.DebuggerStepThrough] private set; }

		public int StructureElementIndex { [System.Diagnostics.DebuggerStepThrough] get; [System.Diagnostics.DebuggerStepThrough] set; }

		#endregion

		#region IComparable<IComparedBlock> Members

		[System.Diagnostics.DebuggerStepThrough]
		public int CompareTo(IComparedBlock other)
		{
			// Any block sorts after null.
			if (other == null)
				return 1;

			// Earlier start comes first; on equal starts the block with the larger EndLine comes
			// first, so enclosing blocks precede nested ones.
			int result = Scope.StartLine.CompareTo(other.Scope.StartLine);
			if (result == 0)
				result = other.Scope.EndLine.CompareTo(Scope.EndLine);

			return result;
		}

		#endregion
	}


	public class ComparedBlocks : Collection<IComparedBlock>, IComparedBlocks
	{
		#region Fields

		/// <summary>
		/// Lets the counterpart sharing the same result object be found in another list; the
		/// Collection overrides keep it in step with the items.
		/// </summary>
		private readonly Dictionary<IComparedBlockResult, IComparedBlock> comparedBlocksByResult;
		/// <summary>
		/// Maps line index to block index. It is built lazily and reset to null together with
		/// isSorted by every collection change.
		/// </summary>
		private int[] linesMap;
		private bool isSorted;

		#endregion

		#region Constructors

		[System.Diagnostics.DebuggerStepThrough]
		public ComparedBlocks()
		{
			this.comparedBlocksByResult = new Dictionary<IComparedBlockResult, IComparedBlock>();
		}

		#endregion

		#region IComparedBlocks Members
		
		[System.Diagnostics.DebuggerStepThrough]
		public IComparedBlock GetBlockByResult(IComparedBlockResult result)
		{
			IComparedBlock block;
			comparedBlocksByResult.TryGetValue(result, out block);
			return block;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public int GetBlockIndexByLine(int lineNumber)
		{
			ensureSorted();
			// Negative lines and lines past the map's length give -1.
			return lineNumber < 0 || lineNumber >= linesMap.Length ? -1 : linesMap[lineNumber];
		}

		[System.Diagnostics.DebuggerStepThrough]
		public void ModifyBlocks(int caretLine, int lineCountOdds)
		{
			// An empty list or a zero line delta leaves everything unchanged.
			if (Count == 0 || lineCountOdds == 0)
				return;

			ensureSorted();
			int endLine = this[Count - 1].Scope.EndLine;
			int firstLine, index;
			// The helper adjusts linesMap, caretLine and lineCountOdds by reference and yields
			// firstLine and the index of the block to change; when it returns false, no block is
			// touched.
			if (!ArrayRangeHelper.AdjustArrayRange<int>(endLine, true, ref linesMap, ref caretLine, ref lineCountOdds, out firstLine, out index))
				return;

			// A negative index falls back to the first block, which absorbs the delta in its
			// EndLine.
			int firstBlockIndex = Math.Max(0, index);

			if (this[firstBlockIndex] is ModifiedComparedBlock)
				((ModifiedComparedBlock)this[firstBlockIndex]).GetSymbolStates().SetRange(caretLine, lineCountOdds);
			this[firstBlockIndex].Scope.EndLine += lineCountOdds;

			for (int i = firstBlockIndex + 1; i < Count; i++)
			{
				if (this[i] is ModifiedComparedBlock)
					((ModifiedComparedBlock)this[i]).GetSymbolStates().ShiftOffset(lineCountOdds);
				// Later blocks shift by the delta but never above firstLine: with firstLine 10 and
				// a delta of -3, a block at 11..12 becomes 10..10 rather than 8..9. These scope
				// changes bypass the Collection overrides, so linesMap and isSorted are kept.
				this[i].Scope.StartLine = Math.Max(firstLine, this[i].Scope.StartLine + lineCountOdds);
				this[i].Scope.EndLine = Math.Max(firstLine, this[i].Scope.EndLine + lineCountOdds);
			}
		}

		[System.Diagnostics.DebuggerStepThrough]
		public void Sort()
		{
			// Skipped once the flag is set, and a sort with a custom comparison sets it too.
			if (!isSorted)
				Sort(compareBlocks);
		}

		[System.Diagnostics.DebuggerStepThrough]
		public void Sort(Comparison<IComparedBlock> comparison)
		{
			((List<IComparedBlock>)Items).Sort(comparison);
			isSorted = true;
		}

		public LineChangeType[] GetChangeMap()
		{
			LineChangeType[] changeTypes;
			// Always rebuilds linesMap, replacing any cached map, and returns the per-line flags
			// built alongside it.
			initializeLinesMap(true, out linesMap, out changeTypes);
			return changeTypes;
		}

		#endregion

		#region Private Members

		[System.Diagnostics.DebuggerStepThrough]
		private int compareBlocks(IComparedBlock a, IComparedBlock b)
		{
			// Ordering is delegated to the scope, and the cast throws if the scope does not
			// implement IComparable<IBlockScope>.
			return ((IComparable<IBlockScope>)a.Scope).CompareTo(b.Scope);
		}

		[System.Diagnostics.DebuggerStepThrough]
		private void ResetCaches()
		{
			this.linesMap = null;
			this.isSorted = false;
		}

		[System.Diagnostics.DebuggerStepThrough]
		private void ensureSorted()
		{
			// A null map means the items changed since the last build; initializeLinesMap sorts
			// before mapping.
			if (linesMap == null)
			{
				LineChangeType[] unused;
				initializeLinesMap(false, out linesMap, out unused);
			}
		}
		
		[System.Diagnostics.DebuggerStepThrough]
		private void initializeLinesMap(bool needChangeTypes, out int[] linesMap, out LineChangeType[] changeTypes)
		{
			Sort();

			int currentBlockIndex = 0, nextLine = 0,
				lastLine = Count > 0 ? this[Count - 1].Scope.EndLine : 0;
			// Initial sizes come from the last sorted block's EndLine, and both arrays grow when a
			// block reaches further down.
			linesMap = new int[lastLine];
			changeTypes = needChangeTypes ? new LineChangeType[lastLine + 1] : null;
			foreach (IComparedBlock block in this)
			{
				int startLine = Math.Min(nextLine, block.Scope.StartLine),
					endLine = block.Scope.EndLine;
				// Additional blocks still own lines in the map but add no change flags.
				bool mapLineTypes = needChangeTypes && block.Result.State != ComparisonState.Additional;

				// An empty range flags its line as Line and the line above as Bottom. Otherwise
				// each line from start up to, but not including, end is flagged Inside, and
				// because flags are OR-ed one line can carry several.
				if (startLine == endLine)
				{
					if (mapLineTypes)
					{
						applyLineType(ref changeTypes, startLine, LineChangeType.Line);
						if (startLine > 0)
							applyLineType(ref changeTypes, startLine - 1, LineChangeType.Bottom);
					}
				}
				else
				{
					for (int line = startLine; line < endLine; line++)
					{
						if (mapLineTypes)
							applyLineType(ref changeTypes, line, LineChangeType.Inside);

						if (line >= linesMap.Length)
							Array.Resize<int>(ref linesMap, line + 1);
						linesMap[line] = currentBlockIndex;
					}
				}

				nextLine = endLine;
				// Every block advances the index, empty ones included, so map values match sorted
				// item positions.
				currentBlockIndex++;
			}
		}

		private void applyLineType(ref LineChangeType[] lineChangeTypes, int lineIndex, LineChangeType lineChangeType)
		{
			// Negative indexes are ignored, and the array grows to fit larger ones.
			if (lineIndex < 0)
				return;
			if (lineIndex >= lineChangeTypes.Length)
				Array.Resize(ref lineChangeTypes, lineIndex + 1);
			lineChangeTypes[lineIndex] |= lineChangeType;
		}

		[System.Diagnostics.DebuggerStepThrough]
		protected override void ClearItems()
		{
			ResetCaches();
			base.ClearItems();
			comparedBlocksByResult.Clear();
		}

		[System.Diagnostics.DebuggerStepThrough]
		protected override void InsertItem(int index, IComparedBlock item)
		{
			ResetCaches();
			// A second block with a result already present makes Dictionary.Add throw before the
			// item is inserted.
			comparedBlocksByResult.Add(item.Result, item);
			base.InsertItem(index, item);
		}

		[System.Diagnostics.DebuggerStepThrough]
		protected override void RemoveItem(int index)
		{
			ResetCaches();
			comparedBlocksByResult.Remove(this[index].Result);
			base.RemoveItem(index);
		}

		[System.Diagnostics.DebuggerStepThrough]
		protected override void SetItem(int index, IComparedBlock item)
		{
			ResetCaches();
			comparedBlocksByResult.Remove(this[index].Result);
			comparedBlocksByResult.Add(item.Result, item);			
			base.SetItem(index, item);
		}

		/// <summary>
		/// Combine blocks with equal state and result
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public static void CombineResults(ref IComparedBlocks emitterBlocks, ref IComparedBlocks destinationBlocks)
		{
			ComparedBlock currentSrcBlock = null,
				currentDstBlock = null;
			int lastDstBlockIndex = -1;

			ComparedBlocks combinedBlocksSrc = new ComparedBlocks(),
				combinedBlocksDst = new ComparedBlocks();

			// Position of each destination block, used to require that merged counterparts sit
			// next to each other in the destination list.
			Dictionary<ComparedBlock, int> dstBindex = new Dictionary<ComparedBlock,int>(destinationBlocks.Count);
			int index = 0;
			foreach (ComparedBlock block in destinationBlocks)
				dstBindex.Add(block, index++);

			foreach (ComparedBlock srcBlock in emitterBlocks)
			{
				// A source block with no counterpart is kept in the source list only and is never
				// merged.
				ComparedBlock dstBlock = (ComparedBlock)destinationBlocks.GetBlockByResult(srcBlock.Result);
				int dstBlockIndex = dstBlock == null ? -1 : dstBindex[dstBlock];

				ComparisonState srcState = srcBlock.Result.State,
					lastState = (ComparisonState)(currentSrcBlock == null ? 0 : (byte)currentSrcBlock.Result.State);
				// A block joins the current run only if it and the run both have counterparts,
				// both states are Additional or both are used states that match or share a
				// StructureElementIndex, it starts where the run ends in both lists, and its
				// counterpart directly follows the previous one.
				if (currentSrcBlock != null &&
					currentDstBlock  != null &&
					dstBlock != null &&
					(srcState == ComparisonState.Additional && lastState == ComparisonState.Additional
						||
						isUsedState(srcState) && isUsedState(lastState) && (srcState == lastState || currentSrcBlock.StructureElementIndex == srcBlock.StructureElementIndex))
					&&
					srcBlock.Scope.StartLine == currentSrcBlock.Scope.EndLine &&
					dstBlock.Scope.StartLine == currentDstBlock.Scope.EndLine &&
					dstBlockIndex == lastDstBlockIndex + 1)
				{
					// Merging two different used states turns the run into Modified.
					if (srcState != lastState)
						srcState = ComparisonState.Modified;

					ModifiedComparedBlock srcCombinedBlock = currentSrcBlock as ModifiedComparedBlock,
                        dstCombinedBlock = currentDstBlock as ModifiedComparedBlock;
					if (srcCombinedBlock == null)
					{
						// On the first such merge of a plain run, the last entries of both output
						// lists are replaced by ModifiedComparedBlocks that share one new Modified
						// result, so GetBlockByResult still pairs them. Their tables start with
						// uniform lines covering the run so far.
						if (srcState == ComparisonState.Modified)
						{
							ComparedBlockResult combinedResult = new ComparedBlockResult(ComparisonState.Modified);
							int srcCurrentStartLine = currentSrcBlock.Scope.StartLine,
								dstCurrentStartLine = currentDstBlock.Scope.StartLine;
							srcCombinedBlock = new ModifiedComparedBlock(
								new BlockScope(srcCurrentStartLine, srcCurrentStartLine),
								combinedResult,
								new SymbolStateTable(srcCurrentStartLine, 0));
							dstCombinedBlock = new ModifiedComparedBlock(
								new BlockScope(dstCurrentStartLine, dstCurrentStartLine),
								combinedResult,
								new SymbolStateTable(dstCurrentStartLine, 0));
							combinedBlocksSrc[combinedBlocksSrc.Count - 1] = srcCombinedBlock;
							combinedBlocksDst[combinedBlocksDst.Count - 1] = dstCombinedBlock;
                            srcCombinedBlock.GetSymbolStates().AddUniformLines(currentSrcBlock.Scope.EndLine - currentSrcBlock.Scope.StartLine);
                            dstCombinedBlock.GetSymbolStates().AddUniformLines(currentDstBlock.Scope.EndLine - currentDstBlock.Scope.StartLine);
							currentSrcBlock = srcCombinedBlock;
							currentDstBlock = dstCombinedBlock;
						}
					}

					// Extends both runs to the new block's end: src 0..2 plus 2..5 with dst 0..2
					// plus 2..4 gives src 0..5 and dst 0..4.
					currentSrcBlock.Scope = new BlockScope(
						currentSrcBlock.Scope.StartLine,
						srcBlock.Scope.EndLine);
					currentDstBlock.Scope = new BlockScope(
						currentDstBlock.Scope.StartLine,
						dstBlock.Scope.EndLine);

					// Only Modified runs grow a table: a merged ModifiedComparedBlock adds its own
					// table, and any other block adds uniform lines for its length. A run that
					// began with an input ModifiedComparedBlock keeps that object, so its scope
					// and table change in place.
					if (srcCombinedBlock != null)
                    {
						if (srcBlock is ModifiedComparedBlock)
                            srcCombinedBlock.GetSymbolStates().Append(((ModifiedComparedBlock)srcBlock).GetSymbolStates());
                        else
                            srcCombinedBlock.GetSymbolStates().AddUniformLines(srcBlock.Scope.EndLine - srcBlock.Scope.StartLine);
                    }

                    if (dstCombinedBlock != null)
                    {
						if (dstBlock is ModifiedComparedBlock)
                            dstCombinedBlock.GetSymbolStates().Append(((ModifiedComparedBlock)dstBlock).GetSymbolStates());
                        else
                            dstCombinedBlock.GetSymbolStates().AddUniformLines(dstBlock.Scope.EndLine - dstBlock.Scope.StartLine);
                    }
				}
				else
				{
					// A block without a counterpart sets currentDstBlock to null, so the next
					// block starts a new run.
					combinedBlocksSrc.Add(srcBlock);
					if (dstBlock != null)
						combinedBlocksDst.Add(dstBlock);
					currentSrcBlock = srcBlock;
					currentDstBlock = dstBlock;
				}

				lastDstBlockIndex = dstBlockIndex;
			}

			// Both references are replaced, so callers receive the combined lists.
			emitterBlocks = combinedBlocksSrc;
			destinationBlocks = combinedBlocksDst;
		}
		
		[System.Diagnostics.DebuggerStepThrough]
		static bool isUsedState(ComparisonState state)
		{
			// Additional and the zero state never count as used.
			return
					state != ComparisonState.Additional
					&& (byte)state != 0;
		}
		#endregion
	}
}
