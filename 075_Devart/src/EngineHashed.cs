/*
 * Supplies two RouteSearcher variants that align two sequences by computing a cost table one row
 * at a time. HashRouteSearcher reduces lines or lexems to hash codes and matches them exactly.
 * PackedLexemSearcher reduces each line to a LexemSignature so native code can also rate similar
 * lines, with an exact and a trimmed instance. Both fill the row start in managed code and hand
 * the rest of each row, plus its packed directions, to NativeRouter.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;
using Devart.Shell;
using System.Collections.Generic;

internal sealed class HashRouteSearcher : RouteSearcher<int>
{
  public static readonly HashRouteSearcher Instance = new HashRouteSearcher();
  private HashRouteSearcher() { }
  public ComparisonState[] SearchLists(List<LexemsString> list1, List<LexemsString> list2) 
  {
    int[] Arr1 = new int[list1.Count];
    int[] Arr2 = new int[list2.Count];
    {
      int i = 0;
      foreach (var tl in list1)
        Arr1[i++] = tl.GetHashCode();
      i = 0;
      foreach (var tl in list2)
        Arr2[i++] = tl.GetHashCode();
    }
    return GetComparisonStates(Arr1, Arr2);
  }
  public ComparisonState[] SearchLexems(LexemsString list1, LexemsString list2) 
  {
    int[] Arr1 = new int[list1.Length];
    int[] Arr2 = new int[list2.Length];
    {
      int i = 0;
      foreach (var tl in list1)
        Arr1[i++] = tl.GetHashCode();
      i = 0;
      foreach (var tl in list2)
        Arr2[i++] = tl.GetHashCode();
    }
    return GetComparisonStates(Arr1, Arr2);
  }
  protected override bool Equals(int item1, int item2) 
  {
    return item1 == item2;
  }
  protected override uint GetInsertCost(int item) 
  {
    // Every unmatched item costs the same, whatever its content.
    return MaxCostValue;
  }
  protected override unsafe void GetRouteInternal(int[] items1, int[] items2, uint[] costDirs1, uint[] costDirs2, byte[][] packedDirections) 
  {
    int length1 = items1.Length;
    int length2 = items2.Length;
    fixed (int* pi1 = items1)
    fixed (int* pi2 = items2)
    fixed (uint* fpcosts1 = costDirs1)
    fixed (uint* fpcosts2 = costDirs2)
    {
      uint* costs2 = (uint*)fpcosts2;
      uint* costs1 = (uint*)fpcosts1;
      int* pc1 = pi1;
      // Two cost buffers alternate by row parity: costs2 is the previous row and costs1 the row
      // being written, so row 1 reads costDirs1 and the starting row is expected there.
      uint prevcost = InitialCost;
      for (int i = 1; i <= length1; ++i)
      {
        // Checked once per row, letting a long comparison be cancelled between rows.
        ThreadCanceler.CheckCancel();
        if ((i & 1) == 0)
        {
          costs2 = fpcosts2;
          costs1 = fpcosts1;
        }
        else
        {
          costs2 = fpcosts1;
          costs1 = fpcosts2;
        }
        // Insert X[i] operation
        prevcost += GetInsertCost(items1[i - 1]);
        *(costs1) = prevcost | 3u;
        fixed (byte* pDirs = packedDirections[i])
        {
          // The first cell holds the running insert cost of items1 up to i, with its low two bits
          // set to 3; native code fills the remainder of the row from the previous one and writes
          // this row's directions.
          NativeRouter.GetSimpleRoute(*pc1, (IntPtr)pi2, (IntPtr)costs2, (IntPtr)costs1, length2, (IntPtr)pDirs);
        }
        // pc1 tracks items1[i - 1], the item compared against all of items2 in this row.
        pc1++;
      }
    }
  }
}

internal sealed class PackedLexemSearcher : RouteSearcher<PackedLexemSearcher.LexemSignature>
{
  public static readonly PackedLexemSearcher Exact = new PackedLexemSearcher(false);
  public static readonly PackedLexemSearcher Trimmed = new PackedLexemSearcher(true);
  private readonly int trimMode;
  private PackedLexemSearcher(bool trimmed)
  {
    // Exact passes 0 and Trimmed passes 1 to the native similar-route search.
    trimMode = trimmed ? 1 : 0;
  }
  public ComparisonState[] Search(List<LexemsString> list1, List<LexemsString> list2) 
  {
    LexemSignature[] Arr1 = new LexemSignature[list1.Count];
    LexemSignature[] Arr2 = new LexemSignature[list2.Count];
    {
      int i = 0;
      foreach (var tl in list1)
        Arr1[i++].Load(tl);
      i = 0;
      foreach (var tl in list2)
        Arr2[i++].Load(tl);
    }
    return GetComparisonStates(Arr1, Arr2);
  }
  protected override bool Equals(LexemSignature item1, LexemSignature item2) 
  {
    // Equality here compares only the full hash.
    return item1.Hash == item2.Hash;
  }
  protected override uint GetInsertCost(LexemSignature item) 
  {
    // Longer lines cost more to leave unmatched: a line of 5 lexems costs 40.
    return (uint)(item.Length * 8);
  }
  protected override unsafe void GetRouteInternal(LexemSignature[] items1, LexemSignature[] items2, uint[] costDirs1, uint[] costDirs2, byte[][] packedDirections) 
  {
    int length1 = items1.Length;
    int length2 = items2.Length;
    fixed (LexemSignature* pi1 = items1)
    fixed (LexemSignature* pi2 = items2)
    fixed (uint* fpcosts1 = costDirs1)
    fixed (uint* fpcosts2 = costDirs2)
    {
      uint* costs2 = (uint*)fpcosts2;
      uint* costs1 = (uint*)fpcosts1;
      LexemSignature* pc1 = pi1;
      uint prevcost = InitialCost;
      for (int i = 1; i <= length1; ++i)
      {
        ThreadCanceler.CheckCancel();
        if ((i & 1) == 0)
        {
          costs2 = fpcosts2;
          costs1 = fpcosts1;
        }
        else
        {
          costs2 = fpcosts1;
          costs1 = fpcosts2;
        }
        // Insert X[i] operation
        prevcost += GetInsertCost(items1[i - 1]);
        *(costs1) = prevcost | 3u;
        fixed (byte* pDirs = packedDirections[i])
        {
          NativeRouter.GetSimilarRoute((IntPtr)pc1, (IntPtr)pi2, (IntPtr)costs2, (IntPtr)costs1, length2, trimMode, (IntPtr)pDirs);
        }
        pc1++;
      }
    }
  }
  /// <summary>
  /// Structure for Compare procedure
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct LexemSignature
  {
    /// <summary>
    /// Sequential layout with Pack = 1 fixes the field order and removes padding, since signatures
    /// are passed to native code as raw pointers.
    /// </summary>
    public int Hash;
    public int TrimmedHash;
    public int Length;
    public int SignificantCount;
    public int HashCount;
    public unsafe fixed int Hashes[8];
    /// <summary>
    /// Copies the sorted lexem hashes into the fixed Hashes buffer and records their count in
    /// HashCount.
    /// </summary>
    public unsafe void Load(LexemsString lexems)
    {
      Hash = lexems.GetHashCode();
      TrimmedHash = lexems.GetTrimHashCode();
      Length = lexems.Length;
      SignificantCount = lexems.SignificantLexemCount;
      int[] arrCodes = lexems.SortedLexemHashes;
      HashCount = arrCodes.Length;
      fixed (int* pCodes = Hashes)
      {
        int* pi = pCodes;
        for (int i = 0; i < arrCodes.Length; i++)
        {
          *pi = arrCodes[i];
          pi++;
        }
      }
    }
    public override int GetHashCode()
    {
      return Hash;
    }
  }
}
