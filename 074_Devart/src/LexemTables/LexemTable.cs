/*
 * Builds a position index over the lexems of a range of lines. Every lexem occurrence gets a
 * running position, and for each distinct lexem the positions where it occurs are stored as one
 * contiguous run in a shared offsets array, located through a start and count per lexem.
 * Occurrences are kept in text order, which lets symbol diff blocks stamp their state onto the
 * occurrences they cover. Dispose drops all three arrays.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Shell;
using SymbolDiff;
using LineRanges;
using Microsoft.Win32;
using Positions;
using Complexes;
using LexemOccurrences;

namespace LexemTables
{
	internal sealed class LexemTable : IDisposable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LexemTable()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static LexemTable Build(int startLine, int endLine, List<Devart.Shell.TextCompare.LexemsString> lines)
		{
			// The first pass counts all lexems and collects the distinct ones in order of first
			// appearance, using the lexem's own equality.
			int totalCount = 0;
			Dictionary<Devart.Shell.TextCompare.LexemItem, bool> seen = new Dictionary<Devart.Shell.TextCompare.LexemItem, bool>();
			int distinctCount = 0;
			List<Devart.Shell.TextCompare.LexemItem> distinct = new List<Devart.Shell.TextCompare.LexemItem>();
			for (int i = startLine; i < endLine; i++)
			{
				Devart.Shell.TextCompare.LexemsString line = lines[i];
				totalCount += line.Length;
				for (int j = 0; j < line.Length; j++)
				{
					Devart.Shell.TextCompare.LexemItem lexemItem = line[j];
					if (!seen.ContainsKey(lexemItem))
					{
						seen[lexemItem] = true;
						distinct.Add(lexemItem);
						distinctCount++;
					}
				}
			}
			Dictionary<Devart.Shell.TextCompare.LexemItem, LineRange> ranges = new Dictionary<Devart.Shell.TextCompare.LexemItem, LineRange>();
			int[] offsets = new int[totalCount];
			LexemOccurrence[] occurrences = new LexemOccurrence[totalCount];
			int offset = 0;
			// Rescans the whole range once per distinct lexem, so the work grows with distinct
			// count times total count. Example: lines "a b a" and "b" give positions a0 b1 a2 b3,
			// Offsets [0,2,1,3], and ranges a=(0,2), b=(2,2).
			for (int k = 0; k < distinctCount; k++)
			{
				int position = 0;
				Devart.Shell.TextCompare.LexemItem lexem = distinct[k];
				LineRange range = new LineRange
				{
					Start = offset,
					Count = 0
				};
				for (int l = startLine; l < endLine; l++)
				{
					Devart.Shell.TextCompare.LexemsString line2 = lines[l];
					for (int m = 0; m < line2.Length; m++)
					{
						Devart.Shell.TextCompare.LexemItem lexemItem2 = line2[m];
						// Occurrences is filled only during the first rescan, in line-then-column
						// order, and is indexed by position.
						if (k == 0)
						{
							occurrences[position] = new LexemOccurrence(lexemItem2, new TextPosition(l, m), position);
						}
						if (lexemItem2.Equals(lexem))
						{
							offsets[offset] = position;
							range.Count++;
							offset++;
						}
						position++;
					}
				}
				ranges[lexem] = range;
			}
			distinct = null;
			return new LexemTable
			{
				RangesByLexem = ranges,
				Offsets = offsets,
				Occurrences = occurrences,
				StartLine = startLine,
				EndLine = endLine
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			this.Occurrences = null;
			this.RangesByLexem = null;
			this.Offsets = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplySymbolState(SymbolBlock block, bool isTarget)
		{
			TextPosition start = (isTarget ? block.TargetStart : block.SourceStart);
			TextPosition end = (isTarget ? block.TargetEnd : block.SourceEnd);
			// Marks occurrences whose start satisfies start <= position < end. The early break
			// relies on Occurrences being in text order, as Build produces it. Because occurrences
			// are objects, the state is written onto the shared entry.
			for (int i = 0; i < this.Occurrences.Length; i++)
			{
				LexemOccurrence occurrence = this.Occurrences[i];
				if (occurrence.Start.CompareTo(start) >= 0)
				{
					if (occurrence.Start.CompareTo(end) >= 0)
					{
						break;
					}
					occurrence.State = block.State;
				}
			}
		}

		public LexemOccurrence[] Occurrences;

		public Dictionary<Devart.Shell.TextCompare.LexemItem, LineRange> RangesByLexem;

		public int[] Offsets;

		public int StartLine;

		public int EndLine;
	}
}

namespace LexemOccurrences
{
	internal sealed class LexemOccurrence
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LexemOccurrence(Devart.Shell.TextCompare.LexemItem lexem, TextPosition start, int index)
		{
			this.Lexem = lexem;
			this.Start = start;
			this.Index = index;
		}

		public TextPosition Start;

		public int Index;

		public ComparisonState State;

		public int Weight;

		public int Rank;

		public TextPosition End;

		public Devart.Shell.TextCompare.LexemItem Lexem;
	}
}
