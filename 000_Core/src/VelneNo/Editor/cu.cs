using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Fill (wrap) flags of the editor options (Defaults.DefaultFillFlags,
  /// EditorOptionsBinder.WrapMode).
  /// </summary>
  [Flags]
  internal enum cu
  {
    b = 1,
    c = 2,
    d = 4
  }
}
