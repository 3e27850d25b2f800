namespace Devart.Shell
{
  /// <summary>
  /// The kind of a command bar. The values are distinct, since the command bar services create the
  /// bar to show by switching on them, but for the names under which callers of other shell
  /// versions add a kind the studio builds (aliases below).
  /// </summary>
  public enum CommandBarType
  {
    /// <summary>The main menu bar.</summary>
    MenuBar = 0,
    /// <summary>A submenu of another bar: the studio's command bar service builds its submenus as MenuBar under a parent.</summary>
    Menu = MenuBar,
    /// <summary>A popup menu opened from another bar or a window.</summary>
    PopupMenu = 2,
    /// <summary>A toolbar docked in the main window or a tool window.</summary>
    ToolBar = 3,
    /// <summary>A context menu shown by a window.</summary>
    ContextMenu = 4,
    /// <summary>The status bar.</summary>
    StatusBar = 5,
    PopupListBar = 6,
    // The studio's command bar service builds a menu bar under this name; the shell adds its menus as MenuBar.
    MainMenu = MenuBar,
    Popup = 8,
    SubPopup = 9,
    Bar = 10,
    Docked = 11,
    Dropdown = 12,
    // The studio adds its undo and redo lists under this name; its command bar service builds them as PopupListBar.
    DropDownList = PopupListBar,
    Float = 14,
    ListContainer = 15,
    MenuContainer = 16,
    MenuPopup = 17,
    PopupBar = 18,
    PopupList = 19,
    Separator = 20,
    Shortcut = 21,
    // The text editor adds its shortcut menus and its toolbar under these names (077 TextEditorCommandRegistration).
    ShortcutMenu = PopupMenu,
    StandardBar = ToolBar,
    SubMenu = 24,
    Toolbox = 25,
    ToolWindow = 26,
    ToolWindowToolbar = 27,
    VisualStudioToolBar = 28,
    Toolbar = ToolBar
  }
}
