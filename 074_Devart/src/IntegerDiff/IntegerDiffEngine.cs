/*
 * Diff engine over integer hash codes, used for whole lines (CompareTexts, one LexemsString hash
 * per line) and for lexems within a line (CompareLexems, one LexemItem hash per lexem). Both feed
 * ComputeEditScript. GetRouteInternal fills each table row through
 * NativeRouteInterop.GetSimpleRoute, passing the current source value directly and the target
 * values by pointer. The private constructor leaves Instance as the only object.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.TextCompare;
using System.Collections.Generic;
using DiffAlgorithms;
using NativeRoutes;
using Devart.Shell.Compare;

namespace IntegerDiff
{
  internal sealed class IntegerDiffEngine : SequenceDiffBase<Int32>
  {
    public static readonly IntegerDiffEngine Instance = new IntegerDiffEngine();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IntegerDiffEngine()                     
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ComparisonState[] CompareTexts(System.Collections.Generic.List<LexemsString> sourceText, System.Collections.Generic.List<LexemsString> targetText)
    {
      Int32[] sourceLexem = new Int32[sourceText.Count];
      Int32[] targetLexem = new Int32[targetText.Count];
      Int32 curItem = 0;

      foreach (LexemsString tItem in sourceText)
        sourceLexem[curItem++] = tItem.GetHashCode();

      curItem = 0;
      foreach (LexemsString tItem in targetText)
        targetLexem[curItem++] = tItem.GetHashCode();

      return ComputeEditScript(sourceLexem, targetLexem);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ComparisonState[] CompareLexems(LexemsString source, LexemsString target)
    {
        Int32[] sourceLexem = new Int32[source.Length];
        Int32[] targetLexem = new Int32[target.Length];
        Int32 curItem = 0;

        foreach (LexemItem tItem in source)
            sourceLexem[curItem++] = tItem.GetHashCode();

        curItem = 0;
        foreach (LexemItem tItem in target)
            targetLexem[curItem++] = tItem.GetHashCode();

        return ComputeEditScript(sourceLexem, targetLexem);
    }

    /// <summary>
    /// Equal hash codes count as Unchanged during backtracking.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool Equals(Int32 item1, Int32 item2)
    {
      return item1 == item2;
    }

    /// <summary>
    /// Every item costs the same 0x190 to insert or delete, so unlike in the hashed engine, the
    /// size of an item does not change its cost.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override uint GetInsertCost(Int32 item)
    {
      return 0x190;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override unsafe void GetRouteInternal(Int32[] item1, Int32[] item2, UInt32[] curRLine, UInt32[] pRLine, Byte[][] bRLine)
    {
      Int32 l1 = item1.Length;
      Int32 l2 = item2.Length;
      // The arrays are pinned so the raw pointers stay valid across the native calls.
      fixed (Int32* ppSourceLexem = item1)
      {
        fixed (Int32* ppTargetLexem = item2)
        {
          fixed (UInt32* ppCurRLine = curRLine)
          {
            fixed (UInt32* ppPRLine = pRLine)
            {
              UInt32 score = 0x80000000;
              UInt32* pBackRLine;
              UInt32* pFrontRLine;

              Int32* pItem = ppSourceLexem;

              // Rolling rows alternate by parity as in the hashed engine. Column 0 of row i
              // becomes the base plus i × 0x190, tagged with code 3 for deletion; row 3, for
              // example, holds the base plus 3 × 0x190.
              for (Int32 i = 1; i <= l1; i++)
              {
                ThreadCanceler.CheckCancel();
                if ((i % 2) == 0)
                {
                  pFrontRLine = ppPRLine;
                  pBackRLine = ppCurRLine;
                }
                else
                {
                  pFrontRLine = ppCurRLine;
                  pBackRLine = ppPRLine;
                }

                score += 0x190;
                pBackRLine[0] = score | 3;
                fixed (Byte* ppCurBRLine = bRLine[i])
                {
                  NativeRouteInterop.GetSimpleRoute(*pItem, (IntPtr)ppTargetLexem, (IntPtr)pFrontRLine, (IntPtr)pBackRLine, l2, (IntPtr)ppCurBRLine);
                }
                pItem++;
              }
            }
          }
        }
      }
    }
  }
}
