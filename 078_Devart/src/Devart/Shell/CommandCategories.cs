/*
 * String names of the eight command categories; each constant's value is identical to its name.
 */
namespace Devart.Shell {
	internal static class CommandCategories {
		public const string File = "File";
		public const string Edit = "Edit";
		public const string View = "View";
		public const string Tools = "Tools";
		public const string Window = "Window";
		public const string Help = "Help";
		public const string Debug = "Debug";
		public const string Project = "Project";
	}
}
