/*
 * Combinable border flags for a column; All, 31, sets all five bits.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
  [Flags]
  public enum ColumnBorder
  {
    None = 0,
    Left = 1,
    Right = 2,
    Top = 4,
    Bottom = 8,
    Line = 16,
    All = 31,
  }
}
