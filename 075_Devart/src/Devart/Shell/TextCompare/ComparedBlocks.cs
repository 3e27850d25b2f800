/*
 * Holds compared blocks together with two derived indexes: a dictionary from each block's Result
 * to the block, kept in step by every insert, remove, replace and clear, and a lazily built array
 * giving, per line, the index of the block that owns it. Each mutation drops the array and the
 * sorted flag; the next lookup sorts by scope and rebuilds it. ModifyBlocks shifts scopes after an
 * edit, and CombineResults merges touching blocks across two collections that share Result
 * objects.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Text;
using Devart.Shell.Compare;
using Devart.Shell.Interfaces;
using Devart.Shell.Interfaces.Compare;
namespace Devart.Shell.TextCompare {
	/// <summary>Provides implementation of <see cref="IComparedBlocks"/> interface.</summary>
	public class ComparedBlocks : System.Collections.ObjectModel.Collection<IComparedBlock>, IComparedBlocks {
		private readonly Dictionary<IComparedBlockResult, IComparedBlock> FMap;
		/// <summary>
		/// Per-line owning block index; null until DoInitializeMap or GetChangeMap builds it.
		/// </summary>
		private int[] FChangedBlockIndices;
		/// <summary>
		/// Set by either Sort overload, cleared by InvalidateMap; while set, Sort() does nothing.
		/// </summary>
		private bool FSorted;
		/// <summary>
		/// Initializes a new instance of the <see cref="ComparedBlocks"/> class.
		/// </summary>
		public ComparedBlocks() {
			FMap = new Dictionary<IComparedBlockResult, IComparedBlock>();
		}
		/// <summary>
		/// Gets an item corresponding to the specified result
		/// </summary>
		/// <param name="result">A specified result</param>
		/// <returns>An item corresponding to the specified result or null</returns>
		public IComparedBlock GetBlockByResult(IComparedBlockResult result) {
			IComparedBlock item;
			FMap.TryGetValue(result, out item);
			return item;
		}
		/// <summary>Gets the index of a block to which a line with the specified number belongs.</summary>
		public int GetBlockIndexByLine(int lineNumber) {
			DoInitializeMap();
			// Negative lines and lines past the array, which normally ends at the last block's
			// EndLine, give -1.
			return (lineNumber >= 0 && lineNumber < FChangedBlockIndices.Length) ? FChangedBlockIndices[lineNumber] : -1;
		}
		/// <summary>
		/// Corrects initial blocks and result including block of caret position and modified lines count.
		/// </summary>
		/// <param name="caretLine">A number of a line being edited.</param>
		/// <param name="lineCountOdds">An added or deleted lines count.</param>
		public void ModifyBlocks(int caretLine, int lineCountOdds) {
			if(Count == 0 || lineCountOdds == 0) return;
			DoInitializeMap();
			int startLine = this[Count - 1].Scope.EndLine;
			int startLineIndex, caretIndex;
			#region Modifying
			// ArrayShifter may rewrite the line array, caret and delta through ref; its result
			// decides whether any scope is touched.
			bool itemsDeleted = ArrayShifter.Modify(startLine, true, ref FChangedBlockIndices, ref caretLine, ref lineCountOdds, out startLineIndex, out caretIndex);
			#endregion
			if(!itemsDeleted) return;
			// A negative caret index falls back to the first block, and only that block absorbs
			// the delta in its EndLine.
			int caretBlockIndex = Math.Max(0, caretIndex);
			ModifiedComparedBlock iInfoTag = this[caretBlockIndex] as ModifiedComparedBlock;
			if(iInfoTag != null)
				iInfoTag.SymbolStates().ApplyEdit(caretLine, lineCountOdds);
			this[caretBlockIndex].Scope.EndLine += lineCountOdds;
			for(int block = caretBlockIndex + 1; block < Count; ++block) {
				iInfoTag = this[block] as ModifiedComparedBlock;
				if(iInfoTag != null)
					iInfoTag.SymbolStates().AdvanceOffset(lineCountOdds);
				// Later blocks move by the delta but never below startLineIndex: [3,5) moved by -4
				// with startLineIndex 2 becomes [2,2).
				this[block].Scope.StartLine = Math.Max(startLineIndex, this[block].Scope.StartLine + lineCountOdds);
				this[block].Scope.EndLine = Math.Max(startLineIndex, this[block].Scope.EndLine + lineCountOdds);
			}
		}
		/// <summary>Sorts the results of the current ICollection by their scopes.</summary>
		public void Sort() {
			if(!FSorted) {
				Sort(compareMap);
			}
		}
		/// <summary>Sorts the results of the current ICollection using the specified Comparison.</summary>
		/// <param name="comparison">The Comparison to use when comparing results.</param>
		public void Sort(Comparison<IComparedBlock> comparison) {
			((List<IComparedBlock>)Items).Sort(comparison);
			// Set even for a custom comparison, so a later Sort() keeps that order until a
			// mutation clears it.
			FSorted = true;
		}
		#region Privates
		private int compareMap(IComparedBlock x, IComparedBlock y) {
			// The scope must implement IComparable<IBlockScope> or the cast throws.
			return ((IComparable<IBlockScope>)x.Scope).CompareTo(y.Scope);
		}
		#region Map Initialization
		///<summary>Invalidate a map.</summary>
		private void InvalidateMap() {
			FChangedBlockIndices = null;
			FSorted = false;
		}
		///<summary>Create a new map.</summary>
		private void DoInitializeMap() {
			if(FChangedBlockIndices == null) {
				LineChangeType[] map;
				DoCreateModifiedLineMapping(false, out FChangedBlockIndices, out map);
			}
		}
		public LineChangeType[] GetChangeMap() {
			LineChangeType[] map;
			// Always rebuilds, refreshing the cached line array too.
			DoCreateModifiedLineMapping(true, out FChangedBlockIndices, out map);
			return map;
		}
		///<summary>Create a new map.</summary>
		private void DoCreateModifiedLineMapping(bool generateFlag, out int[] indexMap, out LineChangeType[] integratedMapping) {
			Sort();
			int index = 0;
			int lastBlockEnd = 0;
			int lineCount = Count > 0 ? this[Count - 1].Scope.EndLine : 0;
			indexMap = new int[lineCount];
			// The flag array gets one extra slot so an empty block at the very end can still be
			// flagged.
			integratedMapping = generateFlag ? new LineChangeType[lineCount + 1] : null;
			foreach(IComparedBlock block in this) {
				int lineStart = Math.Min(lastBlockEnd, block.Scope.StartLine);
				int lineFinish = block.Scope.EndLine;
				bool createFlags = generateFlag && block.Result.State != ComparisonState.Equal;
				// An empty block owns no line and only marks Deleted, yet still takes an index.
				if(lineStart == lineFinish) {
					if(createFlags)
						SetBitFlag(ref integratedMapping, lineStart, LineChangeType.Deleted);
				}
				else {
					for(int i = lineStart; i < lineFinish; i++) {
						if(createFlags)
							SetBitFlag(ref integratedMapping, i, i > lineStart ? LineChangeType.Modified : LineChangeType.Added);
						if(i >= indexMap.Length)
							global::System.Array.Resize(ref indexMap, i + 1);
						indexMap[i] = index;
					}
				}
				lastBlockEnd = lineFinish;
				++index;
			}
		}
		private void SetBitFlag(ref LineChangeType[] line2Flags, int line, LineChangeType flag) {
			if(line >= 0) {
				if(line >= line2Flags.Length)
					Array.Resize(ref line2Flags, line + 1);
				line2Flags[line] |= flag;
			}
		}
		#endregion
		///<summary>Unbinds all items from data.</summary>
		protected override void ClearItems() {
			InvalidateMap();
			base.ClearItems();
			FMap.Clear();
		}
		///<summary>Binds an item to data.</summary>
		protected override void InsertItem(int index, IComparedBlock item) {
			InvalidateMap();
			// Add throws for a Result already present, before the block is stored.
			FMap.Add(item.Result, item);
			base.InsertItem(index, item);
		}
		///<summary>Unbinds an item from data.</summary>
		protected override void RemoveItem(int index) {
			InvalidateMap();
			FMap.Remove(this[index].Result);
			base.RemoveItem(index);
		}
		///<summary>Replaces an item bound to data.</summary>
		protected override void SetItem(int index, IComparedBlock item) {
			InvalidateMap();
			FMap.Remove(this[index].Result);
			FMap.Add(item.Result, item);
			base.SetItem(index, item);
		}
		//=======================================================
		public static void CombineResults(ref IComparedBlocks emitterBlocks, ref IComparedBlocks destinationBlocks) {
			ComparedBlock last1 = null, last2 = null;
			int lastIndex = -1;
			ComparedBlocks newBlocks1 = new ComparedBlocks();
			ComparedBlocks newBlocks2 = new ComparedBlocks();
			Dictionary<ComparedBlock, int> index2Dict = new Dictionary<ComparedBlock, int>(destinationBlocks.Count);
			int ind = 0;
			foreach(ComparedBlock block in destinationBlocks)
				index2Dict.Add(block, ind++);
			foreach(ComparedBlock block in emitterBlocks) {
				ComparedBlock conv2 = (ComparedBlock)destinationBlocks.GetBlockByResult(block.Result);
				int ind2 = conv2 == null ? -1 : index2Dict[conv2];
				ComparisonState state = block.Result.State, lastState = last1 == null ? default(ComparisonState) : last1.Result.State;
				// A merge needs both blocks Equal, or both modified with the same state or
				// structure element; each block must start where the previous one ended on its
				// side, and the partner must directly follow the previous partner.
				if(last1 != null && last2 != null && conv2 != null && ((state == ComparisonState.Equal && lastState == ComparisonState.Equal) ||
					 (IsModified(state) && IsModified(lastState) && (state == lastState || last1.StructureElementIndex == block.StructureElementIndex)))
				   && block.Scope.StartLine == last1.Scope.EndLine && conv2.Scope.StartLine == last2.Scope.EndLine && ind2 == lastIndex + 1) {
					// Mixed modified states merge as Modified.
					if(state != lastState) state = ComparisonState.Modified;
					ModifiedComparedBlock src1 = last1 as ModifiedComparedBlock, src2 = last2 as ModifiedComparedBlock;
					// A plain previous block holds no symbol states, so the last pair in both new
					// collections is swapped for ModifiedComparedBlocks sharing a new Modified
					// result and seeded with empty lines; last2 is newBlocks2's last item here
					// because a non-null last2 was always the latest one added.
					if(src1 == null && state == ComparisonState.Modified) {
						ComparedBlockResult result = new ComparedBlockResult(ComparisonState.Modified);
						int startLine1 = last1.Scope.StartLine, startLine2 = last2.Scope.StartLine;
						src1 = new ModifiedComparedBlock(new BlockScope(startLine1, startLine1), result, new SymbolStateMap(startLine1, 0));
						src2 = new ModifiedComparedBlock(new BlockScope(startLine2, startLine2), result, new SymbolStateMap(startLine2, 0));
						newBlocks1[newBlocks1.Count - 1] = src1;
						newBlocks2[newBlocks2.Count - 1] = src2;
						src1.SymbolStates().AppendEmptyLines(last1.Scope.EndLine - last1.Scope.StartLine);
						src2.SymbolStates().AppendEmptyLines(last2.Scope.EndLine - last2.Scope.StartLine);
						last1 = src1;
						last2 = src2;
					}
					last1.Scope = new BlockScope(last1.Scope.StartLine, block.Scope.EndLine);
					last2.Scope = new BlockScope(last2.Scope.StartLine, conv2.Scope.EndLine);
					// Symbol states follow the stretched scopes: the block's own map, or empty
					// lines for its length.
					if(src1 != null) {
						if(block is ModifiedComparedBlock)
							src1.SymbolStates().AppendMap(((ModifiedComparedBlock)block).SymbolStates());
						else src1.SymbolStates().AppendEmptyLines(block.Scope.EndLine - block.Scope.StartLine);
					}
					if(src2 != null) {
						if(conv2 is ModifiedComparedBlock)
							src2.SymbolStates().AppendMap(((ModifiedComparedBlock)conv2).SymbolStates());
						else src2.SymbolStates().AppendEmptyLines(conv2.Scope.EndLine - conv2.Scope.StartLine);
					}
				}
				else {
					newBlocks1.Add(block);
					if(conv2 != null)
						newBlocks2.Add(conv2);
					// A missing partner leaves last2 null, which rules out merging the next block.
					last1 = block;
					last2 = conv2;
				}
				lastIndex = ind2;
			}
			emitterBlocks = newBlocks1;
			destinationBlocks = newBlocks2;
		}
		//=======================================================
		private static bool IsModified(ComparisonState state) { return state != ComparisonState.Equal && state != default(ComparisonState); }
		#endregion
	}
}
