/*
 * Compares two texts by lines and, optionally, by symbols, and returns blocks of matching,
 * inserted, deleted and conflicting lines. Empty texts are answered at once. Otherwise, unchanged
 * conflict blocks found in both texts are paired and copied straight into the results. The
 * stretches between them are split into lexem lines, stripped of ignored lexems and compared by
 * the abstract CompareTextsInternal in windows of MaxCompareArea lines. Window results are shifted
 * to whole-text lines and joined at split points chosen near each window's end. Conflicts may then
 * be merged, ignored lines trimmed, and changed blocks refined to character ranges by a
 * longest-common-run search.
 */
using System;
using System.Collections.Generic;
using Complexes;
using ComplexComparers;
using Devart.Shell.Compare;
using SymbolStateTables;
using Intervals.Trees;
using LexemOccurrences;
using LexemTables;
using LineRanges;
using ModifiedTextBlocks;
using Positions;
using SymbolDiff;
using TextBlocks;
namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Subclasses supply Id, Name and CompareTextsInternal, and everything else is shared. The
	/// option properties are plain fields that are read while a comparison runs, so changing them
	/// affects only later comparisons.
	/// </summary>
	public abstract class TextCompareEngineEx : ITextCompareEngineEx, ITextCompareEngine
	{
		/// <summary>
		/// Fixed at construction. In CompareLexems, true makes the final window start as soon as
		/// either text's remainder fits in MaxCompareArea, while false waits until both remainders
		/// fit.
		/// </summary>
		private readonly bool compareLastAreasEntirely;
		private bool concatinateResults;
		private bool ignoreSpaces;
		private bool ignoreNewLines;
		private bool ignoreCase;
		private SymbolComparisonType symbolComparison;
		private bool ignoreComments;
		private int maxCompareArea;
		private int maxSymbolsToCompare;
		private bool findSimilarLines;
		private bool useQuickSimilarFinding;
		public abstract string Id
		{
			get;
		}
		public abstract string Name
		{
			get;
		}
		public TextCompareEngineEx(bool compareLastAreasEntirely)
		{
			this.compareLastAreasEntirely = compareLastAreasEntirely;
			this.MaxCompareArea = 2000;
			this.MaxSymbolsToCompare = 1500;
			this.ConcatinateResults = true;
		}
		public bool ConcatinateResults
		{
			get
			{
				return this.concatinateResults;
			}
			set
			{
				this.concatinateResults = value;
			}
		}
		/// <summary>
		/// Integer division by 20: the default 2000 gives 100, and windows under 20 lines get no
		/// margin at all.
		/// </summary>
		private int GetAreaMargin()
		{
			return this.MaxCompareArea / 20;
		}
		/// <summary>
		/// Pairs the line range of a conflict block in the source with the range of the block
		/// carrying the same Id in the target. Ordering compares source scopes first and target
		/// scopes only on a tie; List.Sort and the equality check in GetConflictLinks both rely on
		/// this order.
		/// </summary>
		private class ConflictLink : IComparable<TextCompareEngineEx.ConflictLink>, IEquatable<TextCompareEngineEx.ConflictLink>
		{
			private BlockScope sourceScope;
			private BlockScope targetScope;
			public ConflictLink(int startLineIndex1, int endLineIndex1, int startLineIndex2, int endLineIndex2)
			{
				// An inverted range collapses to an empty one at its start. Both scopes therefore
				// end at or after their start, and the line counts MoveConflictsToResults derives
				// from them are never negative.
				if (endLineIndex1 < startLineIndex1)
				{
					endLineIndex1 = startLineIndex1;
				}
				if (endLineIndex2 < startLineIndex2)
				{
					endLineIndex2 = startLineIndex2;
				}
				this.SetSourceScope(new BlockScope(startLineIndex1, endLineIndex1));
				this.SetTargetScope(new BlockScope(startLineIndex2, endLineIndex2));
			}
			public BlockScope GetSourceScope()
			{
				return this.sourceScope;
			}
			private void SetSourceScope(BlockScope value)
			{
				this.sourceScope = value;
			}
			public BlockScope GetTargetScope()
			{
				return this.targetScope;
			}
			private void SetTargetScope(BlockScope value)
			{
				this.targetScope = value;
			}
			public int CompareTo(TextCompareEngineEx.ConflictLink other)
			{
				int num = this.GetSourceScope().CompareTo(other.GetSourceScope());
				if (num == 0)
				{
					num = this.GetTargetScope().CompareTo(other.GetTargetScope());
				}
				return num;
			}
			public bool Equals(TextCompareEngineEx.ConflictLink other)
			{
				return this.CompareTo(other) == 0;
			}
		}
		/// <summary>
		/// Has one entry per line of a compared source window. Index is the target line that the
		/// source line maps to, or a negative value when it maps to none. State is read by
		/// FindSplitOffsets, where Similar ends the search for a split point.
		/// </summary>
		protected struct ZalberaLine
		{
			public readonly ComparisonState State;
			public readonly int Index;
			public ZalberaLine(ComparisonState state, int index)
			{
				this.State = state;
				this.Index = index;
			}
		}
		/// <summary>
		/// Describes a run of ignored lexems within one line, measured in characters. The start is
		/// the running character offset of the run's first lexem, and the length is the sum of the
		/// lexem lengths, so GetEndIndex is exclusive. A zero length marks a kept lexem with
		/// nothing ignored before it.
		/// </summary>
		public struct IgnoredLexemsBounds
		{
			private int startIndex;
			private int length;
			public IgnoredLexemsBounds(int startIndex, int length)
			{
				this.startIndex = startIndex;
				this.length = length;
			}
			public int Length
			{
				get
				{
					return this.length;
				}
			}
			internal int GetStartIndex()
			{
				return this.startIndex;
			}
			internal int GetEndIndex()
			{
				return this.startIndex + this.length;
			}
		}
		/// <summary>
		/// Describes one line stripped by RemoveIgnoredLexems. It holds the ignored run before each
		/// kept lexem, one entry per kept lexem in order (ConvertToColumns indexes them by lexem
		/// position), and the run left after the last kept lexem. Together they let character
		/// columns of the original line be rebuilt from the stripped lexems.
		/// </summary>
		public class LexemStringOffset
		{
			private TextCompareEngineEx.IgnoredLexemsBounds trailingIgnoredBounds;
			private TextCompareEngineEx.IgnoredLexemsBounds[] trailedIgnoredBounds;
			public LexemStringOffset(TextCompareEngineEx.IgnoredLexemsBounds trailingIgnoredBounds, TextCompareEngineEx.IgnoredLexemsBounds[] trailedIgnoredBounds)
			{
				this.trailingIgnoredBounds = trailingIgnoredBounds;
				this.trailedIgnoredBounds = trailedIgnoredBounds;
			}
			public TextCompareEngineEx.IgnoredLexemsBounds TrailingIgnoredBounds
			{
				get
				{
					return this.trailingIgnoredBounds;
				}
			}
			public TextCompareEngineEx.IgnoredLexemsBounds[] TrailedIgnoredBounds
			{
				get
				{
					return this.trailedIgnoredBounds;
				}
			}
			/// <summary>
			/// Gives the total ignored characters on the line. Runs of 2 before each of two kept
			/// lexems and a trailing run of 4 give 8. PerformSymbolPrecision and AddLineLengths add
			/// this to the stripped lexems' length to get the original line length.
			/// </summary>
			public int AllLength
			{
				get
				{
					int num = 0;
					TextCompareEngineEx.IgnoredLexemsBounds trailingIgnoredBounds = this.TrailingIgnoredBounds;
					num += trailingIgnoredBounds.Length;
					TextCompareEngineEx.IgnoredLexemsBounds[] trailedIgnoredBounds = this.TrailedIgnoredBounds;
					for (int i = 0; i < trailedIgnoredBounds.Length; i++)
					{
						TextCompareEngineEx.IgnoredLexemsBounds ignoredLexemsBounds = trailedIgnoredBounds[i];
						num += ignoredLexemsBounds.Length;
					}
					return num;
				}
			}
		}
		/// <summary>
		/// Compares two lexem-line slices and returns blocks whose line numbers start at zero in
		/// each slice; callers shift them with AddSubResults. The out array is read as one entry
		/// per source line, and MergeLineMapping copies its Index values to whole-text positions.
		/// </summary>
		protected abstract ITextCompareResults CompareTextsInternal(List<LexemsString> sourceText, List<LexemsString> targetText, out TextCompareEngineEx.ZalberaLine[] modifiedLineMapping);
		public override string ToString()
		{
			return this.Name;
		}
		public virtual TextEngineCaps Capabilities
		{
			get
			{
				return (TextEngineCaps)13;
			}
		}
		/// <summary>
		/// A boolean view of SymbolComparison: any mode other than None counts as on. Turning it on
		/// selects WordBreaks and replaces any other mode that was set.
		/// </summary>
		public bool SymbolPrecision
		{
			get
			{
				return this.SymbolComparison != SymbolComparisonType.None;
			}
			set
			{
				if (value)
				{
					this.SymbolComparison = SymbolComparisonType.WordBreaks;
					return;
				}
				this.SymbolComparison = SymbolComparisonType.None;
			}
		}
		public ITextCompareResults CompareTexts(string sourceText, string targetText)
		{
			return this.CompareTexts(new CompareTextInfo(sourceText), new CompareTextInfo(targetText));
		}
		public virtual ITextCompareControl CreateCompareControl()
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Not supported here: it always throws, as CreateCompareControl does unless a subclass
		/// overrides it.
		/// </summary>
		public void RunCommandLine(string commandLineFormat, string filePath1, string filePath2, string title1, string title2)
		{
			throw new NotSupportedException();
		}
		public bool IgnoreSpaces
		{
			get
			{
				return this.ignoreSpaces;
			}
			set
			{
				this.ignoreSpaces = value;
			}
		}
		public bool IgnoreNewLines
		{
			get
			{
				return this.ignoreNewLines;
			}
			set
			{
				this.ignoreNewLines = value;
			}
		}
		public bool IgnoreCase
		{
			get
			{
				return this.ignoreCase;
			}
			set
			{
				this.ignoreCase = value;
			}
		}
		public SymbolComparisonType SymbolComparison
		{
			get
			{
				return this.symbolComparison;
			}
			set
			{
				this.symbolComparison = value;
			}
		}
		public bool IgnoreComments
		{
			get
			{
				return this.ignoreComments;
			}
			set
			{
				this.ignoreComments = value;
			}
		}
		public int MaxCompareArea
		{
			get
			{
				return this.maxCompareArea;
			}
			set
			{
				this.maxCompareArea = value;
			}
		}
		public int MaxSymbolsToCompare
		{
			get
			{
				return this.maxSymbolsToCompare;
			}
			set
			{
				this.maxSymbolsToCompare = value;
			}
		}
		public bool FindSimilarLines
		{
			get
			{
				return this.findSimilarLines;
			}
			set
			{
				this.findSimilarLines = value;
			}
		}
		public bool UseQuickSimilarFinding
		{
			get
			{
				return this.useQuickSimilarFinding;
			}
			set
			{
				this.useQuickSimilarFinding = value;
			}
		}
		/// <summary>
		/// When either text is empty, CheckEmptyResults returns a finished result without any
		/// parsing; otherwise the full comparison pipeline runs.
		/// </summary>
		public ITextCompareResults CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo)
		{
			ITextCompareResults textCompareResults = this.CheckEmptyResults(sourceInfo.Text, targetInfo.Text);
			if (textCompareResults == null)
			{
				textCompareResults = this.CompareTextInfos(sourceInfo, targetInfo);
			}
			return textCompareResults;
		}
		/// <summary>
		/// Fills each StructureResult in place by comparing only the lines of its source and target
		/// scopes. The empty-text shortcut is tried only when there is a single structure result,
		/// and a non-null shortcut then ends the method. Conflict blocks are rebased to each
		/// scope's local line numbers so that links still match inside the extracted text. An empty
		/// scope is passed as null text, which ParseLexems turns into no lines.
		/// </summary>
		public void CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo, IList<StructureResult> structureResults)
		{
			foreach (StructureResult current in structureResults)
			{
				string text = sourceInfo.GetText(current.SourceScope.StartLine, current.SourceScope.EndLine);
				string text2 = targetInfo.GetText(current.TargetScope.StartLine, current.TargetScope.EndLine);
				if (structureResults.Count == 1)
				{
					current.Results = this.CheckEmptyResults(text, text2);
					if (current.Results != null)
					{
						return;
					}
				}
				CompareTextInfo sourceInfo2 = new CompareTextInfo(current.SourceScope.IsEmpty ? null : text, sourceInfo.LexicalParser, this.GetScopeConflictBlocks(current.SourceScope, sourceInfo.ConflictBlocks));
				CompareTextInfo targetInfo2 = new CompareTextInfo(current.TargetScope.IsEmpty ? null : text2, targetInfo.LexicalParser, this.GetScopeConflictBlocks(current.TargetScope, targetInfo.ConflictBlocks));
				current.Results = this.CompareTextInfos(sourceInfo2, targetInfo2);
			}
		}
		private IList<Devart.Shell.Compare.ConflictBlock> GetScopeConflictBlocks(BlockScope scope, IList<Devart.Shell.Compare.ConflictBlock> allConflictBlocks)
		{
			if (allConflictBlocks == null)
			{
				return null;
			}
			int num = scope.EndLine - scope.StartLine;
			List<Devart.Shell.Compare.ConflictBlock> list = new List<Devart.Shell.Compare.ConflictBlock>();
			foreach (Devart.Shell.Compare.ConflictBlock current in allConflictBlocks)
			{
				int num2 = current.StartLine - scope.StartLine;
				int num3 = current.EndLine - scope.StartLine;
				if (current.LineCount == 0)
				{
					if (num2 < 0)
					{
						continue;
					}
					if (num2 > num)
					{
						continue;
					}
				}
				else
				{
					if (num3 <= 0 || num2 >= num)
					{
						continue;
					}
				}
				num2 = Math.Max(0, num2);
				num3 = Math.Min(num, num3);
				list.Add(new Devart.Shell.Compare.ConflictBlock(current.Id, num2, num3 - num2, current.Hash));
			}
			return list;
		}
		private ITextCompareResults CompareTextInfos(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo)
		{
			TextCompareResults textCompareResults = new TextCompareResults();
			List<TextCompareEngineEx.ConflictLink> list = this.GetConflictLinks(sourceInfo, targetInfo);
			List<LexemsString> list2 = this.ParseLexems(sourceInfo);
			List<LexemsString> list3 = this.ParseLexems(targetInfo);
			int num = 0;
			int num2 = 0;
			this.MoveConflictsToResults(list2, list3, textCompareResults, list, ref num, ref num2);
			while (num < list2.Count || num2 < list3.Count)
			{
				int num3 = list2.Count - num;
				int num4 = list3.Count - num2;
				if (list.Count > 0)
				{
					num3 = list[0].GetSourceScope().StartLine - num;
					num4 = list[0].GetTargetScope().StartLine - num2;
				}
				List<LexemsString> sourceText = this.SliceLines(list2, num, num3);
				List<LexemsString> targetText = this.SliceLines(list3, num2, num4);
				ITextCompareResults textCompareResults2 = this.CompareLexems(sourceText, targetText);
				this.AddSubResults(textCompareResults, textCompareResults2, num, num2);
				num += num3;
				num2 += num4;
				this.MoveConflictsToResults(list2, list3, textCompareResults, list, ref num, ref num2);
			}
			return textCompareResults;
		}
		/// <summary>
		/// Consumes links only while the first one starts exactly at both current offsets. Each
		/// such link becomes a single changed block spanning its whole extent, and the offsets jump
		/// past it. With SymbolPrecision on, the lines inside are still refined to symbol ranges.
		/// The block and its slices use zero-based lines, and AddSubResults shifts them afterwards.
		/// </summary>
		private void MoveConflictsToResults(List<LexemsString> sourceLexems, List<LexemsString> targetLexems, TextCompareResults results, List<TextCompareEngineEx.ConflictLink> conflictLinks, ref int sourceOffset, ref int targetOffset)
		{
			while (conflictLinks.Count > 0)
			{
				TextCompareEngineEx.ConflictLink conflictLink = conflictLinks[0];
				if (conflictLink.GetSourceScope().StartLine != sourceOffset)
				{
					break;
				}
				if (conflictLink.GetTargetScope().StartLine != targetOffset)
				{
					break;
				}
				int num = conflictLink.GetSourceScope().EndLine - conflictLink.GetSourceScope().StartLine;
				int num2 = conflictLink.GetTargetScope().EndLine - conflictLink.GetTargetScope().StartLine;
				TextCompareResults textCompareResults = new TextCompareResults();
				textCompareResults.Add(new ModifiedTextBlock(0, num, 0, num2));
				if (this.SymbolPrecision)
				{
					List<LexemsString> list = this.SliceLines(sourceLexems, sourceOffset, num);
					List<LexemsString> list2 = this.SliceLines(targetLexems, targetOffset, num2);
					TextCompareEngineEx.LexemStringOffset[] array = this.RemoveIgnoredLexems(ref list);
					TextCompareEngineEx.LexemStringOffset[] sourceOffsets = array;
					TextCompareEngineEx.LexemStringOffset[] array2 = this.RemoveIgnoredLexems(ref list2);
					TextCompareEngineEx.LexemStringOffset[] targetOffsets = array2;
					int[] modifiedLineMapping;
					// When line comparison is skipped (new lines ignored, or a side longer than
					// MaxCompareArea), source line i is paired with target line i while both
					// exist. For 4 source lines and 2 target lines this gives 0, 1, -1, -1.
					if (this.IgnoreNewLines || num > this.MaxCompareArea || num2 > this.MaxCompareArea)
					{
						modifiedLineMapping = new int[num];
						for (int i = 0; i < num; i++)
						{
							modifiedLineMapping[i] = ((i < num2) ? i : -1);
						}
					}
					else
					{
						TextCompareEngineEx.ZalberaLine[] array3;
						// Only the line mapping is kept from this call. The returned blocks are
						// dropped because the whole link is already one changed block.
						this.CompareTextsInternal(list, list2, out array3);
						modifiedLineMapping = new int[0];
						this.MergeLineMapping(ref modifiedLineMapping, array3, 0, 0);
					}
					this.PerformSymbolPrecision(textCompareResults, list, list2, sourceOffsets, targetOffsets, modifiedLineMapping);
				}
				this.AddSubResults(results, textCompareResults, sourceOffset, targetOffset);
				sourceOffset += num;
				targetOffset += num2;
				conflictLinks.RemoveAt(0);
			}
		}
		/// <summary>
		/// Compares two lexem-line lists in windows of up to MaxCompareArea lines, with
		/// CompareTextsInternal run once per window. Ignored lexems are stripped first; the offsets
		/// stay aligned with the stripped lines for the later passes, or are null when no ignore
		/// option is set. array3 collects the whole-text line mapping. Example with the default
		/// 2000 and 4500 source and 4400 target lines: the first window takes 2000 lines from each
		/// side, FindSplitOffsets cuts it near its end (say after 1990 and 1980), and the next
		/// window starts there.
		/// </summary>
		private ITextCompareResults CompareLexems(List<LexemsString> sourceLexems, List<LexemsString> targetLexems)
		{
			TextCompareResults textCompareResults = new TextCompareResults();
			TextCompareEngineEx.LexemStringOffset[] array = this.RemoveIgnoredLexems(ref sourceLexems);
			TextCompareEngineEx.LexemStringOffset[] array2 = this.RemoveIgnoredLexems(ref targetLexems);
			int num = 0;
			int num2 = 0;
			int[] array3 = null;
			while (true)
			{
				// A side whose remainder is under MaxCompareArea is taken whole. The window is
				// final when both sides fit, or when either fits if compareLastAreasEntirely is
				// set. A final window takes both remainders whole and is never split, so a long
				// remainder on the other side is compared in one call.
				bool flag = sourceLexems.Count - num < this.MaxCompareArea;
				bool flag2 = targetLexems.Count - num2 < this.MaxCompareArea;
				bool flag3;
				if (this.compareLastAreasEntirely)
				{
					flag3 = (flag || flag2);
				}
				else
				{
					flag3 = (flag && flag2);
				}
				int num3 = this.MaxCompareArea;
				if (flag3 || flag)
				{
					num3 = sourceLexems.Count - num;
				}
				int num4 = this.MaxCompareArea;
				if (flag3 || flag2)
				{
					num4 = targetLexems.Count - num2;
				}
				List<LexemsString> list = this.SliceLines(sourceLexems, num, num3);
				List<LexemsString> list2 = this.SliceLines(targetLexems, num2, num4);
				// Both slices are empty once every line has been consumed, and this is the only
				// exit from the loop.
				if (list.Count == 0 && list2.Count == 0)
				{
					break;
				}
				TextCompareEngineEx.ZalberaLine[] array4;
				ITextCompareResults textCompareResults2 = this.CompareTextsInternal(list, list2, out array4);
				this.MergeLineMapping(ref array3, array4, num, num2);
				int num5 = num3;
				int num6 = num4;
				// A non-final window is cut at the point FindSplitOffsets returns, and that method
				// removes the blocks past the point from textCompareResults2. The lines beyond the
				// cut are compared again at the start of the next window. A negative offset means
				// no point was found, so the full window width is consumed on that side.
				if (!flag3)
				{
					int num7;
					int num8;
					this.FindSplitOffsets(textCompareResults2, array4, flag, flag2, out num7, out num8);
					if (num7 >= 0)
					{
						num5 = num7;
					}
					if (num8 >= 0)
					{
						num6 = num8;
					}
				}
				this.AddSubResults(textCompareResults, textCompareResults2, num, num2);
				num += num5;
				num2 += num6;
			}
			// Adjacent conflicts are merged first, so RemoveIgnoredResults trims the merged
			// blocks. Symbol refinement runs last, on blocks that already have their final
			// extents.
			if (this.ConcatinateResults)
			{
				this.ConcatenateConflicts(textCompareResults);
			}
			if (this.IgnoreComments || this.IgnoreNewLines)
			{
				this.RemoveIgnoredResults(textCompareResults, sourceLexems, targetLexems, array, array2);
			}
			if (this.SymbolPrecision)
			{
				this.PerformSymbolPrecision(textCompareResults, sourceLexems, targetLexems, array, array2, array3);
			}
			return textCompareResults;
		}
		/// <summary>
		/// A block counts as changed when it ends past the text's last line, or when the HashUtils
		/// hash over every line in its range differs from the stored Hash. A null block counts as
		/// unchanged.
		/// </summary>
		private bool IsConflictBlockChanged(Devart.Shell.Compare.ConflictBlock conflictBlock, ICompareTextInfo textInfo)
		{
			if (conflictBlock != null)
			{
				if (conflictBlock.EndLine > textInfo.Lines.Length)
				{
					return true;
				}
				if (HashUtils.GetHashCode(textInfo.Lines, new Func<string, bool>(delegate(string line)
				{
					return true;
				}), conflictBlock.StartLine, conflictBlock.EndLine) != conflictBlock.Hash)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Links blocks that carry the same Id in both texts and are unchanged in each. Unchanged
		/// source blocks are indexed by Id, so two of them sharing an Id make Dictionary.Add throw.
		/// The pruning pass follows the order in which links were found, which is the target's
		/// block order. It drops a link that equals the last kept one or that starts, on either
		/// side, before that link ends. The rest are sorted so that CompareTextInfos can take them
		/// front to back. If either text has no blocks, the list is empty.
		/// </summary>
		private List<TextCompareEngineEx.ConflictLink> GetConflictLinks(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo)
		{
			IEnumerable<Devart.Shell.Compare.ConflictBlock> conflictBlocks = sourceInfo.ConflictBlocks;
			IEnumerable<Devart.Shell.Compare.ConflictBlock> conflictBlocks2 = targetInfo.ConflictBlocks;
			List<TextCompareEngineEx.ConflictLink> list = new List<TextCompareEngineEx.ConflictLink>();
			if (conflictBlocks != null && conflictBlocks2 != null)
			{
				Dictionary<Guid, Devart.Shell.Compare.ConflictBlock> dictionary = new Dictionary<Guid, Devart.Shell.Compare.ConflictBlock>();
				foreach (Devart.Shell.Compare.ConflictBlock current in conflictBlocks)
				{
					if (!this.IsConflictBlockChanged(current, sourceInfo))
					{
						dictionary.Add(current.Id, current);
					}
				}
				foreach (Devart.Shell.Compare.ConflictBlock current2 in conflictBlocks2)
				{
					Devart.Shell.Compare.ConflictBlock conflictBlock;
					if (dictionary.TryGetValue(current2.Id, out conflictBlock) && !this.IsConflictBlockChanged(current2, targetInfo))
					{
						list.Add(new TextCompareEngineEx.ConflictLink(conflictBlock.StartLine, conflictBlock.EndLine, current2.StartLine, current2.EndLine));
					}
				}
				int num = 0;
				TextCompareEngineEx.ConflictLink other = null;
				while (num < list.Count)
				{
					TextCompareEngineEx.ConflictLink conflictLink = list[num];
					if (other != null)
					{
						if (conflictLink.Equals(other))
						{
							list.RemoveAt(num);
							continue;
						}
						if (conflictLink.GetSourceScope().StartLine < other.GetSourceScope().EndLine || conflictLink.GetTargetScope().StartLine < other.GetTargetScope().EndLine)
						{
							list.RemoveAt(num);
							continue;
						}
					}
					other = conflictLink;
					num++;
				}
				list.Sort();
			}
			return list;
		}
		/// <summary>
		/// Shifts every block of the sub-result by the slice's start lines and appends it. The
		/// blocks are changed in place, so afterwards the sub-result's own blocks also hold
		/// whole-text line numbers.
		/// </summary>
		private void AddSubResults(ITextCompareResults results, ITextCompareResults subResults, int sourceOffset, int targetOffset)
		{
			foreach (ITextBlock current in subResults)
			{
				current.SourceStartLine += sourceOffset;
				current.SourceEndLine += sourceOffset;
				current.TargetStartLine += targetOffset;
				current.TargetEndLine += targetOffset;
				results.Add(current);
			}
		}
		/// <summary>
		/// Writes a window's per-line mapping into the whole-text array at sourceOffset. Target
		/// indices become whole-text numbers, and negative ones are left as they are. The array is
		/// resized to end exactly at this window: entries past it from an earlier, longer window
		/// are dropped, and a null array is created. Example: with offsets 1990 and 1980, an inner
		/// Index of 2 stores 1982 at position 1990, while -1 stays -1.
		/// </summary>
		private void MergeLineMapping(ref int[] modifiedLineMapping, TextCompareEngineEx.ZalberaLine[] innerModifiedLineMapping, int sourceOffset, int targetOffset)
		{
			if (innerModifiedLineMapping != null)
			{
				Array.Resize<int>(ref modifiedLineMapping, sourceOffset + innerModifiedLineMapping.Length);
				for (int i = 0; i < innerModifiedLineMapping.Length; i++)
				{
					int num = innerModifiedLineMapping[i].Index;
					if (num >= 0)
					{
						num += targetOffset;
					}
					modifiedLineMapping[i + sourceOffset] = num;
				}
			}
		}
		/// <summary>
		/// Chooses where a non-final window ends, in window-relative lines. num and num2 are the
		/// thresholds: the window size minus the margin (1900 by default), or 0 for a side whose
		/// text is already finished. Blocks are scanned from the last one back until one ends
		/// before both thresholds. The longest Match seen wins: the split goes to its end, and
		/// later blocks are removed from innerResults. While no match has been seen, the last
		/// Conflict block is used instead.
		/// </summary>
		private void FindSplitOffsets(ITextCompareResults innerResults, TextCompareEngineEx.ZalberaLine[] innerModifiedLineMapping, bool sourceTextFinished, bool targetTextFinished, out int sourceOffset, out int targetOffset)
		{
			sourceOffset = -1;
			targetOffset = -1;
			ITextBlock textBlock = null;
			int num = sourceTextFinished ? 0 : (this.MaxCompareArea - this.GetAreaMargin());
			int num2 = targetTextFinished ? 0 : (this.MaxCompareArea - this.GetAreaMargin());
			int num3 = 0;
			for (int i = innerResults.Count - 1; i >= 0; i--)
			{
				ITextBlock textBlock2 = innerResults[i];
				if (textBlock2.SourceEndLine < num && textBlock2.TargetEndLine < num2)
				{
					break;
				}
				if (textBlock2.State == ComparisonState.Match)
				{
					int num4 = textBlock2.SourceEndLine - textBlock2.SourceStartLine;
					if (num4 > num3)
					{
						num3 = num4;
						for (int j = innerResults.Count - 1; j > i; j--)
						{
							innerResults.RemoveAt(j);
						}
						sourceOffset = textBlock2.SourceEndLine;
						targetOffset = textBlock2.TargetEndLine;
					}
				}
				else
				{
					// For that conflict, its source lines are walked backward from its end, not
					// below the source threshold, to find a line mapped to a target line, and the
					// split goes just after that pair. The walk stops at a Similar line, or once
					// the target split is within the target threshold; otherwise earlier pairs
					// replace it. A Match found further back still overrides the conflict, because
					// any positive length beats a num3 of 0.
					if (textBlock2.State == ComparisonState.Conflict)
					{
						if (num3 == 0 && textBlock == null)
						{
							textBlock = textBlock2;
							for (int k = innerResults.Count - 1; k > i; k--)
							{
								innerResults.RemoveAt(k);
							}
							if (innerModifiedLineMapping != null)
							{
								for (int l = textBlock2.SourceEndLine - 1; l >= textBlock2.SourceStartLine; l--)
								{
									if (l < num)
									{
										break;
									}
									TextCompareEngineEx.ZalberaLine zalberaLine = innerModifiedLineMapping[l];
									if (zalberaLine.Index >= 0)
									{
										sourceOffset = l + 1;
										targetOffset = zalberaLine.Index + 1;
										if (zalberaLine.State == ComparisonState.Similar || targetOffset <= num2)
										{
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			// When the conflict yielded no mapped line, TrimConflictBlock takes the split from the
			// block's own bounds.
			if (textBlock != null && sourceOffset == -1 && targetOffset == -1)
			{
				this.TrimConflictBlock(innerResults, textBlock, out sourceOffset, out targetOffset);
			}
		}
		/// <summary>
		/// The conflict block is now the last entry of innerResults. If it starts past the
		/// threshold on both sides, it is dropped and the split goes to its start. If it starts
		/// within the threshold on both sides, its ends are pulled back by the margin, never below
		/// its starts, and the split goes to the new ends. Otherwise it is kept whole and the split
		/// goes to its end. Example with a margin of 100: source 1500-2000 and target 1800-1810
		/// become 1500-1900 and 1800-1800. The target is now empty, so the block becomes a Delete
		/// and the split is at 1900 and 1800.
		/// </summary>
		private void TrimConflictBlock(ITextCompareResults innerResults, ITextBlock conflictBlock, out int sourceOffset, out int targetOffset)
		{
			int value = this.MaxCompareArea - this.GetAreaMargin();
			bool flag = conflictBlock.SourceStartLine > value;
			bool flag2 = conflictBlock.TargetStartLine > value;
			bool flag3 = false;
			if (flag && flag2)
			{
				innerResults.Remove(conflictBlock);
				flag3 = true;
			}
			else
			{
				if (!flag && !flag2)
				{
					conflictBlock.SourceEndLine = Math.Max(conflictBlock.SourceStartLine, conflictBlock.SourceEndLine - this.GetAreaMargin());
					conflictBlock.TargetEndLine = Math.Max(conflictBlock.TargetStartLine, conflictBlock.TargetEndLine - this.GetAreaMargin());
					// default(ComparisonState) means no change: the block stays a Conflict unless
					// one of its sides became empty.
					ComparisonState state = default(ComparisonState);
					if (conflictBlock.TargetStartLine == conflictBlock.TargetEndLine)
					{
						state = ComparisonState.Delete;
					}
					else
					{
						if (conflictBlock.SourceStartLine == conflictBlock.SourceEndLine)
						{
							state = ComparisonState.Insert;
						}
					}
					if (state != default(ComparisonState))
					{
						innerResults[innerResults.Count - 1] = new TextBlock(state, conflictBlock.SourceStartLine, conflictBlock.SourceEndLine, conflictBlock.TargetStartLine, conflictBlock.TargetEndLine);
					}
				}
			}
			sourceOffset = (flag3 ? conflictBlock.SourceStartLine : conflictBlock.SourceEndLine);
			targetOffset = (flag3 ? conflictBlock.TargetStartLine : conflictBlock.TargetEndLine);
		}
		/// <summary>
		/// A string whose first character is '\0' is treated like null or empty.
		/// </summary>
		private bool IsEmptyText(string text)
		{
			return string.IsNullOrEmpty(text) || (text.Length > 0 && text[0] == '\0');
		}
		/// <summary>
		/// Null text yields no lines. When the text supplies no parser, a TextLexicalParser is
		/// created. Otherwise the engine's options are written to the supplied parser's Options and
		/// stay set there after the call. IgnoreSpaces and SymbolComparison are set only on
		/// TextLexicalParserOptions, and IgnoreComments only on CodeLexicalParserOptions.
		/// </summary>
		private List<LexemsString> ParseLexems(ICompareTextInfo textInfo)
		{
			string text = textInfo.Text;
			ILexicalParser lexicalParser = textInfo.LexicalParser;
			List<LexemsString> result = new List<LexemsString>();
			if (lexicalParser == null)
			{
				lexicalParser = new TextLexicalParser();
			}
			if (text != null)
			{
				lexicalParser.Options.IgnoreCase = this.IgnoreCase;
				TextLexicalParserOptions textLexicalParserOptions = lexicalParser.Options as TextLexicalParserOptions;
				if (textLexicalParserOptions != null)
				{
					textLexicalParserOptions.IgnoreSpaces = this.IgnoreSpaces;
					textLexicalParserOptions.SymbolComparison = this.SymbolComparison;
					CodeLexicalParserOptions codeLexicalParserOptions = textLexicalParserOptions as CodeLexicalParserOptions;
					if (codeLexicalParserOptions != null)
					{
						codeLexicalParserOptions.IgnoreComments = this.IgnoreComments;
					}
				}
				result = lexicalParser.Parse(text);
			}
			return result;
		}
		/// <summary>
		/// Replaces lexems with copies that keep only the non-Ignore lexems, and returns one
		/// LexemStringOffset per line giving the ignored runs in character offsets. When no ignore
		/// option is on, it returns null and leaves lexems untouched; code that reads the offsets
		/// later either checks for null or runs only under an ignore option. num is the start of
		/// the open ignored run, or -1, and num2 is the running character offset. Example:
		/// Ignore(2) Word(3) Ignore(1) Ignore(1) Word(2) Ignore(4) gives runs (0,2) and (5,2)
		/// before the words and a trailing run (9,4).
		/// </summary>
		private TextCompareEngineEx.LexemStringOffset[] RemoveIgnoredLexems(ref List<LexemsString> lexems)
		{
			if (!this.IgnoreComments && !this.IgnoreSpaces && !this.IgnoreNewLines)
			{
				return null;
			}
			List<LexemsString> list = new List<LexemsString>();
			TextCompareEngineEx.LexemStringOffset[] array = new TextCompareEngineEx.LexemStringOffset[lexems.Count];
			for (int i = 0; i < lexems.Count; i++)
			{
				LexemsString lexemsString = lexems[i];
				List<LexemItem> list2 = new List<LexemItem>(lexemsString.Length);
				List<TextCompareEngineEx.IgnoredLexemsBounds> list3 = new List<TextCompareEngineEx.IgnoredLexemsBounds>(lexemsString.Length);
				int num = -1;
				int num2 = 0;
				for (int j = 0; j < lexemsString.Length; j++)
				{
					LexemItem lexemItem = lexemsString[j];
					if (lexemItem.Type == LexemType.Ignore)
					{
						if (num < 0)
						{
							num = num2;
						}
					}
					else
					{
						if (num < 0)
						{
							num = num2;
						}
						// Every kept lexem gets an entry, with length 0 when nothing ignored
						// preceded it, so TrailedIgnoredBounds stays aligned with the stripped
						// line's lexems.
						list3.Add(new TextCompareEngineEx.IgnoredLexemsBounds(num, num2 - num));
						num = -1;
						list2.Add(lexemItem);
					}
					num2 += lexemItem.Length;
				}
				list.Add(new LexemsString(list2.ToArray()));
				// The run still open after the last kept lexem, or an empty one at the line's end,
				// becomes the trailing bounds.
				if (num < 0)
				{
					num = num2;
				}
				array[i] = new TextCompareEngineEx.LexemStringOffset(new TextCompareEngineEx.IgnoredLexemsBounds(num, num2 - num), list3.ToArray());
			}
			lexems = list;
			return array;
		}
		/// <summary>
		/// Narrows changed blocks so that lines emptied by ignored content are not reported as
		/// changes. The first pass trims the source side of Delete and Conflict blocks and the
		/// target side of Insert and Conflict blocks. RemoveIgnoredResult inserts the trimmed lines
		/// as Match blocks and moves i past any block it inserts before. The second pass drops
		/// blocks that are now empty on both sides and turns a Conflict with one empty side into an
		/// Insert or a Delete.
		/// </summary>
		private void RemoveIgnoredResults(TextCompareResults results, List<LexemsString> sourceLexems, List<LexemsString> targetLexems, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets)
		{
			for (int i = 0; i < results.Count; i++)
			{
				ITextBlock textBlock = results[i];
				if (textBlock.State == ComparisonState.Delete || textBlock.State == ComparisonState.Conflict)
				{
					this.RemoveIgnoredResult(results, sourceLexems, sourceOffsets, true, ref i);
				}
				if (textBlock.State == ComparisonState.Insert || textBlock.State == ComparisonState.Conflict)
				{
					this.RemoveIgnoredResult(results, targetLexems, targetOffsets, false, ref i);
				}
			}
			int j = 0;
			while (j < results.Count)
			{
				ITextBlock textBlock2 = results[j];
				if (textBlock2.SourceStartLine != textBlock2.SourceEndLine || textBlock2.TargetStartLine != textBlock2.TargetEndLine)
				{
					if (textBlock2.State == ComparisonState.Conflict)
					{
						ComparisonState state = default(ComparisonState);
						if (textBlock2.SourceStartLine == textBlock2.SourceEndLine)
						{
							state = ComparisonState.Insert;
						}
						else
						{
							if (textBlock2.TargetStartLine == textBlock2.TargetEndLine)
							{
								state = ComparisonState.Delete;
							}
						}
						if (state != default(ComparisonState))
						{
							results[j] = new TextBlock(state, textBlock2.SourceStartLine, textBlock2.SourceEndLine, textBlock2.TargetStartLine, textBlock2.TargetEndLine);
						}
					}
					j++;
				}
				else
				{
					results.RemoveAt(j);
				}
			}
		}
		/// <summary>
		/// Trims one side of the block at resultIndex. Lines cut from its head become a Match block
		/// inserted before it, paired with an empty range at the other side's start, and
		/// resultIndex moves so that it still points at the block. Lines cut from its tail become a
		/// Match block inserted after it. For a Conflict this runs once per side, and the second
		/// call uses the index left by the first.
		/// </summary>
		private void RemoveIgnoredResult(TextCompareResults results, List<LexemsString> lexems, TextCompareEngineEx.LexemStringOffset[] offsets, bool isSource, ref int resultIndex)
		{
			ITextBlock textBlock = results[resultIndex];
			int num;
			int num2;
			if (isSource)
			{
				num = textBlock.SourceStartLine;
				num2 = textBlock.SourceEndLine;
			}
			else
			{
				num = textBlock.TargetStartLine;
				num2 = textBlock.TargetEndLine;
			}
			int num3;
			int num4;
			this.TrimIgnoredLines(lexems, offsets, num, num2, out num3, out num4);
			if (num3 != num)
			{
				results.Insert(resultIndex, new TextBlock(ComparisonState.Match, textBlock.SourceStartLine, isSource ? num3 : textBlock.SourceStartLine, textBlock.TargetStartLine, isSource ? textBlock.TargetStartLine : num3));
				resultIndex++;
			}
			if (num4 != num2)
			{
				results.Insert(resultIndex + 1, new TextBlock(ComparisonState.Match, isSource ? num4 : textBlock.SourceEndLine, textBlock.SourceEndLine, isSource ? textBlock.TargetEndLine : num4, textBlock.TargetEndLine));
			}
			if (isSource)
			{
				textBlock.SourceStartLine = num3;
				textBlock.SourceEndLine = num4;
				return;
			}
			textBlock.TargetStartLine = num3;
			textBlock.TargetEndLine = num4;
		}
		/// <summary>
		/// Finds the block's bounds once ignored lines are cut from both ends. Whitespace-only
		/// lines are cut only as part of a run that holds an ignored line, because the bound moves
		/// only after the sticky flag is set. For lines whitespace, ignored, whitespace, code, the
		/// new start is 3; a head made only of whitespace lines is kept. When the whole range trims
		/// away, the end is left unchanged and the block becomes empty at its end.
		/// </summary>
		private void TrimIgnoredLines(List<LexemsString> lexems, TextCompareEngineEx.LexemStringOffset[] offsets, int startIndex, int endIndex, out int newStartIndex, out int newEndIndex)
		{
			newStartIndex = startIndex;
			bool flag = false;
			int num = startIndex;
			while (num < endIndex && (this.IsIgnoredLine(lexems[num], offsets[num]) || this.IsWhitespaceLine(lexems[num])))
			{
				flag |= this.IsIgnoredLine(lexems[num], offsets[num]);
				if (flag)
				{
					newStartIndex = num + 1;
				}
				num++;
			}
			newEndIndex = endIndex;
			if (newStartIndex == endIndex)
			{
				return;
			}
			flag = false;
			int num2 = endIndex - 1;
			while (num2 >= startIndex && (this.IsIgnoredLine(lexems[num2], offsets[num2]) || this.IsWhitespaceLine(lexems[num2])))
			{
				flag |= this.IsIgnoredLine(lexems[num2], offsets[num2]);
				if (flag)
				{
					newEndIndex = num2;
				}
				num2--;
			}
		}
		/// <summary>
		/// Only a line left with no lexems, or with just the end-of-file lexem, can count. It
		/// counts when new lines are ignored or when ignored lexems were removed from it, so a line
		/// that was empty before stripping counts only under IgnoreNewLines.
		/// </summary>
		private bool IsIgnoredLine(LexemsString lexemsString, TextCompareEngineEx.LexemStringOffset offset)
		{
			if (lexemsString.Length == 0 || (lexemsString.Length == 1 && lexemsString[0].IsEof))
			{
				return this.IgnoreNewLines || offset.AllLength != 0;
			}
			return false;
		}
		/// <summary>
		/// A line with no lexems counts as whitespace.
		/// </summary>
		private bool IsWhitespaceLine(LexemsString lexemsString)
		{
			foreach (LexemItem current in lexemsString)
			{
				if (!current.IsWhitespace)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Copies lines [start, start + count) into a new list and throws when the range runs past
		/// the end; a zero or negative count gives an empty list.
		/// </summary>
		private List<LexemsString> SliceLines(List<LexemsString> lines, int startLineIndex, int linesCount)
		{
			if (startLineIndex + linesCount > lines.Count)
			{
				throw new ArgumentOutOfRangeException("length");
			}
			List<LexemsString> list = new List<LexemsString>();
			for (int i = startLineIndex; i < startLineIndex + linesCount; i++)
			{
				list.Add(lines[i]);
			}
			return list;
		}
		/// <summary>
		/// Merges each run of adjacent Conflict blocks into the first one, widening its ends to
		/// those of the last one and removing the rest. When the first block is not a
		/// ModifiedTextBlock, it is replaced by a new one with the same start lines. Example:
		/// conflicts over source 2-4 / target 2-3 and source 4-6 / target 3-5 become one block over
		/// 2-6 and 2-5.
		/// </summary>
		private void ConcatenateConflicts(TextCompareResults results)
		{
			int num = 0;
			bool flag = false;
			ModifiedTextBlock mergedBlock = null;
			while (num < results.Count)
			{
				ITextBlock textBlock = results[num];
				ModifiedTextBlock modifiedBlock = textBlock as ModifiedTextBlock;
				bool flag2 = textBlock.State == ComparisonState.Conflict;
				if (flag2 && flag)
				{
					if (mergedBlock == null)
					{
						ITextBlock previous = results[num - 1];
						mergedBlock = new ModifiedTextBlock(previous.SourceStartLine, previous.SourceStartLine, previous.TargetStartLine, previous.TargetStartLine);
						results[num - 1] = mergedBlock;
					}
					mergedBlock.SourceEndLine = textBlock.SourceEndLine;
					mergedBlock.TargetEndLine = textBlock.TargetEndLine;
					results.RemoveAt(num);
				}
				else
				{
					num++;
					mergedBlock = modifiedBlock;
				}
				flag = flag2;
			}
		}
		/// <summary>
		/// Returns null when neither text is empty and a real comparison is needed. Two empty texts
		/// yield one Match block of a single line on each side. One empty text yields Insert or
		/// Delete blocks from FillEmptyResults. The callback receives the existing text's scope
		/// first, so the Insert lambda names its target parameter first.
		/// </summary>
		private ITextCompareResults CheckEmptyResults(string sourceText, string targetText)
		{
			TextCompareResults textCompareResults = null;
			if (this.IsEmptyText(sourceText))
			{
				textCompareResults = new TextCompareResults();
				if (this.IsEmptyText(targetText))
				{
					textCompareResults.Add(new TextBlock(ComparisonState.Match, 0, 1, 0, 1));
				}
				else
				{
					this.FillEmptyResults(targetText, delegate(IBlockScope targetBlock, IBlockScope sourceBlock)
					{
						textCompareResults.Add(new TextBlock(ComparisonState.Insert, sourceBlock.StartLine, sourceBlock.EndLine, targetBlock.StartLine, targetBlock.EndLine));
					});
				}
			}
			else
			{
				if (this.IsEmptyText(targetText))
				{
					textCompareResults = new TextCompareResults();
					this.FillEmptyResults(sourceText, delegate(IBlockScope sourceBlock, IBlockScope targetBlock)
					{
						textCompareResults.Add(new TextBlock(ComparisonState.Delete, sourceBlock.StartLine, sourceBlock.EndLine, targetBlock.StartLine, targetBlock.EndLine));
					});
				}
			}
			return textCompareResults;
		}
		private void FillEmptyResults(string existingText, Action<IBlockScope, IBlockScope> existingToEmptyAddition)
		{
			string[] lines = StringSplitHelper.GetLines(existingText);
			int num = 0;
			int num2 = lines.Length;
			if (!this.ConcatinateResults)
			{
				while (num2 > 1)
				{
					existingToEmptyAddition(new BlockScope(num, num + 1), new BlockScope(0, 0));
					num++;
					num2--;
				}
			}
			int num3 = this.IsEmptyText(lines[lines.Length - 1]) ? 0 : 1;
			num2 += num3 - 1;
			if (num2 > 0 || num3 > 0)
			{
				existingToEmptyAddition(new BlockScope(num, num + num2), new BlockScope(0, num3));
			}
		}
		/// <summary>
		/// Refines every non-Match block that has lines on both sides. The block is replaced by a
		/// ModifiedTextBlock, its symbol tables are sized from the original line lengths, and
		/// ranges that CompareSymbols leaves unmatched are marked Conflict. A block with more than
		/// MaxSymbolsToCompare lexems on either side is compared line by line against the line at
		/// the same offset. Lines that cannot be compared that way are marked wholly changed and
		/// flagged in array, so their ignored runs are not marked as matching later. Blocks empty
		/// on one side are left as they are.
		/// </summary>
		protected virtual void PerformSymbolPrecision(ITextCompareResults results, List<LexemsString> sourceLines, List<LexemsString> targetLines, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets, int[] modifiedLineMapping)
		{
			for (int i = 0; i < results.Count; i++)
			{
				ITextBlock textBlock = results[i];
				if (textBlock.State != ComparisonState.Match)
				{
					if (textBlock.SourceEndLine > textBlock.SourceStartLine)
					{
						if (textBlock.TargetEndLine > textBlock.TargetStartLine)
						{
							int num = this.CountLexems(sourceLines, textBlock.SourceStartLine, textBlock.SourceEndLine);
							int num2 = this.CountLexems(targetLines, textBlock.TargetStartLine, textBlock.TargetEndLine);
							ModifiedTextBlock modifiedBlock = new ModifiedTextBlock(textBlock);
							results[i] = modifiedBlock;
							SymbolCompareResults symbolCompareResults;
							bool[] array = null;
							if (num <= this.MaxSymbolsToCompare && num2 <= this.MaxSymbolsToCompare)
							{
								symbolCompareResults = this.CompareSymbols(modifiedBlock.SourceStartLine, modifiedBlock.SourceEndLine, sourceLines, modifiedBlock.TargetStartLine, modifiedBlock.TargetEndLine, targetLines, sourceOffsets, targetOffsets);
							}
							else
							{
								int num3 = modifiedBlock.SourceEndLine - modifiedBlock.SourceStartLine;
								int num4 = modifiedBlock.TargetEndLine - modifiedBlock.TargetStartLine;
								int num5 = Math.Max(num3, num4);
								symbolCompareResults = new SymbolCompareResults();
								TextPosition textPosition = new TextPosition(modifiedBlock.SourceEndLine, 0);
								TextPosition textPosition2 = new TextPosition(modifiedBlock.TargetEndLine, 0);
								array = new bool[num5];
								for (int j = 0; j < num5; j++)
								{
									int num6 = modifiedBlock.SourceStartLine + j;
									int num7 = modifiedBlock.TargetStartLine + j;
									LexemsString lexemsString = (num6 < sourceLines.Count) ? sourceLines[num6] : null;
									LexemsString lexemsString2 = (num7 < targetLines.Count) ? targetLines[num7] : null;
									// These lengths are in characters: the stripped lexems'
									// AllLength plus the removed ignored characters, which
									// together give the length of the original line.
									int num8 = (lexemsString != null) ? lexemsString.AllLength : 0;
									if (sourceOffsets != null && num6 < sourceOffsets.Length)
									{
										num8 += sourceOffsets[num6].AllLength;
									}
									int num9 = (lexemsString2 != null) ? lexemsString2.AllLength : 0;
									if (targetOffsets != null && num7 < targetOffsets.Length)
									{
										num9 += targetOffsets[num7].AllLength;
									}
									if (j >= num3)
									{
										array[j] = true;
										SymbolBlock item = new SymbolBlock(ComparisonState.Conflict, textPosition, textPosition, new TextPosition(modifiedBlock.TargetStartLine + j, 0), new TextPosition(modifiedBlock.TargetStartLine + j, num9));
										symbolCompareResults.Add(item);
									}
									else
									{
										if (j >= num4)
										{
											array[j] = true;
											SymbolBlock item2 = new SymbolBlock(ComparisonState.Conflict, new TextPosition(modifiedBlock.SourceStartLine + j, 0), new TextPosition(modifiedBlock.SourceStartLine + j, num8), textPosition2, textPosition2);
											symbolCompareResults.Add(item2);
										}
										else
										{
											if (num8 > this.MaxSymbolsToCompare || num9 > this.MaxSymbolsToCompare)
											{
												array[j] = true;
												SymbolBlock item3 = new SymbolBlock(ComparisonState.Conflict, new TextPosition(modifiedBlock.SourceStartLine + j, 0), new TextPosition(modifiedBlock.SourceStartLine + j, num8), new TextPosition(modifiedBlock.TargetStartLine + j, 0), new TextPosition(modifiedBlock.TargetStartLine + j, num9));
												symbolCompareResults.Add(item3);
											}
											else
											{
												SymbolCompareResults symbolCompareResults2 = this.CompareSymbols(modifiedBlock.SourceStartLine + j, modifiedBlock.SourceStartLine + j + 1, sourceLines, modifiedBlock.TargetStartLine + j, modifiedBlock.TargetStartLine + j + 1, targetLines, sourceOffsets, targetOffsets);
												symbolCompareResults.AddRange(symbolCompareResults2);
											}
										}
									}
								}
							}
							this.AddLineLengths(modifiedBlock.GetSourceSymbols(), sourceLines, sourceOffsets, modifiedBlock.SourceStartLine, modifiedBlock.SourceEndLine);
							this.AddLineLengths(modifiedBlock.GetTargetSymbols(), targetLines, targetOffsets, modifiedBlock.TargetStartLine, modifiedBlock.TargetEndLine);
							this.MarkSymbolConflicts(symbolCompareResults, modifiedBlock, sourceOffsets, targetOffsets, array);
						}
					}
				}
			}
		}
		/// <summary>
		/// Matches lexem runs between two line ranges greedily. The first pass records, for each
		/// source occurrence, the longest unassigned run it starts in the target, as a candidate
		/// keyed by length and start. The second pass repeatedly takes candidates from the end of
		/// the sorted list and measures each one again against what is already matched. A candidate
		/// whose length is unchanged is committed as a Match and added to both interval trees, so
		/// later matches cannot cross it. Leftover occurrences become Insert, Delete or Conflict
		/// blocks, and all lexem-index positions are then converted to character columns.
		/// </summary>
		private SymbolCompareResults CompareSymbols(int firstSource, int lastSource, List<LexemsString> sourceLines, int firstTarget, int lastTarget, List<LexemsString> targetLines, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets)
		{
			SymbolCompareResults symbolCompareResults = new SymbolCompareResults();
			LexemTable sourceTable = LexemTable.Build(firstSource, lastSource, sourceLines);
			LexemTable targetTable = LexemTable.Build(firstTarget, lastTarget, targetLines);
			IntervalTree<TextPosition, SymbolBlock> sourceTree = new IntervalTree<TextPosition, SymbolBlock>();
			IntervalTree<TextPosition, SymbolBlock> targetTree = new IntervalTree<TextPosition, SymbolBlock>();
			SortedList<ComplexValue<int, TextPosition>, LexemOccurrence> candidates = new SortedList<ComplexValue<int, TextPosition>, LexemOccurrence>(new ComplexComparer<int, TextPosition>());
			int longestMatch = 0;
			int longestMatchIndex = 0;
			// One tenth of the source occurrences, kept between 6 and 20: 150 occurrences give 15,
			// 30 give 6 and 500 give 20.
			int skipThreshold = sourceTable.Occurrences.Length / 10;
			if (skipThreshold > 20)
			{
				skipThreshold = 20;
			}
			else
			{
				if (skipThreshold < 6)
				{
					skipThreshold = 6;
				}
			}
			for (int i = 0; i < sourceTable.Occurrences.Length; i++)
			{
				Devart.Shell.Compare.ThreadCanceler.CheckCancel();
				// Occurrence i is searched only while enough occurrences remain to beat the
				// longest run found so far, or once i lies past that run.
				if (sourceTable.Occurrences.Length - i >= longestMatch || i >= longestMatchIndex + longestMatch)
				{
					LexemOccurrence occurrence = sourceTable.Occurrences[i];
					LexemOccurrence matchTarget;
					LexemOccurrence matchSourceEnd;
					LexemOccurrence matchTargetEnd;
					int matchLength = this.FindLongestMatch(sourceTree, targetTree, occurrence, sourceTable, targetTable, out matchTarget, out matchSourceEnd, out matchTargetEnd);
					if (matchLength != 0)
					{
						if (matchLength > longestMatch)
						{
							longestMatch = matchLength;
							longestMatchIndex = i;
						}
						candidates.Add(new ComplexValue<int, TextPosition>(matchLength, TextPosition.Origin - occurrence.Start), occurrence);
						// A run longer than skipThreshold also enqueues every later occurrence
						// inside it with its remaining length, then jumps past the run, so those
						// occurrences are not searched one by one. Example: a run of 25 at i = 10
						// with a threshold of 20 adds lengths 24 down to 1 for occurrences 11 to
						// 34, and the scan resumes at 35.
						if (matchLength > skipThreshold)
						{
							for (int j = 1; j < matchLength; j++)
							{
								LexemOccurrence nextOccurrence = sourceTable.Occurrences[i + j];
								candidates.Add(new ComplexValue<int, TextPosition>(matchLength - j, TextPosition.Origin - nextOccurrence.Start), nextOccurrence);
							}
							i += matchLength - 1;
						}
					}
				}
			}
			while (candidates.Count > 0)
			{
				Devart.Shell.Compare.ThreadCanceler.CheckCancel();
				TextPosition sourceStart = default(TextPosition);
				TextPosition targetStart = default(TextPosition);
				TextPosition sourceEnd = default(TextPosition);
				TextPosition targetEnd = default(TextPosition);
				int foundLength = 0;
				SymbolBlock matchBlock;
				// Candidates are scanned from the end of the key order. Entries that already have
				// a state are dropped. An entry whose length, measured again, differs is
				// reinserted under its new key, and k is raised so that the loop's decrement
				// revisits the same index, which now holds the next entry. The first candidate
				// whose length still holds is taken.
				for (int k = candidates.Count - 1; k >= 0; k--)
				{
					LexemOccurrence candidate = candidates.Values[k];
					if (candidate.State != default(ComparisonState))
					{
						candidates.RemoveAt(k);
					}
					else
					{
						int expectedLength = candidates.Keys[k].Real;
						LexemOccurrence candidateTarget;
						LexemOccurrence candidateSourceEnd;
						LexemOccurrence candidateTargetEnd;
						int actualLength = this.FindLongestMatch(sourceTree, targetTree, candidate, sourceTable, targetTable, out candidateTarget, out candidateSourceEnd, out candidateTargetEnd);
						if (actualLength == 0)
						{
							candidates.RemoveAt(k);
						}
						else
						{
							if (expectedLength != actualLength)
							{
								candidates.RemoveAt(k);
								candidates.Add(new ComplexValue<int, TextPosition>(actualLength, TextPosition.Origin - candidate.Start), candidate);
								k++;
							}
							else
							{
								foundLength = actualLength;
								sourceStart = candidate.Start;
								targetStart = candidateTarget.Start;
								// A match ends at the start of the occurrence after its last one,
								// or one column past the last occurrence when the run reaches the
								// table's end, so ends are exclusive.
								if (candidateSourceEnd.Index + 1 < sourceTable.Occurrences.Length)
								{
									sourceEnd = sourceTable.Occurrences[candidateSourceEnd.Index + 1].Start;
								}
								else
								{
									sourceEnd = candidateSourceEnd.Start;
									sourceEnd.Column++;
								}
								if (candidateTargetEnd.Index + 1 < targetTable.Occurrences.Length)
								{
									targetEnd = targetTable.Occurrences[candidateTargetEnd.Index + 1].Start;
								}
								else
								{
									targetEnd = candidateTargetEnd.Start;
									targetEnd.Column++;
								}
								break;
							}
						}
					}
				}
				// foundLength stays zero only when the scan removed every candidate, and the while
				// loop then ends.
				if (foundLength != 0)
				{
					matchBlock = new SymbolBlock(ComparisonState.Match, sourceStart, sourceEnd, targetStart, targetEnd);
					sourceTree.AddInterval(matchBlock.SourceStart, matchBlock.SourceEnd, matchBlock);
					targetTree.AddInterval(matchBlock.TargetStart, matchBlock.TargetEnd, matchBlock);
					// Marking the matched occurrences in both tables makes FindLongestMatch and
					// the candidate scan skip them from now on.
					sourceTable.ApplySymbolState(matchBlock, false);
					targetTable.ApplySymbolState(matchBlock, true);
					symbolCompareResults.AddResult(matchBlock);
				}
			}
			// Blocks are ordered by source start. Matches never cross, so this is also their
			// target order, which the forward walks in AddUnmatchedBlocks and the running columns
			// in ConvertToColumns depend on.
			symbolCompareResults.Sort(delegate(SymbolBlock left, SymbolBlock right)
			{
				if (left.SourceStart < right.SourceStart)
				{
					return -1;
				}
				if (left.SourceStart > right.SourceStart)
				{
					return 1;
				}
				return 0;
			});
			// The source pass runs first and marks the target occurrences inside each gap, so the
			// target pass sees them as assigned and does not report the same conflict twice.
			this.AddUnmatchedBlocks(symbolCompareResults, sourceTable, targetTable, true);
			this.AddUnmatchedBlocks(symbolCompareResults, targetTable, sourceTable, false);
			int columnIndex = 0;
			int columnIndex2 = 0;
			int sourceLineIndex = -1;
			int targetLineIndex = -1;
			// The column counters are per side and carry over from block to block; after each
			// conversion, the line index is set to the block's start line.
			foreach (SymbolBlock block in symbolCompareResults)
			{
				this.ConvertToColumns(sourceLines, sourceOffsets, ref block.SourceStart, ref block.SourceEnd, ref columnIndex, ref sourceLineIndex);
				this.ConvertToColumns(targetLines, targetOffsets, ref block.TargetStart, ref block.TargetEnd, ref columnIndex2, ref targetLineIndex);
				sourceLineIndex = block.SourceStart.Line;
				targetLineIndex = block.TargetStart.Line;
			}
			sourceTable.Dispose();
			targetTable.Dispose();
			return symbolCompareResults;
		}
		/// <summary>
		/// Turns lexem-index columns into character columns. The start takes the running column
		/// left by the previous conversion. The end adds, for each lexem from the start index up to
		/// the end index, the ignored run before it plus its own length. When the end lies on a
		/// line other than lineIndex, counting restarts at column 0 and lexem 0 of that line.
		/// Example: with lexem lengths 3, 1, 4 and 2 ignored characters before the second lexem,
		/// lexems 0-2 on a new line end at column 6, and a next block spanning lexems 2-3 runs from
		/// 6 to 10.
		/// </summary>
		private void ConvertToColumns(List<LexemsString> lines, TextCompareEngineEx.LexemStringOffset[] lineOffsets, ref TextPosition startPoint, ref TextPosition endPoint, ref int columnIndex, ref int lineIndex)
		{
			int columnIndex2 = startPoint.Column;
			startPoint.Column = columnIndex;
			if (lineIndex != endPoint.Line)
			{
				columnIndex = 0;
				columnIndex2 = 0;
				lineIndex = endPoint.Line;
			}
			LexemsString lexemsString = lines[endPoint.Line];
			for (int i = columnIndex2; i < endPoint.Column; i++)
			{
				if (lineOffsets != null)
				{
					columnIndex += lineOffsets[endPoint.Line].TrailedIgnoredBounds[i].Length;
				}
				columnIndex += lexemsString[i].Length;
			}
			endPoint.Column = columnIndex;
		}
		/// <summary>
		/// Returns the length of the longest run of equal, unassigned lexems that starts at
		/// occurrence, along with the run's first target occurrence and its last source and target
		/// occurrences. The result is cached on occurrence: Rank holds the length, Weight the
		/// target index and End the target start. A cached run is reused when it crosses neither
		/// neighbouring matched block and every occurrence of it on both sides is still unassigned.
		/// Otherwise Rank is cleared, each target occurrence of the same lexem is tried, and the
		/// first of the longest runs is kept.
		/// </summary>
		private int FindLongestMatch(IntervalTree<TextPosition, SymbolBlock> sourceTree, IntervalTree<TextPosition, SymbolBlock> targetTree, LexemOccurrence occurrence, LexemTable sourceTable, LexemTable targetTable, out LexemOccurrence mostLeftTargetOccurrence, out LexemOccurrence lastSourceOccurrence, out LexemOccurrence lastTargetOccurrence)
		{
			mostLeftTargetOccurrence = null;
			lastSourceOccurrence = null;
			lastTargetOccurrence = null;
			LineRange range;
			if (occurrence.Rank != 0)
			{
				SymbolBlock leftBlock;
				SymbolBlock rightBlock;
				sourceTree.QueryPoint(occurrence.Start, out leftBlock, out rightBlock);
				if (leftBlock == null || !this.CrossesBlock(occurrence.Start, occurrence.End, leftBlock))
				{
					if (rightBlock == null || !this.CrossesBlock(occurrence.Start, occurrence.End, rightBlock))
					{
						bool flag = true;
						for (int i = 0; i < occurrence.Rank; i++)
						{
							Devart.Shell.Compare.ThreadCanceler.CheckCancel();
							LexemOccurrence sourceOccurrence = sourceTable.Occurrences[occurrence.Index + i];
							LexemOccurrence targetOccurrence = targetTable.Occurrences[occurrence.Weight + i];
							if (sourceOccurrence.State != default(ComparisonState) || targetOccurrence.State != default(ComparisonState))
							{
								flag = false;
								break;
							}
							lastSourceOccurrence = sourceOccurrence;
							lastTargetOccurrence = targetOccurrence;
						}
						if (flag)
						{
							mostLeftTargetOccurrence = targetTable.Occurrences[occurrence.Weight];
							return occurrence.Rank;
						}
					}
				}
				occurrence.Rank = 0;
			}
			lastSourceOccurrence = null;
			lastTargetOccurrence = null;
			// No target occurrence has this lexem, so no run can start here, and Rank is left at
			// 0.
			if (!targetTable.RangesByLexem.TryGetValue(occurrence.Lexem, out range))
			{
				return 0;
			}
			int num = 0;
			IList<LexemOccurrence> sourceOccurrences = sourceTable.Occurrences;
			IList<LexemOccurrence> targetOccurrences = targetTable.Occurrences;
			for (int j = 0; j < range.Count; j++)
			{
				Devart.Shell.Compare.ThreadCanceler.CheckCancel();
				LexemOccurrence candidate = targetTable.Occurrences[targetTable.Offsets[range.Start + j]];
				if (candidate.State == default(ComparisonState))
				{
					int num2 = occurrence.Index;
					int num3 = candidate.Index;
					int num4 = 1;
					TextPosition sourcePosition = sourceOccurrences[num2].Start;
					TextPosition targetPosition = targetOccurrences[num3].Start;
					SymbolBlock leftBlock2;
					SymbolBlock rightBlock2;
					sourceTree.QueryPoint(sourcePosition, out leftBlock2, out rightBlock2);
					// A target start that would cross a match next to the source position is
					// skipped, which keeps committed matches in the same order on both sides.
					if (leftBlock2 == null || !this.CrossesBlock(sourcePosition, targetPosition, leftBlock2))
					{
						if (rightBlock2 == null || !this.CrossesBlock(sourcePosition, targetPosition, rightBlock2))
						{
							num2++;
							num3++;
							while (num2 < sourceOccurrences.Count && num3 < targetOccurrences.Count)
							{
								LexemOccurrence nextSource = sourceOccurrences[num2];
								LexemOccurrence nextTarget = targetOccurrences[num3];
								if (nextSource.State != default(ComparisonState) || nextTarget.State != default(ComparisonState) || !nextSource.Lexem.Equals(nextTarget.Lexem))
								{
									break;
								}
								num2++;
								num3++;
								num4++;
							}
							if (num4 > num)
							{
								num = num4;
								mostLeftTargetOccurrence = candidate;
								lastSourceOccurrence = sourceOccurrences[num2 - 1];
								lastTargetOccurrence = targetOccurrences[num3 - 1];
							}
						}
					}
				}
			}
			// The result is cached even when it is 0; with Rank 0, the next call goes straight to
			// the full search.
			occurrence.Rank = num;
			if (mostLeftTargetOccurrence != null)
			{
				occurrence.Weight = mostLeftTargetOccurrence.Index;
				occurrence.End = mostLeftTargetOccurrence.Start;
			}
			return num;
		}
		/// <summary>
		/// True when pairing the probe points would put them on opposite sides of the block: the
		/// block is before the source point but after the target point, or it is not before the
		/// source point yet before the target point. Example: a block at source (2,0), target (5,0)
		/// crosses a probe at source (3,0), target (4,0).
		/// </summary>
		private bool CrossesBlock(TextPosition probePointSource, TextPosition probePointTarget, SymbolBlock assignedScope)
		{
			if (assignedScope.SourceStart < probePointSource)
			{
				if (assignedScope.TargetStart > probePointTarget)
				{
					return true;
				}
			}
			else
			{
				if (assignedScope.TargetStart < probePointTarget)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Scans sourceTable for runs of occurrences that have no state; num is a run's first index
		/// and num2 its length, and a run ends at an assigned occurrence or at the table's end.
		/// Each run is paired with the other table's gap, from the previous block's end to the next
		/// block's start on that side, or the table bounds when there is no such block. A non-empty
		/// gap makes a Conflict; an empty one makes a Delete when reverseDirection is set,
		/// otherwise an Insert. The run and the occurrences inside the gap get that state.
		/// </summary>
		private void AddUnmatchedBlocks(SymbolCompareResults results, LexemTable sourceTable, LexemTable targetTable, bool reverseDirection)
		{
			int num = -1;
			TextPosition startPosition = new TextPosition(-1, -1);
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			for (int i = 0; i <= sourceTable.Occurrences.Length; i++)
			{
				bool flag = false;
				TextPosition endPosition = default(TextPosition);
				if (i == sourceTable.Occurrences.Length)
				{
					flag = true;
					if (sourceTable.Occurrences.Length == 0)
					{
						endPosition = new TextPosition(sourceTable.StartLine, 0);
					}
					else
					{
						endPosition = sourceTable.Occurrences[sourceTable.Occurrences.Length - 1].Start;
						endPosition.Column++;
					}
				}
				else
				{
					LexemOccurrence occurrence = sourceTable.Occurrences[i];
					if (occurrence.State != default(ComparisonState))
					{
						flag = true;
						endPosition = occurrence.Start;
					}
					else
					{
						if (num < 0)
						{
							num = occurrence.Index;
							startPosition = occurrence.Start;
						}
					}
				}
				if (flag)
				{
					if (num2 == 0)
					{
						num = -1;
					}
					else
					{
						SymbolBlock previousBlock = null;
						SymbolBlock nextBlock = null;
						// num3 and num4 only move forward, so the sorted results are walked once
						// across all runs rather than once per run.
						while (num3 < results.Count)
						{
							SymbolBlock block = results[num3];
							if (!((reverseDirection ? block.SourceStart : block.TargetStart) < startPosition))
							{
								break;
							}
							previousBlock = block;
							num3++;
						}
						while (num4 < results.Count)
						{
							SymbolBlock block2 = results[num4];
							if ((reverseDirection ? block2.SourceStart : block2.TargetStart) > startPosition)
							{
								nextBlock = block2;
								break;
							}
							num4++;
						}
						TextPosition textPosition;
						if (previousBlock != null)
						{
							textPosition = (reverseDirection ? previousBlock.TargetEnd : previousBlock.SourceEnd);
						}
						else
						{
							if (targetTable.Occurrences.Length == 0)
							{
								textPosition = new TextPosition(targetTable.StartLine, 0);
							}
							else
							{
								textPosition = targetTable.Occurrences[0].Start;
							}
						}
						TextPosition textPosition2;
						if (nextBlock != null)
						{
							textPosition2 = (reverseDirection ? nextBlock.TargetStart : nextBlock.SourceStart);
						}
						else
						{
							if (targetTable.Occurrences.Length == 0)
							{
								textPosition2 = new TextPosition(targetTable.StartLine, 0);
							}
							else
							{
								textPosition2 = targetTable.Occurrences[targetTable.Occurrences.Length - 1].Start;
								textPosition2.Column++;
							}
						}
						ComparisonState state;
						if (textPosition != textPosition2)
						{
							state = ComparisonState.Conflict;
						}
						else
						{
							state = (reverseDirection ? ComparisonState.Delete : ComparisonState.Insert);
						}
						for (int j = 0; j < num2; j++)
						{
							sourceTable.Occurrences[j + num].State = state;
						}
						for (int k = 0; k < targetTable.Occurrences.Length; k++)
						{
							LexemOccurrence targetOccurrence = targetTable.Occurrences[k];
							if (targetOccurrence.Start.CompareTo(textPosition) >= 0)
							{
								if (targetOccurrence.Start.CompareTo(textPosition2) >= 0)
								{
									break;
								}
								targetOccurrence.State = state;
							}
						}
						if (reverseDirection)
						{
							results.AddResult(new SymbolBlock(state, startPosition, endPosition, textPosition, textPosition2));
						}
						else
						{
							results.AddResult(new SymbolBlock(state, textPosition, textPosition2, startPosition, endPosition));
						}
						num = -1;
						num2 = 0;
					}
				}
				else
				{
					num2++;
				}
			}
		}
		/// <summary>
		/// Adds one row per line holding its original character length (stripped lexems plus
		/// ignored characters), which lets MarkRange fill whole rows.
		/// </summary>
		private void AddLineLengths(SymbolStateTable symbolStates, List<LexemsString> lines, TextCompareEngineEx.LexemStringOffset[] offsets, int startLine, int endLine)
		{
			for (int i = startLine; i < endLine; i++)
			{
				symbolStates.AddChangedBlock(lines[i].AllLength + ((offsets != null) ? offsets[i].AllLength : 0));
			}
		}
		/// <summary>
		/// The end line is exclusive, so only the lines of the block are counted; the count is
		/// used only against MaxSymbolsToCompare.
		/// </summary>
		private int CountLexems(List<LexemsString> lines, int startLine, int endLine)
		{
			int num = 0;
			for (int i = startLine; i < endLine; i++)
			{
				if (i >= lines.Count)
				{
					break;
				}
				num += lines[i].Length;
			}
			return num;
		}
		/// <summary>
		/// Marks every non-Match symbol block as Conflict on both sides, then marks ignored runs as
		/// Match so that removed comments or spaces do not show as changes. Lines that
		/// notPrecisible flags as compared whole are skipped in that second step. The same flags,
		/// indexed from each side's first line, are used for both sides.
		/// </summary>
		private void MarkSymbolConflicts(SymbolCompareResults symbolCompareResults, ModifiedTextBlock resultBlock, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets, bool[] notPrecisible)
		{
			foreach (SymbolBlock current in symbolCompareResults)
			{
				if (current.State != ComparisonState.Match)
				{
					this.MarkRange(resultBlock.GetSourceSymbols(), current.SourceStart, current.SourceEnd, ComparisonState.Conflict);
					this.MarkRange(resultBlock.GetTargetSymbols(), current.TargetStart, current.TargetEnd, ComparisonState.Conflict);
				}
			}
			if (sourceOffsets != null)
			{
				this.MarkIgnoredRanges(resultBlock.GetSourceSymbols(), sourceOffsets, resultBlock.SourceStartLine, resultBlock.SourceEndLine, notPrecisible);
			}
			if (targetOffsets != null)
			{
				this.MarkIgnoredRanges(resultBlock.GetTargetSymbols(), targetOffsets, resultBlock.TargetStartLine, resultBlock.TargetEndLine, notPrecisible);
			}
		}
		private void MarkIgnoredRanges(SymbolStateTable symbolStates, TextCompareEngineEx.LexemStringOffset[] lineOffsets, int startLine, int endLine, bool[] notPrecisible)
		{
			for (int i = startLine; i < endLine; i++)
			{
				// notPrecisible is indexed from startLine, and lines past its end are treated as
				// not flagged.
				if (notPrecisible != null)
				{
					int num = i - startLine;
					if (num < notPrecisible.Length && notPrecisible[num])
					{
						continue;
					}
				}
				TextCompareEngineEx.LexemStringOffset lexemStringOffset = lineOffsets[i];
				TextPosition position = new TextPosition(i, lexemStringOffset.TrailingIgnoredBounds.GetStartIndex());
				TextPosition position2 = new TextPosition(i, lexemStringOffset.TrailingIgnoredBounds.GetEndIndex());
				this.MarkRange(symbolStates, position, position2, ComparisonState.Match);
				TextCompareEngineEx.IgnoredLexemsBounds[] trailedIgnoredBounds = lexemStringOffset.TrailedIgnoredBounds;
				for (int j = 0; j < trailedIgnoredBounds.Length; j++)
				{
					TextCompareEngineEx.IgnoredLexemsBounds ignoredLexemsBounds = trailedIgnoredBounds[j];
					TextPosition position3 = new TextPosition(i, ignoredLexemsBounds.GetStartIndex());
					TextPosition position4 = new TextPosition(i, ignoredLexemsBounds.GetEndIndex());
					this.MarkRange(symbolStates, position3, position4, ComparisonState.Match);
				}
			}
		}
		private void MarkRange(SymbolStateTable symbolStates, TextPosition startPos, TextPosition endPos, ComparisonState state)
		{
			for (int i = startPos.Line; i <= endPos.Line; i++)
			{
				int num = (i == startPos.Line) ? startPos.Column : 0;
				int num2 = (i == endPos.Line) ? endPos.Column : symbolStates.GetRowLength(i);
				for (int j = num; j < num2; j++)
				{
					symbolStates.SetState(i, j, state);
				}
			}
		}
	}
}
