using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// The same state bits as LineState in the form Line.py()/pz() hand them; the line store
  /// clears the lowest bit (Parsed) when a line's text changes or a line moves up.
  /// </summary>
  [Flags]
  public enum LineFlags
  {
    None = 0,
    Parsed = 0x1,
    Locked = 0x2
  }
}
