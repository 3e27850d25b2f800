/*
 * Feature-name constants for the data editor and grid. Values often differ from field names:
 * Module is DataEditorModule, and HideDateFormattingOptions is HideDateTimeFormattingOptions.
 */
namespace Devart.SytaTor.Features
{
	public static class DataEditor
	{
		public const string Module = "DataEditorModule";

		public const string DataGrid = "DataGrid";

		public const string HideDateFormattingOptions = "HideDateTimeFormattingOptions";

		public const string LobViewerSpatial = "LobViewerSpatial";

		public const string DataWindow = "DataWindow";

        public const string AddInDataViewer = "AddInDataViewer";

		public const string GenerateScriptAsInsertTmpTable = "DataEditorGenerateScriptAsInsertTmpTable";

		public const string GenerateScriptAsBulkInsert = "GenerateScriptAsBulkInsert";

		public const string ExtendedDataEditor = "ExtendedDataEditor";

		public const string KeysChecking = "KeysChecking";
	}
}
