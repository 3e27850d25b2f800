using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// How outlining is shown: the readable names of LineStyle2's bits (the editor keeps the
  /// options as LineStyle2; the values are the same bits).
  /// </summary>
  [Flags]
  public enum OutlineOptions
  {
    None = 0,
    DrawButtons = LineStyle2.c,
    ShowHints = LineStyle2.d,
    DrawLines = LineStyle2.DrawLines
  }
}
