using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// View and print flags of an editor side (Defaults.DefaultViewFlags;
  /// ErrorSettings.LeftStyle/RightStyle read and write them through EditorPrintManager).
  /// </summary>
  [Flags]
  internal enum co
  {
    b = 1,
    c = 2,
    d = 4,
    f = 16,
    g = 32,
    h = 64,
    i = 128,
    j = 256
  }
}
