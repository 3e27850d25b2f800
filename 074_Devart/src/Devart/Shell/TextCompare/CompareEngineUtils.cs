/*
 * Turns text-comparison results into paired source and target block lists for display. When there
 * are no results, it builds a single block pair that covers the whole text on each side. It also
 * flags changed blocks whose lines overlap changes on the opposite side. ConvertResults walks each
 * TextBlock once and appends one block to each list, so both lists stay index-aligned.
 * MarkConflicts runs HandleConflictFlags in both directions, and each pass reads the other list's
 * change map while writing IsConflicted on the list it walks.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using ModifiedBlocks;
using ModifiedTextBlocks;
using TextBlocks;

namespace Devart.Shell.TextCompare
{
	public static class CompareEngineUtils
	{
		/// <summary>
		/// Converts the <see cref="ITextCompareResults"/> to <see cref="ComparedBlocks"/> used for markup output.
		/// </summary>
		/// <param name="results">The <see cref="ITextCompareResults"/> to convert.</param>
		/// <param name="createModifiedBlocks">If true, creates a <see cref="ModifiedComparedBlock" /> for every changed block.</param>
		/// <param name="sourceBlocks">Source blocks of <see cref="ComparedBlocks"/> object.</param>
		/// <param name="targetBlocks">Target blocks of <see cref="ComparedBlocks"/> object.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ConvertResults(ITextCompareResults results, bool createModifiedBlocks, out ComparedBlocks sourceBlocks, out ComparedBlocks targetBlocks)
		{
			sourceBlocks = new ComparedBlocks();
			targetBlocks = new ComparedBlocks();
			// Each TextBlock yields exactly one source block and one target block, appended
			// together, so position i in both lists refers to the same difference.
			foreach (TextBlock textBlock in results)
			{
				IBlockScope sourceScope = new BlockScope(textBlock.SourceStartLine, textBlock.SourceEndLine);
				IBlockScope targetScope = new BlockScope(textBlock.TargetStartLine, textBlock.TargetEndLine);
				// One result object is shared by the source block and the target block, so a state
				// or conflict flag set later through either block is seen through both.
				ComparedBlockResult result = new ComparedBlockResult(textBlock.State);
				ModifiedTextBlock modifiedTextBlock = textBlock as ModifiedTextBlock;
				ComparedBlock sourceBlock, targetBlock;
				// Symbol-level blocks are built only when the caller asks for them; otherwise a
				// ModifiedTextBlock falls back to a plain line-level block like any other
				// TextBlock.
				if (modifiedTextBlock != null && createModifiedBlocks)
				{
					sourceBlock = new ModifiedComparedBlock(sourceScope, result, modifiedTextBlock.GetSourceSymbols());
					targetBlock = new ModifiedComparedBlock(targetScope, result, modifiedTextBlock.GetTargetSymbols());
				}
				else
				{
					sourceBlock = new ComparedBlock(sourceScope, result);
					targetBlock = new ComparedBlock(targetScope, result);
				}
				// Both sides get the same rank, so a block can be paired with its counterpart by
				// structure index.
				sourceBlock.StructureElementIndex = textBlock.GetRank();
				targetBlock.StructureElementIndex = textBlock.GetRank();
				sourceBlocks.Add(sourceBlock);
				targetBlocks.Add(targetBlock);
			}
		}

		/// <summary>
		/// Gets lists of <see cref="IComparedBlock"/> with default <see cref="ComparisonState"/>.
		/// </summary>
		/// <param name="sourceLineCount">The source lines count.</param>
		/// <param name="targetLineCount">The target lines count.</param>
		/// <param name="sourceBlocks">The source blocks.</param>
		/// <param name="targetBlocks">The target blocks.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetDafaultResults(int sourceLineCount, int targetLineCount, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks)
		{
			sourceBlocks = new ComparedBlocks();
			targetBlocks = new ComparedBlocks();
			ComparedBlockResult result = new ComparedBlockResult(ComparisonState.TotalChange);
			sourceBlocks.Add(new ComparedBlock(new BlockScope(0, sourceLineCount), result));
			targetBlocks.Add(new ComparedBlock(new BlockScope(0, targetLineCount), result));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void MarkConflicts(IComparedBlocks leftBlocks, IComparedBlocks rightBlocks)
		{
			// The order matters only in that each list is checked against the other's map: left
			// blocks against the right change map, then right blocks against the left change map.
			HandleConflictFlags(leftBlocks, rightBlocks);
			HandleConflictFlags(rightBlocks, leftBlocks);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void HandleConflictFlags(IComparedBlocks blocksA, IComparedBlocks blocksB)
		{
			// The map is built from the opposite list, and it is indexed by the line numbers found
			// in the scopes of blocksA.
			LineChangeType[] changeMapA = blocksB.GetChangeMap();

			foreach (IComparedBlock comparedBlockA in blocksA)
			{
				if (comparedBlockA.Result.State != ComparisonState.NoChanges)
				{
					// The flag is cleared before re-checking, so a block that no longer overlaps
					// loses a stale flag; NoChanges blocks are skipped and keep whatever flag they
					// had.
					comparedBlockA.Result.IsConflicted = false;
					int blockALineStart = comparedBlockA.Scope.StartLine;
					int blockALineEnd = comparedBlockA.Scope.EndLine;
					// A block that starts past the end of the other side's map stays unflagged.
					if (blockALineStart >= changeMapA.Length)
						continue;
					// An empty scope (start equals end) marks an insertion point. For start = end
					// = 5, the block conflicts if map[5] has AddedOrModifiedTextInSource, or if
					// map[4] has NewlyInsertedInSource.
					if (blockALineStart == blockALineEnd)
					{
						if (HasLineChangeType(changeMapA, blockALineStart, LineChangeType.AddedOrModifiedTextInSource))
							comparedBlockA.Result.IsConflicted = true;
						else if (blockALineStart > 0 && HasLineChangeType(changeMapA, blockALineStart - 1, LineChangeType.NewlyInsertedInSource))
							comparedBlockA.Result.IsConflicted = true;
					}
					else
					{
						// A non-empty scope covers lines start through end - 1; the first line
						// carrying any change flag marks the block and stops the scan.
						for (int i = blockALineStart; i < blockALineEnd; i++)
						{
							if (HasLineChangeType(changeMapA, i, LineChangeType.Any))
							{
								comparedBlockA.Result.IsConflicted = true;
								break;
							}
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool HasLineChangeType(LineChangeType[] changeMap, int line, LineChangeType changeType)
		{
			// Lines beyond the map count as unchanged, so callers need no bounds check near the
			// end of a scope; any bit shared with changeType counts as a match.
			if (line < changeMap.Length)
				return ((changeMap[line] & changeType) != 0);
			return false;
		}
	}
}
