/*
 * Computes a minimal-cost edit script between two sequences with a dynamic-programming table.
 * Scores are kept in two rolling rows, and the chosen directions are packed two bits per cell.
 * Subclasses supply item equality, per-item insert cost and the row-by-row fill. ComputeEditScript
 * seeds row 0, calls the fill, then backtracks from the bottom-right cell.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.TextCompare;
using System.Runtime.CompilerServices;
using Devart.Shell.Compare;

namespace DiffAlgorithms
{
  internal abstract class SequenceDiffBase <T>
  {
    protected abstract void GetRouteInternal(T[] item1, T[] item2, UInt32[] curRLine, UInt32[] pRLine, Byte[][] bRLine);
    protected abstract Boolean Equals(T item1, T item2);
    protected abstract UInt32 GetInsertCost(T item);

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected ComparisonState[] ComputeEditScript(T[] a, T[] b)
    {
      Int32 count1 = a.Length;
      Int32 count2 = b.Length;
      if (count1 + count2 == 0)
        return new ComparisonState[0];

      UInt32[] curRLine = new UInt32[count2 + 1];
      UInt32[] pRLine = new UInt32[count2 + 1];

      Byte[][] bRLine = new Byte[count1 + 1][];
      // Four 2-bit cells fit in a byte, and count2 + 1 columns are needed; for count2 = 7 that is
      // 8 cells, and 7 / 4 + 1 = 2 bytes.
      Int32 bitsLineLength = count2 / 4 + 1;
      for (Int32 i = 0; i <= count1; i++)
      {
        bRLine[i] = new Byte[bitsLineLength];
      }

      // Row 0 holds cumulative insertion costs with code 2 OR-ed in, and every direction in row 0
      // is 2, so reaching row 0 can only insert.
      UInt32 score = 0x80000000;
      curRLine[0] = score | 2;

      for (Int32 j = 1; j <= count2; j++)
      {
        score += GetInsertCost(b[j - 1]);
        curRLine[j] = score | 2;
      }

      ArrayPacker.Fill2BitsArrayWithValue(bRLine[0], 2);
      GetRouteInternal(a, b, curRLine, pRLine, bRLine);

      List<ComparisonState> lstRouteLine = new List<ComparisonState>(count1 + count2);
      Int32 sourcePtr = count1;
      Int32 targetPtr = count2;
      // Code 0 is a diagonal step, Unchanged or Modified by Equals; 1 is ModifiedAndTransferred; 2
      // is an insertion; 3 is a deletion. Once either pointer reaches zero the rest is pure
      // deletions or insertions, and the list is reversed into forward order.
      while (targetPtr > 0 || sourcePtr > 0)
      {
        ComparisonState curOper;
        switch (ArrayPacker.GetValueFrom2BitsArray(bRLine[sourcePtr], targetPtr))
        {
          case 0:
            curOper = Equals(a[sourcePtr - 1], b[targetPtr - 1]) ? ComparisonState.Unchanged : ComparisonState.Modified;
            break;
          case 1:
            curOper = ComparisonState.ModifiedAndTransferred;
            break;
          case 2:
            curOper = ComparisonState.LineInserted;
            break;
          case 3:
            curOper = ComparisonState.LineDeleted;
            break;
          default:
            curOper = ComparisonState.Modified;
            break;
        }
        lstRouteLine.Add(curOper);

        if (curOper == ComparisonState.LineDeleted) 
          sourcePtr --; 
        else if (curOper == ComparisonState.LineInserted) 
          targetPtr --;
        else {sourcePtr--; targetPtr--;}

        if (sourcePtr == 0) 
          break;
        if (targetPtr == 0) 
          break;
      }
      while (sourcePtr-- > 0)
        lstRouteLine.Add(ComparisonState.LineDeleted);
      while (targetPtr-- > 0)
        lstRouteLine.Add(ComparisonState.LineInserted);

      lstRouteLine.Reverse();

      return lstRouteLine.ToArray();
    }
  }
}
