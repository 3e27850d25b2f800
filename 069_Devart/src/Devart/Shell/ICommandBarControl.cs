/*
 * Describes one control on a command bar, including its caption, command, shortcut, tooltip,
 * position, enabled state and visibility, and the bar that holds it.
 */
namespace Devart.Shell
{
	public interface ICommandBarControl
	{
		bool CaptionVisible { get; set; }
		string Caption { get; set; }
		ICommand Command { get; }
		bool Enabled { get; set; }
		int Position { get; set; }
		IShortcutTableEntry Shortcut { get; set; }
		string ToolTip { get; set; }
		CommandBarControlType Type { get; }
		bool Visible { get; set; }
		ICommandBar ParentBar { get; }

	}
}
