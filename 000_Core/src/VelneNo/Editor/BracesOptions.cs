using System;

namespace VelneNo.Editor
{
  /// <summary>Brace matching of SyntaxEdit.Braces: HighlightBounds marks the brace under the caret and its pair.</summary>
  [Flags]
  public enum BracesOptions
  {
    None = 0,
    HighlightBounds = 0x1
  }
}
