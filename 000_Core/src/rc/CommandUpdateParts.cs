using System;

namespace rc
{
  /// <summary>
  /// Which parts of a command a bar control copies again on a partial state update.
  /// </summary>
  [Flags]
  internal enum CommandUpdateParts
  {
    None = 0,
    /// <summary>Text and tooltip follow the command.</summary>
    UqR = 1,
    /// <summary>The image follows the command.</summary>
    xq7 = 2
  }
}
