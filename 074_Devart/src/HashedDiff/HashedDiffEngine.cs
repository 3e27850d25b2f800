/*
 * Line-level diff engine that reduces each line to a fixed-layout summary and lets native code
 * fill the scoring table. CompareLexemLists builds summaries for both texts and hands them to
 * ComputeEditScript. GetRouteInternal then pins the arrays and, for each source line, passes
 * pointers to the summaries, the two rolling score rows and that line's direction row to
 * NativeRouteInterop.GetSimilarRoute. The two shared instances differ only in the flag forwarded
 * on each native call.
 */
using System;
using System.Runtime.CompilerServices;
using DiffAlgorithms;
using System.Runtime.InteropServices;
using NativeRoutes;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;

namespace HashedDiff
{
  internal sealed class HashedDiffEngine : SequenceDiffBase<HashedDiffEngine.HashedLexem>
  {
    public static readonly HashedDiffEngine SimilarInstance = new HashedDiffEngine(false);
    public static readonly HashedDiffEngine QuickSimilarInstance = new HashedDiffEngine(true);

    /// <summary>
    /// Sequential layout with Pack = 1 fixes the field order and offsets that the native routine
    /// reads through the pointers it receives.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal unsafe struct HashedLexem
    {
      public Int32 LexemHash;
      public Int32 SignificantHash;
      public Int32 SignificantWeight;
      public Int32 InsignificantWeight;
      public Int32 SortedHashCount;
      public fixed Int32 SortedHashes[8];

      /// <summary>
      /// Each significant lexem weighs 16 and each other lexem 8, so a line of 5 lexems with 3
      /// significant gets 48 and 16. The sorted lexem hashes are copied into the inline buffer.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public unsafe void LoadFrom(LexemsString item)
      {
        LexemHash = item.GetHashCode();
        SignificantHash = item.GetSignificantHashCode();
        Int32 l = item.SignificantLexemCount;
        Int32 ign = item.Length - l;
        SignificantWeight = l * 16;
        InsignificantWeight = ign * 8;
        Int32[] sign = item.SortedLexemHashes;
        SortedHashCount = sign.Length;

        fixed (Int32* pLex = SortedHashes)
        {
          Int32* pL = pLex;
          for (int i = 0; i < sign.Length; i++)
          {
            *pL = sign[i];
            pL++;
          }
        }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override int GetHashCode()
      {
        return LexemHash;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private HashedDiffEngine(Boolean use2OptMode)
    {
      useSymbols = use2OptMode ? 1 : 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ComparisonState[] CompareLexemLists(System.Collections.Generic.List<LexemsString> sourceText, System.Collections.Generic.List<LexemsString> targetText)
    {
      HashedLexem[] sourceLexem = new HashedLexem[sourceText.Count];
      HashedLexem[] targetLexem = new HashedLexem[targetText.Count];
      Int32 curItem = 0;

      foreach (LexemsString tItem in sourceText)
      {
        sourceLexem[curItem++].LoadFrom(tItem);
      }
      curItem = 0;
      foreach (LexemsString tItem in targetText)
      {
        targetLexem[curItem++].LoadFrom(tItem);
      }

      return ComputeEditScript(sourceLexem, targetLexem);
    }

    /// <summary>
    /// Only the whole-line hash decides between Unchanged and Modified during backtracking.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool Equals(HashedLexem item1, HashedLexem item2)
    {
      return item1.LexemHash == item2.LexemHash;
    }

    /// <summary>
    /// A line weighing 48 and 16 costs 48 + 16 + 8 = 72, and a line with no lexems still costs 8.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override uint GetInsertCost(HashedLexem item)
    {
      return (UInt32)(item.SignificantWeight + item.InsignificantWeight + 8);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override unsafe void GetRouteInternal(HashedLexem[] item1, HashedLexem[] item2, UInt32[] curRLine, UInt32[] pRLine, Byte[][] bRLine)
    {
      Int32 l1 = item1.Length;
      Int32 l2 = item2.Length;
      fixed (UInt32* ppCurRLine = curRLine)
      {
        fixed (UInt32* ppPRLine = pRLine)
        {
          fixed (HashedLexem* ppSourceLexem = item1)
          {
            fixed (HashedLexem* ppTargetLexem = item2)
            {
              UInt32 score = 0x80000000;
              UInt32* pBackRLine;
              UInt32* pFrontRLine;

              HashedLexem* pItem = ppSourceLexem;

              for (Int32 i = 1; i <= l1; i++)
              {
                ThreadCanceler.CheckCancel();
                // Rows alternate by parity: odd rows read curRLine, which ComputeEditScript seeded
                // as row 0, and write pRLine, while even rows swap the two.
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

                // Column 0 of row i holds the cumulative deletion cost of the first i source
                // lines, tagged with code 3.
                score += GetInsertCost(item1[i - 1]);
                pBackRLine[0] = score | 3;
                fixed (Byte* ppCurBRLine = bRLine[i])
                {
                  NativeRouteInterop.GetSimilarRoute((IntPtr)pItem, (IntPtr)ppTargetLexem, (IntPtr)pFrontRLine, (IntPtr)pBackRLine, l2, useSymbols, (IntPtr)ppCurBRLine);
                }
                pItem++;
              }
            }
          }
        }
      }
    }

    private readonly Int32 useSymbols;
  }
}
