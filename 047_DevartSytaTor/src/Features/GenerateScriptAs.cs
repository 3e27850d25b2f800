/*
 * Feature-name constants for generating DML and DDL scripts; every value differs from its field
 * name.
 */
namespace Devart.SytaTor.Features
{
	public static class GenerateScriptAs
	{
		public const string Dml = "DataEditorGenerateScriptAs";

        public const string DmlPattern = "ScriptGenerator";

		public const string Ddl = "ScriptGeneratorDdlCommands";

	}
}
