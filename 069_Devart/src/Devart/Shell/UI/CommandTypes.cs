/*
 * Shorthand static fields for the Button and ListItem control types.
 */
namespace Devart.Shell.UI
{
	internal static class CommandTypes
	{
		public static CommandBarControlType Button = CommandBarControlType.Button;
		public static CommandBarControlType ListItem = CommandBarControlType.ListItem;
	}
}
