/*
 * Singleton comparison algorithm that reduces items to int hash codes and passes them to the base
 * GetStates, which yields one ComparisonState array. CompareStrings compares whole lexem strings
 * against each other; CompareLexems compares the lexems inside one pair. Items match when their
 * hash codes match, and every item scores 400. The per-row distance step runs in native code over
 * pinned arrays.
 */
using Devart.Shell;
using Devart.Shell.Compare;
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.TextComparer
{
  internal sealed class LexemsPatchAlgorithmNative : LexemsPatchAlgorithmBase<int>
  {
    public static readonly LexemsPatchAlgorithmNative Instance;

    /// <summary>
    /// Private constructor: the only instance is the one created by the static constructor.
    /// </summary>
    private LexemsPatchAlgorithmNative()
    {
    }

    public ComparisonState[] CompareStrings(List<LexemsString> sourceStrings, List<LexemsString> targetStrings)
    {
      int[] sourceLexems = new int[sourceStrings.Count];
      int[] targetLexems = new int[targetStrings.Count];
      int index = 0;
      foreach (LexemsString lexemsString in sourceStrings)
        sourceLexems[index++] = lexemsString.GetHashCode();
      index = 0;
      foreach (LexemsString lexemsString in targetStrings)
        targetLexems[index++] = lexemsString.GetHashCode();
      return this.GetStates(sourceLexems, targetLexems);
    }

    public ComparisonState[] CompareLexems(LexemsString source, LexemsString target)
    {
      int[] sourceLexems = new int[source.Length];
      int[] targetLexems = new int[target.Length];
      int index = 0;
      foreach (LexemItem lexem in (IEnumerable<LexemItem>) source)
        sourceLexems[index++] = lexem.GetHashCode();
      index = 0;
      foreach (LexemItem lexem in (IEnumerable<LexemItem>) target)
        targetLexems[index++] = lexem.GetHashCode();
      return this.GetStates(sourceLexems, targetLexems);
    }

    /// <summary>
    /// Fills the route rows one source item at a time. Pinning keeps the array addresses fixed
    /// while native code writes through them. The two distance buffers swap roles on each row, so
    /// the buffer written on one row is read as the previous row on the next. rows is indexed from
    /// 1, so it needs at least sourceLexems.Length + 1 entries.
    /// </summary>
    protected override unsafe void ProcessRoutePartially(
      int[] sourceLexems,
      int[] targetLexems,
      uint[] distancesPrev,
      uint[] distancesCur,
      byte[][] rows)
    {
      int length1 = sourceLexems.Length;
      int length2 = targetLexems.Length;
      fixed (int* numPtr1 = sourceLexems)
      {
        fixed (int* numPtr2 = targetLexems)
        {
          fixed (uint* numPtr3 = distancesCur)
          {
            fixed (uint* numPtr4 = distancesPrev)
            {
              uint* numPtr5 = numPtr3;
              uint* numPtr6 = numPtr4;
              int* numPtr7 = numPtr1;
              // The starting value is 2^31 and grows by 400 per row, matching GetScore. On row 1
              // the first cell becomes 2147484048 with its two low bits set.
              uint num1 = 2147483648;
              for (int itemLexem = 1; itemLexem <= length1; ++itemLexem)
              {
                // Checked once per source row, so a long comparison can be cancelled between
                // native calls.
                ThreadCanceler.CheckCancel();
                if ((itemLexem & 1) == 0)
                {
                  numPtr5 = numPtr3;
                  numPtr6 = numPtr4;
                }
                else
                {
                  numPtr5 = numPtr4;
                  numPtr6 = numPtr3;
                }
                num1 += 400U;
                *numPtr6 = num1 | 3U;
                fixed (byte* numPtr8 = rows[itemLexem])
                  NativeMethods.GetSimpleRouteNative(*numPtr7, (IntPtr) numPtr2, (IntPtr) numPtr5, (IntPtr) numPtr6, length2, (IntPtr) numPtr8);
                // Advances to the next source hash, matching itemLexem.
                ++numPtr7;
              }
            }
          }
        }
      }
    }

    protected override bool Equals(int sourceLexem, int targetLexem) => sourceLexem == targetLexem;

    protected override uint GetScore(int item) => 400;

    static LexemsPatchAlgorithmNative() => LexemsPatchAlgorithmNative.Instance = new LexemsPatchAlgorithmNative();
  }
}
