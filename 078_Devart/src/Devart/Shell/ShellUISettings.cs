/*
 * Holds the flags that choose which menus and UI elements the shell includes. There are fourteen
 * inclusion switches, which the constructor turns on, and four separate Hide flags, which start
 * off. ExcludeEverything clears only the fourteen inclusion switches. This lets a caller start
 * from an empty UI and re-enable just the entries it wants.
 */
namespace Devart.Shell
{
	public class ShellUISettings:IShellUISettings
	{
		/// <summary>
		/// The defaults give a full UI: every inclusion switch is true and no menu is hidden.
		/// </summary>
		public ShellUISettings()
		{
			MenuFile = true;
			MenuEdit = true;
			MenuView = true;
			MenuViewOtherWindows = true;
			MenuViewToolbars = true;
			MenuTools = true;
			MenuWindow = true;
			MenuHelp = true;
			MenuFileNew = true;
			MenuRecentFiles = true;
			Opening = true;
			Printing = true;
			ToolbarsCustomization = true;
			OpenedWindows = true;
			//For Visual Studio.
			HideMenuEdit = false;
			HideMenuView = false;
			HideMenuTools = false;
			HideMenuWindows = false;
		}

		private bool _menuFile;
		public bool MenuFile
		{
			get { return _menuFile; }
			set { _menuFile = value; }
		}

		private bool _menuEdit;
		public bool MenuEdit
		{
			get { return _menuEdit; }
			set { _menuEdit = value; }
		}

		private bool _menuView;
		public bool MenuView
		{
			get { return _menuView; }
			set { _menuView = value; }
		}

		private bool _menuViewOtherWindows;
		public bool MenuViewOtherWindows
		{
			get { return _menuViewOtherWindows; }
			set { _menuViewOtherWindows = value; }
		}

		private bool _menuViewToolbars;
		public bool MenuViewToolbars
		{
			get { return _menuViewToolbars; }
			set { _menuViewToolbars = value; }
		}

		private bool _menuTools;
		public bool MenuTools
		{
			get { return _menuTools; }
			set { _menuTools = value; }
		}

		private bool _menuWindow;
		public bool MenuWindow
		{
			get { return _menuWindow; }
			set { _menuWindow = value; }
		}

		private bool _menuHelp;
		public bool MenuHelp
		{
			get { return _menuHelp; }
			set { _menuHelp = value; }
		}

		private bool _menuFileNew;
		public bool MenuFileNew
		{
			get { return _menuFileNew; }
			set { _menuFileNew = value; }
		}

		private bool _menuRecentFiles;
		public bool MenuRecentFiles
		{
			get { return _menuRecentFiles; }
			set { _menuRecentFiles = value; }
		}

		private bool _opening;
		public bool Opening
		{
			get { return _opening; }
			set { _opening = value; }
		}

		private bool _printing;
		public bool Printing
		{
			get { return _printing; }
			set { _printing = value; }
		}

		private bool _toolbarsCustomization;
		public bool ToolbarsCustomization
		{
			get { return _toolbarsCustomization; }
			set { _toolbarsCustomization = value; }
		}

		private bool _openedWindows;
		public bool OpenedWindows
		{
			get { return _openedWindows; }
			set { _openedWindows = value; }
		}

		#region For Visual Studio
		/// <summary>
		/// Each backing field names the menu before the word Menu (_hideEditMenu), while its
		/// property puts Menu first (HideMenuEdit).
		/// </summary>
		private bool _hideEditMenu;
		public bool HideMenuEdit
		{
			get { return _hideEditMenu; }
			set { _hideEditMenu = value; }
		}

		private bool _hideViewMenu;
		public bool HideMenuView
		{
			get { return _hideViewMenu; }
			set { _hideViewMenu = value; }
		}

		private bool _hideToolsMenu;
		public bool HideMenuTools
		{
			get { return _hideToolsMenu; }
			set { _hideToolsMenu = value; }
		}

		private bool _hideWindowMenu;
		public bool HideMenuWindows
		{
			get { return _hideWindowMenu; }
			set { _hideWindowMenu = value; }
		}

		#endregion
		/// <summary>
		/// Sets all fourteen inclusion switches to false but leaves the four Hide flags as they
		/// were. A typical sequence is to call this and then set back to true only the menus and
		/// features to keep.
		/// </summary>
		public void ExcludeEverything()
		{
			MenuFile = false;
			MenuEdit = false;
			MenuView = false;
			MenuViewOtherWindows = false;
			MenuViewToolbars = false;
			MenuTools = false;
			MenuWindow = false;
			MenuHelp = false;
			MenuFileNew = false;
			MenuRecentFiles = false;
			Opening = false;
			Printing = false;
			ToolbarsCustomization = false;
			OpenedWindows = false;
		}
	}
}
