using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The kinds of summary an object can show in the summary window; an object tells the set it supports.
  /// </summary>
  [Flags]
  public enum SummaryTypes
  {
    None = 0,
    QuickSummary = 1,
    Data = 2,
    Ddl = 4,
    Reports = 8
  }
}
