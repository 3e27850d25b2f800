using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Scroll flags of RichTextScrollManager (Defaults.DefaultScrollFlags): b moves the view while
  /// the thumb is dragged, c tells the host about scrolling, e hands the range to the native bars
  /// (turning it on clears g, h, i and j, turning it off clears f), g and h allow the horizontal
  /// and vertical splitters, i and j the horizontal and vertical split panes.
  /// </summary>
  [Flags]
  internal enum cn
  {
    b = 1,
    c = 2,
    d = 4,
    e = 8,
    f = 16,
    g = 32,
    h = 64,
    i = 128,
    j = 256
  }
}
