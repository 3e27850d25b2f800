using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A named set of key bindings (a keyboard mapping scheme), holding a shortcut table for each
  /// shortcut context.
  /// </summary>
  public interface IShortcutScheme
  {
    string Name { get; }

    string DisplayName { get; }

    IShortcutTableCollection ShortcutTables { get; }

    /// <summary>
    /// Binds the command to the key in the table of the named context.
    /// </summary>
    void AssignCommandShortcut(string commandName, string commandGroup, string context, Shortcut firstKey, Shortcut secondKey);

    void RemoveCommandShortcut(string commandName, string commandGroup, string context, Shortcut firstKey, Shortcut secondKey);

    /// <summary>
    /// The entries of all tables that are already bound to the key.
    /// </summary>
    IShortcutTableEntry[] GetConflicts(Shortcut firstKey, Shortcut secondKey);

    /// <summary>
    /// Loads the scheme's bindings; with loadDefault, the default bindings rather than the user's.
    /// </summary>
    void Load(bool loadDefault);

    void Save();

    /// <summary>
    /// Drops the loaded tables of the scheme and of its attached schemes; Load reads them again.
    /// </summary>
    void Unload();
  }
}
