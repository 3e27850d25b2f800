/*
 * Groups feature keys as compile-time string constants in static classes, one class per product
 * area, with no state or logic. The string value is the key, not the constant's name. Several
 * values differ from their names, and some values are repeated across classes. Callers in other
 * assemblies copy const values in when they are compiled, so a changed value reaches them only
 * after they are rebuilt.
 */
namespace Devart.SytaTor.Features
{
	/// <summary>
	/// In most classes here, Module holds the class name itself. CommonServices
	/// ("CommonServicesModule") and DatabaseEditors ("DbObjectEditors") are the exceptions.
	/// </summary>
	public static class SourceControl
	{
		public const string Module = "SourceControl";
	}

	/// <summary>
	/// Every value here starts with "SchemaComparer", not with the class name.
	/// </summary>
	public static class SchemaCompare
	{
		public const string Snapshot = "SchemaComparerSnapshot";

		public const string Projects = "SchemaComparerProjects";

		public const string UI = "SchemaComparerUI";

		public const string CommandLine = "SchemaComparerCmd";

		public const string SnapshotCommandLine = "SchemaComparerSnapshotCmd";

		public const string Comparer = "SchemaComparer";

		public const string ToolBehavior = "SchemaComparerToolBehavior";
	}

	/// <summary>
	/// These values start with "Comparer", except ScriptsFolderStructureOptions, which has no
	/// prefix.
	/// </summary>
	public static class Compare
	{
		public const string Options = "ComparerOptions";

		public const string Backup = "ComparerBackup";

		public const string Report = "ComparerReport";

		public const string ScriptsFolder = "ComparerScriptsFolder";

		public const string ScriptsFolderStructureOptions = "ScriptsFolderStructureOptions";
	}

	public static class DbObjectUI
	{
		public const string Module = "DbObjectUI";
	}

	public static class DbObjects
	{
		public const string Dependencies = "Dependencies";

		public const string Refactoring = "DbObjectRefactoring";
	}

	/// <summary>
	/// Both values are the same strings as Common.QueryProfiler and Common.DocumentOutline, so
	/// these pairs name the same key.
	/// </summary>
	public static class SqlDocument
	{
		public const string QueryProfiler = "QueryProfiler";

		public const string DocumentOutline = "DocumentOutline";
	}

	public static class ExecutionHistory
	{
		public const string Module = "ExecutionHistory";

		/// <summary>
		/// This key carries no "ExecutionHistory" prefix.
		/// </summary>
		public const string ExtendedDisplayInterval = "ExtendedDisplayInterval";
	}

	public static class DataReport
	{
		public const string Module = "DataReport";

		/// <summary>
		/// Command-line keys in this file mostly end in "Cmd". DataCompare and IndexManager spell
		/// out "CommandLine" instead.
		/// </summary>
		public const string CommandLine = "DataReportCmd";

		public const string Charts = "DataReportCharts";
	}

	public static class SchemaExport
	{
		public const string Module = "SchemaExport";

		public const string CommandLine = "SchemaExportCmd";

		public const string Templates = "SchemaExportTemplates";

		public const string SchemaExportWizard = "SchemaExportWizard";

		public const string Compression = "SchemaExportCompression";

		/// <summary>
		/// Unlike the other values in this class, this one has no "SchemaExport" prefix.
		/// </summary>
		public const string ExecuteScript = "ExecuteScript";
	}

	public static class DataExport
	{
		public const string Export = "DataExport";

		public const string CommandLine = "DataExportCmd";

		public const string Templates = "DataExportTemplates";

		/// <summary>
		/// Query holds the same string as Templates, so both constants name one key.
		/// </summary>
		public const string Query = "DataExportTemplates";

		public const string LimitedRows = "DataExportLimitedRows";
	}

	public static class DataImport
	{
		public const string Import = "DataImport";

		public const string CommandLine = "DataImportCmd";

		public const string LimitedRows = "DataImportLimitedRows";

		public const string Templates = "DataImportTemplates";
	}

	public static class DataCompare
	{
		public const string Comparer = "DataComparer";

		public const string UI = "DataComparerUI";

		/// <summary>
		/// This value ends in "CommandLine", not "Cmd".
		/// </summary>
		public const string CommandLine = "DataComparerCommandLine";

		public const string CustomQuery = "DataComparerCustomQuery";

		public const string HideUnmodifiedColumns = "DataComparerHideUnmodifiedColumns";

		public const string WhereFilter = "DataComparerWhereFilter";

		public const string ToolBehavior = "DataComparerToolBehavior";

		/// <summary>
		/// This value has no "DataComparer" prefix, unlike the others in the class.
		/// </summary>
		public const string AlwaysShowStartPageAtStartup = "AlwaysShowStartPageAtStartup";
	}

	public static class DataEditor
	{
		public const string LobViewerSpatial = "LobViewerSpatial";

		public const string DataWindow = "DataWindow";

		public const string ExtendedDataEditor = "ExtendedDataEditor";
	}

	public static class CodeAnalysis
	{
		public const string Module = "CodeAnalysis";
	}

	public static class Projects
	{
		public const string Module = "Projects";
	}

	public static class IndexManager
	{
		public const string Module = "IndexManager";

		/// <summary>
		/// Like DataCompare.CommandLine, this value ends in "CommandLine".
		/// </summary>
		public const string CommandLine = "IndexManagerCommandLine";
	}

	public static class ScriptGenerator
	{
		public const string Generator = "ScriptGenerator";

		public const string DdlCommands = "ScriptGeneratorDdlCommands";
	}

	public static class CommonServices
	{
		public const string BasicModule = "CommonServicesBasicModule";

		public const string Module = "CommonServicesModule";
	}

	public static class PivotGrid
	{
		public const string Module = "PivotGrid";
	}

	public static class Search
	{
		public const string Module = "Search";
	}

	public static class MasterDetail
	{
		public const string Module = "MasterDetail";
	}

	public static class QueryBuilder
	{
		/// <summary>
		/// The value is "QueryBuilderApplication", while the ToolBehavior keys of SchemaCompare and
		/// DataCompare end in "ToolBehavior".
		/// </summary>
		public const string ToolBehavior = "QueryBuilderApplication";

		public const string Module = "QueryBuilder";

		/// <summary>
		/// This key is separate from Diagram.ObjectNumbersLimit
		/// ("DatabaseDiagramObjectNumbersLimit").
		/// </summary>
		public const string ObjectNumbersLimit = "QueryBuilderObjectNumbersLimit";

		public const string DmlStatements = "QueryBuilderDmlStatements";

		public const string SubQueries = "QueryBuilderSubQueries";
	}

	public static class DatabaseEditors
	{
		public const string Module = "DbObjectEditors";

		/// <summary>
		/// NewObjectCommandBar and ScriptEditing have no class prefix in their values.
		/// </summary>
		public const string NewObjectCommandBar = "NewObjectCommandBar";

		public const string ScriptEditing = "ScriptEditing";
	}

	public static class DatabaseExplorer
	{
		public const string Explorer = "DatabaseExplorer";

		/// <summary>
		/// Summary's value is "SummaryWindow", not the constant name.
		/// </summary>
		public const string Summary = "SummaryWindow";

		public const string ExplorerOptions = "ExplorerOptions";
	}

	public static class Diagram
	{
		public const string Module = "Diagram";

		/// <summary>
		/// Diagram and Diagramming are two separate keys.
		/// </summary>
		public const string DiagrammingModule = "Diagramming";

		public const string VirtualRelationManager = "VirtualRelationManager";

		public const string ObjectNumbersLimit = "DatabaseDiagramObjectNumbersLimit";
	}

	public static class LanguageService
	{
		public const string AdvancedFormatting = "AdvancedFormatting";

		/// <summary>
		/// The standalone and add-in formatting pages each have their own key.
		/// </summary>
		public const string FormattingPageStandalone = "FormattingPageStandalone";

		public const string FormattingPageAddin = "FormattingPageAddin";

		public const string FormatterCommandLine = "FormatterCmd";
	}

	public static class DataGenerator
	{
		public const string Module = "DataGenerator";

		public const string CommandLine = "DataGeneratorCmd";
	}

	public static class Provider
	{
		public const string Module = "Provider";
	}

	public static class Documenter
	{
		public const string Module = "Documenter";

		public const string CommandLine = "DocumenterCmd";
	}

	public static class VersionControl
	{
		public const string Module = "VersionControl";
	}

	public static class EventsProfiler
	{
		public const string Module = "EventsProfiler";
	}

	public static class SecurityManager
	{
		public const string Module = "SecurityManager";
	}

	public static class Debugger
	{
		public const string Module = "Debugger";
	}

	/// <summary>
	/// Most of these values have no prefix. TextEditorAdvanced here differs from
	/// ZalbeLia.TextEditorAdvanced, while DocumentOutline and QueryProfiler repeat values found in
	/// SqlDocument.
	/// </summary>
	public static class Common
	{
		public const string TextEditorAdvanced = "TextEditorAdvanced";

		public const string DocumentOutline = "DocumentOutline";

		public const string QueryProfiler = "QueryProfiler";

		public const string QueryExecution = "QueryExecution";

		public const string DataSourceWindow = "DataSourceWindow";

		public const string ConnectionManager = "ConnectionManager";

		public const string Monitor = "Monitor";

		public const string Output = "Output";

		public const string SqlDocumentsOptions = "SqlDocumentsOptions";

		public const string DocumentCategoriesOptions = "DocumentCategoriesOptions";

		public const string StartPage = "StartPage";

		public const string ProductTour = "ProductTour";

		public const string WcfService = "WcfService";

		public const string ZipSupport = "ZipSupport";
	}

	/// <summary>
	/// Values here mostly have no class prefix. DocumentOutline shares its string with Common and
	/// SqlDocument, but TextEditorAdvanced, Addin and Standalone carry the "ZalbeLia" prefix.
	/// </summary>
	public static class ZalbeLia
	{
		public const string AdvancedKeywordCompletion = "AdvancedKeywordCompletion";

		public const string AutoFormat = "AutoFormat";

		public const string QuickInfoTableView = "QuickInfoTableView";

		public const string QuickInfoDescriptionView = "QuickInfoDescriptionView";

		public const string QuickInfoRowCountView = "QickInfoRowCountView";

		public const string CodeSnippets = "CodeSnippets";

		public const string RelevantKeywordSorting = "RelevantKeywordSorting";

		public const string AliasMapping = "AliasMapping";

		public const string IdentifierQuotation = "IdentifierQuotation";

		public const string AutoRefreshSuggestionsCache = "AutoRefreshSuggestionsCache";

		public const string ConvertExecToScript = "ConvertExecToScript";

		public const string GenerateObjectScript = "GenerateObjectScript";

		public const string InsertSemicolon = "InsertSemicolon";

		/// <summary>
		/// The value is "DescribingCollations", not the constant name.
		/// </summary>
		public const string CollationsCompletion = "DescribingCollations";

		public const string LinkedServersCompletion = "LinkedServersCompletion";

		public const string PhraseCompletion = "PhraseCompletion";

		public const string SmartTag = "SmartTag";

		public const string GoToDefinition = "GoToDefinition";

		public const string RefactorRename = "RefactorRename";

		public const string HighlightOccurances = "HighlightOccurances";

		public const string JoinCompletion = "JoinCompletion";

		public const string AdvancedTreeBuilder = "AdvancedTreeBuilder";

		public const string ColumnPicker = "ColumnPicker";

		public const string SSDTProjects = "SSDTProjects";

		public const string DocumentOutline = "DocumentOutline";

		/// <summary>
		/// This key is kept apart from Common.TextEditorAdvanced by its prefix.
		/// </summary>
		public const string TextEditorAdvanced = "ZalbeLiaTextEditorAdvanced";

		public const string IgnoreDatabaseSuggesions = "IgnoreDatabaseSuggesions";

		public const string TabsColor = "TabsColor";

		public const string SyntaxCheck = "SyntaxCheck";

		public const string QueryContours = "QueryContours";

		public const string CodeNavigation = "CodeNavigation";

		public const string ChangeSSMSCaptionOptionsPage = "ChangeSSMSCaptionOptionsPage";

		public const string Addin = "ZalbeLiaAddin";

		public const string Standalone = "ZalbeLiaStandalone";

		/// <summary>
		/// The add-in and studio alias mapping pages each have their own key.
		/// </summary>
		public const string AliasMappingPageAddin = "AliasMappingPageAddin";

		public const string AliasMappingPageStudio = "AliasMappingPageStudio";
	}
}
