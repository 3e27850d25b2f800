/*
 * Registers the studio's default shell options: splash, status bar, list sizes and help type.
 */
namespace Devart.Shell.Studio
{
	public class StudioShellOptionGroup : ShellOptionGroup
	{
		public StudioShellOptionGroup()
		{
			AddOption("ShowSplash", true);
			AddOption("ShowStatusBar", true);
			AddOption("MruItemsCount", 10);
			AddOption("WindowMenuItemsCount", 10);
			AddOption("DefaultHelpType", (int)HelpType.Local);
		}
	}
}
