/*
 * String names of command groups; each value shown equals its constant name.
 */
namespace Devart.Shell {
	internal static partial class CommandGroups {
		public const string TextEditor = "TextEditor";
		public const string Debugger = "Debugger";
		public const string Project = "Project";
	}
}
