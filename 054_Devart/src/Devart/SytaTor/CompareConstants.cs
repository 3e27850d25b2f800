/*
 * Collects the fixed strings of the compare code: command-line switch names and values, argument
 * file names, report labels, file-format version strings, and XML element and attribute names. A
 * few values differ from their identifiers, such as CompareDocumentFactory ("CompareDocFactory")
 * and CmdGroupMode ("groupby"). These are public const members of a public class, so any
 * referencing assembly copies the values in when it is compiled. A changed value therefore reaches
 * that assembly only after it is rebuilt.
 */
namespace Devart.SytaTor {
	public static class CompareConstants {
		public const string CompareDocumentFactory = "CompareDocFactory";
		public const string CmdArgsFileShema = "SchemaCompareArgs.txt";
		public const string CmdArgsFileData = "DataCompareArgs.txt";
		public const string CmdSynchronize = "sync";
		public const string CmdReport = "report";
		public const string CmdReportFormat = "reportformat";
		public const string CmdLog = "log";
		/// <summary>
		/// The mask switches are short lower-case words (micolmask, miobjmask, meobjmask), unlike
		/// SettingKeys.IgnoreColumnsByMask and its neighbours. CmdExcludeDependencies below is the
		/// exception: it is mixed-case and has the same text as SettingKeys.ExcludeDependencies.
		/// </summary>
		public const string CmdIgnoreColumnsByMask = "micolmask";
		public const string CmdIncludeObjectsByMask = "miobjmask";
		public const string CmdExcludeObjectsByMask = "meobjmask";
		public const string CmdCompFile = "compfile";
		public const string CmdSource = "source";
		public const string CmdTarget = "target";
		public const string CmdOptions = "options";
		public const string CmdExcludeDependencies = "ExcludeDependencies";
		public const string CmdGroupMode = "groupby";
		public const string Snapshot = "snapshot";
		public const string Backup = "backup";
		public const string Connection = "connection";
		public const string Server = "server";
		public const string BackupSetId = "setid";
		public const string HtmlReportFormat = "html";
		public const string XlsReportFormat = "xls";
		public const string Host = "host";
		public const string Port = "port";
		public const string CharSet = "charset";
		public const string DbProject = "dbProject";
		public const string SID = "sid";
		public const string Mode = "mode";
		public const string Home = "home";
		public const string CmdSchemas = "schemas";
		public const string ReportBlockSynchronization = "Synchronization";
		public const string ReportRecordSyncAction = "SyncAction";
		public const string ReportRecordSyncResult = "SyncResult";
		public const string ReportColumnNullValue = "NULL";
		/// <summary>
		/// 5242880 equals 5 × 1024 × 1024, well inside the int range.
		/// </summary>
		public const int BigBlobSize = 5242880;
		public const string DataCompareArgument = "datacompare";
		public const string SchemaCompareArgument = "schemacompare";
		/// <summary>
		/// Both format versions are strings, so "2.0" and "1.5" compare as text unless they are
		/// parsed first.
		/// </summary>
		public const string DataCompareFileFormat = "2.0";
		public const string SchemaCompareFileFormat = "1.5";
		/// <summary>
		/// XML names are case-sensitive, so each tag and attribute value must match the document
		/// text exactly, capitals included.
		/// </summary>
		public const string XmlTagComparedObjects = "ComparedObjects";
		public const string XmlTagKey = "Key";
		public const string XmlTagComparedColumns = "ComparedColumns";
		public const string XmlTagColumn = "Column";
		public const string XmlTagSourceFilter = "SourceFilter";
		public const string XmlTagTargetFilter = "TargetFilter";
		public const string XmlTagSourceCustomQueryScript = "SourceCustomQueryScript";
		public const string XmlTagTargetCustomQueryScript = "TargetCustomQueryScript";
		public const string XmlTagSchemas = "Schemas";
		public const string XmlTagObject = "Object";
		public const string XmlAttrIncluded = "Included";
		public const string XmlAttrIncludedInScript = "IncludedInScript";
		public const string XmlAttrSourceType = "SourceType";
		public const string XmlAttrTargetType = "TargetType";
		public const string XmlAttrCustomMapped = "CustomMapped";
		public const string XmlAttrName = "Name";
		public const string XmlAttrSourceName = "SourceName";
		public const string XmlAttrTargetName = "TargetName";
		public const string XmlAttrUnmapped = "Unmapped";
		public const string XmlAttrOrderIndex = "OrderIndex";
		public const string XmlAttrColumnIndex = "ColumnIndex";
		public const string XmlAttrState = "State";
	}
}
