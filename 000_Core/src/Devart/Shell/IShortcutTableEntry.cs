using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// One key binding of a shortcut table: the command and its one- or two-stroke key.
  /// </summary>
  public interface IShortcutTableEntry
  {
    ICommand Command { get; }

    Shortcut FirstKey { get; set; }

    /// <summary>
    /// The second stroke of a chord, or Shortcut.None for a single-stroke binding.
    /// </summary>
    Shortcut SecondKey { get; set; }

    IShortcutTable Table { get; }
  }
}
