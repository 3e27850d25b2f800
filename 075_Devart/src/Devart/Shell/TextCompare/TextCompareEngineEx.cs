/*
 * Compares two texts line by line and then, optionally, symbol by symbol. A fast path handles
 * texts that are null, empty or start with '\0'. Otherwise each text is parsed into lines of
 * lexemes, and ignored lexemes are optionally cut out while their character spans are recorded.
 * The lines are then fed in windows of MaxCompareArea lines to the derived engine's
 * CompareTextsInternal, and the window results are stitched together at a stable cut point near
 * each window's end. Adjacent redactions are then merged, ignored lines are trimmed off changed
 * blocks, and redactions are decomposed into matched and changed lexeme runs whose columns are
 * mapped back to characters.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.Shell.Interfaces;


namespace Devart.Shell.TextCompare
{
	public abstract class TextCompareEngineEx : ITextCompareEngineEx
	{
		private bool ignoreCase;

		private bool ignoreSpaces;
		private bool ignoreNewLines;
		private SymbolComparisonType symbolComparison;
		private bool ignoreComments;
		private int maxCompareArea;
		private int maxSymbolsToCompare;
		private bool findSimilarLines;
		private bool useQuickSimilarFinding;
		/// <summary>
		/// When true, the final window starts as soon as either side has fewer than MaxCompareArea
		/// lines left; when false, both sides must.
		/// </summary>
		private readonly bool compareLastAreasEntirely;
		/// <summary>
		/// Share of a window, at its tail, searched for a realignment point; with the default
		/// 2000-line window this is 100 lines.
		/// </summary>
		private const double EdgeAreaRatio = 0.05;

		public virtual TextEngineCaps Capabilities
		{
			get
			{
				// The base engine reports only these three flags; the property is virtual so
				// derived engines can report more.
				return TextEngineCaps.CanProcessLines |
					   TextEngineCaps.CanProcessSymbols |
					   TextEngineCaps.HasOptionIgnoreCase;
			}
		}

		public abstract string Id { get; }
		public abstract string Name { get; }

		public bool IgnoreSpaces
		{
			get { return ignoreSpaces; }
			set { ignoreSpaces = value; }
		}

		public bool IgnoreNewLines
		{
			get { return ignoreNewLines; }
			set { ignoreNewLines = value; }
		}

		public bool IgnoreCase
		{
			get { return ignoreCase; }
			set { ignoreCase = value; }
		}

		public SymbolComparisonType SymbolComparison
		{
			get { return symbolComparison; }
			set { symbolComparison = value; }
		}

		public bool IgnoreComments
		{
			get { return ignoreComments; }
			set { ignoreComments = value; }
		}

		public int MaxCompareArea
		{
			get { return maxCompareArea; }
			set { maxCompareArea = value; }
		}

		public int MaxSymbolsToCompare
		{
			get { return maxSymbolsToCompare; }
			set { maxSymbolsToCompare = value; }
		}

		public bool FindSimilarLines
		{
			get { return findSimilarLines; }
			set { findSimilarLines = value; }
		}

		public bool UseQuickSimilarFinding
		{
			get { return useQuickSimilarFinding; }
			set { useQuickSimilarFinding = value; }
		}

		/// <summary>
		/// Any SymbolComparison other than None reads as true; setting true always selects
		/// Decomposition, replacing any other non-None value.
		/// </summary>
		public bool SymbolPrecision
		{
			get { return SymbolComparison != SymbolComparisonType.None; }
			set
			{
				if (value)
					SymbolComparison = SymbolComparisonType.Decomposition;
				else
					SymbolComparison = SymbolComparisonType.None;
			}
		}

		/// <summary>
		/// Default limits are a 2000-line comparison window and 1500 lexemes per side before symbol
		/// decomposition falls back to line-by-line pairing.
		/// </summary>
		public TextCompareEngineEx(bool compareLastAreasEntirely)
		{
			this.compareLastAreasEntirely = compareLastAreasEntirely;

			MaxCompareArea = 2000;
			MaxSymbolsToCompare = 1500;
		}

		/// <summary>
		/// Lets the engine display as its Name wherever ToString is used.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		public ITextCompareResults CompareTexts(string sourceText, string targetText)
		{
			// Null parsers make ParseText fall back to a new TextLexicalParser for each side.
			return CompareTexts(sourceText, targetText, null, null);
		}

		public ITextCompareResults CompareTexts(string sourceText, string targetText, ILexicalParser sourceLexicalParser, ILexicalParser targetLexicalParser)
		{
			// A null result means the fast path did not apply, so the full parse-and-compare runs.
			ITextCompareResults results = GetSimpleComparisonResults(sourceText, targetText);
			if (results == null)
				results = CompareParsedTexts(sourceText, targetText, sourceLexicalParser, targetLexicalParser);

			return results;
		}

		/// <summary>
		/// The base engine has no control of its own; the method is virtual so derived engines can
		/// supply one.
		/// </summary>
		public virtual ITextCompareControl CreateCompareControl()
		{
			throw new System.NotSupportedException();
		}

		public void RunCommandLine(string commandLineFormat, string filePath1, string filePath2, string title1, string title2)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Derived engines compare one window whose lines are numbered from zero; the caller shifts
		/// the returned blocks and mapping to absolute lines. The mapping, which may be null, has
		/// one entry per source line of the window: a negative MappedLine is treated as unmatched,
		/// any other value as a window-relative target line.
		/// </summary>
		protected abstract ITextCompareResults CompareTextsInternal(List<LexemsString> sourceText, List<LexemsString> targetText, out LineMapping[] modifiedLineMapping);

		/// <summary>
		/// Compares each structure scope separately and stores the result on the item; scope lines
		/// run from StartLine inclusive to EndLine exclusive, because the count passed to Join is
		/// EndLine minus StartLine.
		/// </summary>
		public void CompareTexts(string[] sourceLines, string[] targetLines, List<StructureResult> structureResults, ILexicalParser sourceLexicalParser, ILexicalParser targetLexicalParser)
		{
			foreach (StructureResult item in structureResults)
			{
				string sourceText = string.Join(System.Environment.NewLine, sourceLines, item.SourceScope.StartLine, item.SourceScope.EndLine - item.SourceScope.StartLine);
				string targetText = string.Join(System.Environment.NewLine, targetLines, item.TargetScope.StartLine, item.TargetScope.EndLine - item.TargetScope.StartLine);
				// The fast path is tried only when there is a single scope, so the early return
				// cannot skip other items.
				if (structureResults.Count == 1)
				{
					item.Results = GetSimpleComparisonResults(sourceText, targetText);
					if (item.Results != null)
						return;
				}

				// An empty scope is passed as null so that ParseText returns an empty line list
				// instead of parsing a joined empty string.
				string sourceNotNull = item.SourceScope.EndLine == item.SourceScope.StartLine ? null : sourceText;
				string targetNotNull = item.TargetScope.EndLine == item.TargetScope.StartLine ? null : targetText;

				item.Results = CompareParsedTexts(sourceNotNull, targetNotNull, sourceLexicalParser, targetLexicalParser);
			}
		}

		/// <summary>
		/// Windowed comparison; the result blocks carry absolute line numbers in the cut line lists
		/// ss and ts.
		/// </summary>
		internal ITextCompareResults CompareParsedTexts(string sourceText, string targetText, ILexicalParser sourceLexicalParser, ILexicalParser targetLexicalParser)
		{
			TextBlockList results = new TextBlockList();
			List<LexemsString> ss = ParseText(sourceText, sourceLexicalParser);
			List<LexemsString> ts = ParseText(targetText, targetLexicalParser);
			LineSegments[] sourceOffsets = null;
			LineSegments[] targetOffsets = null;
			// Offsets stay null unless cutting ran, and every later consumer checks for null
			// before using them.
			if (IgnoreComments || IgnoreSpaces || IgnoreNewLines)
			{
				ss = CutText(ss, out sourceOffsets);
				ts = CutText(ts, out targetOffsets);
			}

			int sourceIndex = 0;
			int targetIndex = 0;
			int atEdgesHeight = (int)(MaxCompareArea * EdgeAreaRatio);
			// Indexed by absolute source line; each window overwrites it from its own start, so
			// entries from a previous window beyond the new start are replaced.
			int[] modifiedLineMapping = null;
			while (true)
			{
				// Example: 4500 source lines, sourceIndex 3000, leaving 1500, which is fewer than
				// 2000, so the source side sees its end.
				bool seeEdgeSource = ss.Count - sourceIndex < MaxCompareArea;
				bool seeEdgeTarget = ts.Count - targetIndex < MaxCompareArea;
				bool reachedEnd = compareLastAreasEntirely ? seeEdgeSource || seeEdgeTarget : seeEdgeSource && seeEdgeTarget;
				// A side that sees its edge, or any side in the final window, takes all its
				// remaining lines; otherwise it takes a full window.
				int sourceAreaSize = reachedEnd || seeEdgeSource ? ss.Count - sourceIndex : MaxCompareArea;
				int targetAreaSize = reachedEnd || seeEdgeTarget ? ts.Count - targetIndex : MaxCompareArea;
				List<LexemsString> sourcePart = GetPart(ss, sourceIndex, sourceAreaSize);
				List<LexemsString> targetPart = GetPart(ts, targetIndex, targetAreaSize);

				// Only happens after the final window has consumed everything, because the final
				// window skips realignment and advances both indexes by its whole size.
				if (sourcePart.Count == 0 && targetPart.Count == 0)
					break;
				LineMapping[] localMapping;
				ITextCompareResults localResult = CompareTextsInternal(sourcePart, targetPart, out localMapping);

				if (localMapping != null)
				{
					// Resizing a null array creates it; the array is cut or extended to end
					// exactly at this window's last source line.
					Array.Resize(ref modifiedLineMapping, sourceIndex + localMapping.Length);
					for (int i = 0; i < localMapping.Length; i++)
					{
						int mapping = localMapping[i].MappedLine;
						if (mapping >= 0)
							mapping += targetIndex;

						modifiedLineMapping[i + sourceIndex] = mapping;
					}
				}

				// A value of -1 means no cut point was chosen, so the index advances by the whole
				// window size.
				int sourceCorrection = -1;
				int targetCorrection = -1;

				// For a non-final window, the tail blocks are unreliable because lines past the
				// window were not seen. A cut point is therefore chosen in the tail zone, the
				// blocks after it are dropped, and the next window starts there so those lines are
				// compared again.
				if (!reachedEnd)
				{
					ITextBlock towardBlock = null;
					// The tail zone starts 100 lines before the window end (1900 by default). A
					// side whose window already reaches its end uses zone start 0, so its whole
					// window counts.
					var firstEdgeHSource = seeEdgeSource ? 0 : MaxCompareArea - atEdgesHeight;
					var firstEdgeHTarget = seeEdgeTarget ? 0 : MaxCompareArea - atEdgesHeight;

					int added = 0;
					// Scans backwards and stops at the first block that ends before the zone on
					// both sides.
					for (int i = localResult.Count - 1; i >= 0; i--)
					{
						ITextBlock textBlock = localResult[i];
						if (textBlock.SourceEndLine < firstEdgeHSource && textBlock.TargetEndLine < firstEdgeHTarget)
							break;
						// Picks the longest identical block in the zone, keeping the later one on
						// ties. Every block after it is dropped, and the next window starts right
						// after its end, e.g. an end at 1950/1940 moves the indexes by 1950 and
						// 1940.
						if (textBlock.State == ComparisonState.Identical)
						{
							int newAdded = textBlock.SourceEndLine - textBlock.SourceStartLine;
							if (newAdded > added)
							{
								added = newAdded;

								for (int j = localResult.Count - 1; j > i; j--)
									localResult.RemoveAt(j);

								sourceCorrection = textBlock.SourceEndLine;
								targetCorrection = textBlock.TargetEndLine;
							}
						}
						else if (textBlock.State == ComparisonState.Redaction && added == 0 && towardBlock == null)
						{
							towardBlock = textBlock;

							for (int j = localResult.Count - 1; j > i; j--)
								localResult.RemoveAt(j);

							if (localMapping != null)
							{
								// Walks the redaction's source lines backwards inside the zone. At
								// each mapped line it sets the cut right after that line and its
								// target line, then keeps going while the line is a non-anchor
								// whose target line lies in the target zone.
								for (int j = textBlock.SourceEndLine - 1; j >= textBlock.SourceStartLine; j--)
								{
									if (j < firstEdgeHSource)
										break;

									var oo = localMapping[j];
									if (oo.MappedLine >= 0)
									{
										sourceCorrection = j + 1;
										targetCorrection = oo.MappedLine + 1;
										bool modified = !oo.IsAnchor && targetCorrection > firstEdgeHTarget;
										if (!modified)
											break;
									}
								}
							}
						}
					}

					// Fallback when a redaction was chosen but no mapped line gave a cut point.
					if (towardBlock != null)
					{
						if (sourceCorrection == -1 && targetCorrection == -1)
						{
							int max = MaxCompareArea - atEdgesHeight;
							var b1 = towardBlock.SourceStartLine > max;
							var b2 = towardBlock.TargetStartLine > max;

							bool useStart;
							// The block starts inside the zone on both sides, so it is dropped and
							// the next window begins at its start to recompare it whole.
							if (b1 && b2)
							{
								localResult.Remove(towardBlock);
								useStart = true;
							}
							else if (!b1 && !b2)
							{
								towardBlock.SourceEndLine = System.Math.Max(towardBlock.SourceStartLine,
															towardBlock.SourceEndLine - atEdgesHeight);
								towardBlock.TargetEndLine = System.Math.Max(towardBlock.TargetStartLine,
															towardBlock.TargetEndLine - atEdgesHeight);
								var state = ComparisonState.None;
								if (towardBlock.TargetStartLine == towardBlock.TargetEndLine)
									state = ComparisonState.Removed;
								else if (towardBlock.SourceStartLine == towardBlock.SourceEndLine)
									state = ComparisonState.Added;
								// A side shrunk to nothing turns the block into a plain Removed or
								// Added block; after the removals above, it is the last block in
								// the list.
								if (state != ComparisonState.None)
									localResult[localResult.Count - 1] = new DiffBlock(state,
																			   towardBlock.SourceStartLine,
																			   towardBlock.SourceEndLine,
																			   towardBlock.TargetStartLine,
																			   towardBlock.TargetEndLine);
								useStart = false;
							}
							else
								useStart = false;
							sourceCorrection = useStart ? towardBlock.SourceStartLine : towardBlock.SourceEndLine;
							targetCorrection = useStart ? towardBlock.TargetStartLine : towardBlock.TargetEndLine;
						}
					}
				}

				// Window blocks are shifted in place to absolute line numbers before they are
				// collected.
				foreach (ITextBlock block in localResult)
				{
					block.SourceStartLine += sourceIndex;
					block.SourceEndLine += sourceIndex;
					block.TargetStartLine += targetIndex;
					block.TargetEndLine += targetIndex;

					results.Add(block);
				}

				sourceIndex += (sourceCorrection >= 0 ? sourceCorrection : sourceAreaSize);
				targetIndex += (targetCorrection >= 0 ? targetCorrection : targetAreaSize);
			}

			// Runs before trimming and symbol precision, so those steps see one block per run of
			// adjacent redactions.
			GroupResults(results);

			// Trimming is skipped when only IgnoreSpaces is set; whenever it runs, CutText has run
			// too, so the offsets are non-null.
			if (IgnoreComments || IgnoreNewLines)
				AddCutOffs(results, ss, ts, sourceOffsets, targetOffsets);

			if (SymbolPrecision)
				PerformSymbolPrecision(results, ss, ts, sourceOffsets, targetOffsets, modifiedLineMapping);

			return results;
		}

		/// <summary>
		/// True for null, empty, or any string whose first character is '\0'.
		/// </summary>
		bool IsNewLineLexem(string lexem)
		{
			return String.IsNullOrEmpty(lexem) || lexem.Length > 0 && lexem[0] == '\0';
		}

		/// <summary>
		/// Writes the engine's options into the parser's Options object, so a parser passed in by
		/// the caller is changed as well. A null text gives an empty list.
		/// </summary>
		private List<LexemsString> ParseText(string text, ILexicalParser lexicalParser)
		{
			List<LexemsString> result = new List<LexemsString>();

			if (lexicalParser == null)
				lexicalParser = new TextLexicalParser();

			if (text != null)
			{
				lexicalParser.Options.IgnoreCase = IgnoreCase;

				// Space, new-line and symbol options apply only to text-parser options, and
				// IgnoreComments only to code-parser options; other parsers receive only
				// IgnoreCase.
				TextLexicalParserOptions textLexicalParserOptions = lexicalParser.Options as TextLexicalParserOptions;
				if (textLexicalParserOptions != null)
				{
					textLexicalParserOptions.IgnoreSpaces = IgnoreSpaces;
					textLexicalParserOptions.IgnoreNewLines = IgnoreNewLines;
					textLexicalParserOptions.SymbolComparison = SymbolComparison;

					CodeLexicalParserOptions codeLexicalParserOptions = textLexicalParserOptions as CodeLexicalParserOptions;
					if (codeLexicalParserOptions != null)
						codeLexicalParserOptions.IgnoreComments = IgnoreComments;
				}

				result = lexicalParser.Parse(text);
			}

			return result;
		}

		/// <summary>
		/// Drops every lexeme of type Ignore from each line and records where the dropped
		/// characters were. Gaps hold one segment per kept lexeme: the ignored run just before it,
		/// possibly of length zero. This one-to-one order is what CorrectByLines relies on. The
		/// header segment is the ignored run after the last kept lexeme. Example: lexemes "  ",
		/// "a", " ", "b", " " of lengths 2,1,1,1,1 give the gaps (0,2) and (3,1) and the header
		/// (5,1).
		/// </summary>
		private List<LexemsString> CutText(List<LexemsString> source, out LineSegments[] offsets)
		{
			List<LexemsString> result = new List<LexemsString>();
			offsets = new LineSegments[source.Count];
			for (int i = 0; i < source.Count; i++)
			{
				LexemsString lexemsstring = source[i];
				List<LexemItem> lexemes = new List<LexemItem>();
				List<Segment> stripped = new List<Segment>();
				int strippedStart = -1;
				int offset = 0;
				for (int j = 0; j < lexemsstring.Length; j++)
				{
					LexemItem lexemItem = lexemsstring[j];
					bool ws = lexemItem.Type == LexemType.Ignore;

					if (ws)
					{
						if (strippedStart < 0)
							strippedStart = offset;
					}
					else
					{
						if (strippedStart < 0)
							strippedStart = offset;

						stripped.Add(new Segment(strippedStart, offset - strippedStart));
						strippedStart = -1;
						lexemes.Add(lexemItem);
					}

					offset += lexemItem.Length;
				}

				result.Add(new LexemsString(lexemes.ToArray()));
				if (strippedStart < 0)
					strippedStart = offset;

				offsets[i] = new LineSegments(new Segment(strippedStart, offset - strippedStart), stripped.ToArray());
			}

			return result;
		}

		/// <summary>
		/// Character spans that CutText removed from one line.
		/// </summary>
		public class LineSegments
		{
			private Segment header;
			private Segment[] gaps;

			public LineSegments(Segment header, Segment[] gaps)
			{
				this.header = header;
				this.gaps = gaps;
			}

			public Segment Header()
			{
				return header;
			}

			public Segment[] Gaps()
			{
				return gaps;
			}

			/// <summary>
			/// Total number of ignored characters removed from the line.
			/// </summary>
			public int GetTotalLength()
			{
				int r = Header().GetLength();
				foreach (Segment x in Gaps())
					r += x.GetLength();

				return r;
			}
		}

		/// <summary>
		/// A character span on one line, given as start offset and length; GetEnd is exclusive.
		/// </summary>
		public struct Segment
		{
			private int offset;
			private int length;

			public Segment(int offset, int length)
			{
				this.offset = offset;
				this.length = length;
			}

			internal int GetStart()
			{
				return offset;
			}

			internal int GetEnd()
			{
				return offset + length;
			}

			public int GetLength()
			{
				return length;
			}
		}

		/// <summary>
		/// One source line's result from CompareTextsInternal. An anchor line ends the backward
		/// cut-point walk in CompareParsedTexts.
		/// </summary>
		protected struct LineMapping
		{
			public bool IsAnchor;
			public int MappedLine;

			public LineMapping(bool isAnchor, int mappedLine)
			{
				this.IsAnchor = isAnchor;
				this.MappedLine = mappedLine;
			}
		}

		/// <summary>
		/// Trims ignored lines off the changed sides of blocks and then drops or retypes the blocks
		/// that are left empty.
		/// </summary>
		void AddCutOffs(TextBlockList results, List<LexemsString> sourceLines, List<LexemsString> targetLines, LineSegments[] sourceOffsets, LineSegments[] targetOffsets)
		{
			for (int i = 0; i < results.Count; i++)
			{
				ITextBlock textBlock = results[i];

				// A TrimBlock call that inserts before the block advances i through ref, so the
				// second call still finds the same block at results[i].
				if (textBlock.State == ComparisonState.Removed || textBlock.State == ComparisonState.Redaction)
					TrimBlock(results, sourceLines, sourceOffsets, true, ref i);

				if (textBlock.State == ComparisonState.Added || textBlock.State == ComparisonState.Redaction)
					TrimBlock(results, targetLines, targetOffsets, false, ref i);
			}

			int index = 0;
			while (index < results.Count)
			{
				ITextBlock textBlock = results[index];
				// Blocks empty on both sides after trimming are removed.
				if (textBlock.SourceStartLine == textBlock.SourceEndLine && textBlock.TargetStartLine == textBlock.TargetEndLine)
				{
					results.RemoveAt(index);
					continue;
				}

				// A redaction left with one empty side becomes a plain Added or Removed block.
				if (textBlock.State == ComparisonState.Redaction)
				{
					ComparisonState state = ComparisonState.None;
					if (textBlock.SourceStartLine == textBlock.SourceEndLine)
						state = ComparisonState.Added;
					else if (textBlock.TargetStartLine == textBlock.TargetEndLine)
						state = ComparisonState.Removed;

					if (state != ComparisonState.None)
						results[index] = new DiffBlock(state, textBlock.SourceStartLine, textBlock.SourceEndLine, textBlock.TargetStartLine, textBlock.TargetEndLine);
				}

				index++;
			}
		}

		/// <summary>
		/// Moves ignored lines at either end of one side of a block into Identical blocks placed
		/// before and after it; on the other side those new blocks are zero-width.
		/// </summary>
		void TrimBlock(TextBlockList results, List<LexemsString> lines, LineSegments[] offsets, bool isSource, ref int index)
		{
			ITextBlock textBlock = results[index];
			int start;
			int end;
			if (isSource)
			{
				start = textBlock.SourceStartLine;
				end = textBlock.SourceEndLine;
			}
			else
			{
				start = textBlock.TargetStartLine;
				end = textBlock.TargetEndLine;
			}

			int newStart;
			int newEnd;
			GetTrimmedRange(lines, offsets, start, end, out newStart, out newEnd);

			if (newStart != start)
			{
				results.Insert(index, new DiffBlock(ComparisonState.Identical, textBlock.SourceStartLine, isSource ? newStart : textBlock.SourceStartLine, textBlock.TargetStartLine, isSource ? textBlock.TargetStartLine : newStart));
				// Keeps index pointing at the block being trimmed, so the trailing insert lands
				// right after it.
				index++;
			}

			if (newEnd != end)
				results.Insert(index + 1, new DiffBlock(ComparisonState.Identical, isSource ? newEnd : textBlock.SourceEndLine, textBlock.SourceEndLine, isSource ? textBlock.TargetEndLine : newEnd, textBlock.TargetEndLine));

			if (isSource)
			{
				textBlock.SourceStartLine = newStart;
				textBlock.SourceEndLine = newEnd;
			}
			else
			{
				textBlock.TargetStartLine = newStart;
				textBlock.TargetEndLine = newEnd;
			}
		}

		/// <summary>
		/// Leading lines are trimmed while they are whitespace-only or ignored, but the start moves
		/// only once an ignored line has been seen. Whitespace lines just before the first ignored
		/// line go with it, and a run of plain whitespace lines with no ignored line stays.
		/// Example: whitespace, ignored, code gives newStart = start + 2. The end is trimmed the
		/// same way from the back.
		/// </summary>
		void GetTrimmedRange(List<LexemsString> lines, LineSegments[] offsets, int start, int end, out int newStart, out int newEnd)
		{
			newStart = start;
			bool found = false;
			for (int i = start; i < end; i++)
			{
				bool ignored = IsIgnoredLine(lines[i], offsets[i]);
				found |= ignored;
				if (!IsWhitespaceLine(lines[i]) && !ignored)
					break;

				if (found)
					newStart = i + 1;
			}

			newEnd = end;
			// Everything was trimmed, so the end stays put and the range becomes empty at end.
			if (newStart == end)
				return;

			found = false;
			for (int i = end - 1; i >= start; i--)
			{
				bool ignored = IsIgnoredLine(lines[i], offsets[i]);
				found |= ignored;
				if (!IsWhitespaceLine(lines[i]) && !ignored)
					break;

				if (found)
					newEnd = i;
			}
		}

		/// <summary>
		/// Only lines with no lexemes, or a single Eof lexeme, qualify. With IgnoreNewLines they
		/// always do; otherwise only if CutText removed characters from them, so a line empty in
		/// the text itself is not ignored.
		/// </summary>
		bool IsIgnoredLine(LexemsString line, LineSegments segments)
		{
			if (line.Length == 0 || line.Length == 1 && line[0].IsEof)
			{
				if (!IgnoreNewLines)
					return segments.GetTotalLength() != 0;

				return true;
			}

			return false;
		}

		/// <summary>
		/// A line with no lexemes counts as whitespace.
		/// </summary>
		bool IsWhitespaceLine(LexemsString line)
		{
			foreach (LexemItem lexemItem in line)
			{
				if (!lexemItem.IsWhitespace)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Copies lines start to start+length-1; the window sizes computed by the caller never
		/// exceed the remaining lines.
		/// </summary>
		List<LexemsString> GetPart(List<LexemsString> lines, int start, int length)
		{
			if (start + length > lines.Count)
				throw new ArgumentOutOfRangeException("start || length");

			List<LexemsString> result = new List<LexemsString>();
			for (int i = start; i < start + length; i++)
				result.Add(lines[i]);

			return result;
		}

		/// <summary>
		/// Merges each run of consecutive Redaction blocks into one ModifiedDiffBlock from the
		/// first block's starts to the last block's ends. Example: 3-5/3-4 followed by 5-7/4-6
		/// becomes 3-7/3-6. If the run's first block is already a ModifiedDiffBlock it is extended
		/// in place; otherwise a new one replaces it.
		/// </summary>
		void GroupResults(TextBlockList results)
		{
			int index = 0;
			bool previousModified = false;
			ModifiedDiffBlock group = null;
			while (index < results.Count)
			{
				ITextBlock textBlock = results[index];
				ModifiedDiffBlock modifiedBlock = textBlock as ModifiedDiffBlock;
				bool isModified = textBlock.State == ComparisonState.Redaction;
				if (isModified && previousModified)
				{
					if (group == null)
					{
						ITextBlock previous = results[index - 1];
						group = new ModifiedDiffBlock(previous.SourceStartLine, previous.SourceStartLine, previous.TargetStartLine, previous.TargetStartLine);
						results[index - 1] = group;
					}

					group.SourceEndLine = textBlock.SourceEndLine;
					group.TargetEndLine = textBlock.TargetEndLine;
					results.RemoveAt(index);
				}
				else
				{
					index++;
					group = modifiedBlock;
				}

				previousModified = isModified;
			}
		}

		ITextCompareResults GetSimpleComparisonResults(string sourceText, string targetText)
		{
			TextBlockList results = null;
			if (IsNewLineLexem(sourceText))
			{
				results = new TextBlockList();
				if (IsNewLineLexem(targetText))
					results.Add(new DiffBlock(ComparisonState.Identical, 0, 1, 0, 1));
				else
				{
					string[] lines = StringSplitHelper.GetLines(targetText);
					if (IsNewLineLexem(lines[lines.Length - 1]))
						results.Add(new DiffBlock(ComparisonState.Added, 0, 0, 0, lines.Length - 1));
					else
						results.Add(new DiffBlock(ComparisonState.Added, 0, 1, 0, lines.Length));
				}
			}
			else if (IsNewLineLexem(targetText))
			{
				results = new TextBlockList();
				string[] lines = StringSplitHelper.GetLines(sourceText);
				if (IsNewLineLexem(lines[lines.Length - 1]))
					results.Add(new DiffBlock(ComparisonState.Removed, 0, lines.Length - 1, 0, 0));
				else
					results.Add(new DiffBlock(ComparisonState.Removed, 0, lines.Length, 0, 1));
			}

			return results;
		}

		/// <summary>
		/// Replaces each Redaction block with a ModifiedDiffBlock whose symbol maps mark the
		/// changed characters. The lexeme counts of both sides decide whether the whole block is
		/// decomposed at once, or its lines are paired one by one, the j-th source line with the
		/// j-th target line.
		/// </summary>
		protected virtual void PerformSymbolPrecision(ITextCompareResults results, List<LexemsString> sourceLines, List<LexemsString> targetLines, LineSegments[] sourceOffsets, LineSegments[] targetOffsets, int[] modifiedLineMapping)
		{
			for (int i = 0; i < results.Count; i++)
			{
				ITextBlock textBlock = results[i];

				if (textBlock.State == ComparisonState.Redaction)
				{
					int sourceCount = CountSymbols(sourceLines, textBlock.SourceStartLine, textBlock.SourceEndLine);
					int targetCount = CountSymbols(targetLines, textBlock.TargetStartLine, textBlock.TargetEndLine);

					ModifiedDiffBlock textBlock2 = new ModifiedDiffBlock(textBlock);
					results[i] = textBlock2;

					DiffBlockList modifications;
					if (sourceCount <= MaxSymbolsToCompare && targetCount <= MaxSymbolsToCompare)
					{
						modifications = GetDecomposition(textBlock2.SourceStartLine, textBlock2.SourceEndLine, sourceLines, textBlock2.TargetStartLine, textBlock2.TargetEndLine, targetLines, sourceOffsets, targetOffsets);
					}
					else
					{
						// Lines of the longer side that have no partner become whole-line changes
						// against an empty point at the other side's block end. A pair with a line
						// longer than the limit becomes a whole-line change, and any other pair is
						// decomposed on its own.
						int sourceLength = textBlock2.SourceEndLine - textBlock2.SourceStartLine;
						int targetLength = textBlock2.TargetEndLine - textBlock2.TargetStartLine;
						int length = System.Math.Max(sourceLength, targetLength);

						modifications = new DiffBlockList();
						TextPosition sourceEnd = new TextPosition(textBlock2.SourceEndLine, 0);
						TextPosition targetEnd = new TextPosition(textBlock2.TargetEndLine, 0);

						for (int j = 0; j < length; j++)
						{
							LexemsString sourceLexemsString = (j < sourceLength) ? sourceLines[textBlock2.SourceStartLine + j] : null;
							LexemsString targetLexemsString = (j < targetLength) ? targetLines[textBlock2.TargetStartLine + j] : null;

							if (j >= sourceLength)
								modifications.Add(new BlockInfo(ComparisonState.Redaction, sourceEnd, sourceEnd, new TextPosition(textBlock2.TargetStartLine + j, 0), new TextPosition(textBlock2.TargetStartLine + j, targetLexemsString.AllLength)));
							else if (j >= targetLength)
								modifications.Add(new BlockInfo(ComparisonState.Redaction, new TextPosition(textBlock2.SourceStartLine + j, 0), new TextPosition(textBlock2.SourceStartLine + j, sourceLexemsString.AllLength), targetEnd, targetEnd));
							else if (sourceLexemsString.AllLength > MaxSymbolsToCompare || targetLexemsString.AllLength > MaxSymbolsToCompare)
								modifications.Add(new BlockInfo(ComparisonState.Redaction, new TextPosition(textBlock2.SourceStartLine + j, 0), new TextPosition(textBlock2.SourceStartLine + j, sourceLexemsString.AllLength), new TextPosition(textBlock2.TargetStartLine + j, 0), new TextPosition(textBlock2.TargetStartLine + j, targetLexemsString.AllLength)));
							else
								modifications.AddRange(GetDecomposition(textBlock2.SourceStartLine + j, textBlock2.SourceStartLine + j + 1, sourceLines, textBlock2.TargetStartLine + j, textBlock2.TargetStartLine + j + 1, targetLines, sourceOffsets, targetOffsets));
						}
					}

					// Line lengths must be in the maps before CorrectGroupping sets states inside
					// them.
					CorrectLineLength(textBlock2.SourceSymbols(), sourceLines, sourceOffsets, textBlock2.SourceStartLine, textBlock2.SourceEndLine);
					CorrectLineLength(textBlock2.TargetSymbols(), targetLines, targetOffsets, textBlock2.TargetStartLine, textBlock2.TargetEndLine);
					CorrectGroupping(modifications, textBlock2, sourceOffsets, targetOffsets);
				}
			}
		}

		/// <summary>
		/// Finds matching runs of lexemes between two line ranges in a greedy way, longest first,
		/// and fills the gaps with change blocks. It returns them sorted by source start, with
		/// columns converted from lexeme indexes to character offsets.
		/// </summary>
		DiffBlockList GetDecomposition(int sourceStart, int sourceEnd, List<LexemsString> sourceLines, int targetStart, int targetEnd, List<LexemsString> targetLines, LineSegments[] sourceOffsets, LineSegments[] targetOffsets)
		{
			DiffBlockList modifications = new DiffBlockList();

			ComparisonIndex sourceSubstring = ComparisonIndex.Create(sourceStart, sourceEnd, sourceLines);
			ComparisonIndex targetSubstring = ComparisonIndex.Create(targetStart, targetEnd, targetLines);

			BSPTree<TextPosition, BlockInfo> sourceByBlockStart = new BSPTree<TextPosition, BlockInfo>();
			BSPTree<TextPosition, BlockInfo> targetByBlockStart = new BSPTree<TextPosition, BlockInfo>();

			var founds = new SortedList<ComplexNumber<int, TextPosition>, IndexedLexem>(new ComplexNumberComparer<int, TextPosition>());

			int max = 0;
			int pos = 0;

			// Runs longer than this are trusted whole and skipped over. It is a tenth of the
			// source lexemes, clamped to 6-20: 40 lexemes give 6, 150 give 15, 500 give 20.
			int bigMatchLength = sourceSubstring.Items.Length / 10;
			if (bigMatchLength > 20)
				bigMatchLength = 20;
			else if (bigMatchLength < 6)
				bigMatchLength = 6;

			for (int i = 0; i < sourceSubstring.Items.Length; i++)
			{
				ThreadCanceler.CheckCancel();

				// Skips positions inside the longest run found so far when fewer source lexemes
				// remain than that run's length.
				if (sourceSubstring.Items.Length - i < max && i < pos + max)
					continue;

				IndexedLexem sourceBlock = sourceSubstring.Items[i];

				IndexedLexem bestMatch;
				IndexedLexem sourceMatchEnd;
				IndexedLexem targetMatchEnd;
				int bestMatchLength = GetBestMatch(sourceByBlockStart, targetByBlockStart, sourceBlock, sourceSubstring, targetSubstring, out bestMatch, out sourceMatchEnd, out targetMatchEnd);

				if (bestMatchLength == 0)
					continue;

				if (bestMatchLength > max)
				{
					max = bestMatchLength;
					pos = i;
				}

				// The key pairs the run length with the negated source position; the loop below
				// always takes candidates from the end of the sorted list.
				founds.Add(new ComplexNumber<int, TextPosition>(bestMatchLength, TextPosition.Subtract(TextPosition.Zero, sourceBlock.Position)), sourceBlock);

				// Positions inside a long run are added with their remaining lengths without
				// calling GetBestMatch again, and i jumps past the run.
				if (bestMatchLength > bigMatchLength)
				{
					for (int k = 1; k < bestMatchLength; k++)
					{
						IndexedLexem block = sourceSubstring.Items[i + k];
						founds.Add(new ComplexNumber<int, TextPosition>(bestMatchLength - k, TextPosition.Subtract(TextPosition.Zero, block.Position)), block);
					}

					i += bestMatchLength - 1;
				}
			}


			// Each pass accepts one candidate whose stored length still matches a fresh
			// GetBestMatch. Marking its lexemes makes overlapping candidates shorter or invalid in
			// later passes.
			while (founds.Count > 0)
			{
				ThreadCanceler.CheckCancel();

				TextPosition start = new TextPosition();
				TextPosition end = new TextPosition();
				TextPosition otherStart = new TextPosition();
				TextPosition otherEnd = new TextPosition();
				int length = 0;

				for (int j = founds.Count - 1; j >= 0; j--)
				{
					IndexedLexem block = founds.Values[j];
					if (block.State != ComparisonState.None)
					{
						founds.RemoveAt(j);
						continue;
					}

					int currentBaseLength = founds.Keys[j].Real;

					IndexedLexem root;
					IndexedLexem rootSourceEnd;
					IndexedLexem rootTargetEnd;

					int actualLength = GetBestMatch(sourceByBlockStart, targetByBlockStart, block, sourceSubstring, targetSubstring, out root, out rootSourceEnd, out rootTargetEnd);
					if (actualLength == 0)
					{
						founds.RemoveAt(j);
						continue;
					}

					// The stored length is stale, so the entry is re-added under its current
					// length, and j++ makes the next step look at the same index again in the
					// re-sorted list.
					if (currentBaseLength != actualLength)
					{
						founds.RemoveAt(j);
						founds.Add(new ComplexNumber<int, TextPosition>(actualLength, TextPosition.Subtract(TextPosition.Zero, block.Position)), block);
						j++;
						continue;
					}

					length = actualLength;
					start = block.Position;
					otherStart = root.Position;

					// The block end is the position of the lexeme after the run, or one column
					// past the last lexeme when the run reaches the end.
					if (rootSourceEnd.Index + 1 < sourceSubstring.Items.Length)
						end = sourceSubstring.Items[rootSourceEnd.Index + 1].Position;
					else
					{
						end = rootSourceEnd.Position;
						end.Column++;
					}

					if (rootTargetEnd.Index + 1 < targetSubstring.Items.Length)
					{
						otherEnd = targetSubstring.Items[rootTargetEnd.Index + 1].Position;
						break;
					}

					otherEnd = rootTargetEnd.Position;
					otherEnd.Column++;
					break;
				}

				if (length != 0)
				{
					BlockInfo modification = new BlockInfo(ComparisonState.Identical, start, end, otherStart, otherEnd);

					// Registering the block lets later GetBestMatch calls reject matches that
					// would cross it, and marking stops its lexemes from matching again.
					sourceByBlockStart.Insert(modification.FirstSide, modification.SecondSide, modification);
					targetByBlockStart.Insert(modification.ThirdSide, modification.FourthSide, modification);
					sourceSubstring.MarkRange(modification, false);
					targetSubstring.MarkRange(modification, true);

					modifications.InsertSorted(modification);
				}
			}

			modifications.Sort(delegate(BlockInfo first, BlockInfo second)
			{
				if (TextPosition.LessThan(first.FirstSide, second.FirstSide))
					return -1;

				if (TextPosition.GreaterThan(first.FirstSide, second.FirstSide))
					return 1;

				return 0;
			});

			// The source side is normalized first; the items it marks on the target side are then
			// skipped by the second call.
			Normalize(modifications, sourceSubstring, targetSubstring, true);
			Normalize(modifications, targetSubstring, sourceSubstring, false);

			int sourceCorrection = 0;
			int targetCorrection = 0;

			int sourceCorrLine = -1;
			int targetCorrLine = -1;

			// Blocks are processed in source order so the running character offset on each line
			// carries from one block to the next.
			foreach (BlockInfo item in modifications)
			{
				CorrectByLines(sourceLines, sourceOffsets, ref item.FirstSide, ref item.SecondSide, ref sourceCorrection, ref sourceCorrLine);
				CorrectByLines(targetLines, targetOffsets, ref item.ThirdSide, ref item.FourthSide, ref targetCorrection, ref targetCorrLine);

				sourceCorrLine = item.FirstSide.Line;
				targetCorrLine = item.ThirdSide.Line;
			}

			sourceSubstring.Dispose();
			targetSubstring.Dispose();

			return modifications;
		}

		/// <summary>
		/// Turns the lexeme-index columns of one side into character columns. The start column
		/// takes the running offset carried in from the previous block. The end column sums the
		/// length of each lexeme up to end.Column, plus the ignored gap CutText recorded before it.
		/// It restarts from column 0 when the block ends on a different line than the one last
		/// tracked. Example: kept "int" and "x" with gaps (0,0) and (3,1), end column 2 gives 3+1+1
		/// = 5.
		/// </summary>
		void CorrectByLines(List<LexemsString> input, LineSegments[] offsets, ref TextPosition start, ref TextPosition end, ref int correction, ref int correctionLine)
		{
			int startColumn = start.Column;
			start.Column = correction;
			if (correctionLine != end.Line)
			{
				correction = 0;
				startColumn = 0;
				correctionLine = end.Line;
			}

			LexemsString lexemsString = input[end.Line];
			for (int j = startColumn; j < end.Column; j++)
			{
				if (offsets != null)
					correction += offsets[end.Line].Gaps()[j].GetLength();

				correction += lexemsString[j].Length;
			}

			end.Column = correction;
		}

		/// <summary>
		/// Returns the longest run of equal, still unmarked lexemes starting at block against any
		/// target position, rejecting pairs that would cross an accepted block. The result is
		/// cached in block.Step, Cost and Anchor. A cached run is reused only while it still
		/// crosses no accepted block and every lexeme in it on both sides is unmarked; otherwise it
		/// is recomputed.
		/// </summary>
		int GetBestMatch(BSPTree<TextPosition, BlockInfo> sourceByBlockStart, BSPTree<TextPosition, BlockInfo> targetByBlockStart, IndexedLexem block, ComparisonIndex sourceSubstring, ComparisonIndex targetSubstring, out IndexedLexem bestMatch, out IndexedLexem sourceMatchEnd, out IndexedLexem targetMatchEnd)
		{
			bestMatch = null;
			sourceMatchEnd = null;
			targetMatchEnd = null;

			if (block.Step != 0)
			{
				BlockInfo sourceMain;
				BlockInfo targetMain;
				sourceByBlockStart.GetItemsAt(block.Position, out sourceMain, out targetMain);

				if (sourceMain == null || !IsOverlap(block.Position, block.Anchor, sourceMain))
					if (targetMain == null || !IsOverlap(block.Position, block.Anchor, targetMain))
					{
						bool identical = true;
						for (int i = 0; i < block.Step; i++)
						{
							ThreadCanceler.CheckCancel();

							IndexedLexem sourceSubBlock = sourceSubstring.Items[block.Index + i];
							IndexedLexem targetSubBlock = targetSubstring.Items[block.Cost + i];

							if (sourceSubBlock.State != ComparisonState.None || targetSubBlock.State != ComparisonState.None)
							{
								identical = false;
								break;
							}

							sourceMatchEnd = sourceSubBlock;
							targetMatchEnd = targetSubBlock;
						}

						if (identical)
						{
							bestMatch = targetSubstring.Items[block.Cost];
							return block.Step;
						}
					}

				block.Step = 0;
			}

			sourceMatchEnd = null;
			targetMatchEnd = null;

			LexemRange targetCovering;
			// A lexeme that never occurs in the target cannot match.
			if (!targetSubstring.RangesByLexem.TryGetValue(block.Lexem, out targetCovering))
				return 0;

			int bestLength = 0;

			IList<IndexedLexem> sourceBlocks = sourceSubstring.Items;
			IList<IndexedLexem> targetBlocks = targetSubstring.Items;

			// Ties keep the first target occurrence, because only a strictly longer run replaces
			// the best.
			for (int i = 0; i < targetCovering.Count; i++)
			{
				ThreadCanceler.CheckCancel();

				IndexedLexem otherBlock = targetSubstring.Items[targetSubstring.MatchIndices[targetCovering.Start + i]];
				if (otherBlock.State != ComparisonState.None)
					continue;

				int sourceIndex = block.Index;
				int targetIndex = otherBlock.Index;

				int length = 1;

				TextPosition sourcePoint = sourceBlocks[sourceIndex].Position;
				TextPosition targetPoint = targetBlocks[targetIndex].Position;

				BlockInfo sourceMain;
				BlockInfo targetMain;

				sourceByBlockStart.GetItemsAt(sourcePoint, out sourceMain, out targetMain);
				if (sourceMain != null && IsOverlap(sourcePoint, targetPoint, sourceMain))
					continue;
				if (targetMain != null && IsOverlap(sourcePoint, targetPoint, targetMain))
					continue;

				sourceIndex++;
				targetIndex++;

				while (sourceIndex < sourceBlocks.Count && targetIndex < targetBlocks.Count)
				{
					IndexedLexem srcblock = sourceBlocks[sourceIndex];
					IndexedLexem otherBlock2 = targetBlocks[targetIndex];
					if (srcblock.State != ComparisonState.None)
						break;

					if (otherBlock2.State != ComparisonState.None)
						break;

					if (!srcblock.Lexem.Equals(otherBlock2.Lexem)) break;

					sourceIndex++;
					targetIndex++;
					length++;
				}

				if (length > bestLength)
				{
					bestLength = length;
					bestMatch = otherBlock;
					sourceMatchEnd = sourceBlocks[sourceIndex - 1];
					targetMatchEnd = targetBlocks[targetIndex - 1];
				}
			}

			// Caches 0 when nothing matched, so the next call searches again.
			block.Step = bestLength;

			if (bestMatch != null)
			{
				block.Cost = bestMatch.Index;
				block.Anchor = bestMatch.Position;
			}

			return bestLength;
		}

		/// <summary>
		/// True when the accepted block lies on opposite sides of the two points in source and
		/// target. For example, it starts before here in the source but after here2 in the target;
		/// pairing the points would then cross it.
		/// </summary>
		bool IsOverlap(TextPosition here, TextPosition here2, BlockInfo modification)
		{
			if (TextPosition.LessThan(modification.FirstSide, here))
			{
				if (TextPosition.GreaterThan(modification.ThirdSide, here2))
					return true;
			}
			else if (TextPosition.LessThan(modification.ThirdSide, here2))
				return true;

			return false;
		}

		/// <summary>
		/// Walks this side's lexemes and turns each run of unmarked ones into a change block. The
		/// block's other side is the gap between the accepted blocks around the run, or the text
		/// start and end. A non-empty gap gives a Redaction, an empty one gives Removed (source) or
		/// Added (target). The run and the lexemes in the gap are marked with that state. Example:
		/// source a b c against target a x c gives Redaction b↔x.
		/// </summary>
		void Normalize(DiffBlockList self, ComparisonIndex source, ComparisonIndex target, bool isSource)
		{
			int right = -1;
			TextPosition rightStart = new TextPosition(-1, -1);

			int shift = 0;
			int index = 0;
			int current = 0;

			for (int i = 0; i <= source.Items.Length; i++)
			{
				ComparisonState blockComparisonState = ComparisonState.Identical;
				TextPosition point = new TextPosition();

				// The pass past the last item closes a run that reaches the end of the range.
				if (i == source.Items.Length)
				{
					blockComparisonState = ComparisonState.Redaction;

					if (source.Items.Length == 0)
						point = new TextPosition(source.StartIndex, 0);
					else
					{
						point = source.Items[source.Items.Length - 1].Position;
						point.Column++;
					}
				}
				else
				{
					IndexedLexem block = source.Items[i];

					if (block.State != ComparisonState.None)
					{
						blockComparisonState = ComparisonState.Redaction;
						point = block.Position;
					}
					else if (right < 0)
					{
						right = block.Index;
						rightStart = block.Position;
					}
				}

				if (blockComparisonState != ComparisonState.Identical)
				{
					if (shift == 0)
						right = -1;
					else
					{
						BlockInfo otherLeftSide = null;
						BlockInfo otherRightSide = null;

						// index and current only move forward, which relies on runs being visited
						// in increasing position order.
						while (index < self.Count)
						{
							if (!TextPosition.LessThan(isSource ? self[index].FirstSide : self[index].ThirdSide, rightStart))
								break;

							otherLeftSide = self[index];
							index++;
						}

						while (current < self.Count)
						{
							if (TextPosition.GreaterThan(isSource ? self[current].FirstSide : self[current].ThirdSide, rightStart))
							{
								otherRightSide = self[current];
								break;
							}

							current++;
						}

						TextPosition leftEdge;

						if (otherLeftSide != null)
							leftEdge = isSource ? otherLeftSide.FourthSide : otherLeftSide.SecondSide;
						else if (target.Items.Length == 0)
							leftEdge = new TextPosition(target.StartIndex, 0);
						else
							leftEdge = target.Items[0].Position;

						TextPosition RightEdge;
						if (otherRightSide != null)
							RightEdge = isSource ? otherRightSide.ThirdSide : otherRightSide.FirstSide;
						else if (target.Items.Length == 0)
							RightEdge = new TextPosition(target.StartIndex, 0);
						else
						{
							RightEdge = target.Items[target.Items.Length - 1].Position;
							RightEdge.Column++;
						}

						ComparisonState state;
						if (TextPosition.NotEqual(leftEdge, RightEdge))
							state = ComparisonState.Redaction;
						else
							state = isSource ? ComparisonState.Removed : ComparisonState.Added;

						for (int j = 0; j < shift; j++)
							source.Items[j + right].State = state;

						for (int j = 0; j < target.Items.Length; j++)
						{
							IndexedLexem block = target.Items[j];
							if (block.Position.CompareTo(leftEdge) >= 0)
							{
								if (block.Position.CompareTo(RightEdge) >= 0)
									break;

								block.State = state;
							}
						}

						if (isSource)
							self.InsertSorted(new BlockInfo(state, rightStart, point, leftEdge, RightEdge));
						else
							self.InsertSorted(new BlockInfo(state, leftEdge, RightEdge, rightStart, point));

						right = -1;
						shift = 0;
					}
				}
				else
					shift++;
			}
		}

		/// <summary>
		/// Appends each line's full character length to the map as unchanged: AllLength plus the
		/// characters CutText removed.
		/// </summary>
		void CorrectLineLength(SymbolStateMap counts, List<LexemsString> lexemsStrings, LineSegments[] offsets, int start, int end)
		{
			for (int i = start; i < end; i++)
				counts.AppendUnchanged(lexemsStrings[i].AllLength + (offsets == null ? 0 : offsets[i].GetTotalLength()));
		}

		/// <summary>
		/// Counts lexemes, not characters, and ignores lines past the end of the list.
		/// </summary>
		int CountSymbols(List<LexemsString> lexemsStrings, int startLine, int endLine)
		{
			int result = 0;
			for (int i = startLine; i < endLine && i < lexemsStrings.Count; i++)
				result += lexemsStrings[i].Length;

			return result;
		}

		/// <summary>
		/// Marks the characters of every non-identical modification as Redaction. It then marks the
		/// spans CutText removed as Identical; coming last, those override so ignored text never
		/// shows as changed.
		/// </summary>
		void CorrectGroupping(DiffBlockList modifications, ModifiedDiffBlock textBlock, LineSegments[] sourceOffsets, LineSegments[] targetOffsets)
		{
			foreach (BlockInfo item in modifications)
			{
				if (item.State != ComparisonState.Identical)
				{
					CorrectLines(textBlock.SourceSymbols(), item.FirstSide, item.SecondSide, ComparisonState.Redaction);
					CorrectLines(textBlock.TargetSymbols(), item.ThirdSide, item.FourthSide, ComparisonState.Redaction);
				}
			}

			if (sourceOffsets != null)
				CorrectLines(textBlock.SourceSymbols(), sourceOffsets, textBlock.SourceStartLine, textBlock.SourceEndLine);
			if (targetOffsets != null)
				CorrectLines(textBlock.TargetSymbols(), targetOffsets, textBlock.TargetStartLine, textBlock.TargetEndLine);
		}

		void CorrectLines(SymbolStateMap counts, LineSegments[] offsets, int start, int end)
		{
			for (int i = start; i < end; i++)
			{
				LineSegments lp = offsets[i];
				TextPosition blockStart = new TextPosition(i, lp.Header().GetStart());
				TextPosition blockEnd = new TextPosition(i, lp.Header().GetEnd());
				CorrectLines(counts, blockStart, blockEnd, ComparisonState.Identical);

				foreach (Segment x in lp.Gaps())
				{
					blockStart = new TextPosition(i, x.GetStart());
					blockEnd = new TextPosition(i, x.GetEnd());
					CorrectLines(counts, blockStart, blockEnd, ComparisonState.Identical);
				}
			}
		}

		void CorrectLines(SymbolStateMap counts, TextPosition start, TextPosition end, ComparisonState value)
		{

			for (int i = start.Line; i <= end.Line; i++)
			{
				int startOffset = (i == start.Line) ? start.Column : 0;
				int endOffset = (i == end.Line) ? end.Column : counts.GetLineLength(i);

				for (int j = startOffset; j < endOffset; j++)
					counts.SetState(i, j, value);
			}
		}

	}
}
