using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  /// <summary>Shows a context menu built from a ContextMenuInfo at a screen point, with shortcut texts from the provider when one is given.</summary>
  public interface IContextMenuService
  {
    /// <summary>True while a menu shown by the service is open.</summary>
    bool IsContextMenuShown { get; }

    void ShowContextMenu(Control hostControl, ContextMenuInfo menuInfo, int x, int y, IShortcutProvider shortcutProvider);

    void ShowContextMenu(ContextMenuInfo menuInfo, int x, int y, IShortcutProvider shortcutProvider);
  }
}
