/*
 * Combinable filter flags; AnyEntry is 3, so it includes StartEntry, and All, 63, sets every bit.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
  [Flags]
  public enum FilterOptions
  {
    None = 0,
    StartEntry = 1,
    AnyEntry = 3,
    CapitalLetters = 4,
    IgnoreWhiteSpaces = 8,
    IgnoreUnderlines = 16,
    PartialEntry = 32,
    All = 63,
  }
}
