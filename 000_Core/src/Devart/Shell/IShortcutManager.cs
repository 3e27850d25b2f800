using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Holds the shortcut schemes and contexts and turns key strokes into commands of the active
  /// scheme.
  /// </summary>
  [Guid("931194DF-47E0-4331-9496-48F03827E05D")]
  public interface IShortcutManager
  {
    IShortcutScheme ActiveScheme { get; set; }

    IShortcutSchemeCollection Schemes { get; }

    IShortcutContextCollection Contexts { get; }

    /// <summary>
    /// The context of the command target that has the focus.
    /// </summary>
    IShortcutContext ActiveContext { get; }

    /// <summary>
    /// True while a command found by its shortcut is being carried out.
    /// </summary>
    bool InCommandShortcutProcessing { get; }

    event EventHandler ActiveSchemeChanged;
  }
}
