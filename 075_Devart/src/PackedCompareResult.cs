/*
 * Two lists that keep compared blocks in order as they are added. Each insert looks up the nearest
 * existing entry by the source key and by the target key. It then places the new block just after
 * the earlier of the two found positions.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell;


internal sealed class TextBlockList : List<ITextBlock>, ITextCompareResults
{
  public void InsertBlock(DiffBlock blockResult)
  {
    int index0 = NearestIndexSearch.IndexOfNearest(this, blockResult.SourceStartLine, delegate(ITextBlock br) { return br.SourceStartLine; }) + 1;
    int index1 = NearestIndexSearch.IndexOfNearest(this, blockResult.TargetStartLine, delegate(ITextBlock br) { return br.TargetStartLine; }) + 1;
    // If the nearest entries are at 3 and 5, the block is inserted at index 4.
    int index = Math.Min(index0, index1);
    Insert(index, blockResult);
  }
}
internal sealed class DiffBlockList : List<BlockInfo>
{
  public void InsertSorted(BlockInfo blockResult)
  {
    int index0 = NearestIndexSearch.IndexOfNearest(this, blockResult.FirstSide, delegate(BlockInfo br) { return br.FirstSide; }) + 1;
    int index1 = NearestIndexSearch.IndexOfNearest(this, blockResult.ThirdSide, delegate(BlockInfo br) { return br.ThirdSide; }) + 1;
    int index = Math.Min(index0, index1);
    Insert(index, blockResult);
  }
}
