using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Caret and indent flags of the selection controller (Defaults.DefaultCaretFlags,
  /// TextSelectionController.indentMode): without b or c the matching indent step is skipped.
  /// </summary>
  [Flags]
  internal enum cb
  {
    b = 1,
    c = 2
  }
}
