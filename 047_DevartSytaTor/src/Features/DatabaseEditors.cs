/*
 * Feature-name constants for database object editors; Module's value is DbObjectEditors, and the
 * others equal their field names.
 */
namespace Devart.SytaTor.Features
{
	public static class DatabaseEditors
	{
		public const string Module = "DbObjectEditors";

		public const string NewObjectCommandBar = "NewObjectCommandBar";

		public const string OptionsPage = "OptionsPage";

		public const string ScriptEditing = "ScriptEditing";

		public const string NewObject = "NewObject";

		public const string NewDatabase = "NewDatabase";

	}
}
