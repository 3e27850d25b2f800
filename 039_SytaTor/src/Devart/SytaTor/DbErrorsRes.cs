/*
 * Serves localized message strings from the embedded resource set "Devart.SytaTor.DbErrorsRes" in
 * this class's own assembly. Every string property asks one lazily created, shared ResourceManager
 * for the entry whose key equals the property name, and passes the class-wide culture override
 * with it. While that override is null, each lookup uses the calling thread's CurrentUICulture, so
 * two threads with different UI cultures can read different texts from the same property. Only the
 * manager is kept in this class; each property read performs a new lookup, and ResourceManager
 * keeps its own per-culture resource sets.
 */
namespace Devart.SytaTor {
    /// <summary>
    ///   Represents a strongly typed resource class for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal partial class DbErrorsRes {
        
        /// <summary>
        /// Shared manager, null until the first read of ResourceManager; every string property goes
        /// through that getter, so no other setup is needed.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture override shared by the whole process, not per thread; null, the default, defers
        /// to each thread's CurrentUICulture at lookup time.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DbErrorsRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            // Creates the manager on first use without a lock; if two threads race, each may build
            // one and the last stored is kept, and both are built from the same base name and
            // assembly, so either returns the same strings.
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the manifest name of the embedded resources; if no
                    // resources are found under it for the neutral culture, lookups throw
                    // MissingManifestResourceException instead of returning null.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.SytaTor.DbErrorsRes", typeof(DbErrorsRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            // Returns the override exactly as set, null when never assigned; it does not report
            // the thread culture actually used by lookups.
            get {
                return resourceCulture;
            }
            // Affects every later lookup in the process; for example, with Culture set to de-AT a
            // key is searched in the de-AT satellite, then de, then the neutral resources in the
            // main assembly.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Key lookup is case-sensitive; the entry must be named exactly AliasExists.
        /// </summary>
        internal static string AliasExists {
            get {
                // GetString resolves the key under resourceCulture, or CurrentUICulture when that
                // is null, walks the parent-culture chain, and returns null if no culture holds
                // the key; a non-string entry under the key makes it throw
                // InvalidOperationException.
                return ResourceManager.GetString("AliasExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null rather than throwing when no culture in the chain defines this key.
        /// </summary>
        internal static string AliasIsNotSpecified {
            get {
                return ResourceManager.GetString("AliasIsNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read repeats the lookup, so a changed Culture shows up on the next read.
        /// </summary>
        internal static string AliasNotAllowed {
            get {
                return ResourceManager.GetString("AliasNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text comes from the satellite for the active culture when one holds the key, else from
        /// the neutral resources.
        /// </summary>
        internal static string AlterFaultWarning {
            get {
                return ResourceManager.GetString("AlterFaultWarning", resourceCulture);
            }
        }
        
        /// <summary>
        /// AskIgnoreError and the two longer keys after it are separate entries; a missing one
        /// never falls back to another.
        /// </summary>
        internal static string AskIgnoreError {
            get {
                return ResourceManager.GetString("AskIgnoreError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Matched as a whole key; sharing a prefix with AskIgnoreError gives no fallback between
        /// them.
        /// </summary>
        internal static string AskIgnoreErrorLine {
            get {
                return ResourceManager.GetString("AskIgnoreErrorLine", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved independently of the other AskIgnoreError entries, under the same culture
        /// rules.
        /// </summary>
        internal static string AskIgnoreErrorWithPosition {
            get {
                return ResourceManager.GetString("AskIgnoreErrorWithPosition", resourceCulture);
            }
        }
        
        /// <summary>
        /// The first read of this or any other property creates the shared ResourceManager.
        /// </summary>
        internal static string BreakpointIllegalPosition {
            get {
                return ResourceManager.GetString("BreakpointIllegalPosition", resourceCulture);
            }
        }
        
        /// <summary>
        /// The entry text is returned unchanged; no formatting is applied here.
        /// </summary>
        internal static string CannotBuildToProjectDirectory {
            get {
                return ResourceManager.GetString("CannotBuildToProjectDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        /// CannotCopyData and QuestionCannotCopyData are distinct keys with their own texts.
        /// </summary>
        internal static string CannotCopyData {
            get {
                return ResourceManager.GetString("CannotCopyData", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from CannotCopyData; each key must exist on its own in the resources.
        /// </summary>
        internal static string CannotCopyDataSomeColumns {
            get {
                return ResourceManager.GetString("CannotCopyDataSomeColumns", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the process-wide Culture override when set, whatever the calling thread's UI
        /// culture.
        /// </summary>
        internal static string CannotNavigateToDbObject {
            get {
                return ResourceManager.GetString("CannotNavigateToDbObject", resourceCulture);
            }
        }
        
        /// <summary>
        /// Null if the entry is absent from both the active culture and the neutral set.
        /// </summary>
        internal static string CannotResolveColumn {
            get {
                return ResourceManager.GetString("CannotResolveColumn", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is matched exactly, so a differently cased entry is not found.
        /// </summary>
        internal static string CannotSelectObject {
            get {
                return ResourceManager.GetString("CannotSelectObject", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the others, throws MissingManifestResourceException only when the neutral resource
        /// set itself cannot be located.
        /// </summary>
        internal static string CantCreateFolder {
            get {
                return ResourceManager.GetString("CantCreateFolder", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read-only; the text changes only through the resources or through Culture.
        /// </summary>
        internal static string ClobImage {
            get {
                return ResourceManager.GetString("ClobImage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Goes through the ResourceManager getter, so the manager is never null at this call.
        /// </summary>
        internal static string CmdInvalidProjectConnectionString {
            get {
                return ResourceManager.GetString("CmdInvalidProjectConnectionString", resourceCulture);
            }
        }
        
        /// <summary>
        /// A culture whose satellite lacks this key inherits the neutral text.
        /// </summary>
        internal static string ColumnNameEmpty {
            get {
                return ResourceManager.GetString("ColumnNameEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        /// Result may differ between threads when Culture is null and their UI cultures differ.
        /// </summary>
        internal static string ColumnOrAliasExists {
            get {
                return ResourceManager.GetString("ColumnOrAliasExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// No trimming or formatting is applied to the returned string.
        /// </summary>
        internal static string ColumnSeparatorNotSpecified {
            get {
                return ResourceManager.GetString("ColumnSeparatorNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        /// A key lookup, not a compiled constant; editing the resources changes the result without
        /// touching this code.
        /// </summary>
        internal static string ColumnsHaveSameAlias {
            get {
                return ResourceManager.GetString("ColumnsHaveSameAlias", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Comparison_ prefix is part of the stored key, not a grouping that ResourceManager
        /// understands.
        /// </summary>
        internal static string Comparison_BackupViewsComparisonNotSupported {
            get {
                return ResourceManager.GetString("Comparison_BackupViewsComparisonNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key includes the Comparison_ prefix and must be stored with it.
        /// </summary>
        internal static string Comparison_InvalidPageLength {
            get {
                return ResourceManager.GetString("Comparison_InvalidPageLength", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if this entry is removed from the resources.
        /// </summary>
        internal static string Comparison_SelectDatabases {
            get {
                return ResourceManager.GetString("Comparison_SelectDatabases", resourceCulture);
            }
        }
        
        /// <summary>
        /// A separate key from Comparison_SelectDatabases despite the similar name.
        /// </summary>
        internal static string Comparison_SelectDatasources {
            get {
                return ResourceManager.GetString("Comparison_SelectDatasources", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved under Culture, or the thread's UI culture while Culture is null.
        /// </summary>
        internal static string Comparison_SelectKindsOfRecords {
            get {
                return ResourceManager.GetString("Comparison_SelectKindsOfRecords", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read is a fresh GetString call; a caller that keeps the result keeps the text of
        /// the culture active at that read.
        /// </summary>
        internal static string Comparison_SelectObjectTypes {
            get {
                return ResourceManager.GetString("Comparison_SelectObjectTypes", resourceCulture);
            }
        }
        
        /// <summary>
        /// Shares nothing with Comparison_UnsupportedTargetType beyond the prefix; each key
        /// resolves alone.
        /// </summary>
        internal static string Comparison_UnsupportedSourceType {
            get {
                return ResourceManager.GetString("Comparison_UnsupportedSourceType", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup rules as its source-type counterpart, under its own key.
        /// </summary>
        internal static string Comparison_UnsupportedTargetType {
            get {
                return ResourceManager.GetString("Comparison_UnsupportedTargetType", resourceCulture);
            }
        }
        
        /// <summary>
        /// Case-sensitive key; renaming the entry without changing this string makes the property
        /// return null.
        /// </summary>
        internal static string ConstraintAlreadyExists {
            get {
                return ResourceManager.GetString("ConstraintAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup walks the parent-culture chain before giving up with null.
        /// </summary>
        internal static string CreateFaultWarning {
            get {
                return ResourceManager.GetString("CreateFaultWarning", resourceCulture);
            }
        }
        
        /// <summary>
        /// The underscore-separated name is one key as a whole.
        /// </summary>
        internal static string CustomWildCardsValueEditor_NoValue {
            get {
                return ResourceManager.GetString("CustomWildCardsValueEditor_NoValue", resourceCulture);
            }
        }
        
        /// <summary>
        /// A non-string value stored under this key makes GetString throw
        /// InvalidOperationException.
        /// </summary>
        internal static string DatabaseAbsent {
            get {
                return ResourceManager.GetString("DatabaseAbsent", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key includes the DataSynchronizationWizard_ prefix exactly as written.
        /// </summary>
        internal static string DataSynchronizationWizard_EmptyDirectory {
            get {
                return ResourceManager.GetString("DataSynchronizationWizard_EmptyDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read through the same shared manager as every other key in this class.
        /// </summary>
        internal static string DbColumn_CannotAssignNull {
            get {
                return ResourceManager.GetString("DbColumn_CannotAssignNull", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null when no resource set in the fallback chain has this key.
        /// </summary>
        internal static string DbColumn_InvalidDataType {
            get {
                return ResourceManager.GetString("DbColumn_InvalidDataType", resourceCulture);
            }
        }
        
        /// <summary>
        /// Follows Culture when set and the thread's UI culture otherwise.
        /// </summary>
        internal static string DbColumnEditorForm_ColumnExists {
            get {
                return ResourceManager.GetString("DbColumnEditorForm_ColumnExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// A separate entry from DbColumn_InvalidDataType; neither stands in for the other.
        /// </summary>
        internal static string DbColumnEditorForm_InvalidColumnType {
            get {
                return ResourceManager.GetString("DbColumnEditorForm_InvalidColumnType", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text is whatever the active culture's entry holds; nothing is appended here.
        /// </summary>
        internal static string DbColumnEditorForm_InvalidDefault {
            get {
                return ResourceManager.GetString("DbColumnEditorForm_InvalidDefault", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key must match the resource name, including case and underscore.
        /// </summary>
        internal static string DbEventEditor_EmptyBody {
            get {
                return ResourceManager.GetString("DbEventEditor_EmptyBody", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup repeats on each read; only the manager is kept in this class.
        /// </summary>
        internal static string DbObject_NoDatabaseSelected {
            get {
                return ResourceManager.GetString("DbObject_NoDatabaseSelected", resourceCulture);
            }
        }
        
        /// <summary>
        /// A satellite missing this key falls back to the neutral text.
        /// </summary>
        internal static string DbObjectDocument_InvalidSourceText {
            get {
                return ResourceManager.GetString("DbObjectDocument_InvalidSourceText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looked up whole; the DbObjectDocument_ part has no meaning to the manager.
        /// </summary>
        internal static string DbObjectDocument_SwitchToDesign {
            get {
                return ResourceManager.GetString("DbObjectDocument_SwitchToDesign", resourceCulture);
            }
        }
        
        /// <summary>
        /// Missing from all cultures means the property yields null.
        /// </summary>
        internal static string DbObjectEditor_EmptyName {
            get {
                return ResourceManager.GetString("DbObjectEditor_EmptyName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The DbObjectSource_ keys below each resolve independently under the same culture.
        /// </summary>
        internal static string DbObjectSource_InvalidSymbol {
            get {
                return ResourceManager.GetString("DbObjectSource_InvalidSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from DbObjectSource_NoChangeName; both must exist in the resources.
        /// </summary>
        internal static string DbObjectSource_NoChangeDatabase {
            get {
                return ResourceManager.GetString("DbObjectSource_NoChangeDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same rules as its database counterpart, under its own key.
        /// </summary>
        internal static string DbObjectSource_NoChangeName {
            get {
                return ResourceManager.GetString("DbObjectSource_NoChangeName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text for the culture chosen by Culture or by the UI culture.
        /// </summary>
        internal static string DbObjectSource_OnlyTypeName {
            get {
                return ResourceManager.GetString("DbObjectSource_OnlyTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The case-sensitive key must match the stored entry exactly.
        /// </summary>
        internal static string DbObjectSource_UnexpectedEnd {
            get {
                return ResourceManager.GetString("DbObjectSource_UnexpectedEnd", resourceCulture);
            }
        }
        
        /// <summary>
        /// If this is the first property read, it also creates the manager.
        /// </summary>
        internal static string DbObjectType_NotSupported {
            get {
                return ResourceManager.GetString("DbObjectType_NotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        /// DbTable_EmptyColumns and EmptyColumns are different keys and may hold different texts.
        /// </summary>
        internal static string DbTable_EmptyColumns {
            get {
                return ResourceManager.GetString("DbTable_EmptyColumns", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the neutral resources when no satellite for the culture holds the key.
        /// </summary>
        internal static string DbTableEditor_EmptyDatabase {
            get {
                return ResourceManager.GetString("DbTableEditor_EmptyDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved independently of DbEventEditor_EmptyBody even though the suffix is shared.
        /// </summary>
        internal static string DbTriggerEditor_EmptyBody {
            get {
                return ResourceManager.GetString("DbTriggerEditor_EmptyBody", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null rather than throwing if the key is missing everywhere.
        /// </summary>
        internal static string DbUserEditor_IncorrectPassword {
            get {
                return ResourceManager.GetString("DbUserEditor_IncorrectPassword", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read asks the manager again; a Culture change takes effect on the next read.
        /// </summary>
        internal static string DbViewEditor_EmptyQuery {
            get {
                return ResourceManager.GetString("DbViewEditor_EmptyQuery", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key includes the Debug_ prefix; DebugSessionExists below has no underscore and is a
        /// separate entry.
        /// </summary>
        internal static string Debug_DbObjectNotExists {
            get {
                return ResourceManager.GetString("Debug_DbObjectNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// No underscore in this key; it must be stored exactly as DebugSessionExists.
        /// </summary>
        internal static string DebugSessionExists {
            get {
                return ResourceManager.GetString("DebugSessionExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text follows the culture fallback chain down to the neutral set.
        /// </summary>
        internal static string DefaultDatabaseNotFound {
            get {
                return ResourceManager.GetString("DefaultDatabaseNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// DeleteCommandFailed and DeleteCommandFailedNoKeyInfo are two entries; the shorter key is
        /// no fallback for the longer.
        /// </summary>
        internal static string DeleteCommandFailed {
            get {
                return ResourceManager.GetString("DeleteCommandFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// A separate lookup; returns null if only DeleteCommandFailed exists in the resources.
        /// </summary>
        internal static string DeleteCommandFailedNoKeyInfo {
            get {
                return ResourceManager.GetString("DeleteCommandFailedNoKeyInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// A read-only static property with no backing field; the text lives only in the resources.
        /// </summary>
        internal static string DestinationColumnIsNotSpecified {
            get {
                return ResourceManager.GetString("DestinationColumnIsNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key case matters, including the capital QB at the end.
        /// </summary>
        internal static string DmlNotAllowedInQB {
            get {
                return ResourceManager.GetString("DmlNotAllowedInQB", resourceCulture);
            }
        }
        
        /// <summary>
        /// Null when the entry is absent from every culture tried.
        /// </summary>
        internal static string DocumentationNotAvailable {
            get {
                return ResourceManager.GetString("DocumentationNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same shared manager and culture override as all other properties.
        /// </summary>
        internal static string DocumentUnknownProvider {
            get {
                return ResourceManager.GetString("DocumentUnknownProvider", resourceCulture);
            }
        }
        
        /// <summary>
        /// DumpError and the three longer Dump keys after it resolve separately.
        /// </summary>
        internal static string DumpError {
            get {
                return ResourceManager.GetString("DumpError", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key must be spelled exactly as written here to be found.
        /// </summary>
        internal static string DumpErrorBuckup {
            get {
                return ResourceManager.GetString("DumpErrorBuckup", resourceCulture);
            }
        }
        
        /// <summary>
        /// Its own key; no fallback to DumpError when missing.
        /// </summary>
        internal static string DumpErrorDdlGeneration {
            get {
                return ResourceManager.GetString("DumpErrorDdlGeneration", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup rules as the other Dump keys, under its own name.
        /// </summary>
        internal static string DumpErrorRestore {
            get {
                return ResourceManager.GetString("DumpErrorRestore", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the entry as stored for the resolved culture.
        /// </summary>
        internal static string EditorIsReadOnly {
            get {
                return ResourceManager.GetString("EditorIsReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        /// Not the same entry as DbTable_EmptyColumns; each key resolves alone.
        /// </summary>
        internal static string EmptyColumns {
            get {
                return ResourceManager.GetString("EmptyColumns", resourceCulture);
            }
        }
        
        /// <summary>
        /// A satellite without this key inherits the neutral text.
        /// </summary>
        internal static string EmptyConnectionString {
            get {
                return ResourceManager.GetString("EmptyConnectionString", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup is repeated on every read, with the culture active at that moment.
        /// </summary>
        internal static string EmptyFileName {
            get {
                return ResourceManager.GetString("EmptyFileName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Case-sensitive key; an entry named in different case makes this return null.
        /// </summary>
        internal static string EmptyTableName {
            get {
                return ResourceManager.GetString("EmptyTableName", resourceCulture);
            }
        }
        
        /// <summary>
        /// A non-string resource under this key raises InvalidOperationException from GetString.
        /// </summary>
        internal static string EnteredValueNotSupported {
            get {
                return ResourceManager.GetString("EnteredValueNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if the key is missing from all cultures in the chain.
        /// </summary>
        internal static string ErrorCorruptTemplate {
            get {
                return ResourceManager.GetString("ErrorCorruptTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        /// ErrorDDLDescribe and ErrorObjectDDLDescribe are separate keys with independent texts.
        /// </summary>
        internal static string ErrorDDLDescribe {
            get {
                return ResourceManager.GetString("ErrorDDLDescribe", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses Culture when set, else the thread's CurrentUICulture.
        /// </summary>
        internal static string ErrorGeneral {
            get {
                return ResourceManager.GetString("ErrorGeneral", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from ErrorSeveralSqlInArchive; each needs its own entry.
        /// </summary>
        internal static string ErrorNoSqlInArchive {
            get {
                return ResourceManager.GetString("ErrorNoSqlInArchive", resourceCulture);
            }
        }
        
        /// <summary>
        /// Goes through the lazily created shared manager.
        /// </summary>
        internal static string ErrorNoUserPassword {
            get {
                return ResourceManager.GetString("ErrorNoUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved on its own; ErrorDDLDescribe is no fallback for it.
        /// </summary>
        internal static string ErrorObjectDDLDescribe {
            get {
                return ResourceManager.GetString("ErrorObjectDDLDescribe", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read performs a new lookup; only the manager is kept.
        /// </summary>
        internal static string ErrorProcedureIsRunning {
            get {
                return ResourceManager.GetString("ErrorProcedureIsRunning", resourceCulture);
            }
        }
        
        /// <summary>
        /// A case-sensitive key, matched whole.
        /// </summary>
        internal static string ErrorScriptIsRunning {
            get {
                return ResourceManager.GetString("ErrorScriptIsRunning", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null when absent, like every property here.
        /// </summary>
        internal static string ErrorSeveralSqlInArchive {
            get {
                return ResourceManager.GetString("ErrorSeveralSqlInArchive", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text comes from the most specific culture that defines the key.
        /// </summary>
        internal static string ExecutableNotFound {
            get {
                return ResourceManager.GetString("ExecutableNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// A missing entry in a satellite falls back to the neutral resources.
        /// </summary>
        internal static string FailedToParseSubquery {
            get {
                return ResourceManager.GetString("FailedToParseSubquery", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup path as every other property: shared manager, shared culture override.
        /// </summary>
        internal static string FileAlreadyExists {
            get {
                return ResourceManager.GetString("FileAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key must exist in the neutral resources for the fallback to find a text.
        /// </summary>
        internal static string FileCouldNotBeOpenedAsProject {
            get {
                return ResourceManager.GetString("FileCouldNotBeOpenedAsProject", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned string is not formatted or trimmed here.
        /// </summary>
        internal static string FileNameHasInvalidCharacters {
            get {
                return ResourceManager.GetString("FileNameHasInvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        /// GenerateDataBackupError, GenerateDdlError and GenerateDdlGroupError are three
        /// independent keys.
        /// </summary>
        internal static string GenerateDataBackupError {
            get {
                return ResourceManager.GetString("GenerateDataBackupError", resourceCulture);
            }
        }
        
        /// <summary>
        /// No fallback for GenerateDdlGroupError; each resolves alone.
        /// </summary>
        internal static string GenerateDdlError {
            get {
                return ResourceManager.GetString("GenerateDdlError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if this key alone is removed, even when GenerateDdlError remains.
        /// </summary>
        internal static string GenerateDdlGroupError {
            get {
                return ResourceManager.GetString("GenerateDdlGroupError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved with Culture or, while it is null, the calling thread's UI culture.
        /// </summary>
        internal static string GridSymbolsNotSpecified {
            get {
                return ResourceManager.GetString("GridSymbolsNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        /// Hierarchy keys are matched whole; the shared prefix means nothing to the manager.
        /// </summary>
        internal static string HierarchyIncorrectUsage {
            get {
                return ResourceManager.GetString("HierarchyIncorrectUsage", resourceCulture);
            }
        }
        
        /// <summary>
        /// A separate entry from HierarchyIncorrectUsage.
        /// </summary>
        internal static string HierarchyRefreshConflict {
            get {
                return ResourceManager.GetString("HierarchyRefreshConflict", resourceCulture);
            }
        }
        
        /// <summary>
        /// The longer ForCommands key below is a different entry, not a variant of this one.
        /// </summary>
        internal static string IncompatibleCommandLineOption {
            get {
                return ResourceManager.GetString("IncompatibleCommandLineOption", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looked up independently of IncompatibleCommandLineOption.
        /// </summary>
        internal static string IncompatibleCommandLineOptionForCommands {
            get {
                return ResourceManager.GetString("IncompatibleCommandLineOptionForCommands", resourceCulture);
            }
        }
        
        /// <summary>
        /// Null if no culture in the chain holds the key.
        /// </summary>
        internal static string IncorrectBooleanFormat {
            get {
                return ResourceManager.GetString("IncorrectBooleanFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read queries the manager again under the current culture.
        /// </summary>
        internal static string IndexAlreadyExists {
            get {
                return ResourceManager.GetString("IndexAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// Case-sensitive match against the stored entry name.
        /// </summary>
        internal static string InsertCommandFailed {
            get {
                return ResourceManager.GetString("InsertCommandFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate in lookup from BreakpointIllegalPosition.
        /// </summary>
        internal static string InvalidBreakpoint {
            get {
                return ResourceManager.GetString("InvalidBreakpoint", resourceCulture);
            }
        }
        
        /// <summary>
        /// Not the same key as CmdInvalidProjectConnectionString or EmptyConnectionString.
        /// </summary>
        internal static string InvalidConnectionString {
            get {
                return ResourceManager.GetString("InvalidConnectionString", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the neutral text when the active culture has no entry.
        /// </summary>
        internal static string InvalidDebugTarget {
            get {
                return ResourceManager.GetString("InvalidDebugTarget", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read through the shared manager created on first use.
        /// </summary>
        internal static string InvalidJoinCondition {
            get {
                return ResourceManager.GetString("InvalidJoinCondition", resourceCulture);
            }
        }
        
        /// <summary>
        /// A non-string entry under this key makes GetString throw.
        /// </summary>
        internal static string InvalidObject {
            get {
                return ResourceManager.GetString("InvalidObject", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from InvalidPath; the longer key does not fall back to the shorter.
        /// </summary>
        internal static string InvalidOutputPath {
            get {
                return ResourceManager.GetString("InvalidOutputPath", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if absent from every culture.
        /// </summary>
        internal static string InvalidPath {
            get {
                return ResourceManager.GetString("InvalidPath", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved under the process-wide Culture override when one is set.
        /// </summary>
        internal static string InvalidProjectName {
            get {
                return ResourceManager.GetString("InvalidProjectName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from InvalidSelectStatement; each resolves independently.
        /// </summary>
        internal static string InvalidQueryText {
            get {
                return ResourceManager.GetString("InvalidQueryText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text as is.
        /// </summary>
        internal static string InvalidRegex {
            get {
                return ResourceManager.GetString("InvalidRegex", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is matched exactly, including case.
        /// </summary>
        internal static string InvalidSelectStatement {
            get {
                return ResourceManager.GetString("InvalidSelectStatement", resourceCulture);
            }
        }
        
        /// <summary>
        /// A separate entry from InvalidXmlFileFormat.
        /// </summary>
        internal static string InvalidSnapshotFileFormat {
            get {
                return ResourceManager.GetString("InvalidSnapshotFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// A short, generic key, still looked up as one exact entry like the rest.
        /// </summary>
        internal static string InvalidValue {
            get {
                return ResourceManager.GetString("InvalidValue", resourceCulture);
            }
        }
        
        /// <summary>
        /// Null when the key is missing from all cultures.
        /// </summary>
        internal static string InvalidXmlFileFormat {
            get {
                return ResourceManager.GetString("InvalidXmlFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read performs its own lookup.
        /// </summary>
        internal static string JoinAlreadyExists {
            get {
                return ResourceManager.GetString("JoinAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// The LL1Parser_ prefix is part of each of the three keys here.
        /// </summary>
        internal static string LL1Parser_ErrorNear {
            get {
                return ResourceManager.GetString("LL1Parser_ErrorNear", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved independently of the other LL1Parser_ keys.
        /// </summary>
        internal static string LL1Parser_NestingOverflow {
            get {
                return ResourceManager.GetString("LL1Parser_NestingOverflow", resourceCulture);
            }
        }
        
        /// <summary>
        /// Case-sensitive, including the digit and capitals in the prefix.
        /// </summary>
        internal static string LL1Parser_UnableToParse {
            get {
                return ResourceManager.GetString("LL1Parser_UnableToParse", resourceCulture);
            }
        }
        
        /// <summary>
        /// Follows the culture fallback chain to the neutral resources.
        /// </summary>
        internal static string LongWatchException {
            get {
                return ResourceManager.GetString("LongWatchException", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if the entry is absent.
        /// </summary>
        internal static string NameAlreadyUsed {
            get {
                return ResourceManager.GetString("NameAlreadyUsed", resourceCulture);
            }
        }
        
        /// <summary>
        /// No text is added to the stored entry here.
        /// </summary>
        internal static string NoColumnsSelectedIn {
            get {
                return ResourceManager.GetString("NoColumnsSelectedIn", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses Culture when set, else the thread's UI culture.
        /// </summary>
        internal static string NoConditionsInNaturalJoin {
            get {
                return ResourceManager.GetString("NoConditionsInNaturalJoin", resourceCulture);
            }
        }
        
        /// <summary>
        /// Goes through the shared, lazily created manager.
        /// </summary>
        internal static string NoConnection {
            get {
                return ResourceManager.GetString("NoConnection", resourceCulture);
            }
        }
        
        /// <summary>
        /// This long key must match the stored name exactly.
        /// </summary>
        internal static string NoPrivilegesToManageSecurityObjects {
            get {
                return ResourceManager.GetString("NoPrivilegesToManageSecurityObjects", resourceCulture);
            }
        }
        
        /// <summary>
        /// NotSupportCurrentUser and NotSupportCustomUser differ in one word and are separate
        /// entries.
        /// </summary>
        internal static string NotSupportCurrentUser {
            get {
                return ResourceManager.GetString("NotSupportCurrentUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved on its own; no fallback to NotSupportCurrentUser.
        /// </summary>
        internal static string NotSupportCustomUser {
            get {
                return ResourceManager.GetString("NotSupportCustomUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from ColumnsHaveSameAlias and AliasExists.
        /// </summary>
        internal static string NotUniqueTableAlias {
            get {
                return ResourceManager.GetString("NotUniqueTableAlias", resourceCulture);
            }
        }
        
        /// <summary>
        /// Null when no culture defines the key.
        /// </summary>
        internal static string ObjectAlreadyExistsInProject {
            get {
                return ResourceManager.GetString("ObjectAlreadyExistsInProject", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read repeats the lookup under the current culture.
        /// </summary>
        internal static string ObjectCouldNotBeShown {
            get {
                return ResourceManager.GetString("ObjectCouldNotBeShown", resourceCulture);
            }
        }
        
        /// <summary>
        /// The underscore prefix is part of the key.
        /// </summary>
        internal static string ObjectEditorFactory_NotSupported {
            get {
                return ResourceManager.GetString("ObjectEditorFactory_NotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        /// ObjectExists and ObjectNotExists are separate entries.
        /// </summary>
        internal static string ObjectExists {
            get {
                return ResourceManager.GetString("ObjectExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// Also separate from Debug_DbObjectNotExists.
        /// </summary>
        internal static string ObjectNotExists {
            get {
                return ResourceManager.GetString("ObjectNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// A satellite lacking the key falls back to the neutral text.
        /// </summary>
        internal static string OpenedExternalEditors {
            get {
                return ResourceManager.GetString("OpenedExternalEditors", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text unchanged.
        /// </summary>
        internal static string OperationCancelledText {
            get {
                return ResourceManager.GetString("OperationCancelledText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading this performs a normal resource lookup like any other property; nothing is
        /// preloaded.
        /// </summary>
        internal static string OutOfMemoryMessage {
            get {
                return ResourceManager.GetString("OutOfMemoryMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Case-sensitive key match.
        /// </summary>
        internal static string ParseObjectErrorMessage {
            get {
                return ResourceManager.GetString("ParseObjectErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Null if absent everywhere.
        /// </summary>
        internal static string PasswordEncryptionError {
            get {
                return ResourceManager.GetString("PasswordEncryptionError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from ConstraintAlreadyExists and IndexAlreadyExists.
        /// </summary>
        internal static string PrimaryKeyAlreadyExists {
            get {
                return ResourceManager.GetString("PrimaryKeyAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two ProjectEarlyIn keys differ only in Order against Script and resolve separately.
        /// </summary>
        internal static string ProjectEarlyInOrderReferenceError {
            get {
                return ResourceManager.GetString("ProjectEarlyInOrderReferenceError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looked up independently of its Order counterpart.
        /// </summary>
        internal static string ProjectEarlyInScriptReferenceError {
            get {
                return ResourceManager.GetString("ProjectEarlyInScriptReferenceError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the Culture override when set.
        /// </summary>
        internal static string ProjectFileOpenError {
            get {
                return ResourceManager.GetString("ProjectFileOpenError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if the entry is removed.
        /// </summary>
        internal static string ProjectResolveReferenceError {
            get {
                return ResourceManager.GetString("ProjectResolveReferenceError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from CannotCopyData; the Question prefix makes it another key.
        /// </summary>
        internal static string QuestionCannotCopyData {
            get {
                return ResourceManager.GetString("QuestionCannotCopyData", resourceCulture);
            }
        }
        
        /// <summary>
        /// An independent entry from CannotCopyDataSomeColumns.
        /// </summary>
        internal static string QuestionCannotCopyDataSomeColumns {
            get {
                return ResourceManager.GetString("QuestionCannotCopyDataSomeColumns", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read queries the manager again.
        /// </summary>
        internal static string RefactorAborted {
            get {
                return ResourceManager.GetString("RefactorAborted", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key case must match.
        /// </summary>
        internal static string RequiredCmdLineOptionDatabase {
            get {
                return ResourceManager.GetString("RequiredCmdLineOptionDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        /// Falls back through parent cultures to the neutral set.
        /// </summary>
        internal static string ServerNotSupportDataType {
            get {
                return ResourceManager.GetString("ServerNotSupportDataType", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each SqlParser_ key below is one whole key; the prefix has no effect on lookup.
        /// </summary>
        internal static string SqlParser_AlterTableError {
            get {
                return ResourceManager.GetString("SqlParser_AlterTableError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if missing.
        /// </summary>
        internal static string SqlParser_AmbiguousColumnName {
            get {
                return ResourceManager.GetString("SqlParser_AmbiguousColumnName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The GroupBy and OrderBy variants are separate entries.
        /// </summary>
        internal static string SqlParser_NonIntegerGroupByIndex {
            get {
                return ResourceManager.GetString("SqlParser_NonIntegerGroupByIndex", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved independently of SqlParser_NonIntegerGroupByIndex.
        /// </summary>
        internal static string SqlParser_NonIntegerOrderByIndex {
            get {
                return ResourceManager.GetString("SqlParser_NonIntegerOrderByIndex", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from CannotResolveColumn.
        /// </summary>
        internal static string SqlParser_UnknownColumnName {
            get {
                return ResourceManager.GetString("SqlParser_UnknownColumnName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses Culture when set, else the UI culture.
        /// </summary>
        internal static string SqlParser_UnknownDatabase {
            get {
                return ResourceManager.GetString("SqlParser_UnknownDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        /// A separate key from SqlParser_UnknownDatabase.
        /// </summary>
        internal static string SqlParser_UnknownTable {
            get {
                return ResourceManager.GetString("SqlParser_UnknownTable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Null when absent in all cultures.
        /// </summary>
        internal static string SqlParser_UnresolvedAlias {
            get {
                return ResourceManager.GetString("SqlParser_UnresolvedAlias", resourceCulture);
            }
        }
        
        /// <summary>
        /// The left and right variants are independent keys.
        /// </summary>
        internal static string SqlParser_UnresolvedLeftTable {
            get {
                return ResourceManager.GetString("SqlParser_UnresolvedLeftTable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved alone; no fallback to the left-table entry.
        /// </summary>
        internal static string SqlParser_UnresolvedRightTable {
            get {
                return ResourceManager.GetString("SqlParser_UnresolvedRightTable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Startup_UnknownError and UnknownError are two entries; neither falls back to the other.
        /// </summary>
        internal static string Startup_UnknownError {
            get {
                return ResourceManager.GetString("Startup_UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Case-sensitive key match.
        /// </summary>
        internal static string SubQueryExpressionMustHaveAlias {
            get {
                return ResourceManager.GetString("SubQueryExpressionMustHaveAlias", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text unchanged.
        /// </summary>
        internal static string TableDoesNotHaveColumn {
            get {
                return ResourceManager.GetString("TableDoesNotHaveColumn", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends in a capital FK and must be stored that way.
        /// </summary>
        internal static string TemporaryTableFK {
            get {
                return ResourceManager.GetString("TemporaryTableFK", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read repeats the lookup.
        /// </summary>
        internal static string TooManyColumns {
            get {
                return ResourceManager.GetString("TooManyColumns", resourceCulture);
            }
        }
        
        /// <summary>
        /// Null if absent.
        /// </summary>
        internal static string UnableToExtractColumns {
            get {
                return ResourceManager.GetString("UnableToExtractColumns", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from Startup_UnknownError and ErrorGeneral.
        /// </summary>
        internal static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from DeleteCommandFailed and InsertCommandFailed; each resolves under the same
        /// culture rules.
        /// </summary>
        internal static string UpdateCommandFailed {
            get {
                return ResourceManager.GetString("UpdateCommandFailed", resourceCulture);
            }
        }
    }
}
