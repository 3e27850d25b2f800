using System.Collections;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// The key bindings of one shortcut context in a scheme. A table may inherit the bindings of the
  /// table of the context that its context inherits.
  /// </summary>
  public interface IShortcutTable : ICollection
  {
    IShortcutTableEntry this[int index] { get; }

    string ContextName { get; }

    IShortcutTable InheritedTable { get; set; }

    IShortcutScheme Scheme { get; }

    IShortcutTableEntry FindEntry(Shortcut firstKey, Shortcut secondKey);

    IShortcutTableEntry FindEntry(ICommand command);

    int Add(ICommand command, Shortcut firstKey, Shortcut secondKey);

    void Remove(IShortcutTableEntry entry);
  }
}
