/*
 * Sets the shell option defaults: the colorful visual style, with update checks on startup
 * enabled.
 */
namespace Devart.SytaTor.SqlServer.Addin.Shell
{
	using Devart.Shell;

	public class AddInShellOptionGroup : ShellOptionGroup
	{
		public AddInShellOptionGroup()
			: base()
		{
			this.AddOption("VisualStyle", VisualStyle.ColorfulSchema);
			this.AddOption("CheckUpdatesOnStartup", true);
		}
	}
}
