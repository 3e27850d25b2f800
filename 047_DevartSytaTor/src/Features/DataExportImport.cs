/*
 * Feature-name constants for data export and import, split into two regions. Each side has
 * templates, command-line and limited-rows entries. All values carry a DataExport or DataImport
 * prefix except ExportQuery.
 */
namespace Devart.SytaTor.Features
{
	public static class DataExportImport
	{
		public const string Module = "DataExportImportModule";

		#region Data Export

		public const string Export = "DataExport";

		public const string ExportQuery = "ExportQuery";

		public const string ExportCommandLine = "DataExportCommandLine";

		public const string ExportTemplates = "DataExportTemplates";

		public const string ExportLimitedRows = "DataExportLimitedRows";

		#endregion Data Export

		#region Data Import

		public const string Import = "DataImport";

		public const string ImportTemplates = "DataImportTemplates";

		public const string ImportCommandLine = "DataImportCommandLine";

		public const string ImportLimitedRows = "DataImportLimitedRows";

		#endregion Data Import
	}
}
