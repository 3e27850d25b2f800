/*
 * String names of three shortcut contexts, each value equal to its name.
 */
namespace Devart.Shell {
	internal static class ShortcutContexts {
		public const string Global = "Global";
		public const string TextEditor = "TextEditor";
		public const string ProjectManager = "ProjectManager";
	}
}
