/*
 * Compares two texts line by line and, when symbol precision is on, symbol by symbol, producing a
 * list of text blocks that each carry a comparison state. Both texts are parsed into lexeme lines,
 * with the engine's ignore options pushed onto the lexical parser. Lexemes marked as ignored are
 * stripped out, and their character spans are kept in per-line offset records so positions can be
 * mapped back later. Conflict blocks that keep their Id and unchanged lines on both sides are
 * emitted as fixed blocks. The lines between them are compared in windows of at most
 * MaxCompareArea lines, each window split near its end at the last equal row. The line results are
 * then row-aligned with empty placeholder lines, trimmed of ignored lines, and refined to
 * per-symbol states, either line by line or, under IgnoreNewLines, across whole blocks through a
 * longest-run lexeme matcher.
 */
using Devart.ComponentModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Compare;
using Devart.Windows.Forms;
using ksqU;

namespace Devart.SytaTor.TextComparer
{
	/// <summary>
	/// Apart from the settings, the only state kept across comparisons is isExplored and the shared
	/// empty placeholders; everything else lives in the local variables of each call.
	/// </summary>
	public class TextCompareEngineEx : ITextCompareEngineEx, ITextCompareEngine
	{
		/// <summary>
		/// Defaults are windows of 2000 lines, which makes ScrollAreaSize 100, and a cap of 1500
		/// lexemes or characters per symbol comparison. UseFullAreaIfAnyAreLarge stays false, so a
		/// window is taken without a split point only when both remaining sides are shorter than
		/// MaxCompareArea.
		/// </summary>
		public TextCompareEngineEx()
		{
			this.UseFullAreaIfAnyAreLarge = false;
			this.maxCompareArea = 2000;
			this.maxSymbolsToCompare = 1500;
			this.ConcatinateResults = false;
		}

		private int ScrollAreaSize
		{
			get
			{
				return this.MaxCompareArea / 20;
			}
		}

		public virtual TextEngineCaps Capabilities
		{
			get
			{
				return TextEngineCaps.Compare | TextEngineCaps.IgnoreWhitespace | TextEngineCaps.SymbolPrecision;
			}
		}

		public string Id
		{
			get
			{
				return "Fast";
			}
		}

		public string Name
		{
			get
			{
				return "Internal Fast";
			}
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// True for any comparison mode other than None. Setting true always selects Case,
		/// replacing any other non-None mode, and setting false selects None.
		/// </summary>
		public bool SymbolPrecision
		{
			get
			{
				return this.SymbolComparison != SymbolComparisonType.None;
			}
			set
			{
				this.SymbolComparison = (value ? SymbolComparisonType.Case : SymbolComparisonType.None);
			}
		}

		public bool ConcatinateResults { get; set; }

		public ITextCompareResults CompareTexts(string sourceText, string targetText)
		{
			return this.CompareTexts(new CompareTextInfo(sourceText), new CompareTextInfo(targetText));
		}

		public virtual ITextCompareControl CreateCompareControl()
		{
			throw new NotSupportedException();
		}

		public void RunCommandLine(string commandLineFormat, string filePath1, string filePath2, string title1, string title2)
		{
			throw new NotSupportedException();
		}

		public bool IgnoreSpaces
		{
			get
			{
				return this.ignoreWhitespaces;
			}
			set
			{
				this.ignoreWhitespaces = value;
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
		/// The one-sided shortcut is tried first. differentComparison returns null unless the
		/// source or the target is empty, and only then does the full lexeme comparison run.
		/// </summary>
		public ITextCompareResults CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo)
		{
			ITextCompareResults itextCompareResults = this.differentComparison(sourceInfo.Text, targetInfo.Text);
			if (itextCompareResults == null)
			{
				itextCompareResults = this.CompareInternal(sourceInfo, targetInfo);
			}
			return itextCompareResults;
		}

		/// <summary>
		/// Fills Results of every structure result in place, comparing only the lines each scope
		/// covers. The empty-side shortcut is tried only when there is a single structure result,
		/// and when it applies the loop ends right there.
		/// </summary>
		public void CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo, IList<StructureResult> structureResults)
		{
			foreach (StructureResult structureResult in structureResults)
			{
				string text = sourceInfo.GetText(structureResult.SourceScope.StartLine, structureResult.SourceScope.EndLine);
				string text2 = targetInfo.GetText(structureResult.TargetScope.StartLine, structureResult.TargetScope.EndLine);
				if (structureResults.Count == 1)
				{
					structureResult.Results = this.differentComparison(text, text2);
					if (structureResult.Results != null)
					{
						break;
					}
				}
				// An empty scope compares as a null text, which stringToLex turns into no lines.
				// Conflict blocks are rebased so their line numbers count from the scope's first
				// line, and the original parser is reused.
				CompareTextInfo sourceInfo2 = new CompareTextInfo(structureResult.SourceScope.IsEmpty ? null : text, sourceInfo.LexicalParser, this.GetOfflineConflictBlocks(structureResult.SourceScope, sourceInfo.ConflictBlocks));
				CompareTextInfo targetInfo2 = new CompareTextInfo(structureResult.TargetScope.IsEmpty ? null : text2, targetInfo.LexicalParser, this.GetOfflineConflictBlocks(structureResult.TargetScope, targetInfo.ConflictBlocks));
				structureResult.Results = this.CompareInternal(sourceInfo2, targetInfo2);
			}
		}

		/// <summary>
		/// Rebases conflict blocks to line numbers relative to scope and clips them to its length;
		/// blocks outside the scope are dropped, and a null list stays null. Example: scope 10-20
		/// has length 10. A block at 12-15 becomes start 2, end 5, passed on as length 3. A block
		/// at 5-12 is clipped to 0-2, and one at 20-25 has relative start 10 and is dropped.
		/// </summary>
		private IList<ConflictBlock> GetOfflineConflictBlocks(BlockScope scope, IList<ConflictBlock> blocks)
		{
			if (blocks == null)
			{
				return null;
			}
			int num = scope.EndLine - scope.StartLine;
			List<ConflictBlock> list = new List<ConflictBlock>();
			foreach (ConflictBlock conflictBlock in blocks)
			{
				int num2 = conflictBlock.StartLine - scope.StartLine;
				int num3 = conflictBlock.EndLine - scope.StartLine;
				// A zero-line block is a position, kept when it lies anywhere from the scope start
				// to its end inclusive. A block with lines must overlap the scope by at least one
				// line.
				if (conflictBlock.LineCount == 0)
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
				else if (num3 <= 0 || num2 >= num)
				{
					continue;
				}
				num2 = Math.Max(0, num2);
				num3 = Math.Min(num, num3);
				list.Add(new ConflictBlock(conflictBlock.Id, num2, num3 - num2, conflictBlock.Hash));
			}
			return list;
		}

		/// <summary>
		/// Alternates between emitting matched conflict block pairs and comparing the gap lines
		/// before the next pair. Example: with one pair at source 10-15 and target 12-17, the first
		/// gap compares source 0-10 against target 0-12. The pair is then appended as a block
		/// shifted to 10-15 and 12-17, and source 15 and target 17 onward are compared to the end.
		/// </summary>
		private ITextCompareResults CompareInternal(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo)
		{
			TextCompareResults textCompareResults = new TextCompareResults();
			// Pairs come sorted by source start. AppendConflictBlockResults removes each pair as
			// it is consumed, so the head of the list is always the next pair to reach.
			List<TextCompareEngineEx.ConflictBlockPair> objectsToCompare = this.methods(sourceInfo, targetInfo);
			List<LexemsString> linesLex = this.stringToLex(sourceInfo);
			List<LexemsString> linesLex2 = this.stringToLex(targetInfo);
			int num = 0;
			int num2 = 0;
			this.AppendConflictBlockResults(linesLex, linesLex2, textCompareResults, objectsToCompare, ref num, ref num2);
			while (num < linesLex.Count || num2 < linesLex2.Count)
			{
				int count = linesLex.Count - num;
				int count2 = linesLex2.Count - num2;
				// With a pair pending, the gap stops at that pair's start; otherwise it runs to
				// the end of each side.
				if (objectsToCompare.Count > 0)
				{
					count = objectsToCompare[0].SourceScope.StartLine - num;
					count2 = objectsToCompare[0].TargetScope.StartLine - num2;
				}
				List<LexemsString> range = this.GetRange(linesLex, num, count);
				List<LexemsString> range2 = this.GetRange(linesLex2, num2, count2);
				ITextCompareResults itextCompareResults = this.CompareLines(range, range2);
				// Gap results are shifted by the gap's starting line on each side to turn them
				// back into whole-text coordinates.
				this.AppendShiftedResults(textCompareResults, itextCompareResults, num, num2);
				num += count;
				num2 += count2;
				this.AppendConflictBlockResults(linesLex, linesLex2, textCompareResults, objectsToCompare, ref num, ref num2);
			}
			return textCompareResults;
		}

		/// <summary>
		/// Emits every pair at the head of the list whose starts equal the current source and
		/// target positions, moving both positions past each one. A pair that starts elsewhere
		/// stops the loop and is left for a later call.
		/// </summary>
		private void AppendConflictBlockResults(List<LexemsString> sourceLines, List<LexemsString> targetLines, TextCompareResults results, List<TextCompareEngineEx.ConflictBlockPair> pairs, ref int sourceIndex, ref int targetIndex)
		{
			while (pairs.Count > 0)
			{
				TextCompareEngineEx.ConflictBlockPair pair = pairs[0];
				if (pair.SourceScope.StartLine != sourceIndex || pair.TargetScope.StartLine != targetIndex)
				{
					break;
				}
				int num = pair.SourceScope.EndLine - pair.SourceScope.StartLine;
				int num2 = pair.TargetScope.EndLine - pair.TargetScope.StartLine;
				// The whole pair becomes one dsaf block spanning its source and target line
				// counts. It is built in pair-relative lines and shifted afterwards.
				TextCompareResults textCompareResults = new TextCompareResults
				{
					new dsaf(0, num, 0, num2)
				};
				// Symbol precision inside a pair works on the pair's lines with ignored lexemes
				// stripped by calculateOffsets, so the offsets come from the same ranges that are
				// passed on.
				if (this.SymbolPrecision)
				{
					List<LexemsString> range = this.GetRange(sourceLines, sourceIndex, num);
					List<LexemsString> range2 = this.GetRange(targetLines, targetIndex, num2);
					TextCompareEngineEx.LexemStringOffset[] array = this.calculateOffsets(ref range);
					TextCompareEngineEx.LexemStringOffset[] array2 = this.calculateOffsets(ref range2);
					if (!this.IgnoreNewLines && num <= this.MaxCompareArea && num2 <= this.MaxCompareArea)
					{
						TextCompareEngineEx.MappedLine[] array3;
						this.CompareTextsInternal(range, range2, false, out array3);
					}
					this.PerformSymbolPrecision(textCompareResults, range, range2, array, array2);
				}
				this.AppendShiftedResults(results, textCompareResults, sourceIndex, targetIndex);
				sourceIndex += num;
				targetIndex += num2;
				pairs.RemoveAt(0);
			}
		}

		/// <summary>
		/// Compares two lexeme-line lists in windows of at most MaxCompareArea lines per side. A
		/// window that cannot hold the rest of a side is cut at a split point chosen by
		/// FindAreaSplitPoint, and the next window starts there. The results are then optionally
		/// merged, row-aligned, trimmed of ignored lines and refined to symbols, in that order,
		/// because each later step indexes lines by result rows.
		/// </summary>
		private ITextCompareResults CompareLines(List<LexemsString> sourceLines, List<LexemsString> targetLines)
		{
			TextCompareResults textCompareResults = new TextCompareResults();
			// calculateOffsets replaces both lists with copies that drop ignored lexemes. When no
			// ignore option is set it returns null and leaves the lists as they are.
			TextCompareEngineEx.LexemStringOffset[] array = this.calculateOffsets(ref sourceLines);
			TextCompareEngineEx.LexemStringOffset[] array2 = this.calculateOffsets(ref targetLines);
			int num = 0;
			int num2 = 0;
			for (;;)
			{
				// flag and flag2 tell whether the rest of each side fits in one window. A fitting
				// side takes all its remaining lines, and the other side takes MaxCompareArea.
				// Example: 5000 source lines against 300 target lines give 2000 and 300 on the
				// first pass; since the source does not fit, a mapping is made and a split point
				// is sought.
				bool flag = sourceLines.Count - num < this.MaxCompareArea;
				bool flag2 = targetLines.Count - num2 < this.MaxCompareArea;
				bool flag3 = this.UseFullAreaIfAnyAreLarge ? (flag | flag2) : (flag && flag2);
				int num3 = this.MaxCompareArea;
				if (flag3 || flag)
				{
					num3 = sourceLines.Count - num;
				}
				int num4 = this.MaxCompareArea;
				if (flag3 || flag2)
				{
					num4 = targetLines.Count - num2;
				}
				List<LexemsString> range = this.GetRange(sourceLines, num, num3);
				List<LexemsString> range2 = this.GetRange(targetLines, num2, num4);
				// The loop ends once both windows are empty, so empty input on both sides yields
				// no results at all.
				if (range.Count == 0 && range2.Count == 0)
				{
					break;
				}
				TextCompareEngineEx.MappedLine[] array3;
				// When this window does not end the loop (flag3 false), a row-to-line mapping is
				// requested so the split point can be turned back into line counts.
				ITextCompareResults itextCompareResults = this.CompareTextsInternal(range, range2, !flag3, out array3);
				int num5 = num3;
				int num6 = num4;
				// Without a split point the whole window is consumed. A returned count of -1 for a
				// side also keeps that side's full window length.
				if (!flag3)
				{
					int num7;
					int num8;
					this.FindAreaSplitPoint(itextCompareResults, array3, flag, flag2, out num7, out num8);
					if (num7 >= 0)
					{
						num5 = num7;
					}
					if (num8 >= 0)
					{
						num6 = num8;
					}
				}
				// Each window's rows continue after the last row already stored.
				// CompareTextsInternal gives one-row blocks with equal source and target row
				// numbers, so the source end row serves as the shift for both sides.
				int num9 = (textCompareResults.Count == 0) ? 0 : textCompareResults.Last<ITextBlock>().SourceEndLine;
				this.AppendShiftedResults(textCompareResults, itextCompareResults, num9, num9);
				num += num5;
				num2 += num6;
			}
			// The optional merge of adjacent NotEqual rows runs before alignment, so alignment and
			// trimming see the merged blocks.
			if (this.ConcatinateResults)
			{
				this.MergeNotEqualBlocks(textCompareResults);
			}
			// Inserts empty placeholder lines so every result row indexes the same position in
			// both lists, and replaces the offsets arrays to match. TrimIgnoredLines and symbol
			// precision rely on this alignment.
			this.AlignMissingLines(textCompareResults, sourceLines, targetLines, ref array, ref array2);
			// Trimming is needed only when comment or newline ignoring can leave lines that are
			// empty after filtering.
			if (this.IgnoreComments || this.IgnoreNewLines)
			{
				this.TrimIgnoredLines(textCompareResults, sourceLines, targetLines, array, array2);
			}
			if (this.SymbolPrecision)
			{
				this.PerformSymbolPrecision(textCompareResults, sourceLines, targetLines, array, array2);
			}
			return textCompareResults;
		}

		/// <summary>
		/// A block counts as changed when it ends past the text's last line, or when the hash over
		/// its lines, with every line included, differs from the hash stored in the block. A null
		/// block counts as unchanged.
		/// </summary>
		private bool IsConflictBlockChanged(ConflictBlock block, ICompareTextInfo textInfo)
		{
			if (block != null)
			{
				if (block.EndLine > textInfo.Lines.Length)
				{
					return true;
				}
				return HashUtils.GetHashCode<string>(textInfo.Lines, (string line) => true, block.StartLine, block.EndLine) != block.Hash;
			}
			return false;
		}

		/// <summary>
		/// Matches source and target conflict blocks by Id, keeping only pairs whose lines are
		/// unchanged on both sides. A duplicate Id among the unchanged source blocks makes
		/// Dictionary.Add throw ArgumentException. Pairs are filtered for overlap in the order the
		/// target blocks are listed, then sorted by source scope and then by target scope. Without
		/// conflict blocks on both sides the list is empty.
		/// </summary>
		private List<TextCompareEngineEx.ConflictBlockPair> methods(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo)
		{
			IEnumerable<ConflictBlock> conflictBlocks = sourceInfo.ConflictBlocks;
			IEnumerable<ConflictBlock> conflictBlocks2 = targetInfo.ConflictBlocks;
			List<TextCompareEngineEx.ConflictBlockPair> list = new List<TextCompareEngineEx.ConflictBlockPair>();
			if (conflictBlocks != null && conflictBlocks2 != null)
			{
				Dictionary<Guid, ConflictBlock> dictionary = new Dictionary<Guid, ConflictBlock>();
				foreach (ConflictBlock conflictBlock in conflictBlocks)
				{
					if (!this.IsConflictBlockChanged(conflictBlock, sourceInfo))
					{
						dictionary.Add(conflictBlock.Id, conflictBlock);
					}
				}
				foreach (ConflictBlock conflictBlock2 in conflictBlocks2)
				{
					ConflictBlock conflictBlock3;
					if (dictionary.TryGetValue(conflictBlock2.Id, out conflictBlock3) && !this.IsConflictBlockChanged(conflictBlock2, targetInfo))
					{
						list.Add(new TextCompareEngineEx.ConflictBlockPair(conflictBlock3.StartLine, conflictBlock3.EndLine, conflictBlock2.StartLine, conflictBlock2.EndLine));
					}
				}
				int i = 0;
				TextCompareEngineEx.ConflictBlockPair previousPair = null;
				while (i < list.Count)
				{
					TextCompareEngineEx.ConflictBlockPair pair = list[i];
					// A pair is dropped when it equals the last kept pair or starts, on either
					// side, before that pair ends. Example: after 5-10/5-10, a pair 8-12/20-25 is
					// dropped because source 8 comes before 10.
					if (previousPair != null && (pair.Equals(previousPair) || pair.SourceScope.StartLine < previousPair.SourceScope.EndLine || pair.TargetScope.StartLine < previousPair.TargetScope.EndLine))
					{
						list.RemoveAt(i);
					}
					else
					{
						previousPair = pair;
						i++;
					}
				}
				list.Sort();
			}
			return list;
		}

		/// <summary>
		/// Mutates each added block in place before adding it to results, so the blocks in
		/// addedResults carry the shifted lines afterwards.
		/// </summary>
		private void AppendShiftedResults(ITextCompareResults results, ITextCompareResults addedResults, int sourceShift, int targetShift)
		{
			foreach (ITextBlock textBlock in addedResults)
			{
				textBlock.SourceStartLine += sourceShift;
				textBlock.SourceEndLine += sourceShift;
				textBlock.TargetStartLine += targetShift;
				textBlock.TargetEndLine += targetShift;
				results.Add(textBlock);
			}
		}

		/// <summary>
		/// Chooses where the next window begins when a window could not hold a whole side. It walks
		/// the rows backward from the end; every block here spans one row, because
		/// CompareTextsInternal builds them that way. The walk stops at a row whose mapped source
		/// and target lines both lie before the tail zone. The zone starts at MaxCompareArea -
		/// ScrollAreaSize (1900 by default) on a side that does not fit and at 0 on a side that
		/// fits, so with a fitting side the walk never stops early. Results after the chosen row
		/// are removed.
		/// </summary>
		private void FindAreaSplitPoint(ITextCompareResults results, TextCompareEngineEx.MappedLine[] areaLineMapping, bool sourceFits, bool targetFits, out int sourceCount, out int targetCount)
		{
			Argument.VerifyNotNull<TextCompareEngineEx.MappedLine[]>(areaLineMapping, "areaLineMapping");
			sourceCount = -1;
			targetCount = -1;
			ITextBlock textBlock = null;
			int num = sourceFits ? 0 : (this.MaxCompareArea - this.ScrollAreaSize);
			int num2 = targetFits ? 0 : (this.MaxCompareArea - this.ScrollAreaSize);
			int num3 = 0;
			for (int i = results.Count - 1; i >= 0; i--)
			{
				ITextBlock textBlock2 = results[i];
				TextCompareEngineEx.MappedLine mappedLine = areaLineMapping[textBlock2.SourceStartLine];
				if (mappedLine.SourceIndex < num && mappedLine.TargetIndex < num2)
				{
					break;
				}
				// Each block here is one row long, so only the first Equal row met from the end
				// passes num4 > num3. It becomes the split, and the next window restarts at the
				// source and target lines mapped to that row.
				if (textBlock2.State == ComparisonState.Equal)
				{
					int num4 = textBlock2.SourceEndLine - textBlock2.SourceStartLine;
					if (num4 > num3)
					{
						num3 = num4;
						for (int j = results.Count - 1; j > i; j--)
						{
							results.RemoveAt(j);
						}
						sourceCount = mappedLine.SourceIndex;
						targetCount = mappedLine.TargetIndex;
					}
				}
				else if (textBlock2.State == ComparisonState.NotEqual && num3 == 0 && textBlock == null)
				{
					textBlock = textBlock2;
					for (int k = results.Count - 1; k > i; k--)
					{
						results.RemoveAt(k);
					}
					sourceCount = mappedLine.SourceIndex + 1;
					targetCount = mappedLine.TargetIndex + 1;
				}
			}
			if (textBlock != null && sourceCount == -1 && targetCount == -1)
			{
				this.TrimBlockAtAreaEnd(results, textBlock, out sourceCount, out targetCount);
			}
		}

		/// <summary>
		/// Cuts a block against the window's tail zone, which starts at MaxCompareArea -
		/// ScrollAreaSize. A block that starts beyond the zone start on both sides is removed, and
		/// the counts stop at its start. A block that starts inside on both sides loses
		/// ScrollAreaSize lines at each end, never going below its start. Example with defaults:
		/// source 1850-2000 and target 1860-2000 become 1850-1900 and 1860-1900, and the counts are
		/// 1900 and 1900.
		/// </summary>
		private void TrimBlockAtAreaEnd(ITextCompareResults results, ITextBlock block, out int sourceCount, out int targetCount)
		{
			int num = this.MaxCompareArea - this.ScrollAreaSize;
			bool flag = block.SourceStartLine > num;
			bool flag2 = block.TargetStartLine > num;
			bool flag3 = false;
			if (flag && flag2)
			{
				results.Remove(block);
				flag3 = true;
			}
			else if (!flag && !flag2)
			{
				block.SourceEndLine = Math.Max(block.SourceStartLine, block.SourceEndLine - this.ScrollAreaSize);
				block.TargetEndLine = Math.Max(block.TargetStartLine, block.TargetEndLine - this.ScrollAreaSize);
				// If shortening leaves one side empty, the block is rebuilt as one-sided. The
				// replacement is written into the last slot of results, so the block is expected
				// to be last there.
				ComparisonState state = ComparisonState.NotAssigned;
				if (block.TargetStartLine == block.TargetEndLine)
				{
					state = ComparisonState.SourceOnly;
				}
				else if (block.SourceStartLine == block.SourceEndLine)
				{
					state = ComparisonState.TargetOnly;
				}
				if (state != ComparisonState.NotAssigned)
				{
					results[results.Count - 1] = new nsaE(state, block.SourceStartLine, block.SourceEndLine, block.TargetStartLine, block.TargetEndLine, default(bool?));
				}
			}
			sourceCount = (flag3 ? block.SourceStartLine : block.SourceEndLine);
			targetCount = (flag3 ? block.TargetStartLine : block.TargetEndLine);
		}

		/// <summary>
		/// A null string, an empty string and a string starting with a NUL character all count as
		/// empty.
		/// </summary>
		private bool IsEmpty(string line)
		{
			return string.IsNullOrEmpty(line) || (line.Length > 0 && line[0] == '\0');
		}

		/// <summary>
		/// Parses a text into lexeme lines, one LexemsString per line. The engine's options are
		/// written onto the parser from textInfo itself, so they stay set on it after this call.
		/// IgnoreCase reaches any parser; IgnoreSpaces and SymbolComparison reach only text parser
		/// options, and IgnoreComments only code parser options. A null text gives an empty list.
		/// </summary>
		private List<LexemsString> stringToLex(ICompareTextInfo textInfo)
		{
			string text = textInfo.Text;
			List<LexemsString> list = new List<LexemsString>();
			ILexicalParser lexicalParser = textInfo.LexicalParser;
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
				list = lexicalParser.Parse(text);
			}
			return list;
		}

		/// <summary>
		/// Strips lexemes of type Ignore from every line and records where they sat, by character
		/// position in the original line. Each kept lexeme gets the ignored run just before it,
		/// with length 0 if there is none, and each line gets the run after its last kept lexeme.
		/// The list is replaced through ref. With no ignore option set nothing is stripped and null
		/// is returned, which callers read as no offsets.
		/// </summary>
		private TextCompareEngineEx.LexemStringOffset[] calculateOffsets(ref List<LexemsString> lexs)
		{
			if (!this.IgnoreComments && !this.IgnoreSpaces && !this.IgnoreNewLines)
			{
				return null;
			}
			List<LexemsString> list = new List<LexemsString>();
			TextCompareEngineEx.LexemStringOffset[] array = new TextCompareEngineEx.LexemStringOffset[lexs.Count];
			for (int i = 0; i < lexs.Count; i++)
			{
				LexemsString lexemsString = lexs[i];
				List<LexemItem> list2 = new List<LexemItem>(lexemsString.Length);
				List<TextCompareEngineEx.IgnoredLexemsBounds> list3 = new List<TextCompareEngineEx.IgnoredLexemsBounds>(lexemsString.Length);
				// num is the start of the current ignored run, or -1 when none is open, and num2
				// is the character position in the original line. Example: lexemes of lengths 2
				// (ignored), 3, 1 (ignored), 4 (ignored), 2, 1 (ignored) give the run (0,2) before
				// the first kept lexeme, (5,5) before the second, and the trailing run (12,1).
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
						// A kept lexeme with no ignored text before it records a zero-length run
						// at its own start, so TrailedIgnoredBounds keeps exactly one entry per
						// kept lexeme.
						if (num < 0)
						{
							num = num2;
						}
						list3.Add(new TextCompareEngineEx.IgnoredLexemsBounds(num, num2 - num));
						num = -1;
						list2.Add(lexemItem);
					}
					num2 += lexemItem.Length;
				}
				list.Add(new LexemsString(list2.ToArray()));
				if (num < 0)
				{
					num = num2;
				}
				array[i] = new TextCompareEngineEx.LexemStringOffset(new TextCompareEngineEx.IgnoredLexemsBounds(num, num2 - num), list3.ToArray());
			}
			lexs = list;
			return array;
		}

		/// <summary>
		/// Runs after alignment. It narrows each one-sided block so that ignored or blank lines at
		/// its edges become Equal blocks, or marks the whole block Ignored. The index is passed by
		/// ref because inserting blocks shifts the rest.
		/// </summary>
		private void TrimIgnoredLines(TextCompareResults results, List<LexemsString> sourceLines, List<LexemsString> targetLines, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets)
		{
			for (int i = 0; i < results.Count; i++)
			{
				ITextBlock textBlock = results[i];
				if (textBlock.State == ComparisonState.SourceOnly)
				{
					this.CloneTextBlockWhyte(results, sourceLines, sourceOffsets, true, ref i);
				}
				else if (textBlock.State == ComparisonState.TargetOnly)
				{
					this.CloneTextBlockWhyte(results, targetLines, targetOffsets, false, ref i);
				}
			}
		}

		/// <summary>
		/// Computes the trimmed range of a one-sided block on its own side. A fully trimmed block
		/// is replaced by an Ignored block with the same bounds. Otherwise Equal blocks are
		/// inserted for the trimmed leading and trailing rows, and the original block is narrowed
		/// on its side. Example: a SourceOnly block 3-7 trimmed to 5-7 gets an Equal block 3-5
		/// before it and becomes 5-7. A failed index check leaves the block as it is.
		/// </summary>
		private void CloneTextBlockWhyte(TextCompareResults results, List<LexemsString> lines, TextCompareEngineEx.LexemStringOffset[] offsets, bool source, ref int i)
		{
			ITextBlock textBlock2 = results[i];
			int num;
			int num2;
			if (source)
			{
				num = textBlock2.SourceStartLine;
				num2 = textBlock2.SourceEndLine;
			}
			else
			{
				num = textBlock2.TargetStartLine;
				num2 = textBlock2.TargetEndLine;
			}
			int num3;
			int num4;
			if (!this.calculateBlockBounds(lines, offsets, num, num2, out num3, out num4))
			{
				return;
			}
			if (num3 == num4)
			{
				results[i] = new nsaE(ComparisonState.Ignored, textBlock2.SourceStartLine, textBlock2.SourceEndLine, textBlock2.TargetStartLine, textBlock2.TargetEndLine, new bool?(!source));
				return;
			}
			if (num3 != num)
			{
				results.Insert(i, new nsaE(ComparisonState.Equal, textBlock2.SourceStartLine, num3, textBlock2.TargetStartLine, num3, new bool?(!source)));
				// The inserted leading block moves the current block one slot later, so i is
				// advanced to keep pointing at it.
				i++;
			}
			if (num4 != num2)
			{
				results.Insert(i + 1, new nsaE(ComparisonState.Equal, num4, textBlock2.SourceEndLine, num4, textBlock2.TargetEndLine, new bool?(!source)));
			}
			if (source)
			{
				textBlock2.SourceStartLine = num3;
				textBlock2.SourceEndLine = num4;
				return;
			}
			textBlock2.TargetStartLine = num3;
			textBlock2.TargetEndLine = num4;
		}

		private bool calculateBlockBounds(List<LexemsString> lexemsLines, TextCompareEngineEx.LexemStringOffset[] offsets, int startLine, int endLine, out int resultStartLine, out int resultEndLine)
		{
			resultStartLine = startLine;
			bool flag = false;
			for (int i = startLine; i < endLine; i++)
			{
				if (!TextCompareEngineEx.CheckLineIndex(i, lexemsLines, offsets, startLine, endLine))
				{
					resultStartLine = -1;
					resultEndLine = -1;
					return false;
				}
				bool flag2 = this.IsIgnoredLine(lexemsLines[i], offsets[i]);
				if (!flag2 && !lexemsLines[i].IsEmptyOrWhiteSpace())
				{
					break;
				}
				flag |= flag2;
				if (flag)
				{
					resultStartLine = i + 1;
				}
			}
			resultEndLine = endLine;
			if (resultStartLine == endLine)
			{
				return true;
			}
			flag = false;
			// The backward scan trims the end the same way; the end moves only from the first
			// ignored line met from the bottom.
			for (int j = endLine - 1; j >= startLine; j--)
			{
				if (!TextCompareEngineEx.CheckLineIndex(j, lexemsLines, offsets, startLine, endLine))
				{
					resultStartLine = (startLine = -1);
					return false;
				}
				bool flag3 = this.IsIgnoredLine(lexemsLines[j], offsets[j]);
				if (!flag3 && !lexemsLines[j].IsEmptyOrWhiteSpace())
				{
					break;
				}
				flag |= flag3;
				if (flag)
				{
					resultEndLine = j;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true for an index that is valid in both the lexeme list and the offsets array.
		/// Otherwise a diagnostic exception is thrown and caught at once, so it carries a stack
		/// trace when it is passed to analytics and the tracer, and false is returned.
		/// </summary>
		private static bool CheckLineIndex(int index, List<LexemsString> lexems, TextCompareEngineEx.LexemStringOffset[] offsets, int startLine, int endLine)
		{
			if (index >= 0 && index < lexems.Count && index < offsets.Length)
			{
				return true;
			}
			try
			{
				throw new InvalidOperationException(string.Format("Invalid arguments in CalculateBlockBounds: startLine={0}, endLine={1}, lexems.Count={2}, offsets.Length={3}", startLine, endLine, lexems.Count, offsets.Length));
			}
			catch (InvalidOperationException ex)
			{
				ServiceManager.Analytics.TrackInternalError(ex, null);
				Tracer.WriteException(ex);
			}
			return false;
		}

		/// <summary>
		/// A line is ignored when nothing remains after stripping except possibly an end-of-file
		/// lexeme, and either IgnoreNewLines is on or the line originally held ignored text. A line
		/// that was empty to begin with is therefore ignored only under IgnoreNewLines.
		/// </summary>
		private bool IsIgnoredLine(LexemsString line, TextCompareEngineEx.LexemStringOffset offset)
		{
			return (line.Length == 0 || (line.Length == 1 && line[0].IsEof)) && (this.IgnoreNewLines || offset.AllLength != 0);
		}

		/// <summary>
		/// Turns the per-row states from GsXv.usXz.ssX6 into one-row blocks, with row i spanning i
		/// to i+1 on both sides. With makeMapping, each row also records its state and the source
		/// and target line indexes it starts at. TargetOnly advances only the target index,
		/// SourceOnly only the source index, and any other state both. Example: Equal, SourceOnly,
		/// TargetOnly, Equal map to lines (0,0), (1,1), (2,1), (2,2).
		/// </summary>
		protected ITextCompareResults CompareTextsInternal(List<LexemsString> sourceText, List<LexemsString> targetText, bool makeMapping, out TextCompareEngineEx.MappedLine[] modifiedLineMapping)
		{
			ComparisonState[] array = GsXv.usXz.ssX6(sourceText, targetText);
			TextCompareResults textCompareResults = new TextCompareResults();
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int sourceIndex = 0;
			modifiedLineMapping = (makeMapping ? new TextCompareEngineEx.MappedLine[array.Length] : null);
			for (int i = 0; i < array.Length; i++)
			{
				ComparisonState comparisonState = array[i];
				if (makeMapping)
				{
					modifiedLineMapping[num] = new TextCompareEngineEx.MappedLine(comparisonState, sourceIndex, num3);
				}
				// Ignored rows are reported as NotEqual blocks while the mapping keeps the
				// original Ignored state. In the index counting, an Ignored row advances both
				// sides.
				if (comparisonState == ComparisonState.Ignored)
				{
					comparisonState = ComparisonState.NotEqual;
				}
				textCompareResults.Add(new nsaE(comparisonState, num, ++num, num2, ++num2, default(bool?)));
				if (makeMapping)
				{
					if (comparisonState == ComparisonState.TargetOnly)
					{
						num3++;
					}
					else if (comparisonState == ComparisonState.SourceOnly)
					{
						sourceIndex++;
					}
					else
					{
						sourceIndex++;
						num3++;
					}
				}
			}
			return textCompareResults;
		}

		/// <summary>
		/// Copies lines index to index+length-1. A range past the end throws
		/// ArgumentOutOfRangeException, and a zero or negative length gives an empty list.
		/// </summary>
		private List<LexemsString> GetRange(List<LexemsString> lines, int index, int length)
		{
			if (index + length > lines.Count)
			{
				throw new ArgumentOutOfRangeException("length");
			}
			List<LexemsString> list = new List<LexemsString>();
			for (int i = index; i < index + length; i++)
			{
				list.Add(lines[i]);
			}
			return list;
		}

		/// <summary>
		/// Folds runs of adjacent NotEqual blocks into one dsaf block. The block before the run is
		/// reused if it is already a dsaf; otherwise it is replaced by a new dsaf starting where it
		/// started. Example: NotEqual blocks 0-1, 1-2 and 2-3 become one block 0-3, and the two
		/// later entries are removed.
		/// </summary>
		private void MergeNotEqualBlocks(TextCompareResults results)
		{
			int num = 0;
			bool flag = false;
			dsaf mergedBlock = null;
			while (num < results.Count)
			{
				ITextBlock textBlock = results[num];
				dsaf currentBlock = textBlock as dsaf;
				bool flag2 = textBlock.State == ComparisonState.NotEqual;
				// num is not advanced on a merge because RemoveAt brings the next block into the
				// same slot.
				if (flag2 && flag)
				{
					if (mergedBlock == null)
					{
						ITextBlock textBlock2 = results[num - 1];
						mergedBlock = new dsaf(textBlock2.SourceStartLine, textBlock2.SourceStartLine, textBlock2.TargetStartLine, textBlock2.TargetStartLine);
						results[num - 1] = mergedBlock;
					}
					mergedBlock.SourceEndLine = textBlock.SourceEndLine;
					mergedBlock.TargetEndLine = textBlock.TargetEndLine;
					results.RemoveAt(num);
				}
				else
				{
					num++;
					mergedBlock = currentBlock;
				}
				flag = flag2;
			}
		}

		/// <summary>
		/// Shortcut for an empty side. It returns null when both sides have text, which tells the
		/// caller to run the full comparison. Both sides empty give a single Equal row 0-1. One
		/// empty side gives one TargetOnly or SourceOnly row per line of the other text, on the
		/// same row numbers for both sides.
		/// </summary>
		private ITextCompareResults differentComparison(string sourceText, string targetText)
		{
			TextCompareResults results = null;
			if (this.IsEmpty(sourceText))
			{
				results = new TextCompareResults();
				if (this.IsEmpty(targetText))
				{
					results.Add(new nsaE(ComparisonState.Equal, 0, 1, 0, 1, default(bool?)));
				}
				else
				{
					this.iterateLines(targetText, (targetBlock, sourceBlock) => results.Add(new nsaE(ComparisonState.TargetOnly, sourceBlock.StartLine, sourceBlock.EndLine, targetBlock.StartLine, targetBlock.EndLine, default(bool?))));
				}
			}
			else if (this.IsEmpty(targetText))
			{
				results = new TextCompareResults();
				this.iterateLines(sourceText, (sourceBlock, targetBlock) => results.Add(new nsaE(ComparisonState.SourceOnly, sourceBlock.StartLine, sourceBlock.EndLine, targetBlock.StartLine, targetBlock.EndLine, default(bool?))));
			}
			return results;
		}

		private void iterateLines(string text, Action<IBlockScope, IBlockScope> action)
		{
			string[] lines = StringSplitHelper.GetLines(text);
			int num = 0;
			int num2 = lines.Length;
			if (!this.ConcatinateResults)
			{
				while (num2 > 0)
				{
					action(new BlockScope(num, num + 1, default(bool?)), new BlockScope(num, num + 1, default(bool?)));
					num++;
					num2--;
				}
			}
		}

		/// <summary>
		/// Refines NotEqual blocks that have lines on both sides into symbol states, treating line
		/// breaks as insignificant. If both sides hold at most MaxSymbolsToCompare lexemes, the
		/// whole block goes to one cross-line match. Otherwise lines are paired by their offset in
		/// the block and handled one by one. Each dsaf then gets its line lengths, ignored
		/// characters included, before matches and ignored spans are marked.
		/// </summary>
		protected void PerformSymbolPrecisionIgnoreNewLines(ITextCompareResults results, List<LexemsString> sourceLines, List<LexemsString> targetLines, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets)
		{
			for (int i = 0; i < results.Count; i++)
			{
				ITextBlock textBlock = results[i];
				if (textBlock.State == ComparisonState.NotEqual && textBlock.SourceEndLine > textBlock.SourceStartLine && textBlock.TargetEndLine > textBlock.TargetStartLine)
				{
					int num = this.GetLexemCount(sourceLines, textBlock.SourceStartLine, textBlock.SourceEndLine);
					int num2 = this.GetLexemCount(targetLines, textBlock.TargetStartLine, textBlock.TargetEndLine);
					dsaf symbolBlock = new dsaf(textBlock);
					results[i] = symbolBlock;
					SymbolCompareResults symbolCompareResults;
					bool[] array = null;
					if (num <= this.MaxSymbolsToCompare && num2 <= this.MaxSymbolsToCompare)
					{
						symbolCompareResults = this.PerformSymbolPrecisionIgnoreWhitespace(symbolBlock.SourceStartLine, symbolBlock.SourceEndLine, sourceLines, symbolBlock.TargetStartLine, symbolBlock.TargetEndLine, targetLines, sourceOffsets, targetOffsets);
					}
					else
					{
						// Per-line fallback. Rows past the shorter side become whole-line NotEqual
						// entries anchored at the other side's block end. Lines whose character
						// length, ignored characters included, exceeds MaxSymbolsToCompare become
						// whole-line NotEqual against each other. Example: 3 source lines against
						// 5 target lines give 5 rows, and rows 3 and 4 cover whole target lines
						// against a zero-length point at source line SourceEndLine. These rows are
						// flagged in array so their ignored spans are not marked Equal later.
						int num3 = symbolBlock.SourceEndLine - symbolBlock.SourceStartLine;
						int num4 = symbolBlock.TargetEndLine - symbolBlock.TargetStartLine;
						int num5 = Math.Max(num3, num4);
						symbolCompareResults = new SymbolCompareResults();
						zsX0 sourceLexemBound = new zsX0(symbolBlock.SourceEndLine, 0);
						zsX0 targetLexemBound = new zsX0(symbolBlock.TargetEndLine, 0);
						array = new bool[num5];
						for (int j = 0; j < num5; j++)
						{
							int num6 = symbolBlock.SourceStartLine + j;
							int num7 = symbolBlock.TargetStartLine + j;
							LexemsString lexemsString = (num6 < sourceLines.Count) ? sourceLines[num6] : null;
							LexemsString lexemsString2 = (num7 < targetLines.Count) ? targetLines[num7] : null;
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
								WsaP item = new WsaP(ComparisonState.NotEqual, sourceLexemBound, sourceLexemBound, new zsX0(symbolBlock.TargetStartLine + j, 0), new zsX0(symbolBlock.TargetStartLine + j, num9));
								symbolCompareResults.Add(item);
							}
							else if (j >= num4)
							{
								array[j] = true;
								WsaP item = new WsaP(ComparisonState.NotEqual, new zsX0(symbolBlock.SourceStartLine + j, 0), new zsX0(symbolBlock.SourceStartLine + j, num8), targetLexemBound, targetLexemBound);
								symbolCompareResults.Add(item);
							}
							else if (num8 > this.MaxSymbolsToCompare || num9 > this.MaxSymbolsToCompare)
							{
								array[j] = true;
								WsaP item = new WsaP(ComparisonState.NotEqual, new zsX0(symbolBlock.SourceStartLine + j, 0), new zsX0(symbolBlock.SourceStartLine + j, num8), new zsX0(symbolBlock.TargetStartLine + j, 0), new zsX0(symbolBlock.TargetStartLine + j, num9));
								symbolCompareResults.Add(item);
							}
							else
							{
								SymbolCompareResults symbolCompareResults2 = this.PerformSymbolPrecisionIgnoreWhitespace(symbolBlock.SourceStartLine + j, symbolBlock.SourceStartLine + j + 1, sourceLines, symbolBlock.TargetStartLine + j, symbolBlock.TargetStartLine + j + 1, targetLines, sourceOffsets, targetOffsets);
								symbolCompareResults.AddRange(symbolCompareResults2);
							}
						}
					}
					this.AddLineLengths(symbolBlock.Tsac(), sourceLines, sourceOffsets, symbolBlock.SourceStartLine, symbolBlock.SourceEndLine);
					this.AddLineLengths(symbolBlock.Usa5(), targetLines, targetOffsets, symbolBlock.TargetStartLine, symbolBlock.TargetEndLine);
					this.ApplySymbolResults(symbolCompareResults, symbolBlock, sourceOffsets, targetOffsets, array);
				}
			}
		}

		/// <summary>
		/// Uses cross-line symbol matching under IgnoreNewLines and line-pair matching otherwise.
		/// </summary>
		protected void PerformSymbolPrecision(ITextCompareResults results, List<LexemsString> sourceLines, List<LexemsString> targetLines, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets)
		{
			if (this.IgnoreNewLines)
			{
				this.PerformSymbolPrecisionIgnoreNewLines(results, sourceLines, targetLines, sourceOffsets, targetOffsets);
				return;
			}
			this.PerformSymbolPrecisionByLines(results, sourceLines, targetLines, sourceOffsets, targetOffsets);
		}

		/// <summary>
		/// Marks count consecutive positions on one line from startIndex and returns the position
		/// after the last one marked.
		/// </summary>
		private int MarkSymbols(Csak symbols, int line, int count, int startIndex, ComparisonState state)
		{
			for (int i = 0; i < count; i++)
			{
				symbols.fsaZ(line, startIndex, state);
				startIndex++;
			}
			return startIndex;
		}

		/// <summary>
		/// Makes result rows index both line lists. For every row of a SourceOnly block an empty
		/// line is inserted into the target list at that row, and for every TargetOnly row one is
		/// inserted into the source list, with matching empty offset records when offsets exist.
		/// The line lists are changed in place and the offsets arrays are replaced. Example: rows
		/// Equal, SourceOnly, Equal with target lines A, C give target lines A, empty, C.
		/// </summary>
		private void AlignMissingLines(ITextCompareResults results, List<LexemsString> sourceLines, List<LexemsString> targetLines, ref TextCompareEngineEx.LexemStringOffset[] sourceOffsets, ref TextCompareEngineEx.LexemStringOffset[] targetOffsets)
		{
			List<TextCompareEngineEx.LexemStringOffset> list = (sourceOffsets == null) ? null : new List<TextCompareEngineEx.LexemStringOffset>(sourceOffsets);
			List<TextCompareEngineEx.LexemStringOffset> list2 = (targetOffsets == null) ? null : new List<TextCompareEngineEx.LexemStringOffset>(targetOffsets);
			for (int i = 0; i < results.Count; i++)
			{
				ITextBlock textBlock = results[i];
				if (textBlock.State == ComparisonState.SourceOnly)
				{
					for (int j = textBlock.SourceStartLine; j < textBlock.SourceEndLine; j++)
					{
						this.InsertPlaceholderLine(results, textBlock, j, targetLines, list2);
					}
				}
				else if (textBlock.State == ComparisonState.TargetOnly)
				{
					for (int k = textBlock.TargetStartLine; k < textBlock.TargetEndLine; k++)
					{
						this.InsertPlaceholderLine(results, textBlock, k, sourceLines, list);
					}
				}
			}
			if (sourceOffsets != null)
			{
				sourceOffsets = list.ToArray();
			}
			if (targetOffsets != null)
			{
				targetOffsets = list2.ToArray();
			}
		}

		/// <summary>
		/// Inserts the shared empty LexemsString at index. If index is past the end, the list is
		/// first padded with empties and the mismatch is reported; offsets are handled the same
		/// way.
		/// </summary>
		private void InsertPlaceholderLine(ITextCompareResults results, ITextBlock block, int index, List<LexemsString> lines, List<TextCompareEngineEx.LexemStringOffset> offsets)
		{
			if (this.FillToIndex<LexemsString>(lines, index, this.emptyLexemsString))
			{
				this.ReportAlignmentError(results, block, lines, offsets);
			}
			lines.Insert(index, this.emptyLexemsString);
			if (offsets != null)
			{
				if (this.FillToIndex<TextCompareEngineEx.LexemStringOffset>(offsets, index, this.emptyLexemStringOffset))
				{
					this.ReportAlignmentError(results, block, lines, offsets);
				}
				offsets.Insert(index, this.emptyLexemStringOffset);
			}
		}

		/// <summary>
		/// Pads list up to index and returns true if padding was needed. An index equal to Count
		/// needs no padding because Insert accepts it. Example: Count 3 and index 5 add two
		/// fillers.
		/// </summary>
		private bool FillToIndex<TToken>(List<TToken> list, int index, TToken filler)
		{
			if (index <= list.Count)
			{
				return false;
			}
			int num = index - list.Count;
			do
			{
				list.Add(filler);
				num--;
			}
			while (num > 0);
			return true;
		}

		/// <summary>
		/// Logs the engine settings, the block, and the list sizes in effect when alignment needed
		/// padding. isExplored limits this to the first report per engine instance. Throwing and
		/// catching gives the exception a stack trace before it goes to analytics and the tracer.
		/// </summary>
		private void ReportAlignmentError(ITextCompareResults results, ITextBlock block, List<LexemsString> lines, List<TextCompareEngineEx.LexemStringOffset> offsets)
		{
			if (this.isExplored)
			{
				return;
			}
			StringBuilder stringBuilder = new StringBuilder().AppendLine(string.Format("{0}: {1}", "MaxCompareArea", this.MaxCompareArea)).AppendLine(string.Format("{0}: {1}", "ConcatinateResults", this.ConcatinateResults)).AppendLine(string.Format("{0}: {1}", "SymbolComparison", this.SymbolComparison)).AppendLine(string.Format("{0}: {1}", "IgnoreNewLines", this.IgnoreNewLines)).AppendLine(string.Format("{0}: {1}", "IgnoreComments", this.IgnoreComments)).AppendLine(string.Format("{0}: {1}", "IgnoreSpaces", this.IgnoreSpaces)).AppendLine(string.Format("{0}: Count={1}, Current={2}", "results", results.Count, results.IndexOf(block))).AppendLine(string.Format("Text Block: {0} {1}-{2} => {3}-{4}", new object[]{block.State, block.SourceStartLine, block.SourceEndLine, block.TargetStartLine, block.TargetEndLine})).AppendLine(string.Format("Lexem Items: Count={0}", lines.Count)).AppendLine(string.Format("Lexem String Offsets: Exist={0}, Count={1}", offsets != null, (offsets != null) ? offsets.Count.ToString() : "N/A"));
			try
			{
				throw new InvalidOperationException(stringBuilder.ToString());
			}
			catch (InvalidOperationException ex)
			{
				ServiceManager.Analytics.TrackInternalError(ex, null);
				Tracer.WriteException(ex);
			}
			this.isExplored = true;
		}

		/// <summary>
		/// Refines each NotEqual block to symbol states by comparing source line n with target line
		/// n. Every line is first entered at full length, kept and ignored characters together, as
		/// NotEqual. Then each line pair whose lexeme counts are both within MaxSymbolsToCompare is
		/// compared lexeme by lexeme with Qs74.ks70.zs7Q. For blocks from CompareLines, pairing by
		/// equal index relies on AlignMissingLines having run.
		/// </summary>
		private void PerformSymbolPrecisionByLines(ITextCompareResults results, List<LexemsString> sourceLines, List<LexemsString> targetLines, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets)
		{
			for (int i = 0; i < results.Count; i++)
			{
				ITextBlock textBlock = results[i];
				if (textBlock.State == ComparisonState.NotEqual)
				{
					dsaf symbolBlock = new dsaf(textBlock);
					if (sourceOffsets == null)
					{
						for (int j = symbolBlock.SourceStartLine; j < symbolBlock.SourceEndLine; j++)
						{
							symbolBlock.Tsac().esap(sourceLines[j].AllLength, ComparisonState.NotEqual);
						}
					}
					else
					{
						for (int k = symbolBlock.SourceStartLine; k < symbolBlock.SourceEndLine; k++)
						{
							symbolBlock.Tsac().esap(sourceLines[k].AllLength + sourceOffsets[k].AllLength, ComparisonState.NotEqual);
						}
					}
					if (targetOffsets == null)
					{
						for (int l = symbolBlock.TargetStartLine; l < symbolBlock.TargetEndLine; l++)
						{
							symbolBlock.Usa5().esap(targetLines[l].AllLength, ComparisonState.NotEqual);
						}
					}
					else
					{
						for (int m = symbolBlock.TargetStartLine; m < symbolBlock.TargetEndLine; m++)
						{
							symbolBlock.Usa5().esap(targetLines[m].AllLength + targetOffsets[m].AllLength, ComparisonState.NotEqual);
						}
					}
					for (int n = symbolBlock.SourceStartLine; n < symbolBlock.SourceEndLine; n++)
					{
						int num = n;
						// Source lines beyond the block's target end have no partner and keep the
						// NotEqual state entered above.
						if (num >= symbolBlock.TargetEndLine)
						{
							break;
						}
						LexemsString lexemsString = sourceLines[n];
						LexemsString right = targetLines[num];
						if (lexemsString.Length <= this.MaxSymbolsToCompare && right.Length <= this.MaxSymbolsToCompare)
						{
							TextCompareEngineEx.LexemStringOffset lexemStringOffset = (sourceOffsets != null) ? sourceOffsets[n] : null;
							TextCompareEngineEx.LexemStringOffset lexemStringOffset2 = (targetOffsets != null) ? targetOffsets[num] : null;
							ComparisonState[] array = Qs74.ks70.zs7Q(lexemsString, right);
							int num2 = 0;
							int num3 = 0;
							int sourceIndex = 0;
							int targetIndex = 0;
							// Walks the lexeme states with one cursor per side: SourceOnly moves
							// the source side, TargetOnly the target side, and any other state
							// both. Before a kept lexeme, its preceding ignored run is marked
							// Equal. The lexeme's own characters then get the state unless it is
							// NotEqual, which leaves them as first entered. Example: source " a"
							// with the space ignored and an Equal state marks position 0 Equal for
							// the space and position 1 Equal for "a".
							foreach (ComparisonState comparisonState in array)
							{
								bool flag;
								bool flag2;
								if (comparisonState == ComparisonState.SourceOnly)
								{
									flag = true;
									flag2 = false;
								}
								else if (comparisonState == ComparisonState.TargetOnly)
								{
									flag = false;
									flag2 = true;
								}
								else
								{
									flag = true;
									flag2 = true;
								}
								if (flag)
								{
									if (lexemStringOffset != null)
									{
										sourceIndex = this.MarkSymbols(symbolBlock.Tsac(), n, lexemStringOffset.TrailedIgnoredBounds[num2].Length, sourceIndex, ComparisonState.Equal);
									}
									if (comparisonState != ComparisonState.NotEqual)
									{
										this.MarkSymbols(symbolBlock.Tsac(), n, lexemsString[num2].Length, sourceIndex, comparisonState);
									}
									// The cursor moves past the lexeme here rather than through
									// MarkSymbols, so it advances even when nothing is marked for
									// a NotEqual lexeme.
									sourceIndex += lexemsString[num2].Length;
									num2++;
								}
								if (flag2)
								{
									if (lexemStringOffset2 != null)
									{
										targetIndex = this.MarkSymbols(symbolBlock.Usa5(), num, lexemStringOffset2.TrailedIgnoredBounds[num3].Length, targetIndex, ComparisonState.Equal);
									}
									if (comparisonState != ComparisonState.NotEqual)
									{
										this.MarkSymbols(symbolBlock.Usa5(), num, right[num3].Length, targetIndex, comparisonState);
									}
									targetIndex += right[num3].Length;
									num3++;
								}
							}
							// Ignored text after the last kept lexeme is marked Equal, so ignored
							// characters are not shown as differences.
							if (lexemStringOffset != null)
							{
								int trailingIgnoredBounds = lexemStringOffset.TrailingIgnoredBounds.Length;
								int startIndex = sourceIndex;
								this.MarkSymbols(symbolBlock.Tsac(), n, trailingIgnoredBounds, startIndex, ComparisonState.Equal);
							}
							if (lexemStringOffset2 != null)
							{
								int trailingIgnoredBounds2 = lexemStringOffset2.TrailingIgnoredBounds.Length;
								int startIndex2 = targetIndex;
								this.MarkSymbols(symbolBlock.Usa5(), num, trailingIgnoredBounds2, startIndex2, ComparisonState.Equal);
							}
						}
					}
					results[i] = symbolBlock;
				}
			}
		}

		/// <summary>
		/// Matches the lexeme items of two line ranges as one sequence that crosses line breaks.
		/// Phase one finds, for each source item, its longest run of equal items in the target and
		/// queues it in a sorted list keyed by run length and by zsX0.gsXm minus the item position.
		/// Phase two repeatedly accepts a still-valid run from the end of that list, records it as
		/// an Equal match on both sides and marks its items. The gaps are then filled by
		/// ExpandMatches, and all bounds are converted from lexeme indexes to character positions.
		/// </summary>
		private SymbolCompareResults PerformSymbolPrecisionIgnoreWhitespace(int sourceStartLine, int sourceEndLine, List<LexemsString> sourceLines, int targetStartLine, int targetEndLine, List<LexemsString> targetLines, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets)
		{
			SymbolCompareResults symbolCompareResults = new SymbolCompareResults();
			NsXk sourceItems = NsXk.hsX8(sourceStartLine, sourceEndLine, sourceLines);
			NsXk targetItems = NsXk.hsX8(targetStartLine, targetEndLine, targetLines);
			TsaC<zsX0, WsaP> sourceMatchList = new TsaC<zsX0, WsaP>();
			TsaC<zsX0, WsaP> targetMatchList = new TsaC<zsX0, WsaP>();
			SortedList<bsXb<int, zsX0>, psXZ> sortedList = new SortedList<bsXb<int, zsX0>, psXZ>(new DsXf<int, zsX0>());
			int num = 0;
			int num2 = 0;
			// Run length above which a whole run is queued at once and skipped over. It is one
			// tenth of the source items, held between 6 and 20. Example: 40 items give 6, 150 give
			// 15, and 500 give 20.
			int num3 = sourceItems.HsXG.Length / 10;
			if (num3 > 20)
			{
				num3 = 20;
			}
			else if (num3 < 6)
			{
				num3 = 6;
			}
			for (int i = 0; i < sourceItems.HsXG.Length; i++)
			{
				ThreadCanceler.CheckCancel();
				// An item is skipped only when it lies before the end of the longest run found so
				// far and fewer items remain than that run's length. num is that length and num2
				// is where the run starts.
				if (sourceItems.HsXG.Length - i >= num || i >= num2 + num)
				{
					psXZ block = sourceItems.HsXG[i];
					int num4;
					psXZ targetMatch;
					psXZ sourceBlockEnd;
					psXZ targetBlockEnd;
					num4 = this.GetBinaryBlockMatch(sourceMatchList, targetMatchList, block, sourceItems, targetItems, out targetMatch, out sourceBlockEnd, out targetBlockEnd);
					if (num4 != 0)
					{
						if (num4 > num)
						{
							num = num4;
							num2 = i;
						}
						sortedList.Add(new bsXb<int, zsX0>(num4, zsX0.gsXm - block.FsXI), block);
						// A long run queues each later item of the run with its shortened
						// remaining length and moves the loop past the run, so those items are not
						// searched again.
						if (num4 > num3)
						{
							for (int j = 1; j < num4; j++)
							{
								psXZ nextBlock = sourceItems.HsXG[i + j];
								sortedList.Add(new bsXb<int, zsX0>(num4 - j, zsX0.gsXm - nextBlock.FsXI), nextBlock);
							}
							i += num4 - 1;
						}
					}
				}
			}
			while (sortedList.Count > 0)
			{
				ThreadCanceler.CheckCancel();
				zsX0 sourceStart = default(zsX0);
				zsX0 targetStart = default(zsX0);
				zsX0 sourceEnd = default(zsX0);
				zsX0 targetEnd = default(zsX0);
				int num5 = 0;
				// Scans from the end of the sorted list. Items already assigned, or now matching
				// nothing, are dropped. A candidate whose run length changed is queued again under
				// the new length and the same slot is examined again through k++. The first
				// candidate whose length still matches its key is accepted.
				for (int k = sortedList.Count - 1; k >= 0; k--)
				{
					psXZ candidate = sortedList.Values[k];
					if (candidate.XsXU != ComparisonState.NotAssigned)
					{
						sortedList.RemoveAt(k);
					}
					else
					{
						int size = sortedList.Keys[k].WsXg;
						psXZ targetMatch;
						psXZ sourceBlockEnd;
						psXZ targetBlockEnd;
						int num6 = this.GetBinaryBlockMatch(sourceMatchList, targetMatchList, candidate, sourceItems, targetItems, out targetMatch, out sourceBlockEnd, out targetBlockEnd);
						if (num6 == 0)
						{
							sortedList.RemoveAt(k);
						}
						else
						{
							if (size != num6)
							{
								sortedList.RemoveAt(k);
								sortedList.Add(new bsXb<int, zsX0>(num6, zsX0.gsXm - candidate.FsXI), candidate);
								k++;
							}
							else
							{
								num5 = num6;
								sourceStart = candidate.FsXI;
								targetStart = targetMatch.FsXI;
								// Match ends are exclusive: the position of the item after the
								// run, or one index past the last item's position when the run
								// reaches the end.
								if (sourceBlockEnd.VsXu + 1 < sourceItems.HsXG.Length)
								{
									sourceEnd = sourceItems.HsXG[sourceBlockEnd.VsXu + 1].FsXI;
								}
								else
								{
									sourceEnd = sourceBlockEnd.FsXI;
									sourceEnd.ysXL++;
								}
								if (targetBlockEnd.VsXu + 1 < targetItems.HsXG.Length)
								{
									targetEnd = targetItems.HsXG[targetBlockEnd.VsXu + 1].FsXI;
									break;
								}
								targetEnd = targetBlockEnd.FsXI;
								targetEnd.ysXL++;
								break;
							}
						}
					}
				}
				// An accepted run is stored in both sides' match lists, handed to both item sets
				// through JsXN, and added to the results.
				if (num5 != 0)
				{
					WsaP match = new WsaP(ComparisonState.Equal, sourceStart, sourceEnd, targetStart, targetEnd);
					sourceMatchList.LsaR(match.Hsa6, match.dsaz, match);
					targetMatchList.LsaR(match.csXl, match.XsXo, match);
					sourceItems.JsXN(match, false);
					targetItems.JsXN(match, true);
					symbolCompareResults.AddResult(match);
				}
			}
			// Sorted by source start so that ExpandMatches can walk the matches in order beside
			// the items.
			symbolCompareResults.Sort((WsaP p, WsaP p2) => (p.Hsa6 < p2.Hsa6) ? -1 : ((p.Hsa6 > p2.Hsa6) ? 1 : 0));
			this.ExpandMatches(symbolCompareResults, sourceItems, targetItems, true);
			this.ExpandMatches(symbolCompareResults, targetItems, sourceItems, false);
			// num7 and num8 carry the running character position, and num9 and num10 the line of
			// the previous match, so consecutive matches on one line continue from where the last
			// one ended.
			int num7 = 0;
			int num8 = 0;
			int num9 = -1;
			int num10 = -1;
			foreach (WsaP result in symbolCompareResults)
			{
				this.ConvertLexemBounds(sourceLines, sourceOffsets, ref result.Hsa6, ref result.dsaz, ref num7, ref num9);
				this.ConvertLexemBounds(targetLines, targetOffsets, ref result.csXl, ref result.XsXo, ref num8, ref num10);
				num9 = result.Hsa6.osXn;
				num10 = result.csXl.osXn;
			}
			sourceItems.Dispose();
			targetItems.Dispose();
			return symbolCompareResults;
		}

		/// <summary>
		/// Rewrites start and end from lexeme indexes to character positions on end's line. start
		/// takes the running position, and then the lengths of the lexemes from start's index up to
		/// end's are added, each with the ignored run before it. When end lies on a different line
		/// than currentLine, counting restarts at 0 from lexeme 0. Example: lexeme lengths 3, 1, 4
		/// with ignored runs 0, 1, 0 before them. A match of lexemes 0-2 on a fresh line gives 0-5,
		/// and a following match of lexeme 2 on that line gives 5-9.
		/// </summary>
		private void ConvertLexemBounds(List<LexemsString> lines, TextCompareEngineEx.LexemStringOffset[] offsets, ref zsX0 start, ref zsX0 end, ref int position, ref int currentLine)
		{
			int num = start.ysXL;
			start.ysXL = position;
			if (currentLine != end.osXn)
			{
				position = 0;
				num = 0;
				currentLine = end.osXn;
			}
			LexemsString lexemsString = lines[end.osXn];
			for (int i = num; i < end.ysXL; i++)
			{
				if (offsets != null)
				{
					position += offsets[end.osXn].TrailedIgnoredBounds[i].Length;
				}
				position += lexemsString[i].Length;
			}
			end.ysXL = position;
		}

		/// <summary>
		/// Finds the longest run of equal, unassigned items that starts at binaryBlock in the
		/// source and at some target item with the same key. A run cached in psXw is reused if it
		/// crosses no recorded match and all its items are still unassigned. Otherwise the cache is
		/// cleared and target candidates are read from the key's entry in isXD through the OsXs
		/// index. Returns the run length, or 0 if there is none, and caches the length, target item
		/// index and position on binaryBlock. sourceBinaryMatch receives the target item where the
		/// run begins.
		/// </summary>
		private int GetBinaryBlockMatch(TsaC<zsX0, WsaP> sourceMatchList, TsaC<zsX0, WsaP> targetMatchList, psXZ binaryBlock, NsXk sourceItems, NsXk targetItems, out psXZ sourceBinaryMatch, out psXZ sourceBlockEnd, out psXZ targetBlockEnd)
		{
			sourceBinaryMatch = null;
			sourceBlockEnd = null;
			targetBlockEnd = null;
			if (binaryBlock.psXw != 0)
			{
				WsaP previousMatch;
				WsaP nextMatch;
				sourceMatchList.Ssah(binaryBlock.FsXI, out previousMatch, out nextMatch);
				// Ssah gives the recorded matches on either side of the position; a run is
				// accepted only if it crosses neither of them.
				if ((previousMatch == null || !this.IsOverlappedMatch(binaryBlock.FsXI, binaryBlock.JsXE, previousMatch)) && (nextMatch == null || !this.IsOverlappedMatch(binaryBlock.FsXI, binaryBlock.JsXE, nextMatch)))
				{
					bool flag = true;
					for (int i = 0; i < binaryBlock.psXw; i++)
					{
						ThreadCanceler.CheckCancel();
						psXZ sourceItem = sourceItems.HsXG[binaryBlock.VsXu + i];
						psXZ targetItem = targetItems.HsXG[binaryBlock.vsXy + i];
						if (sourceItem.XsXU != ComparisonState.NotAssigned || targetItem.XsXU != ComparisonState.NotAssigned)
						{
							flag = false;
							break;
						}
						sourceBlockEnd = sourceItem;
						targetBlockEnd = targetItem;
					}
					if (flag)
					{
						sourceBinaryMatch = targetItems.HsXG[binaryBlock.vsXy];
						return binaryBlock.psXw;
					}
				}
				binaryBlock.psXw = 0;
			}
			sourceBlockEnd = null;
			targetBlockEnd = null;
			MsX4 entry;
			if (!targetItems.isXD.TryGetValue(binaryBlock.bsXW, out entry))
			{
				return 0;
			}
			int num = 0;
			IList<psXZ> sourceList = sourceItems.HsXG;
			IList<psXZ> targetList = targetItems.HsXG;
			for (int j = 0; j < entry.bsXQ; j++)
			{
				ThreadCanceler.CheckCancel();
				psXZ candidate = targetItems.HsXG[targetItems.OsXs[entry.qsXC + j]];
				if (candidate.XsXU == ComparisonState.NotAssigned)
				{
					int num2 = binaryBlock.VsXu;
					int num3 = candidate.VsXu;
					int num4 = 1;
					zsX0 sourceBound = sourceList[num2].FsXI;
					zsX0 targetBound = targetList[num3].FsXI;
					WsaP previousMatch2;
					WsaP nextMatch2;
					sourceMatchList.Ssah(sourceBound, out previousMatch2, out nextMatch2);
					if ((previousMatch2 == null || !this.IsOverlappedMatch(sourceBound, targetBound, previousMatch2)) && (nextMatch2 == null || !this.IsOverlappedMatch(sourceBound, targetBound, nextMatch2)))
					{
						num2++;
						num3++;
						// The run extends while both items are unassigned and their keys are
						// equal, and it stops at the end of either list.
						while (num2 < sourceList.Count && num3 < targetList.Count)
						{
							psXZ sourceItem2 = sourceList[num2];
							psXZ targetItem2 = targetList[num3];
							if (sourceItem2.XsXU != ComparisonState.NotAssigned || targetItem2.XsXU != ComparisonState.NotAssigned || !sourceItem2.bsXW.Equals(targetItem2.bsXW))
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
							sourceBinaryMatch = candidate;
							sourceBlockEnd = sourceList[num2 - 1];
							targetBlockEnd = targetList[num3 - 1];
						}
					}
				}
			}
			binaryBlock.psXw = num;
			if (sourceBinaryMatch != null)
			{
				binaryBlock.vsXy = sourceBinaryMatch.VsXu;
				binaryBlock.JsXE = sourceBinaryMatch.FsXI;
			}
			return num;
		}

		/// <summary>
		/// True when match lies on opposite sides of the two positions in source and in target, so
		/// accepting both would cross them. Example: a match at source 5, target 20 crosses a
		/// candidate at source 8, target 12, since 5 &lt; 8 but 20 &gt; 12.
		/// </summary>
		private bool IsOverlappedMatch(zsX0 sourceLexemBound, zsX0 targetLexemBound, WsaP match)
		{
			return (match.Hsa6 < sourceLexemBound) ? (match.csXl > targetLexemBound) : (match.csXl < targetLexemBound);
		}

		/// <summary>
		/// Fills each gap between accepted matches on one side. It collects runs of unassigned
		/// items, with one final check past the last item, and for each run finds the matches just
		/// before and after it. The span between those matches on the other side becomes the run's
		/// partner. If that span is non-empty, both are marked NotEqual; if it is empty, the run is
		/// SourceOnly or TargetOnly, depending on isSource. A new match entry for the pair is
		/// appended.
		/// </summary>
		private void ExpandMatches(SymbolCompareResults matches, NsXk sourceItems, NsXk targetItems, bool isSource)
		{
			int num = -1;
			zsX0 otherLexemBound = new zsX0(-1, -1);
			int num2 = 0;
			int i = 0;
			int num3 = 0;
			// The extra iteration at j == Length closes a run that reaches the end. It uses one
			// past the last item's position, or line MsXp at index 0 when there are no items.
			for (int j = 0; j <= sourceItems.HsXG.Length; j++)
			{
				bool flag = false;
				zsX0 right = default(zsX0);
				if (j == sourceItems.HsXG.Length)
				{
					flag = true;
					if (sourceItems.HsXG.Length == 0)
					{
						right = new zsX0(sourceItems.MsXp, 0);
					}
					else
					{
						right = sourceItems.HsXG[sourceItems.HsXG.Length - 1].FsXI;
						right.ysXL++;
					}
				}
				else
				{
					psXZ item = sourceItems.HsXG[j];
					if (item.XsXU != ComparisonState.NotAssigned)
					{
						flag = true;
						right = item.FsXI;
					}
					else if (num < 0)
					{
						num = item.VsXu;
						otherLexemBound = item.FsXI;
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
						WsaP previousMatch = null;
						WsaP nextMatch = null;
						// Both cursors only move forward, which assumes the matches are ordered
						// along this side. i finds the last match starting before the run, and
						// num3 the first match starting after it.
						while (i < matches.Count)
						{
							WsaP match = matches[i];
							if (!((isSource ? match.Hsa6 : match.csXl) < otherLexemBound))
							{
								break;
							}
							previousMatch = match;
							i++;
						}
						while (num3 < matches.Count)
						{
							WsaP match2 = matches[num3];
							if ((isSource ? match2.Hsa6 : match2.csXl) > otherLexemBound)
							{
								nextMatch = match2;
								break;
							}
							num3++;
						}
						// Partner span: from the previous match's end on the other side, or that
						// side's first item, to the next match's start there, or one past its last
						// item.
						zsX0 left = (previousMatch == null) ? ((targetItems.HsXG.Length == 0) ? new zsX0(targetItems.MsXp, 0) : targetItems.HsXG[0].FsXI) : (isSource ? previousMatch.XsXo : previousMatch.dsaz);
						zsX0 right2;
						if (nextMatch != null)
						{
							right2 = (isSource ? nextMatch.csXl : nextMatch.Hsa6);
						}
						else if (targetItems.HsXG.Length == 0)
						{
							right2 = new zsX0(targetItems.MsXp, 0);
						}
						else
						{
							right2 = targetItems.HsXG[targetItems.HsXG.Length - 1].FsXI;
							right2.ysXL++;
						}
						ComparisonState state;
						if (left != right2)
						{
							state = ComparisonState.NotEqual;
						}
						else
						{
							state = (isSource ? ComparisonState.SourceOnly : ComparisonState.TargetOnly);
						}
						for (int k = 0; k < num2; k++)
						{
							sourceItems.HsXG[k + num].XsXU = state;
						}
						// Other-side items in the half-open span from left to right2 get the same
						// state.
						for (int l = 0; l < targetItems.HsXG.Length; l++)
						{
							psXZ targetItem = targetItems.HsXG[l];
							if (targetItem.FsXI.CompareTo(left) >= 0)
							{
								if (targetItem.FsXI.CompareTo(right2) >= 0)
								{
									break;
								}
								targetItem.XsXU = state;
							}
						}
						if (isSource)
						{
							matches.AddResult(new WsaP(state, otherLexemBound, right, left, right2));
						}
						else
						{
							matches.AddResult(new WsaP(state, left, right2, otherLexemBound, right));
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
		/// Enters each line's full length, kept plus ignored characters, through BsaG, with one
		/// call per line from startLine to endLine - 1.
		/// </summary>
		private void AddLineLengths(Csak symbols, List<LexemsString> lines, TextCompareEngineEx.LexemStringOffset[] offsets, int startLine, int endLine)
		{
			for (int i = startLine; i < endLine; i++)
			{
				symbols.BsaG(lines[i].AllLength + ((offsets != null) ? offsets[i].AllLength : 0));
			}
		}

		private int GetLexemCount(List<LexemsString> lines, int startLine, int endLine)
		{
			int num = 0;
			// The end line is exclusive, so only the lines of the block are counted.
			// Reads stop at the end of the list.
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
		/// Marks every non-Equal match NotEqual over its character range on both sides, then marks
		/// ignored characters Equal, except on rows flagged in skippedLines.
		/// </summary>
		private void ApplySymbolResults(SymbolCompareResults matches, dsaf symbolBlock, TextCompareEngineEx.LexemStringOffset[] sourceOffsets, TextCompareEngineEx.LexemStringOffset[] targetOffsets, bool[] skippedLines)
		{
			foreach (WsaP match in matches)
			{
				if (match.Nsav != ComparisonState.Equal)
				{
					this.MarkRange(symbolBlock.Tsac(), match.Hsa6, match.dsaz, ComparisonState.NotEqual);
					this.MarkRange(symbolBlock.Usa5(), match.csXl, match.XsXo, ComparisonState.NotEqual);
				}
			}
			if (sourceOffsets != null)
			{
				this.MarkIgnoredSymbols(symbolBlock.Tsac(), sourceOffsets, symbolBlock.SourceStartLine, symbolBlock.SourceEndLine, skippedLines);
			}
			if (targetOffsets != null)
			{
				this.MarkIgnoredSymbols(symbolBlock.Usa5(), targetOffsets, symbolBlock.TargetStartLine, symbolBlock.TargetEndLine, skippedLines);
			}
		}

		/// <summary>
		/// skippedLines is indexed by row offset within the block, the same for both sides. For
		/// every other line, the trailing ignored run and each run before a kept lexeme are marked
		/// Equal.
		/// </summary>
		private void MarkIgnoredSymbols(Csak symbols, TextCompareEngineEx.LexemStringOffset[] offsets, int startLine, int endLine, bool[] skippedLines)
		{
			for (int i = startLine; i < endLine; i++)
			{
				if (skippedLines != null)
				{
					int index = i - startLine;
					if (index < skippedLines.Length && skippedLines[index])
					{
						continue;
					}
				}
				TextCompareEngineEx.LexemStringOffset lexemStringOffset = offsets[i];
				zsX0 left = new zsX0(i, lexemStringOffset.TrailingIgnoredBounds.StartIndex);
				zsX0 right = new zsX0(i, lexemStringOffset.TrailingIgnoredBounds.EndIndex);
				this.MarkRange(symbols, left, right, ComparisonState.Equal);
				foreach (TextCompareEngineEx.IgnoredLexemsBounds ignoredLexemsBounds in lexemStringOffset.TrailedIgnoredBounds)
				{
					left = new zsX0(i, ignoredLexemsBounds.StartIndex);
					right = new zsX0(i, ignoredLexemsBounds.EndIndex);
					this.MarkRange(symbols, left, right, ComparisonState.Equal);
				}
			}
		}

		private void MarkRange(Csak symbols, zsX0 start, zsX0 end, ComparisonState state)
		{
			for (int i = start.osXn; i <= end.osXn; i++)
			{
				int num;
				if (i == start.osXn)
				{
					num = start.ysXL;
				}
				else
				{
					num = 0;
				}
				int i2;
				if (i == end.osXn)
				{
					i2 = end.ysXL;
				}
				else
				{
					i2 = symbols.usaI(i);
				}
				for (int j = num; j < i2; j++)
				{
					symbols.fsaZ(i, j, state);
				}
			}
		}

		/// <summary>
		/// Always false, so a window is taken without a split point only when both remaining sides
		/// fit.
		/// </summary>
		private readonly bool UseFullAreaIfAnyAreLarge;

		/// <summary>
		/// Set after the first alignment report, so later mismatches on this instance are not
		/// logged again.
		/// </summary>
		private bool isExplored;

		private bool ignoreWhitespaces;

		private bool ignoreNewLines;

		private bool ignoreCase;

		private SymbolComparisonType symbolComparison;

		private bool ignoreComments;

		private int maxCompareArea;

		private int maxSymbolsToCompare;

		private bool findSimilarLines;

		private bool useQuickSimilarFinding;

		/// <summary>
		/// One shared empty instance is inserted for every placeholder line.
		/// </summary>
		private readonly LexemsString emptyLexemsString = new LexemsString();

		/// <summary>
		/// Placeholder offsets have a zero-length trailing run and no runs before lexemes, so
		/// AllLength is 0.
		/// </summary>
		private readonly TextCompareEngineEx.LexemStringOffset emptyLexemStringOffset = new TextCompareEngineEx.LexemStringOffset(new TextCompareEngineEx.IgnoredLexemsBounds(), new TextCompareEngineEx.IgnoredLexemsBounds[0]);

		/// <summary>
		/// A run of ignored characters in an original line, given by start position and length;
		/// EndIndex is exclusive.
		/// </summary>
		public struct IgnoredLexemsBounds
		{
			public IgnoredLexemsBounds(int startIndex, int length)
			{
				this.startIndex = startIndex;
				this.length = length;
			}

			public readonly int Length => this.length;

			internal readonly int StartIndex => this.startIndex;

			internal int EndIndex => this.StartIndex + this.Length;

			private readonly int startIndex;

			private readonly int length;
		}

		/// <summary>
		/// Ignored text of one line after stripping. TrailedIgnoredBounds holds, for each kept
		/// lexeme in order, the run just before it, and TrailingIgnoredBounds holds the run after
		/// the last kept lexeme.
		/// </summary>
		public class LexemStringOffset
		{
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
			/// Total ignored characters on the line. Adding it to the kept lexemes' length gives
			/// the original line length.
			/// </summary>
			public int AllLength
			{
				get
				{
					TextCompareEngineEx.IgnoredLexemsBounds trailingIgnoredBounds = this.TrailingIgnoredBounds;
					int num = trailingIgnoredBounds.Length;
					foreach (TextCompareEngineEx.IgnoredLexemsBounds ignoredLexemsBounds in this.TrailedIgnoredBounds)
					{
						num += ignoredLexemsBounds.Length;
					}
					return num;
				}
			}

			private readonly TextCompareEngineEx.IgnoredLexemsBounds trailingIgnoredBounds;

			private readonly TextCompareEngineEx.IgnoredLexemsBounds[] trailedIgnoredBounds;
		}

		/// <summary>
		/// One row of the mapping from CompareTextsInternal: the row's raw state and the source and
		/// target line indexes the row starts at.
		/// </summary>
		[DebuggerDisplay("{State} {SourceIndex}-{TargetIndex}")]
		protected struct MappedLine
		{
			public MappedLine(ComparisonState state, int sourceIndex, int targetIndex)
			{
				this.State = state;
				this.SourceIndex = sourceIndex;
				this.TargetIndex = targetIndex;
			}

			public ComparisonState State { get; private set; }

			public int SourceIndex { get; private set; }

			public int TargetIndex { get; private set; }
		}

		/// <summary>
		/// Line ranges of a conflict block found unchanged on both sides. Pairs are ordered by
		/// source scope and then by target scope, and two pairs are equal when that ordering says
		/// so.
		/// </summary>
		private class ConflictBlockPair : IComparable<TextCompareEngineEx.ConflictBlockPair>, IEquatable<TextCompareEngineEx.ConflictBlockPair>
		{
			public ConflictBlockPair(int startSourceIndex, int endSourceIndex, int startTargetIndex, int endTargetIndex)
			{
				// An end before its start is raised to the start, so a scope never has a negative
				// length.
				if (endSourceIndex < startSourceIndex)
				{
					endSourceIndex = startSourceIndex;
				}
				if (endTargetIndex < startTargetIndex)
				{
					endTargetIndex = startTargetIndex;
				}
				this.SourceScope = new BlockScope(startSourceIndex, endSourceIndex, default(bool?));
				this.TargetScope = new BlockScope(startTargetIndex, endTargetIndex, default(bool?));
			}

			public BlockScope SourceScope { get; private set; }

			public BlockScope TargetScope { get; private set; }

			public int CompareTo(TextCompareEngineEx.ConflictBlockPair other)
			{
				int num = this.SourceScope.CompareTo(other.SourceScope);
				if (num == 0)
				{
					num = this.TargetScope.CompareTo(other.TargetScope);
				}
				return num;
			}

			public bool Equals(TextCompareEngineEx.ConflictBlockPair other)
			{
				return this.CompareTo(other) == 0;
			}
		}
	}
}
