using Devart.Shell;

namespace RP
{
  /// <summary>
  /// The studio command bar service: bars looked up by name, and the shortcut shown for a
  /// command.
  /// </summary>
  internal abstract class ShellCommandBarService
  {
    /// <summary>
    /// The registered bar with the name, or null.
    /// </summary>
    public abstract IStudioCommandBar p5l(string name);

    /// <summary>
    /// The entry of the command in the active scheme: the active context's table and the tables
    /// it inherits first, then the Global table; null when none has one.
    /// </summary>
    public static IShortcutTableEntry e5P(ICommand command)
    {
      IShortcutManager shortcuts = ServiceManager.Shortcuts;
      IShortcutScheme scheme = shortcuts != null ? shortcuts.ActiveScheme : null;
      if (command == null || scheme == null)
      {
        return null;
      }
      IShortcutContext context = shortcuts.ActiveContext;
      if (context != null)
      {
        for (IShortcutTable table = scheme.ShortcutTables[context.Name]; table != null; table = table.InheritedTable)
        {
          IShortcutTableEntry entry = table.FindEntry(command);
          if (entry != null)
          {
            return entry;
          }
        }
      }
      IShortcutTable global = scheme.ShortcutTables["Global"];
      return global != null ? global.FindEntry(command) : null;
    }
  }
}
