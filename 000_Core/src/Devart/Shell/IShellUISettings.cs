using System;

namespace Devart.Shell
{
  /// <summary>
  /// Which parts of the shell's own user interface (main menus, their items, toolbar
  /// customization) a product shows.
  /// </summary>
  public interface IShellUISettings
  {
    bool MenuFile { get; set; }

    bool MenuEdit { get; set; }

    bool MenuView { get; set; }

    bool MenuViewOtherWindows { get; set; }

    bool MenuViewToolbars { get; set; }

    bool MenuTools { get; set; }

    bool MenuWindow { get; set; }

    bool MenuHelp { get; set; }

    bool MenuFileNew { get; set; }

    bool MenuRecentFiles { get; set; }

    bool Opening { get; set; }

    bool Printing { get; set; }

    bool ToolbarsCustomization { get; set; }

    /// <summary>Keeps the Edit menu but hides it (Visual Studio hosts).</summary>
    bool HideMenuEdit { get; set; }

    bool HideMenuView { get; set; }

    bool HideMenuTools { get; set; }

    bool HideMenuWindows { get; set; }
  }
}
