/*
 * Turns raw text-comparison results into per-side block lists and marks conflicts between two such
 * lists. For each result, ConvertResults emits one source block and one target block that share a
 * single result object, using symbol-state blocks when requested and available. GetDafaultResults
 * builds the fallback of one Differ block per side. MarkConflicts then checks each side's changed
 * blocks against the other side's per-line change map.
 */
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Utils;
namespace Devart.SytaTor.TextComparer
{
	public static class CompareEngineUtils
	{
		public static void ConvertResults(ITextCompareResults results, bool createModifiedBlocks, out ComparedBlocks sourceBlocks, out ComparedBlocks targetBlocks)
		{
			sourceBlocks = new ComparedBlocks();
			targetBlocks = new ComparedBlocks();
			// Every element must be a TextChangeInfo, since the loop casts each one.
			foreach (TextChangeInfo result in results)
			{
				IBlockScope blockScope = new BlockScope(result.SourceStartLine, result.SourceEndLine, result.IsEmpty);
				int targetStartLine = result.TargetStartLine;
				int targetEndLine = result.TargetEndLine;
				bool? isEmpty = result.IsEmpty;
				bool? isEmpty2;
				// The target flag is the negation of the source flag, with null kept as null, so a
				// result flagged empty on the source side is non-empty on the target side.
				if (!isEmpty.HasValue)
				{
					bool? flag = null;
					isEmpty2 = flag;
				}
				else
				{
					isEmpty2 = !isEmpty.GetValueOrDefault();
				}
				isEmpty = isEmpty2;
				IBlockScope blockScope2 = new BlockScope(targetStartLine, targetEndLine, isEmpty);
				ComparedBlockResult result2 = new ComparedBlockResult(result.State);
				ModifiedTextChangeInfo modifiedInfo = result as ModifiedTextChangeInfo;
				ComparedBlock comparedBlock;
				ComparedBlock comparedBlock2;
				// Symbol-state blocks need both a ModifiedTextChangeInfo and createModifiedBlocks;
				// otherwise plain blocks are made.
				if (modifiedInfo != null && createModifiedBlocks)
				{
					comparedBlock = new ComparedModifiedBlock(blockScope, result2, modifiedInfo.SourceSymbolStates)
					{
						StructureElementIndex = result.StructureElementIndex
					};
					comparedBlock2 = new ComparedModifiedBlock(blockScope2, result2, modifiedInfo.TargetSymbolStates)
					{
						StructureElementIndex = result.StructureElementIndex
					};
				}
				else
				{
					comparedBlock = new ComparedBlock(blockScope, result2)
					{
						StructureElementIndex = result.StructureElementIndex
					};
					comparedBlock2 = new ComparedBlock(blockScope2, result2)
					{
						StructureElementIndex = result.StructureElementIndex
					};
				}
				sourceBlocks.Add(comparedBlock);
				targetBlocks.Add(comparedBlock2);
			}
		}

		public static void GetDafaultResults(int sourceLineCount, int targetLineCount, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks)
		{
			sourceBlocks = new ComparedBlocks();
			targetBlocks = new ComparedBlocks();
			ComparedBlockResult comparedBlockResult = new ComparedBlockResult(ComparisonState.Differ);
			sourceBlocks.Add(new ComparedBlock(new BlockScope(0, sourceLineCount), comparedBlockResult));
			targetBlocks.Add(new ComparedBlock(new BlockScope(0, targetLineCount), comparedBlockResult));
		}

		public static void MarkConflicts(IComparedBlocks leftBlocks, IComparedBlocks rightBlocks)
		{
			// Runs in both directions, each call resetting and re-marking the flags of one side
			// against the other side's map.
			MarkConflictsFor(leftBlocks, rightBlocks);
			MarkConflictsFor(rightBlocks, leftBlocks);
		}

		private static void MarkConflictsFor(IComparedBlocks blocks, IComparedBlocks otherBlocks)
		{
			LineChangeType[] changeMap = otherBlocks.GetChangeMap();
			foreach (IComparedBlock item in blocks)
			{
				if (item.Result.State == ComparisonState.Equal)
				{
					continue;
				}
				// The flag is reset before the checks, so a block starting past the map's end
				// stays unflagged.
				item.Result.IsConflicted = false;
				int startLine = item.Scope.StartLine;
				int endLine = item.Scope.EndLine;
				if (startLine >= changeMap.Length)
				{
					continue;
				}
				if (startLine == endLine)
				{
					if (IsOf(changeMap, startLine, LineChangeType.Delete))
					{
						item.Result.IsConflicted = true;
					}
					else if (startLine > 0 && IsOf(changeMap, startLine - 1, LineChangeType.Add))
					{
						item.Result.IsConflicted = true;
					}
				}
				else
				{
					// A ranged block conflicts as soon as any line in [start, end) is marked
					// Edited.
					for (int i = startLine; i < endLine; i++)
					{
						if (IsOf(changeMap, i, LineChangeType.Edited))
						{
							item.Result.IsConflicted = true;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// A flags test: true when the line has any of the given bits, and false for lines past the
		/// map.
		/// </summary>
		private static bool IsOf(LineChangeType[] changeMap, int line, LineChangeType lineChangeType)
		{
			if (line >= changeMap.Length)
			{
				return false;
			}
			return (changeMap[line] & lineChangeType) != 0;
		}
	}
}
