using System;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The services a syntax highlighter offers the source it colours; the source asks for each
  /// before using it (None: the highlighter only colours).
  /// </summary>
  [Flags]
  public enum HighlighterOptions
  {
    None = 0,
    SmartIndent = 0x1,
    CodeCompletion = 0x2,
    QuickInfo = 0x4,
    SyncParse = 0x8,
    Outlining = 0x10,
    PairHighlight = 0x20,
    CodeFormatting = 0x40
  }
}
