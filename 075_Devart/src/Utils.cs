/*
 * Helpers that read a compare unit's editor selection as a Rectangle whose Top and Bottom are
 * rows, plus a string hash. A selection with a Right of 0 is taken to end before its Bottom row,
 * so that row is not counted.
 */
using System;
using System.Drawing;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell;
using Devart.Shell.Utils;

static internal class CompareSelectionHelper
{
  public static bool IsWholeTextSelected(CompareUnit unit)
  {
    if (unit == null)
      throw new ArgumentNullException("unit");

    return (unit.Editor.SelectedText.Length == unit.Editor.TextLength);
  }
  public static bool IsSelectionValid(CompareUnit unit)
  {
    if (unit == null)
      throw new ArgumentNullException("unit");
    if (unit.Editor == null)
      return false;
    // The selection must span enough rows: Top 4 is valid with Bottom 6, or with Bottom 7 when
    // Right is 0.
    const int SelOffset = 2;
    Rectangle sel = unit.Editor.Selection;
    int SelOffsetCorrection = SelOffset;
    if (sel.Right == 0)
    {
      SelOffsetCorrection++;
    }
    return (!sel.IsEmpty && (sel.Top + SelOffsetCorrection <= sel.Bottom));
  }
  public static void GetSelectedLines(CompareUnit unit, out int firstRow, out int lastRow)
  {
    if (unit == null)
      throw new ArgumentNullException("unit");

    firstRow = -1;
    lastRow = -1;

    Rectangle sel = unit.Editor.Selection;

    if (!sel.IsEmpty)
    {
      firstRow = sel.Top;
      lastRow = sel.Bottom;
      // Example: rows 2 to 5 with Right 0 yield 2 to 4, unless row 5 is the editor's last line and
      // is empty.
      if (sel.Right == 0)
      {
        if (lastRow != unit.Editor.LinesCount - 1
         || unit.Editor.GetLineLength(lastRow) != 0)
        {
          lastRow--;
        }
      }
    }
  }	
}
/// <summary>
/// Simple hash function
/// </summary>
internal sealed class StringHasher
{
  /// <summary>
  /// 32-bit FNV-1a over UTF-16 code units; null gives 0 and an empty string gives the seed.
  /// </summary>
  internal static uint ComputeFnvHash(string bstr)
  {
    uint hashResult = 0;
    if (bstr != null)
    {
      int i;
      const uint FNV_magic = 16777619;
      const uint FNV_seed = 2166136261;
      hashResult = FNV_seed;
      for (i = 0; i < bstr.Length; i++)
      {
        uint tmp = (uint)bstr[i] ^ hashResult;
        hashResult = FNV_magic * tmp;
      }
    }
    return hashResult;
  }
}
