/*
 * Wraps a command name and an optional shortcut table entry as one list row, turning the entry's
 * keys into text and its context into a display name; without an entry, both derived properties
 * return null.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.Shell.OptionPages
{
  internal class ShortcutsListItem
  {
    public ShortcutsListItem(string command, IShortcutTableEntry shortcut)
    {
      this.Command = command;
      this.shortcut = shortcut;
    }

    public string Command { get; private set; }

    public string Shortcut
    {
      get
      {
        if( shortcut == null )
          return null;

        string str = ShortcutTableEntry.KeyToString((Keys)shortcut.FirstKey, true);

        // A zero second key means a single-key shortcut; otherwise both keys are joined with ", ".
        if( shortcut.SecondKey != 0 )
          str = str + ", " + ShortcutTableEntry.KeyToString((Keys)shortcut.SecondKey, true);

        return str;
      }
    }

    public string Context
    {
      get
      {
        IShortcutContext ctx = null;

        if( shortcut != null )
        {
          // Command bar services may be unavailable in DEVENV.EXE when IDE starts
          if( ServiceManager.IsServiceLoaded(typeof(ICommandBarService)) )
            ctx = ServiceManager.Shortcuts.Contexts[shortcut.Table.ContextName];
        }

        // Null when there is no entry, the command bar service is not loaded, or the context
        // lookup yields null.
        if( ctx == null )
          return null;
        else
          return ctx.DisplayName;
      }
    }

    private IShortcutTableEntry shortcut;
  }
}
