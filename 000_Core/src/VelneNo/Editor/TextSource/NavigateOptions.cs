using System;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// Where the caret of a text source may go (Source.NavigateOptions / SetNavigateOptions).
  /// The bits are those of TextAppearance, the selection mode that SourceEditor reads
  /// (BeyondEol, KeepCaretOnReload), so a cast passes one to the other.
  /// </summary>
  [Flags]
  public enum NavigateOptions
  {
    None = 0,
    DownAtLineEnd = 0x1,
    UpAtLineBegin = 0x2,
    MoveOnRightButton = 0x4,
    BeyondEol = TextAppearance.BeyondEol,
    KeepCaret = TextAppearance.KeepCaretOnReload
  }
}
