/*
 * Shared string and numeric constants for the schema and data compare features. They cover
 * command-line switch names, argument file names, report format and report record keys, connection
 * descriptor keys, and the XML tag and attribute names of compare settings files. It holds no
 * state or logic, so code that writes these names and code that reads them back agree only by
 * using the same constants here.
 */
using System;

namespace Devart.SytaTor
{
    public static class CompareConstants
    {
        #region Constants

        /// <summary>
        /// Key under which the compare document factory is looked up or registered.
        /// </summary>
        public const string CompareDocumentFactory = "CompareDocFactory";
        /// <summary>
        /// Default file names for stored command-line arguments, one for schema compare and one for
        /// data compare.
        /// </summary>
        public const string CmdArgsFileShema = "SchemaCompareArgs.txt";
        public const string CmdArgsFileData = "DataCompareArgs.txt";

        /// <summary>
        /// Command-line switch names; the value that follows each switch is parsed elsewhere.
        /// </summary>
        public const string CmdSynchronize = "sync";
        public const string CmdReport = "report";
        public const string CmdReportFormat = "reportformat";
        public const string CmdLog = "log";
        public const string CmdIgnoreColumnsByMask = "micolmask";
        public const string CmdIncludeObjectsByMask = "miobjmask";
        public const string CmdExcludeObjectsByMask = "meobjmask";
        public const string CmdCompFile = "compfile";
        public const string CmdSource = "source";
        public const string CmdTarget = "target";
        public const string CmdOptions = "options";
        public const string CmdExcludeDependencies = "ExcludeDependencies";
        public const string CmdGroupMode = "groupby";

        /// <summary>
        /// Keys naming the kind of compare source or target and its connection details.
        /// </summary>
        public const string Snapshot = "snapshot";
        public const string Backup = "backup";
        public const string Connection = "connection";
        public const string Server = "server";
        public const string BackupSetId = "setid";

        // Report Format
        public const string HtmlReportFormat = "html";
        /// <summary>
        /// Report format values for the report format switch, alongside connection descriptor keys.
        /// </summary>
        public const string XlsReportFormat = "xls";
        public const string Host = "host";
        public const string Port = "port";
        public const string CharSet = "charset";
        public const string DbProject = "dbProject";
        public const string SID = "sid";
        public const string Mode = "mode";
        public const string Home = "home";

        public const string CmdSchemas = "schemas";

        // Constants for report data
        public const string ReportBlockSynchronization = "Synchronization";
        /// <summary>
        /// Block and record names written into report data for synchronization results.
        /// </summary>
        public const string ReportRecordSyncAction = "SyncAction";
        public const string ReportRecordSyncResult = "SyncResult";

        /// <summary>
        /// Text written in reports in place of a database null value.
        /// </summary>
        public const string ReportColumnNullValue = "NULL";

        /// <summary>
        /// 5 * 1024 * 1024 = 5,242,880 bytes, the size threshold for a big blob.
        /// </summary>
        public const int BigBlobSize = 5 * 1024 * 1024;

        #region Compare Schemes summary

        /// <summary>
        /// Argument values that choose between data compare and schema compare.
        /// </summary>
        public const string DataCompareArgument = "datacompare";
        public const string SchemaCompareArgument = "schemacompare";

        /// <summary>
        /// Format version strings for data and schema compare settings files.
        /// </summary>
        public const string DataCompareFileFormat = "2.0";
        public const string SchemaCompareFileFormat = "1.5";

        /// <summary>
        /// XML element names used in compare settings files.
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

        /// <summary>
        /// XML attribute names used on the elements above.
        /// </summary>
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

        #endregion

        #endregion
    }
}
