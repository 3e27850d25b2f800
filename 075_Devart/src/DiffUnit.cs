/*
 * Builds an inverted index over the lexems of a range of lines, so that every occurrence of a
 * lexem can be found by position. Create lays every lexem out in reading order in Items, groups
 * their flat indices by distinct lexem in MatchIndices, and records each group's slice in
 * RangesByLexem. MarkRange later stamps a block's state onto the items it covers.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell;

internal struct LexemRange
{
  public int Start;
  public int Count;
}

internal sealed class ComparisonIndex : IDisposable
{
  public IndexedLexem[] Items;
  public Dictionary<LexemItem, LexemRange> RangesByLexem;
  public int[] MatchIndices;
  public int StartIndex;
  public int EndIndex;
  /// <summary>
  /// Instances come only from Create.
  /// </summary>
  private ComparisonIndex(){}
  #region IDisposable Members
  public void Dispose()
  {
    Items = null;
    RangesByLexem = null;
    MatchIndices = null;
  }
  #endregion
  public void MarkRange(BlockInfo block, bool isTarget)
  {
    TextPosition startPoint = isTarget ? block.ThirdSide : block.FirstSide;
    TextPosition endPoint = isTarget ? block.FourthSide : block.SecondSide;
    for (int i = 0; i < Items.Length; i++)
    {
      IndexedLexem diffRow = Items[i];
      if (diffRow.Position.CompareTo(startPoint) >= 0)
      {
        // Items are in position order, as Create builds them, so the first item at or past the end
        // point ends the scan; the range is end-exclusive.
        if (diffRow.Position.CompareTo(endPoint) >= 0)
          break;
        else
          diffRow.State = block.State;
      }
    }
  }
  static public ComparisonIndex Create(int firstLine, int lastLine, List<LexemsString> lexems)
  {
    Dictionary<LexemItem, bool> lexemsExist = new Dictionary<LexemItem, bool>();
    int allLexemCount = 0;
    int uniqueLexemCount = 0;
    List<LexemItem> uniqueLexems = new List<LexemItem>();
    for (int srcIndex = firstLine; srcIndex < lastLine; srcIndex++)
    {
      LexemsString ls = lexems[srcIndex];
      allLexemCount += ls.Length;
      for (int i = 0; i < ls.Length; i++)
      {
        LexemItem li = ls[i];
        if (!lexemsExist.ContainsKey(li))
        {
          lexemsExist[li] = true;
          uniqueLexems.Add(li);
          uniqueLexemCount++;
        }
      }
    }
    Dictionary<LexemItem, LexemRange> rangesByLexem = new Dictionary<LexemItem, LexemRange>();
    int[] matchIndices = new int[allLexemCount];
    IndexedLexem[] diffRows = new IndexedLexem[allLexemCount];
    int position = 0;
    // Each pass over a distinct lexem rescans every line, so the cost grows with the distinct
    // count times the total lexems; Items is filled only on the first pass.
    for (int lexemIndex = 0; lexemIndex < uniqueLexemCount; lexemIndex++)
    {
      int index = 0;
      LexemItem li = uniqueLexems[lexemIndex];
      // Example: lines "a b" and "b a" give Items a0 b1 b2 a3, MatchIndices [0, 3, 1, 2], and
      // ranges a = {0, 2}, b = {2, 2}.
      LexemRange ranges; ranges.Start = position;
      ranges.Count = 0;
      for (int srcIndex = firstLine; srcIndex < lastLine; srcIndex++)
      {
        LexemsString ls = lexems[srcIndex];
        for (int lsIndex = 0; lsIndex < ls.Length; lsIndex++)
        {
          LexemItem lsi = ls[lsIndex];
          if (lexemIndex == 0)
          {
            diffRows[index] = new IndexedLexem(lsi, new TextPosition(srcIndex, lsIndex), index);
          }
          if (lsi.Equals(li))
          {
            matchIndices[position] = index;
            ranges.Count++;
            position++;
          }
          index++;
        }
      }
      rangesByLexem[li] = ranges;
    }
    uniqueLexems = null;
    ComparisonIndex result = new ComparisonIndex();
    result.RangesByLexem = rangesByLexem;
    result.MatchIndices = matchIndices;
    result.Items = diffRows;
    result.StartIndex = firstLine;
    result.EndIndex = lastLine;
    return result;
  }
}
