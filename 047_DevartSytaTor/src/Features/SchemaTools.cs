/*
 * Feature-name constants for schema export tools: command line, templates, wizard, export,
 * GenerateScriptAs, compression and database copy. CommandLine's value is SchemaExportCmd.
 */
namespace Devart.SytaTor.Features
{
	public static class SchemaTools
	{
		public const string Module = "SchemaTools";

		public const string CommandLine = "SchemaExportCmd";

		public const string Templates = "SchemaExportTemplates";

		public const string SchemaExportWizard = "SchemaExportWizard";

		public const string SchemaExport = "SchemaExport";

		public const string GenerateScriptAs = "GenerateScriptAs";

		public const string Compression = "SchemaExportCompression";

		public const string CopyDatabase = "CopyDatabase";
	}
}
