/*
 * Builds a flat index over the lexems of lines [startLine, endLine). Every lexem gets a map item
 * holding its line and column. Each distinct lexem gets a run in Positions that lists where it
 * occurs. MarkPart later stamps a comparison state onto the items inside a position span.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class LexemItemsMap : IDisposable
{
	public LexemItemsMapItem[] Items;

	public Dictionary<LexemItem, LexemItemRange> Ranges;

	public int[] Positions;

	public int StartLine;

	public int EndLine;

	private LexemItemsMap()
	{
	}

	/// <summary>
	/// Example: lexems a b a give Positions [0, 2, 1], with ranges a = (0, 2) and b = (2, 1).
	/// Rescanning for each distinct lexem makes the cost the distinct count times the total length.
	/// </summary>
	public static LexemItemsMap Create(int startLine, int endLine, List<LexemsString> lines)
	{
		int totalLength = 0;
		Dictionary<LexemItem, bool> seen = new Dictionary<LexemItem, bool>();
		int distinctCount = 0;
		List<LexemItem> distinctItems = new List<LexemItem>();
		for (int i = startLine; i < endLine; i++)
		{
			LexemsString line = lines[i];
			totalLength += line.Length;
			for (int j = 0; j < line.Length; j++)
			{
				LexemItem item = line[j];
				if (!seen.ContainsKey(item))
				{
					seen[item] = true;
					distinctItems.Add(item);
					distinctCount++;
				}
			}
		}
		Dictionary<LexemItem, LexemItemRange> ranges = new Dictionary<LexemItem, LexemItemRange>();
		int[] positions = new int[totalLength];
		LexemItemsMapItem[] items = new LexemItemsMapItem[totalLength];
		int positionIndex = 0;
		for (int k = 0; k < distinctCount; k++)
		{
			int itemIndex = 0;
			LexemItem distinctItem = distinctItems[k];
			LexemItemRange range = default(LexemItemRange);
			range.Start = positionIndex;
			range.Count = 0;
			for (int l = startLine; l < endLine; l++)
			{
				LexemsString currentLine = lines[l];
				for (int m = 0; m < currentLine.Length; m++)
				{
					LexemItem lexem = currentLine[m];
					// Items is filled only during the first distinct lexem's pass, since every
					// pass visits the same lexems in the same order.
					if (k == 0)
					{
						items[itemIndex] = new LexemItemsMapItem(lexem, new LinePosition(l, m), itemIndex);
					}
					if (lexem.Equals(distinctItem))
					{
						positions[positionIndex] = itemIndex;
						range.Count++;
						positionIndex++;
					}
					itemIndex++;
				}
			}
			ranges[distinctItem] = range;
		}
		return new LexemItemsMap
		{
			Ranges = ranges,
			Positions = positions,
			Items = items,
			StartLine = startLine,
			EndLine = endLine
		};
	}

	public void Dispose()
	{
		Items = null;
		Ranges = null;
		Positions = null;
	}

	public void MarkPart(LinePartInfo part, bool target)
	{
		LinePosition start = (target ? part.TargetStart : part.SourceStart);
		LinePosition end = (target ? part.TargetEnd : part.SourceEnd);
		for (int i = 0; i < Items.Length; i++)
		{
			LexemItemsMapItem item = Items[i];
			// Items are in line-then-column order, so the scan stops at the first item at or past
			// end, which makes the span half-open.
			if (item.Position.CompareTo(start) >= 0)
			{
				if (item.Position.CompareTo(end) >= 0)
				{
					break;
				}
				item.State = part.State;
			}
		}
	}
}
