/*
 * Declares the string names that identify application features and option areas, with one static
 * class per area and every member a public const string. C# copies each constant's value into
 * every assembly that reads it at compile time, so changing a value means rebuilding all of its
 * users. A value is not always the class name plus the member name, so look up the literal rather
 * than deriving it. No two members in the file share a value.
 */
namespace Devart.SytaTor.Features
{
	/// <summary>
	/// Its only value has no Module suffix, unlike the module names of DataEditor, DataExportImport
	/// or QueryProfiler.
	/// </summary>
	public static class CodeAnalysis
	{
		public const string Module = "CodeAnalysis";
	}

	/// <summary>
	/// These shared names carry no area prefix, and each value is the member name unchanged.
	/// </summary>
	public static class Common
	{
		public const string TextEditorAdvanced = "TextEditorAdvanced";
		public const string ConnectionManager = "ConnectionManager";
		public const string Output = "Output";
		public const string DocumentCategoriesOptions = "DocumentCategoriesOptions";
		public const string StartPage = "StartPage";
		public const string ProductTour = "ProductTour";
		public const string WcfService = "WcfService";
		public const string ZipSupport = "ZipSupport";
	}

	/// <summary>
	/// BasicModule and Module are two distinct values, and both carry the CommonServices prefix.
	/// </summary>
	public static class CommonServices
	{
		public const string BasicModule = "CommonServicesBasicModule";
		public const string Module = "CommonServicesModule";
	}

	/// <summary>
	/// Most values gain a Comparer prefix, but TextCompareControl, ScriptsFolderStructureOptions
	/// and DirectConnection do not.
	/// </summary>
	public static class Compare
	{
		public const string Options = "ComparerOptions";
		public const string Backup = "ComparerBackup";
		public const string Report = "ComparerReport";
		public const string TextCompareControl = "TextCompareControl";
		public const string ScriptsFolder = "ComparerScriptsFolder";
		public const string ScriptsFolderStructureOptions = "ScriptsFolderStructureOptions";
		/// <summary>
		/// The value adds a Show prefix that the member name lacks.
		/// </summary>
		public const string MultiSchemaMapping = "ShowMultiSchemaMapping";
		public const string DirectConnection = "DirectConnection";
	}

	/// <summary>
	/// Every value but AlwaysShowStartPageAtStartup starts with DataComparer, and CommandLine keeps
	/// the full word where other areas use Cmd.
	/// </summary>
	public static class DataCompare
	{
		public const string Comparer = "DataComparer";
		public const string UI = "DataComparerUI";
		public const string CommandLine = "DataComparerCommandLine";
		public const string CustomQuery = "DataComparerCustomQuery";
		public const string HideUnmodifiedColumns = "DataComparerHideUnmodifiedColumns";
		public const string WhereFilter = "DataComparerWhereFilter";
		public const string ToolBehavior = "DataComparerToolBehavior";
		public const string AlwaysShowStartPageAtStartup = "AlwaysShowStartPageAtStartup";
		public const string AllDatatypesSupport = "DataComparerAllDatatypesSupport";
	}

	public static class DataEditor
	{
		public const string Module = "DataEditorModule";
		public const string DataGrid = "DataGrid";
		/// <summary>
		/// The value says DateTime where the member name says Date.
		/// </summary>
		public const string HideDateFormattingOptions = "HideDateTimeFormattingOptions";
		public const string LobViewerSpatial = "LobViewerSpatial";
		public const string DataWindow = "DataWindow";
		public const string AddInDataViewer = "AddInDataViewer";
		public const string GenerateScriptAs = "DataEditorGenerateScriptAs";
		public const string GenerateScriptAsInsertTmpTable = "DataEditorGenerateScriptAsInsertTmpTable";
		/// <summary>
		/// Unlike the other GenerateScriptAs values in this class, this one has no DataEditor
		/// prefix.
		/// </summary>
		public const string GenerateScriptAsBulkInsert = "GenerateScriptAsBulkInsert";
		public const string ExtendedDataEditor = "ExtendedDataEditor";
	}

	/// <summary>
	/// Export and import names come in parallel pairs for Templates, CommandLine and LimitedRows,
	/// while ExportQuery has neither a Data prefix nor an import counterpart.
	/// </summary>
	public static class DataExportImport
	{
		public const string Module = "DataExportImportModule";

		public const string Export = "DataExport";
		public const string ExportQuery = "ExportQuery";
		public const string ExportCommandLine = "DataExportCommandLine";
		public const string ExportTemplates = "DataExportTemplates";
		public const string ExportLimitedRows = "DataExportLimitedRows";

		public const string Import = "DataImport";
		public const string ImportTemplates = "DataImportTemplates";
		public const string ImportCommandLine = "DataImportCommandLine";
		public const string ImportLimitedRows = "DataImportLimitedRows";
	}

	public static class DataGenerator
	{
		public const string Module = "DataGenerator";
		/// <summary>
		/// The command-line name here uses the Cmd suffix, as do DataReport, Documenter and
		/// LanguageService.
		/// </summary>
		public const string CommandLine = "DataGeneratorCmd";
	}

	public static class DataReport
	{
		public const string Module = "DataReport";
		public const string Charts = "DataReportCharts";
		public const string CommandLine = "DataReportCmd";
		public const string DataSourceWindow = "DataSourceWindow";
	}

	public static class DatabaseEditors
	{
		/// <summary>
		/// The module value is DbObjectEditors, not the class name.
		/// </summary>
		public const string Module = "DbObjectEditors";
		public const string NewObjectCommandBar = "NewObjectCommandBar";
		/// <summary>
		/// This value is a generic, unprefixed word, so it is easy to confuse with option-page
		/// names in other areas.
		/// </summary>
		public const string OptionsPage = "OptionsPage";
		public const string ScriptEditing = "ScriptEditing";
	}

	public static class DatabaseExplorer
	{
		public const string Explorer = "DatabaseExplorer";
		public const string ExplorerOptions = "ExplorerOptions";
		/// <summary>
		/// Summary maps to SummaryWindow, and ShowTableSize maps to plain TableSize.
		/// </summary>
		public const string Summary = "SummaryWindow";
		public const string ShowTableSize = "TableSize";
	}

	public static class DbObjectUI
	{
		public const string Module = "DbObjectUI";
	}

	public static class DbObjects
	{
		public const string Dependencies = "Dependencies";
		public const string Refactoring = "DbObjectRefactoring";
		public const string Partitioning = "Partitioning";
		public const string ObjectPrivileges = "ObjectPrivileges";
	}

	public static class Debugger
	{
		public const string Module = "Debugger";
		/// <summary>
		/// The Extension value is SSMSDebugger, which does not follow the member name.
		/// </summary>
		public const string Extension = "SSMSDebugger";
	}

	public static class Devops
	{
		public const string Support = "DevopsSupport";
	}

	public static class Diagram
	{
		public const string Module = "Diagram";
		public const string DiagrammingModule = "Diagramming";
		public const string VirtualRelationManager = "VirtualRelationManager";
		/// <summary>
		/// This is distinct from QueryBuilder.ObjectNumbersLimit, and each value carries its own
		/// area prefix.
		/// </summary>
		public const string ObjectNumbersLimit = "DatabaseDiagramObjectNumbersLimit";
	}

	public static class Documenter
	{
		public const string Module = "Documenter";
		public const string CommandLine = "DocumenterCmd";
	}

	public static class EventsProfiler
	{
		public const string Module = "EventsProfiler";
	}

	public static class ExecutionHistory
	{
		public const string Module = "ExecutionHistory";
		public const string ExtendedDisplayInterval = "ExtendedDisplayInterval";
		public const string ShowDatabase = "ShowDatabase";
		public const string ExportToCsv = "ExportToCsv";
		/// <summary>
		/// This class holds two options-page names, each with its own prefix, SytaTorStudio and
		/// ZalbeLia.
		/// </summary>
		public const string SytaTorStudioOptionsPage = "SytaTorStudioOptionsPage";
		public const string ZalbeLiaOptionsPage = "ZalbeLiaOptionsPage";
	}

	public static class ExecutionListener
	{
		public const string Module = "ExecutionListener";
		public const string ExecutionWarnings = "ExecutionWarnings";
		public const string ExecutionWarningsDynamicCategory = "ExecutionWarningsDynamicCategory";
		public const string ExecutionWarningsIgnoreCodeFragments = "ExecutionWarningsIgnoreCodeFragments";
		/// <summary>
		/// The value carries a "SytaTorStudio" prefix that the member name lacks.
		/// </summary>
		public const string ExecutionWarningsOptionPage = "SytaTorStudioExecutionWarningsOptionPage";

		public const string NotificationsOptionsPage = "NotificationsOptionsPage";
		public const string Notifications = "Notifications";
	}

	public static class FindInvalidObjects
	{
		public const string Module = "FindInvalidObjects";
	}

	public static class IndexManager
	{
		public const string Module = "IndexManager";
		public const string CommandLine = "IndexManagerCommandLine";
	}

	/// <summary>
	/// This class has no Module member, and FormatterCommandLine's value is FormatterCmd.
	/// </summary>
	public static class LanguageService
	{
		public const string Formatting = "Formatting";
		public const string AdvancedFormatting = "AdvancedFormatting";
		public const string FormattingPageStandalone = "FormattingPageStandalone";
		public const string FormattingPageAddin = "FormattingPageAddin";
		public const string FormatterStub = "FormatterStub";
		public const string FormatterCommandLine = "FormatterCmd";
		public const string ExpressionBuilder = "ExpressionBuilder";
	}

	public static class MasterDetail
	{
		public const string Module = "MasterDetail";
	}

	public static class Monitor
	{
		public const string Module = "Monitor";
	}

	public static class PivotGrid
	{
		public const string Module = "PivotGrid";
	}

	public static class Projects
	{
		public const string Module = "Projects";
	}
	public static class Provider
	{
		public const string Module = "Provider";
		public const string QueryExecutionOptions = "QueryExecutionOptions";
	}

	public static class QueryBuilder
	{
		/// <summary>
		/// ToolBehavior's value here is QueryBuilderApplication, unlike the ToolBehavior values of
		/// DataCompare and SchemaCompare.
		/// </summary>
		public const string ToolBehavior = "QueryBuilderApplication";
		public const string Module = "QueryBuilder";
		public const string ObjectNumbersLimit = "QueryBuilderObjectNumbersLimit";
		public const string DmlStatements = "QueryBuilderDmlStatements";
		public const string SubQueries = "QueryBuilderSubQueries";
	}

	public static class QueryProfiler
	{
		public const string Module = "QueryProfilerModule";
	}

	public static class SchemaCompare
	{
		public const string Comparer = "SchemaComparer";
		public const string CommandLine = "SchemaComparerCmd";
		public const string SnapshotCommandLine = "SchemaComparerSnapshotCmd";
		public const string UI = "SchemaComparerUI";
		public const string Snapshot = "SchemaComparerSnapshot";
		public const string Projects = "SchemaComparerProjects";
		public const string ToolBehavior = "SchemaComparerToolBehavior";
		public const string Cluster = "SchemaComparerCluster";
		public const string TableComment = "SchemaComparerTableComment";
		public const string IndexStorage = "SchemaComparerIndexStorage";
		/// <summary>
		/// This value is prefixed SchemaCompare, without the r that the other members of this class
		/// carry.
		/// </summary>
		public const string WrapUnwrapCompare = "SchemaCompareWrapUnwrapCompare";
	}

	public static class SchemaTools
	{
		public const string Module = "SchemaTools";
		/// <summary>
		/// Both command-line values use SchemaExport rather than the class name SchemaTools.
		/// </summary>
		public const string CommandLine = "SchemaExportCmd";
		public const string ExecuteCommandLine = "SchemaExportExecuteCmd";
		public const string Templates = "SchemaExportTemplates";
		public const string SchemaExportWizard = "SchemaExportWizard";
		/// <summary>
		/// The plain GenerateScriptAs value belongs to this class, while DataEditor's is
		/// DataEditorGenerateScriptAs.
		/// </summary>
		public const string GenerateScriptAs = "GenerateScriptAs";
		public const string Compression = "SchemaExportCompression";
		public const string ExecuteScript = "ExecuteScript";
		public const string CopyDatabase = "CopyDatabase";
		public const string RunScriptOnMultipleTargets = "RunScriptOnMultipleTargets";
	}

	public static class ScriptGenerator
	{
		public const string Generator = "ScriptGenerator";
		public const string DdlCommands = "ScriptGeneratorDdlCommands";
	}

	public static class ScriptSupport
	{
		public const string DbObjectRepository = "DbObjectRepository";
	}
}
