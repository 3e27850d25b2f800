/*
 * String names of four option groups, each value equal to its name.
 */
namespace Devart.Shell {
	internal static class OptionGroups {
		public const string Shell = "Shell";
		public const string Text = "Text";
		public const string Project = "Project";
		public const string Debugger = "Debugger";
	}
}
