using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// The scrolling options under their readable names (077: edit.Scrolling.Options); each
  /// stands for the bit of 080's letter enum cn that RichTextScrollManager reads: cn.b (the
  /// thumb moves the text live), cn.i/cn.j (the horizontal/vertical split panes).
  /// </summary>
  [Flags]
  internal enum ScrollingOptions
  {
    None = 0,
    SmoothScroll = cn.b,
    AllowSplitHorz = cn.i,
    AllowSplitVert = cn.j,
    LeftVerticalScroll = 0x200
  }
}
