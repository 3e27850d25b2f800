/*
 * Collects the program's fixed values in one static class: names and keys for settings, editors,
 * wizards and pages, object-type names, file extensions, folder path pieces, SQL and comparison
 * format strings, clipboard format names, GUIDs in both Guid and text form, and a handful of
 * integers. Most members are const, so the compiler copies their values into every place that uses
 * them. The static readonly Guid, string, array and uint fields are built once, in textual order,
 * the first time any static member of the class is touched. The one method,
 * GetDataEditorFormatName, looks up or registers a Windows Forms clipboard data format and returns
 * its name.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// The class is static, so it is never instantiated, and it is internal, so even its public members
/// can be reached only from this assembly and any friend assemblies. Many values repeat under
/// different names, for example "General", "Tables" and "Name". String literals are interned, so
/// equal values are one string at run time and cannot mark different purposes. Editing one copy
/// leaves its twins unchanged.
/// </summary>
internal static class ToolConstants
{
  /// <summary>
  /// 300000 ms is 5 × 60 × 1000, which is five minutes. An API that takes a TimeSpan needs
  /// TimeSpan.FromMilliseconds(FiveMinuteTimeoutMs) rather than the raw integer.
  /// </summary>
  public const int FiveMinuteTimeoutMs = 300000;
  /// <summary>
  /// The element names from here to LineNumbersName are plain PascalCase words. Ordinal comparison
  /// is case-sensitive, so "BraceMatching" matches and "bracematching" does not.
  /// </summary>
  public const string BraceMatchingName = "BraceMatching";
  public const string BreakpointName = "Breakpoint";
  /// <summary>
  /// BreakpointDisabledName and BreakpointInvalidName both begin with the text of BreakpointName. A
  /// StartsWith("Breakpoint") test therefore matches all three, and only an equality test picks out
  /// one of them.
  /// </summary>
  public const string BreakpointDisabledName = "BreakpointDisabled";
  public const string BreakpointInvalidName = "BreakpointInvalid";
  public const string DataTypeName = "DataType";
  /// <summary>
  /// FunctionName holds the same text as FunctionObjectType further down. Both fields refer to the
  /// same interned string, so a value alone cannot show which of the two a caller meant.
  /// </summary>
  public const string FunctionName = "Function";
  public const string CallReturnName = "CallReturn";
  public const string CommentName = "Comment";
  public const string CurrentStatementName = "CurrentStatement";
  public const string DelimiterTokenName = "Delimiter";
  public const string IdentifierName = "Identifier";
  public const string KeywordName = "Keyword";
  public const string NumberName = "Number";
  public const string ProgramLabelName = "ProgramLabel";
  public const string RegionName = "Region";
  public const string SelectedLineName = "SelectedLine";
  public const string HighlightReferencesName = "HighlightReferences";
  /// <summary>
  /// This is the only name in this group that contains a space, so the value must be matched with
  /// the space included.
  /// </summary>
  public const string SelectMarkerName = "Select Marker";
  public const string StringName = "String";
  public const string UserVariableName = "UserVariable";
  public const string OperatorName = "Operator";
  public const string WhitespaceName = "Whitespace";
  public const string TextName = "Text";
  public const string LineNumbersName = "LineNumbers";
  /// <summary>
  /// The keys from IdentsKey through TagNamesKey are all lowercase with no separators, for example
  /// "reswords" and "specialreswords", unlike the PascalCase names above. A case-sensitive lookup
  /// must use exactly this lowercase form.
  /// </summary>
  public const string IdentsKey = "idents";
  public const string NumbersKey = "numbers";
  public const string ReservedWordsKey = "reswords";
  public const string CommentsKey = "comments";
  public const string StringsKey = "strings";
  public const string SpecialReservedWordsKey = "specialreswords";
  public const string HtmlParamsKey = "htmlparams";
  public const string WhitespaceKey = "whitespace";
  public const string OpenCloseTagKey = "openclosetag";
  public const string TagNamesKey = "tagnames";
  /// <summary>
  /// Guid(string) parses the literal inside the type initializer. It accepts the braced form used
  /// here. A literal that failed to parse would throw a FormatException, and the runtime would wrap
  /// it in a TypeInitializationException on the first access to any static member of this class.
  /// After that, every later access to the class would throw as well.
  /// </summary>
  public static readonly Guid ComponentGuid1E486010 = new Guid("{1E486010-7D74-4391-B960-63DE259CAC61}");
  /// <summary>
  /// "default" is lowercase, while DefaultObjectType holds "Default". Ordinal comparison treats
  /// them as different strings.
  /// </summary>
  public const string DefaultName = "default";
  /// <summary>
  /// The text constants in this group carry no braces, which is the "D" layout of a Guid.
  /// Guid.Parse(ComponentGuidText9D2B46C0) turns the text into a Guid value when a Guid is needed.
  /// </summary>
  public const string ComponentGuidText9D2B46C0 = "9D2B46C0-E5A9-4551-8319-30A76CBBA8E9";
  public const string ComponentGuidText87A1D022 = "87A1D022-9A78-4341-A418-5832CAFB12AD";
  /// <summary>
  /// This holds the same hex digits as ComponentGuid011FC400. Guid.ToString() returns lowercase,
  /// "011fc400-086d-48e2-a9c1-c015ea7fd660", so an ordinal comparison against this uppercase text
  /// fails. Compare with OrdinalIgnoreCase, or parse the text into a Guid first.
  /// </summary>
  public const string ComponentGuidText011FC400 = "011FC400-086D-48E2-A9C1-C015EA7FD660";
  public static readonly Guid ComponentGuidA400785A = new Guid("{A400785A-ABFC-4E69-AC95-047527AEF76A}");
  /// <summary>
  /// The mixed-case hex digits, such as "45a7", do not matter because Guid parsing ignores case.
  /// The field equals the Guid parsed from the all-uppercase spelling.
  /// </summary>
  public static readonly Guid ComponentGuid304B2744 = new Guid("{304B2744-D8B8-45a7-AAD6-D77D64DC8934}");
  public static readonly Guid ComponentGuid5BB66C15 = new Guid("{5BB66C15-B1AC-472b-A260-E9A338FC5AE6}");
  public static readonly Guid ComponentGuid52692960 = new Guid("{52692960-56BC-4989-B5D3-94C47A513E8D}");
  public static readonly Guid ComponentGuid316F4DE6 = new Guid("{316F4DE6-3CA4-4f0d-B003-962D28F65238}");
  /// <summary>
  /// This literal has no braces, while the fields just above have them. The constructor accepts
  /// both forms, and Guid equality compares only the 128-bit value, so the spelling has no effect
  /// on comparisons.
  /// </summary>
  public static readonly Guid ComponentGuid011FC400 = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");
  public static readonly Guid ComponentGuid87A1D022 = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");
  public static readonly Guid ComponentGuidB412224F = new Guid("{B412224F-E813-435A-BD94-C19D99DAF1E3}");
  public static readonly Guid ComponentGuidDB50B965 = new Guid("DB50B965-88AD-478d-B05E-F5CE2B3F89E2");
  /// <summary>
  /// The text twin of ComponentGuidE2E18DBA on the next line. Guid.Parse(ComponentGuidTextE2E18DBA)
  /// == ComponentGuidE2E18DBA evaluates to true.
  /// </summary>
  public const string ComponentGuidTextE2E18DBA = "E2E18DBA-84BC-4AB0-A192-A3C8A40DCAE7";
  public static readonly Guid ComponentGuidE2E18DBA = new Guid("E2E18DBA-84BC-4AB0-A192-A3C8A40DCAE7");
  /// <summary>
  /// This GUID exists only as text here. A caller that needs a Guid has to parse it at each use,
  /// and each parse builds a new Guid value.
  /// </summary>
  public const string ComponentGuidTextA4C7F6F7 = "A4C7F6F7-085A-4f15-89BD-64F5D9BD10FD";
  public const string ComponentGuidTextA1FFCBCA = "A1FFCBCA-343B-4e1d-8749-A54A15ED871F";
  public static readonly Guid ComponentGuidA1FFCBCA = new Guid("A1FFCBCA-343B-4e1d-8749-A54A15ED871F");
  /// <summary>
  /// The braced text matches the "B" layout, but Guid.ToString("B") produces lowercase hex. This
  /// value and ComponentGuidText5A187EF9B differ only in their last two digits, "AA" and "BB", so a
  /// prefix comparison cannot tell them apart.
  /// </summary>
  public const string ComponentGuidText5A187EF9A = "{5A187EF9-D2FB-4B56-863A-C23A24D086AA}";
  public const string ComponentGuidText5A187EF9B = "{5A187EF9-D2FB-4B56-863A-C23A24D086BB}";
  public const int FixedLayoutValue560 = 560;
  public const string BarManagerName = "BarManager";
  /// <summary>
  /// The value is only the text of the Windows message name. It carries no numeric message id and
  /// cannot be compared directly with Message.Msg, which is an int.
  /// </summary>
  public const string SysColorChangeMessageName = "WM_SYSCOLORCHANGE";
  public const string ApplicationConfigFileName = "ApplicationConfigFile";
  public const string HideNavigationBarOptionsName = "HideNavigationBarOptions";
  /// <summary>
  /// The folder names from here to WizardsFolderName end in a backslash, so plain concatenation
  /// needs no separator: DialogsFolderName + "Find" gives "Dialogs\Find". Path.Combine("Base",
  /// DialogsFolderName) keeps the trailing backslash and gives "Base\Dialogs\".
  /// </summary>
  public const string DialogsFolderName = "Dialogs\\";
  public const string FoldersFolderName = "Folders\\";
  public const string MruListsFolderName = "MRU Lists\\";
  public const string OptionsFolderName = "Options\\";
  public const string WindowsFolderName = "Windows\\";
  public const string ToolWindowsFolderName = "Tool Windows\\";
  /// <summary>
  /// Unlike the folder names around it, this value has no trailing backslash, so concatenating it
  /// with a following name would need an explicit separator.
  /// </summary>
  public const string UserSettingsName = "UserSettings";
  public const string WizardsFolderName = "Wizards\\";
  /// <summary>
  /// The same text as ErrorListTitleName, space included.
  /// </summary>
  public const string ErrorListName = "Error List";
  public const string OptionsName = "Options";
  public const string MainFormName = "MainForm";
  public const string SmallIconsName = "SmallIcons";
  public const string SelectedGroupName = "SelectedGroup";
  public const string SelectedItemName = "SelectedItem";
  public const string SelectedItemGroupName = "SelectedItemGroup";
  public const string DocumentsName = "Documents";
  public const string GroupObjectsName = "GroupObjects";
  /// <summary>
  /// NameKey, SettingNameKey, ItemNameKey and TableNameKey all hold "Name". Because they are one
  /// interned string, a dictionary keyed by these values sees them as a single key.
  /// </summary>
  public const string NameKey = "Name";
  public const string RecentFilesName = "Recent Files";
  public const string FolderBrowserName = "Folder Browser";
  /// <summary>
  /// Each extension includes its leading dot, which is the form Path.GetExtension returns:
  /// Path.GetExtension("a.txt") gives ".txt". That method keeps the original case, so "A.TXT"
  /// yields ".TXT" and matches only under a case-insensitive comparison.
  /// </summary>
  public const string TxtExtension = ".txt";
  public const string XmlExtension = ".xml";
  public const string GeneralName = "General";
  /// <summary>
  /// IntValueNine and IntValueNineAlt are both 9. The Ten and Eleven pairs work the same way. Each
  /// const is inlined separately at its use sites, so changing one value does not change its twin.
  /// </summary>
  public const int IntValueNine = 9;
  public const int IntValueTen = 10;
  public const int IntValueEleven = 11;
  public const int IntValueTwelve = 12;
  public const int IntValueNineAlt = 9;
  public const int IntValueTenAlt = 10;
  public const int IntValueElevenAlt = 11;
  public const int IntValueSeventy = 70;
  public const int IntValueFour = 4;
  public const int IntValueFiftyOne = 51;
  public const int IntValueFiftyTwo = 52;
  public const int IntValue25858 = 25858;
  public const int IntValue1540 = 1540;
  /// <summary>
  /// StandardEditionName and StandardEditionLabel hold the same text, as do ProfessionalEditionName
  /// and ProfessionalEditionLabel. Either name compares equal to the other.
  /// </summary>
  public const string StandardEditionName = "Standard";
  public const string ProfessionalEditionName = "Professional";
  public const string EnterpriseEditionName = "Enterprise";
  public const string FindObjectName = "FindObject";
  public const string WpfBasedStudioUIName = "WpfBasedStudioUI";
  public const string ExpressEditionName = "Express";
  public const string StandardEditionLabel = "Standard";
  public const string ProfessionalEditionLabel = "Professional";
  public const string RussianLanguageName = "Russian";
  public const string DataName = "Data";
  public const string SqlLogName = "SqlLog";
  /// <summary>
  /// This is the one value in this group written in uppercase with an underscore, so a
  /// case-sensitive match needs exactly "DBMS_OUTPUT".
  /// </summary>
  public const string DbmsOutputName = "DBMS_OUTPUT";
  public const string GlobalName = "Global";
  public const string GeneralCategoryName = "General";
  /// <summary>
  /// "Tables/Views" contains '/', which is one of the InvalidFileNameChars.
  /// "Tables/Views".IndexOfAny(InvalidFileNameChars) returns 6, so this text cannot be used
  /// unchanged as a file name.
  /// </summary>
  public const string TablesViewsName = "Tables/Views";
  public const string TablesName = "Tables";
  public const string PartitioningName = "Partitioning";
  public const string UsersName = "Users";
  public const string DataBackupName = "DataBackup";
  public const string StateName = "State";
  public const string AutomaticName = "Automatic";
  public const string CursorName = "Cursor";
  public const string FilesName = "Files";
  public const string FilestreamName = "Filestream";
  public const string RecoveryName = "Recovery";
  public const string ServiceBrokerName = "ServiceBroker";
  public const string ChangeTrackingName = "ChangeTracking";
  public const string ContainmentName = "Containment";
  public const string MiscellaneousName = "Miscellaneous";
  public const string StructureName = "Structure";
  public const string CategoryAffectingName = "CategoryAffecting";
  public const string CategoryAdvancedName = "CategoryAdvanced";
  public const string CategoryAnsiName = "CategoryAnsi";
  /// <summary>
  /// Path.GetExtension looks only at the last dot. "x.design.sql" gives ".sql", which matches
  /// SqlExtension and not DesignExtension.
  /// </summary>
  public const string SqlExtension = ".sql";
  public const string DesignExtension = ".design";
  public const string QryExtension = ".qry";
  public const string DcompExtension = ".dcomp";
  public const string ScompExtension = ".scomp";
  public const string SnapExtension = ".snap";
  public const string DbdExtension = ".dbd";
  public const string RdbExtension = ".rdb";
  public const string BakExtension = ".bak";
  public const string ZipExtension = ".zip";
  public const string MdetExtension = ".mdet";
  public const string SnippetExtension = ".snippet";
  /// <summary>
  /// The quoted space is a literal, HH is the 24-hour hour, lowercase mm is minutes and uppercase
  /// MM is the month. The output is always 13 characters: 8 date digits, 1 space and 4 time digits.
  /// DateTime.ToString applies the current culture's calendar unless CultureInfo.InvariantCulture
  /// is passed.
  /// </summary>
  public const string TimestampFormat = "yyyyMMdd' 'HHmm";
  public const string TemplatesName = "Templates";
  public const string SqlName = "SQL";
  /// <summary>
  /// The clipboard format names from here to ExtendedQueryFormatName use the uppercase "CF_" style
  /// of the standard Windows format names. Exact text matters, so ObjectItemFormatName must be used
  /// as "CF_OBJECTI_TEM", with its underscore where it stands.
  /// </summary>
  public const string MetaDataObjectFormatName = "CF_META_DATA_OBJECT";
  public const string MetaDataTableFormatName = "CF_META_DATA_TABLE";
  public const string MetaDataConnectionFormatName = "CF_META_DATA_CONNECTION";
  public const string ObjectItemFormatName = "CF_OBJECTI_TEM";
  public const string ProjectItemFormatName = "CF_PROJECT_ITEM";
  public const string ExtendedQueryFormatName = "CF_EXTENDED_QUERY";
  public const string FakeNodeName = "FakeNode";
  public const string SecurityObjectName = "SecurityObject";
  public const string SchemaTypeName = "SchemaType";
  /// <summary>
  /// These three keys are plain PascalCase names whose values are identical to their field names
  /// minus the "Key" suffix.
  /// </summary>
  public const string GroupByObjectsSupportedKey = "GroupByObjectsSupported";
  public const string CanShowCurrentSchemaKey = "CanShowCurrentSchema";
  public const string CanShowAllSchemasKey = "CanShowAllSchemas";
  public const string OpenObjectEditorName = "OpenObjectEditor";
  public const string RetrieveDataName = "RetrieveData";
  /// <summary>
  /// "Execute" differs from ExecuteCommandName, "execute", only in case. An OrdinalIgnoreCase
  /// comparison treats them as equal.
  /// </summary>
  public const string ExecuteName = "Execute";
  public const string PackageDeclarationName = "PackageDeclaration";
  public const string PackageBodyName = "PackageBody";
  public const string ConnectionsName = "Connections";
  public const string OutputName = "Output";
  public const string DbExportFolderKey = "DbExportFolder";
  public const string DbImportFolderKey = "DbImportFolder";
  public const string DbTransferFolderKey = "DbTransferFolder";
  public const string DisplayNameKey = "DisplayName";
  public const string DocumentsFolderName = "Documents";
  public const string ErrorNotifyKey = "ErrorNotify";
  public const string ErrorListTitleName = "Error List";
  public const string HeightKey = "Height";
  public const string HelpFileKey = "HelpFile";
  public const string HelpPopupKey = "HelpPopup";
  public const string InitialDirectoryKey = "InitialDirectory";
  public const string ActiveConnectionKey = "ActiveConnection";
  /// <summary>
  /// "Last Host" contains a space, as do RecentEventNamesKey and RecentEventMessagesKey. The space
  /// is part of the key and must be kept when matching.
  /// </summary>
  public const string LastHostKey = "Last Host";
  public const string LeftKey = "Left";
  public const string MainFormKey = "MainForm";
  public const string RecentEventNamesKey = "Recent Event Names";
  public const string RecentEventMessagesKey = "Recent Event Messages";
  public const string SettingNameKey = "Name";
  public const string CategoryIdKey = "CategoryId";
  public const string OptionsKey = "Options";
  public const string PopupHeightKey = "PopupHeight";
  public const string SavePasswordKey = "SavePassword";
  public const string SecurityObjectsWidthKey = "SecurityObjectsWidth";
  public const string TopKey = "Top";
  public const string WidthKey = "Width";
  /// <summary>
  /// "Find Object" differs from FindObjectName, "FindObject", only by the space, so the two never
  /// compare equal.
  /// </summary>
  public const string FindObjectTitle = "Find Object";
  public const string FileFilterKey = "FileFilter";
  /// <summary>
  /// Both search keys contain a space: "Find What" here and "Replace With" on the next line.
  /// </summary>
  public const string FindWhatKey = "Find What";
  public const string ReplaceWithKey = "Replace With";
  public const string ObjectNameKey = "ObjectName";
  public const string ObjectFindWhatKey = "ObjectFindWhat";
  public const string MatchCaseKey = "MatchCase";
  public const string MatchWholeWordKey = "MatchWholeWord";
  public const string UseWildCardsKey = "UseWildCards";
  public const string OutputAsTextKey = "OutputAsText";
  public const string GroupObjectsKey = "GroupObjects";
  public const string ShowAllObjectsKey = "ShowAllObjects";
  public const string SmallIconsKey = "SmallIcons";
  public const string StateKey = "State";
  public const string PrintManagerName = "PrintManager";
  /// <summary>
  /// "File Name" has a space, unlike FileNameKey-style keys elsewhere that run their words
  /// together.
  /// </summary>
  public const string FileNameKey = "File Name";
  public const string ProjectName = "Project";
  public const string ProjectFolderName = "Project Folder";
  public const string DiskFolderName = "Disk Folder";
  public const string ServicesName = "Services";
  public const string ModulesName = "Modules";
  public const string DatabaseProvidersName = "DatabaseProviders";
  public const string SelectedGroupKey = "SelectedGroup";
  public const string DirectoryNamedSetsName = "DirectoryNamedSets";
  public const string UserSettingsKey = "UserSettings";
  public const string SecurityInfoKey = "SecurityInfo";
  public const string SnapshotsName = "Snapshots";
  public const string SnapshotInfoKey = "SnapshotInfo";
  public const string PlanTableNameKey = "PlanTableName";
  public const string GeneralSettingsKey = "General";
  public const string MinimalName = "Minimal";
  public const string ColumnsName = "Columns";
  public const string ConstraintsName = "Constraints";
  public const string IndexesName = "Indexes";
  public const string TriggersName = "Triggers";
  public const string PageTriggerOptionsName = "PageTriggerOptions";
  public const string PageTriggerAdvancedName = "PageTriggerAdvanced";
  public const string ObjectPrivilegesName = "ObjectPrivileges";
  public const string PartitionClauseName = "PartitionClause";
  public const string SystemPrivilegesName = "SystemPrivileges";
  public const string RolesName = "Roles";
  public const string PageOptionsName = "PageOptions";
  public const string BuildOrderKey = "BuildOrder";
  public const string ProviderKey = "Provider";
  public const string IsRunningProcedureKey = "IsRunningProcedure";
  public const string TargetDatabaseNameKey = "TargetDatabaseName";
  public const string ProjectSchemaComparisonName = "ProjectSchemaComparison";
  /// <summary>
  /// These script names end in the text of SqlExtension. Path.GetExtension("PreDeployment.sql")
  /// returns ".sql", which equals SqlExtension.
  /// </summary>
  public const string PreDeploymentScriptName = "PreDeployment.sql";
  public const string PostDeploymentScriptName = "PostDeployment.sql";
  public const string ReferencesName = "References";
  public const string DataTypeFormatKey = "DataTypeFormat";
  public const string SummaryObjectKey = "SummaryObject";
  public const string OnProgressOutputDbObjectKey = "OnProgressOutputDbObject";
  public const string OnProgressOutputDataKey = "OnProgressOutputData";
  /// <summary>
  /// "true;false".Split(';') gives the two items "true" and "false". bool.Parse accepts each of
  /// them and ignores case.
  /// </summary>
  public const string BooleanValuesText = "true;false";
  public const string CanRefreshDataKey = "CanRefreshData";
  public const string CategoriesName = "Categories";
  public const string ScriptSupportKey = "ScriptSupport";
  /// <summary>
  /// Limit200 and Limit200B are both 200, and Limit10 equals IntValueTen. These are separate
  /// constants that merely share values.
  /// </summary>
  public const int Limit200 = 200;
  public const string DataKey = "Data";
  public const string DataExportWizardName = "DataExportWizard";
  /// <summary>
  /// Every key from here to WizardPropertyCurrentFileFormatExtensionKey starts with
  /// "WizardProperty". StartsWith("WizardProperty") also matches the later WizardProperty keys,
  /// such as WizardPropertyDatabaseKey.
  /// </summary>
  public const string WizardPropertyDataSourceKey = "WizardPropertyDataSource";
  public const string WizardPropertyGridViewKey = "WizardPropertyGridView";
  public const string WizardPropertyColumnViewKey = "WizardPropertyColumnView";
  public const string WizardPropertySrcViewKey = "WizardPropertySrcView";
  public const string WizardPropertyStylesKey = "WizardPropertyStyles";
  public const string WizardPropertySqlExportFileNameKey = "WizardPropertySqlExportFileName";
  public const string WizardPropertyTableNameKey = "WizardPropertyTableName";
  public const string WizardPropertyDefaultFileNameKey = "WizardPropertyDefaultFileName";
  public const string WizardPropertySqlTableNameKey = "WizardPropertySqlTableName";
  public const string WizardPropertyDefaultTableNameKey = "WizardPropertyDefaultTableName";
  public const string WizardPropertyCurrentFileFormatExtensionKey = "WizardPropertyCurrentFileFormatExtension";
  /// <summary>
  /// The export page names from here to PageExportTargetTableName all begin with "Page" and end
  /// with "Name" text only where the field does, for example "PageCsvOptions".
  /// </summary>
  public const string PageExportColumnsName = "PageExportColumns";
  public const string PageSqlExportColumnsName = "PageSqlExportColumns";
  public const string PageDataFormatsName = "PageDataFormats";
  public const string PageAccessOptionsName = "PageAccessOptions";
  public const string PageDbfOptionsName = "PageDbfOptions";
  public const string PagePdfOptionsName = "PagePdfOptions";
  public const string PageRtfOptionsName = "PageRtfOptions";
  public const string PageXmlOptionsName = "PageXmlOptions";
  public const string PageSqlOptionsName = "PageSqlOptions";
  public const string PagePrintOptionsName = "PagePrintOptions";
  public const string PageHtmlOptionsName = "PageHtmlOptions";
  public const string PageExcelOptionsName = "PageExcelOptions";
  public const string PageCsvOptionsName = "PageCsvOptions";
  public const string PageTextOptionsName = "PageTextOptions";
  public const string PageExportRangeName = "PageExportRange";
  public const string PageTableSelectName = "PageTableSelect";
  public const string PageExportTargetTableName = "PageExportTargetTable";
  /// <summary>
  /// Placeholder 0 is the left operand and placeholder 1 the right. String.Format(EqualFormatText,
  /// "a", 1) gives "a = 1". Passing only one argument throws a FormatException, because index 1 has
  /// no value.
  /// </summary>
  public const string EqualFormatText = "{0} = {1}";
  public const string LessThanFormatText = "{0} < {1}";
  public const string LessThanOrEqualFormatText = "{0} <= {1}";
  public const string GreaterThanFormatText = "{0} > {1}";
  public const string GreaterThanOrEqualFormatText = "{0} >= {1}";
  /// <summary>
  /// "&lt;&gt;" is the SQL inequality operator. String.Format(NotEqualFormatText, "x", 0) gives "x
  /// &lt;&gt; 0".
  /// </summary>
  public const string NotEqualFormatText = "{0} <> {1}";
  /// <summary>
  /// The backslash separates two levels, "DataEditor" and "General". There is no trailing
  /// backslash, unlike the single-level folder names above.
  /// </summary>
  public const string DataEditorGeneralFolder = "DataEditor\\General";
  public const string PaginalModeKey = "PaginalMode";
  public const string ReadOnlyModeKey = "ReadOnlyMode";
  public const string IsTechnicalKey = "IsTechnical";
  public const string ComponentGuidText17ECA200 = "{17ECA200-FCD7-4e61-8082-C85F16EDCB60}";
  /// <summary>
  /// String.Format(SelectAllFromFormatText, "T") gives "SELECT * FROM T". The argument is inserted
  /// as given, so any quoting or schema prefix must already be part of it.
  /// </summary>
  public const string SelectAllFromFormatText = "SELECT * FROM {0}";
  /// <summary>
  /// Placeholder 0 is the column list and placeholder 1 the source.
  /// String.Format(SelectColumnsFromFormatText, "a, b", "T") gives "SELECT a, b FROM T". Swapping
  /// the arguments swaps their positions in the statement.
  /// </summary>
  public const string SelectColumnsFromFormatText = "SELECT {0} FROM {1}";
  /// <summary>
  /// The argument is formatted with its ToString, so an enum value prints its member name and an
  /// int prints its digits.
  /// </summary>
  public const string InvalidActionTypeFormatText = "Invalid action type {0}";
  /// <summary>
  /// The object type names start here. "Table Data" is the one value near it that contains a space,
  /// and that space must be kept when matching.
  /// </summary>
  public const string FolderObjectType = "Folder";
  public const string ConstraintObjectType = "Constraint";
  public const string KeyObjectType = "Key";
  public const string CheckConstraintObjectType = "CheckConstraint";
  /// <summary>
  /// Several object type values repeat earlier names: "Column" here, "Cursor" as CursorName,
  /// "Comment" as CommentName and "Operator" as OperatorName. Each pair is one interned string.
  /// </summary>
  public const string ColumnObjectType = "Column";
  public const string TableOptionsObjectType = "TableOptions";
  public const string DatabaseObjectType = "Database";
  public const string DefaultConstraintObjectType = "DefaultConstraint";
  public const string ForeignKeyObjectType = "ForeignKey";
  public const string FunctionObjectType = "Function";
  public const string IndexObjectType = "Index";
  public const string ParameterObjectType = "Parameter";
  public const string PrimaryObjectType = "Primary";
  public const string ProcedureObjectType = "Procedure";
  public const string TableObjectType = "Table";
  public const string TableDataObjectType = "Table Data";
  public const string TriggerObjectType = "Trigger";
  public const string UdfObjectType = "Udf";
  public const string UdfFullObjectType = "UdfFull";
  public const string UniqueKeyObjectType = "UniqueKey";
  public const string ViewObjectType = "View";
  public const string UserObjectType = "User";
  public const string PrincipalGroupObjectType = "PrincipalGroup";
  public const string RoleObjectType = "Role";
  public const string ApplicationRoleObjectType = "ApplicationRole";
  public const string ServerRoleObjectType = "ServerRole";
  public const string ProfileObjectType = "Profile";
  public const string StatisticsObjectType = "Statistics";
  public const string InputParameterObjectType = "InputParameter";
  public const string OutputParameterObjectType = "OutputParameter";
  public const string InputOutputParameterObjectType = "InputOuputParameter";
  public const string ReturnValueObjectType = "ReturnValue";
  public const string ExtendedPropertiesObjectType = "ExtendedProperties";
  public const string ExtendedPropertyObjectType = "ExtendedProperty";
  public const string OrderKey = "Order";
  public const string TriggerOrderKey = "TriggerOrder";
  public const string DatabasePrivilegeObjectType = "DatabasePrivilege";
  public const string DatabasePrivilegeColumnsObjectType = "DatabasePrivilegeColumns";
  public const string PartitionSchemeFileGroupObjectType = "PartitionSchemeFileGroup";
  public const string SignatureObjectType = "Signature";
  public const string SignaturesObjectType = "Signatures";
  public const string CustomQueryObjectType = "CustomQuery";
  public const string TriggerEventsObjectType = "TriggerEvents";
  public const string ObjectGeneralInfoObjectType = "ObjectGeneralInfo";
  public const string CursorObjectType = "Cursor";
  public const string ForeignKeyColumnObjectType = "ForeignKeyColumn";
  public const string TriggerSourceObjectType = "TriggerSource";
  public const string IndexConstraintObjectType = "IndexConstraint";
  public const string TablePartitionObjectType = "TablePartition";
  public const string RoleMembersObjectType = "RoleMembers";
  public const string StopWordsObjectType = "StopWords";
  public const string ProcMainSourceObjectType = "ProcMainSource";
  public const string ProcNumberedSourceObjectType = "ProcNumberedSource";
  public const string ProgrammabilityObjectType = "Programmability";
  public const string SystemDataTypesObjectType = "SystemDataTypes";
  public const string SystemDataTypeObjectType = "SystemDataType";
  public const string ServiceBrokerObjectType = "ServiceBroker";
  public const string StorageObjectType = "Storage";
  /// <summary>
  /// "Default" differs from DefaultName, "default", only in case.
  /// </summary>
  public const string DefaultObjectType = "Default";
  public const string FullTextCatalogObjectType = "FullTextCatalog";
  public const string FullTextIndexObjectType = "FullTextIndex";
  public const string FullTextIndexColumnsObjectType = "FullTextIndexColumns";
  public const string UserDefinedTypeObjectType = "UserDefinedType";
  public const string AggregateObjectType = "Aggregate";
  public const string AssemblyObjectType = "Assembly";
  public const string AsymmetricKeyObjectType = "AsymmetricKey";
  public const string CertificateObjectType = "Certificate";
  public const string ContractObjectType = "Contract";
  public const string DdlTriggerObjectType = "DdlTrigger";
  public const string EventNotificationObjectType = "EventNotification";
  public const string EventNotificationsObjectType = "EventNotifications";
  public const string FilegroupObjectType = "Filegroup";
  public const string DatabaseFileObjectType = "DatabaseFile";
  public const string MessageTypeObjectType = "MessageType";
  public const string PartitionFunctionObjectType = "PartitionFunction";
  public const string PartitionFunctionRangeObjectType = "PartitionFunctionRange";
  public const string PartitionSchemeObjectType = "PartitionScheme";
  public const string QueueObjectType = "Queue";
  public const string RouteObjectType = "Route";
  public const string ServiceObjectType = "Service";
  public const string EndPointObjectType = "EndPoint";
  public const string RemoteServiceBindingObjectType = "RemoteServiceBinding";
  public const string SymmetricKeyObjectType = "SymmetricKey";
  public const string XmlSchemaCollectionObjectType = "XmlSchemaCollection";
  public const string XmlTypeObjectType = "XmlType";
  public const string FullTextStoplistObjectType = "FullTextStoplist";
  public const string BrokerPriorityObjectType = "BrokerPriority";
  public const string SearchPropertyListObjectType = "SearchPropertyList";
  public const string SearchPropertyObjectType = "SearchProperty";
  public const string SequenceObjectType = "Sequence";
  public const string ArrayTypeObjectType = "ArrayType";
  public const string UserTypeObjectType = "UserType";
  public const string ClusterObjectType = "Cluster";
  public const string JavaSourceObjectType = "JavaSource";
  public const string DependencyObjectType = "Dependency";
  public const string DependentObjectType = "Dependent";
  public const string TableDependencyObjectType = "TableDependency";
  public const string TableDependentObjectType = "TableDependent";
  public const string LibraryObjectType = "Library";
  public const string LoginObjectType = "Login";
  public const string ContextObjectType = "Context";
  public const string EvaluationContextObjectType = "EvaluationContext";
  public const string RuleObjectType = "Rule";
  public const string RuleSetObjectType = "RuleSet";
  public const string UnknownObjectType = "Unknown";
  public const string TableTypeObjectType = "TableType";
  public const string ObjectTypeObjectType = "ObjectType";
  public const string TypeBodyObjectType = "TypeBody";
  public const string PackageObjectType = "Package";
  /// <summary>
  /// "PackageBody" equals PackageBodyName, and "PartitionClause" equals PartitionClauseName.
  /// Comparing against either field gives the same result.
  /// </summary>
  public const string PackageBodyObjectType = "PackageBody";
  public const string PartitionObjectType = "Partition";
  public const string PartitionClauseObjectType = "PartitionClause";
  public const string SchemaObjectType = "Schema";
  public const string SupplementalLogObjectType = "SupplementalLog";
  public const string StorageOptionsObjectType = "StorageOptions";
  public const string SupplementalLogColumnsObjectType = "SupplementalLogColumns";
  public const string HashExpressionObjectType = "HashExpression";
  public const string SynonymObjectType = "Synonym";
  public const string DatabaseLinkObjectType = "DatabaseLink";
  public const string LinkedServerObjectType = "LinkedServer";
  public const string TablespaceObjectType = "Tablespace";
  public const string XmlSchemaObjectType = "XmlSchema";
  public const string OperatorObjectType = "Operator";
  public const string MaterializedViewObjectType = "MaterializedView";
  public const string MaterializedViewLogObjectType = "MaterializedViewLog";
  public const string JobObjectType = "Job";
  public const string EventObjectType = "Event";
  public const string DependenciesObjectType = "Dependencies";
  public const string FlashbackArchiveObjectType = "FlashbackArchive";
  public const string TableTypeObjectNameKey = "TableTypeObject";
  public const string TableTypeXmlKey = "TableTypeXml";
  /// <summary>
  /// TablesCollectionName, TablesName and DiagramTablesKey all hold "Tables". UdfsCollectionName is
  /// "UDFs", which differs in case from UdfObjectType, "Udf", as well as by the plural.
  /// </summary>
  public const string TablesCollectionName = "Tables";
  public const string ViewsCollectionName = "Views";
  public const string ConstraintsCollectionName = "Constraints";
  public const string ColumnsCollectionName = "Columns";
  public const string IndexesCollectionName = "Indexes";
  public const string ProceduresCollectionName = "Procedures";
  public const string FunctionsCollectionName = "Functions";
  public const string UdfsCollectionName = "UDFs";
  public const string TriggersCollectionName = "Triggers";
  /// <summary>
  /// UsersObjectType equals UsersName, and RolesObjectType equals RolesName, both plural like the
  /// collection names just above.
  /// </summary>
  public const string UsersObjectType = "Users";
  public const string RolesObjectType = "Roles";
  public const string ProfilesObjectType = "Profiles";
  public const string SubTypeKey = "SubType";
  public const string SecurityKey = "Security";
  public const string UserDataTypeKey = "UserDataType";
  public const string UserTableTypeKey = "UserTableType";
  public const string ClrTypeKey = "ClrType";
  public const string SystemPrivilegesKey = "SystemPrivileges";
  public const string ServerPrivilegesKey = "ServerPrivileges";
  public const string ObjectPrivilegesKey = "ObjectPrivileges";
  public const string ProxyPrivilegesKey = "ProxyPrivileges";
  public const string RolePrivilegesKey = "RolePrivileges";
  public const string XmlIndexKey = "XmlIndex";
  public const string SpatialIndexKey = "SpatialIndex";
  public const string ColumnstoreIndexKey = "ColumnstoreIndex";
  public const string AnsiQuotesKey = "AnsiQuotes";
  public const string SupportsUniqueColumnFlagKey = "SupportsUniqueColumnFlag";
  public const string SelectInsertDisabledTypesKey = "SelectInsertDisabledTypes";
  public const string DefaultDataPathKey = "DefaultDataPath";
  public const string DomainObjectType = "Domain";
  public const string ExclusionConstraintObjectType = "ExclusionConstraint";
  /// <summary>
  /// These prefixes are two uppercase letters each, except IdxPrefixText, which has three. Ordinal
  /// comparison requires uppercase input.
  /// </summary>
  public const string DcPrefixText = "DC";
  public const string FkPrefixText = "FK";
  public const string IdxPrefixText = "IDX";
  public const string UkPrefixText = "UK";
  public const string PkPrefixText = "PK";
  public const string CkPrefixText = "CK";
  /// <summary>
  /// "KEY" is uppercase, like the three words that follow it, and differs from KeyObjectType,
  /// "Key", only in case.
  /// </summary>
  public const string KeyConstraintText = "KEY";
  public const string CallerText = "CALLER";
  public const string SelfText = "SELF";
  public const string OwnerText = "OWNER";
  public const string PartitionInfoKey = "PartitionInfo";
  public const string PartitionColumnKey = "PartitionColumn";
  public const string SubPartitionColumnKey = "SubPartitionColumn";
  public const string TemplateName = "Template";
  public const string IndexOrganizationInfoKey = "IndexOrganizationInfo";
  public const string IndexOrganizationStorageKey = "IndexOrganizationStorage";
  public const string ViewOptionsKey = "ViewOptions";
  public const string CommentObjectType = "Comment";
  public const string ColumnCommentKey = "ColumnComment";
  public const string ContractMessageUsagesKey = "ContractMessageUsages";
  public const string ServiceContractUsagesKey = "ServiceContractUsages";
  public const string ConstraintColumnsKey = "ConstraintColumns";
  public const string IndexesColumnsKey = "IndexesColumns";
  public const string ClusteredColumnsOfTableKey = "ClusteredColumnsOfTable";
  public const string IndexColumnKey = "IndexColumn";
  public const string StatisticsColumnsKey = "StatisticsColumns";
  public const string ProcedureOptionsKey = "ProcedureOptions";
  public const string PackageProcAndFuncKey = "PackageProcAndFunc";
  public const string IndexPartitionInfoKey = "IndexPartitionInfo";
  public const string IndexPartitionColumnKey = "IndexPartitionColumn";
  public const string IndexSubPartitionColumnKey = "IndexSubPartitionColumn";
  public const string IndexPartitionKey = "IndexPartition";
  public const string EventNotificationEventsName = "Event Notification Events";
  public const string EventNotificationExtendedPropertiesKey = "EventNotificationExtendedProperties";
  /// <summary>
  /// InvalidText contains ValidText as a substring, so "INVALID".Contains("VALID") is true. Only an
  /// equality test tells the two apart.
  /// </summary>
  public const string ValidText = "VALID";
  public const string InvalidText = "INVALID";
  public const string ReferencedTableOwnerKey = "ReferencedTableOwner";
  public const string ReferencedTableNameKey = "ReferencedTableName";
  public const string ReferencedColumnKey = "ReferencedColumn";
  public const string SetRefTableDelegateKey = "SetRefTableDelegate";
  public const int Limit200B = 200;
  public const int Limit10 = 10;
  /// <summary>
  /// Every key from here to SupportsIncrementalKey starts with "Supports". StartsWith("Supports")
  /// also matches SupportsUniqueColumnFlagKey and SupportsBooleanTypesKey, which sit outside this
  /// block.
  /// </summary>
  public const string SupportsSubPartitioningKey = "SupportsSubPartitioning";
  public const string SupportsPartitioningKey = "SupportsPartitioning";
  public const string SupportsSparseKey = "SupportsSparse";
  public const string SupportsFilestreamKey = "SupportsFilestream";
  public const string SupportsMemoryOptimizedDataKey = "SupportsMemoryOptimizedData";
  public const string SupportsPersistenceKey = "SupportsPersistence";
  public const string SupportsDataCompressionKey = "SupportsDataCompression";
  public const string SupportsDatabaseEncryptionKey = "SupportsDatabaseEncryption";
  public const string SupportsPartitionColumnKey = "SupportsPartitionColumn";
  public const string SupportsComputedColumnsKey = "SupportsComputedColumns";
  public const string SupportsForeignKeyActionsKey = "SupportsForeignKeyActions";
  public const string SupportsDefaultNameKey = "SupportsDefaultName";
  public const string SupportsPartitionShemeKey = "SupportsPartitionSheme";
  public const string SupportsPartitionFunctionKey = "SupportsPartitionFunction";
  public const string SupportsColumnSetKey = "SupportsColumnSet";
  public const string SupportsFilterPredicateKey = "SupportsFilterPredicate";
  public const string SupportsIndexLocksKey = "SupportsIndexLocks";
  public const string SupportsServerPrivilegesKey = "SupportsServerPrivileges";
  public const string SupportsAuthorizationKey = "SupportsAuthorization";
  public const string SupportsTableCommentsKey = "SupportsTableComments";
  public const string SupportsViewCommentsKey = "SupportsViewComments";
  public const string SupportsColumnCommentsKey = "SupportsColumnComments";
  public const string SupportsProcedureCommentsKey = "SupportsProcedureComments";
  public const string SupportsFullTextCatalogOptionKey = "SupportsFullTextCatalogOption";
  public const string SupportsFullTextCatalogFilegroupKey = "SupportsFullTextCatalogFilegroup";
  public const string SupportsFullTextCatalogDefaultKey = "SupportsFullTextCatalogDefault";
  public const string SupportsFullTextCatalogPathKey = "SupportsFullTextCatalogPath";
  public const string SupportsFullTextEnabledChangeKey = "SupportsFullTextEnabledChange";
  public const string SupportsFullTextStopListsKey = "SupportsFullTextStopLists";
  public const string SupportsFullTextIndexFilegroupKey = "SupportsFullTextIndexFilegroup";
  public const string SupportsFulltextIndexOnViewKey = "SupportsFulltextIndexOnView";
  public const string SupportsFulltextIndexOnTableKey = "SupportsFulltextIndexOnTable";
  public const string SupportsAnsiNullsOptionKey = "SupportsAnsiNullsOption";
  public const string SupportsConcatNullYieldsNullOptionKey = "SupportsConcatNullYieldsNullOption";
  public const string SupportsExecutionContextKey = "SupportsExecutionContext";
  public const string SupportsLockEscalationKey = "SupportsLockEscalation";
  public const string SupportsAppendUpdateKey = "SupportsAppendUpdate";
  public const string SupportsBulkInsertKey = "SupportsBulkInsert";
  public const string SupportsSchemaNameKey = "SupportsSchemaName";
  public const string SupportsDependenciesKey = "SupportsDependencies";
  public const string SupportsUniqueIndexesForFKKey = "SupportsUniqueIndexesForFK";
  public const string SupportsSignaturesKey = "SupportsSignatures";
  public const string SupportsDbObjectRefactoringKey = "SupportsDbObjectRefactoring";
  public const string SupportsChecksumPageVerifyKey = "SupportsChecksumPageVerify";
  public const string SupportsServiceBrokerKey = "SupportsServiceBroker";
  public const string SupportsHonorBrokerPriorityKey = "SupportsHonorBrokerPriority";
  public const string SupportsNativeCompilationKey = "SupportsNativeCompilation";
  public const string SupportsIncrementalKey = "SupportsIncremental";
  public const string DefaultPasswordValue = "passw0rd";
  public const string TriggerSignatureKey = "TriggerSignature";
  /// <summary>
  /// Each key from here to ExtendedDefaultConstraintPropertyKey has the form "Extended" + object
  /// word + "Property". "ExtendedDefaultConstraintProperty" is the only one whose object word is
  /// made of two words.
  /// </summary>
  public const string ExtendedColumnPropertyKey = "ExtendedColumnProperty";
  public const string ExtendedIndexPropertyKey = "ExtendedIndexProperty";
  public const string ExtendedConstraintPropertyKey = "ExtendedConstraintProperty";
  public const string ExtendedParameterPropertyKey = "ExtendedParameterProperty";
  public const string ExtendedTriggerPropertyKey = "ExtendedTriggerProperty";
  public const string ExtendedDefaultConstraintPropertyKey = "ExtendedDefaultConstraintProperty";
  public const string AvailablePrivilegesKey = "AvailablePrivileges";
  public const string OperatorsName = "Operators";
  public const string SqlFunctionsName = "SqlFunctions";
  public const string SqlGeneratorName = "SqlGenerator";
  public const string ObjectNameInfoName = "ObjectNameInfo";
  public const string FromListItemName = "FromListItem";
  public const string DataDiagramName = "DataDiagram";
  public const int Limit6 = 6;
  public const string TypeKey = "Type";
  /// <summary>
  /// These diagram and query keys come in singular and plural pairs, such as FieldsKey and FieldKey
  /// or LinksKey and LinkKey. A lookup for one never matches the other.
  /// </summary>
  public const string IsMasterKey = "IsMaster";
  public const string FetchLimitKey = "FetchLimit";
  public const string WhereConditionKey = "WhereCondition";
  public const string FieldsKey = "Fields";
  public const string FieldKey = "Field";
  public const string InSelectKey = "InSelect";
  public const string SortTypeKey = "SortType";
  public const string LinksKey = "Links";
  public const string LinkKey = "Link";
  public const string OutTableKey = "OutTable";
  public const string InTableKey = "InTable";
  public const string InFieldKey = "InField";
  public const string OutFieldKey = "OutField";
  public const string PivotGridName = "PivotGrid";
  /// <summary>
  /// These hold connection string keywords, some with spaces, such as "Connect Mode" and
  /// "Transaction Scope Local". DbConnectionStringBuilder compares keywords without regard to case.
  /// PasswordKey and PwdKey are separate keywords, so a search for one does not find the other.
  /// </summary>
  public const string PoolingKey = "Pooling";
  public const string PasswordKey = "Password";
  public const string ApplicationNameKey = "Application Name";
  public const string PwdKey = "Pwd";
  public const string ConnectModeKey = "Connect Mode";
  public const string ConnectionTimeoutKey = "Connection Timeout";
  public const string CharacterSetKey = "Character Set";
  public const string UnicodeKey = "Unicode";
  public const string EncodingKey = "Encoding";
  public const string ConnectionLockingModeKey = "ConnectionLockingMode";
  public const string EnListKey = "EnList";
  public const string TransactionScopeLocalKey = "Transaction Scope Local";
  public const string ClientVersionKey = "ClientVersion";
  public const string ItemNameKey = "Name";
  public const string ColorName = "Color";
  public const string ShapeName = "Shape";
  /// <summary>
  /// The operation names are PascalCase, "Delete" through "Update", not the uppercase form used by
  /// the SQL format strings above.
  /// </summary>
  public const string DeleteOperationName = "Delete";
  public const string InsertOperationName = "Insert";
  public const string SelectOperationName = "Select";
  public const string UpdateOperationName = "Update";
  /// <summary>
  /// The value contains a space and starts with a lowercase letter, so it must be matched as
  /// "sytaTor Fusion" exactly.
  /// </summary>
  public const string SytaTorFusionName = "sytaTor Fusion";
  public const int Limit10000 = 10000;
  public const string SearchModeKey = "SearchMode";
  public const string LastSearchedObjectKey = "LastSearchedObject";
  public const string LastSearchedDataKey = "LastSearchedData";
  public const string ProfilerFolderName = "Profiler";
  public const string CompareName = "Compare";
  public const string TreeName = "Tree";
  public const string TextResultName = "TextResult";
  /// <summary>
  /// Limit15 and ZeroValue are plain int constants, inlined at each use like the other numbers
  /// here.
  /// </summary>
  public const int Limit15 = 15;
  public const int ZeroValue = 0;
  public const string ComponentGuidText33AF1542 = "{33AF1542-2A3D-4687-BD6E-3BD5DAE9066D}";
  /// <summary>
  /// These folder names contain spaces and end in a backslash, so EventMonitorFolder + "X" gives
  /// "Event Monitor\X". ProfilerGeneralFolder, six lines down, has an inner backslash and no
  /// trailing one.
  /// </summary>
  public const string EventMonitorFolder = "Event Monitor\\";
  public const string SessionManagerFolder = "Session Manager\\";
  public const string SecurityManagerFolder = "Security Manager\\";
  public const string SchemaExportWizardFolder = "Schema Export Wizard\\";
  public const string RecentSnapshotsName = "Recent Snapshots";
  public const string CustomTemplatesName = "CustomTemplates";
  public const string ProfilerGeneralFolder = "Profiler\\General";
  public const string AdoNetProviderSupportName = "AdoNetProviderSupport";
  public const string ComponentBuilderName = "ComponentBuilder";
  public const string ConnectionStringKey = "ConnectionString";
  public const string DataConnectionEditorName = "DataConnectionEditor";
  public const string DataConnectionPromptDialogName = "DataConnectionPromptDialog";
  public const string FilterFormName = "FilterForm";
  public const string DataObjectsViewControlName = "DataObjectsViewControl";
  public const string CustomQueryEditControlName = "CustomQueryEditControl";
  public const string ColumnComparisonObjectName = "ColumnComparisonObject";
  public const string DmlGeneratorName = "DmlGenerator";
  public const string ScriptBuilderName = "ScriptBuilder";
  public const string SqliteScriptBuilderName = "SQLiteScriptBuilder";
  public const string DmlParametersName = "DmlParameters";
  public const string DmlGeneratorHelperName = "DmlGeneratorHelper";
  public const string DataConnectionSupportName = "DataConnectionSupport";
  public const string ServerInformationName = "ServerInformation";
  public const string SnapshotServerInformationName = "SnapshotServerInformation";
  public const string ServerName = "Server";
  public const string ServerNameKey = "ServerName";
  public const string ObjectComparerName = "ObjectComparer";
  public const string SynchronizationHelperName = "SynchronizationHelper";
  public const string DbObjectPrivilegesHierarchyName = "DbObjectPrivilegesHierarchy";
  public const string DbToolsServiceName = "DbToolsService";
  public const string DependencySorterName = "DependencySorter";
  public const string DirectSupportName = "DirectSupport";
  public const string FactoryName = "Factory";
  public const string LanguageServiceName = "LanguageService";
  public const string ObjectEditorFactoryName = "ObjectEditorFactory";
  public const string ObjectFindProviderName = "ObjectFindProvider";
  public const string CommandParametersEditorName = "CommandParametersEditor";
  public const string ParametersEditorName = "ParametersEditor";
  public const string ProductInfoName = "ProductInfo";
  public const string SchemaObjectNameConverterName = "SchemaObjectNameConverter";
  public const string ConnectionsGridControlName = "ConnectionsGridControl";
  public const string DbObjectRefactorName = "DbObjectRefactor";
  public const string DataComparisonDescriberName = "DataComparisonDescriber";
  public const string ComparisonName = "Comparison";
  public const string SchemaSynchronizationHelperName = "SchemaSynchronizationHelper";
  public const string SecurityManagerName = "SecurityManager";
  public const string SessionManagerName = "SessionManager";
  public const string DmlObjectHelperName = "DmlObjectHelper";
  public const string TableDestinationControlName = "TableDestinationControl";
  public const string TableDestinationControlBaseName = "TableDestinationControlBase";
  public const string SqlExecutorName = "SqlExecutor";
  public const string WizardFactoryName = "WizardFactory";
  public const string PartitionControlName = "PartitionControl";
  public const string ProcedureExecutorName = "ProcedureExecutor";
  public const string ScriptSeparatorName = "ScriptSeparator";
  public const string SqlScriptGeneratorName = "SqlScriptGenerator";
  /// <summary>
  /// Despite the name, this holds the text "MaxAliasLength", not a length, so it is used as a key
  /// and never as a number.
  /// </summary>
  public const string MaxAliasLength = "MaxAliasLength";
  public const string ProviderTypesMapName = "ProviderTypesMap";
  public const string RestoreName = "Restore";
  public const string BackupName = "Backup";
  public const string ProfilerName = "Profiler";
  public const string ProfilerControlName = "ProfilerControl";
  public const string SqlProfilerHistorySerializerName = "SqlProfilerHistorySerializer";
  public const string ServerScopeProviderName = "ServerScopeProvider";
  public const string ScriptScopeProviderName = "ScriptScopeProvider";
  public const string ProjectScopeProviderName = "ProjectScopeProvider";
  public const string BuiltInScopeProviderName = "BuiltInScopeProvider";
  public const string UseSchemaInLocalizationKey = "UseSchemaInLocalization";
  public const string DatabaseObjectBuilderName = "DatabaseObjectBuilder";
  public const string ReadonlyResultName = "ReadonlyResult";
  public const string ExternalConnectionKey = "ExternalConnection";
  public const string IgnoreAllErrorsKey = "IgnoreAllErrors";
  public const string PropertyStopOnErrorKey = "PropertyStopOnError";
  public const string PutSqlToOutputKey = "PutSqlToOutput";
  public const string ShowErrorMessagesKey = "ShowErrorMessages";
  public const string OutputLevelKey = "OutputLevel";
  public const string ForciblyShowParametersKey = "ForciblyShowParameters";
  public const string PropertyProgressTextKey = "PropertyProgressText";
  public const string ExecuteNonQueryKey = "ExecuteNonQuery";
  public const string ReturnActualErrorKey = "ReturnActualError";
  public const string ShowOutParamsKey = "ShowOutParams";
  public const string ActivateErrorListKey = "ActivateErrorList";
  public const string EditorName = "Editor";
  /// <summary>
  /// "size" is lowercase, while its neighbours, such as "HAlignment", are PascalCase.
  /// </summary>
  public const string SizeKey = "size";
  public const string HAlignmentKey = "HAlignment";
  public const string CanServerSortKey = "CanServerSort";
  public const string CanClientSortKey = "CanClientSort";
  public const string CanClientFilterKey = "CanClientFilter";
  public const string TrackAffectedRecordsKey = "TrackAffectedRecords";
  public const string RecordsAffectedKey = "RecordsAffected";
  public const string ScriptCommentGeneralKey = "ScriptCommentGeneral";
  public const string ScriptCommentCreateObjectKey = "ScriptCommentCreateObject";
  public const string ScriptCommentDroppingKey = "ScriptCommentDropping";
  public const string SourceDataConnectionSupportKey = "SourceDataConnectionSupport";
  public const string TargetDataConnectionSupportKey = "TargetDataConnectionSupport";
  public const string SourceSchemaKey = "SourceSchema";
  public const string TargetSchemaKey = "TargetSchema";
  public const string SourceSecurityKey = "SourceSecurity";
  public const string TargetSecurityKey = "TargetSecurity";
  public const string SqlEditorName = "SqlEditor";
  public const string ProjectBuildPropertyPageName = "ProjectBuildPropertyPage";
  public const string ProjectDatabasePropertyPageName = "ProjectDatabasePropertyPage";
  public const string ProjectBuildOrderPropertyPageName = "ProjectBuildOrderPropertyPage";
  public const string ProjectFileName = "ProjectFile";
  public const string ProjectFolderObjectName = "ProjectFolder";
  public const string ConnectionItemName = "ConnectionItem";
  public const string ServerVersionKey = "ServerVersion";
  public const string ServerEngineNumberKey = "ServerEngineNumber";
  public const string FullNameKey = "FullName";
  public const string DelimiterSettingKey = "Delimiter";
  public const string UseStatementKey = "UseStatement";
  public const string AutocommitKey = "Autocommit";
  public const string SupportsBooleanTypesKey = "SupportsBooleanTypes";
  public const string SchemaSnapshotFormName = "SchemaSnapshotForm";
  public const string BackupControlName = "BackupControl";
  public const string VcManagerFormName = "VCManagerForm";
  public const string VcAliasesFormName = "VCAliasesForm";
  public const string ConnectionSupportName = "ConnectionSupport";
  public const string WizardPropertyDatabaseKey = "WizardPropertyDatabase";
  public const string WizardPropertyAllowNavigationKey = "WizardPropertyAllowNavigation";
  public const string InitialObjectKey = "InitialObject";
  public const string SelectedObjectsKey = "SelectedObjects";
  public const string AllowShowAllKey = "AllowShowAll";
  public const string ModifiedKey = "Modified";
  public const string OptionGroupNameKey = "OptionGroupName";
  public const string StructureHierarchyKey = "StructureHierarchy";
  public const string ShowSecurityKey = "ShowSecurity";
  public const string SchemaTypeKey = "SchemaType";
  public const string CaptionKey = "Caption";
  public const string OptionGroupKey = "OptionGroup";
  public const string DefaultDirectoryKey = "DefaultDirectory";
  public const string WizardPropertyShowAllTextKey = "WizardPropertyShowAllText";
  public const string WizardPropertyLoadProjectTextKey = "WizardPropertyLoadProjectText";
  public const string WizardPropertyChooseContentTextKey = "WizardPropertyChooseContentText";
  public const string WizardPropertySaveProjectTextKey = "WizardPropertySaveProjectText";
  public const string WizardPropertyTemplateLabelTextKey = "WizardPropertyTemplateLabelText";
  public const string DataOnlyName = "DataOnly";
  public const string TableDataName = "TableData";
  public const string QuickExportName = "QuickExport";
  public const string WizardPropertyAllowAppendTimestampKey = "WizardPropertyAllowAppendTimestamp";
  public const string WizardPropertyOptionWarningsKey = "WizardPropertyOptionWarnings";
  public const string ProjectPathKey = "ProjectPath";
  public const string SourceIsFilesKey = "SourceIsFiles";
  /// <summary>
  /// These keys follow the field names, except that values never include the "Key" suffix. For
  /// example, IncludeSubFoldersKey is "IncludeSubFolders".
  /// </summary>
  public const string IncludeSubFoldersKey = "IncludeSubFolders";
  public const string SelectedItemsKey = "SelectedItems";
  public const string FileMaskKey = "FileMask";
  public const string KeepModifiedFilesOpenKey = "KeepModifiedfilesOpen";
  public const string WizardPropertySourceDatabaseNameKey = "WizardPropertySourceDatabaseName";
  public const string WizardPropertyRestoreSettingsKey = "WizardPropertyRestoreSettings";
  public const string DdlGeneratorName = "DdlGenerator";
  public const string OperationRestoreName = "OperationRestore";
  public const string OperationDataBackupName = "OperationDataBackup";
  public const string OperationDataBackupReadDataName = "OperationDataBackupReadData";
  public const string OperationDdlGenerateName = "OperationDdlGenerate";
  public const string DdlWizardName = "DdlWizard";
  public const string BackupWizardName = "BackupWizard";
  public const string SqlFormattingWizardName = "SqlFormattingWizard";
  public const string SchemaExportWizardName = "SchemaExportWizard";
  public const string SchemaImportWizardName = "SchemaImportWizard";
  public const string DataComparisonWizardName = "DataComparisonWizard";
  public const string SchemaComparisonWizardName = "SchemaComparisonWizard";
  public const string DataSynchronizationWizardName = "DataSynchronizationWizard";
  public const string SchemaSynchronizationWizardName = "SchemaSynchronizationWizard";
  public const string ComparisonReportWizardName = "ComparisonReportWizard";
  public const string ProjectWizardName = "ProjectWizard";
  public const string ExecuteScriptWizardName = "ExecuteScriptWizard";
  public const string DebugWizardName = "DebugWizard";
  public const string RestoreDatabaseWizardName = "RestoreDatabaseWizard";
  /// <summary>
  /// The wizard page names from here to PageRestoreOptionsName all begin with "Page". Equal text,
  /// not prefix matching, is needed to pick one page.
  /// </summary>
  public const string PageObjectSelectName = "PageObjectSelect";
  public const string PageDdlOptionsName = "PageDdlOptions";
  public const string PageProgressName = "PageProgress";
  public const string PageFinishName = "PageFinish";
  public const string PageErrorsOptionsName = "PageErrorsOptions";
  public const string PageDataComparisonConnectionsName = "PageDataComparisonConnections";
  public const string PageDataComparisonMappingName = "PageDataComparisonMapping";
  public const string PageDataComparisonOptionsName = "PageDataComparisonOptions";
  public const string SelectedObjectKey = "SelectedObject";
  public const string PageComparisonReportFormatName = "PageComparisonReportFormat";
  public const string PageComparisonReportOptionsName = "PageComparisonReportOptions";
  public const string PageSchemaComparisonSourceTargetName = "PageSchemaComparisonSourceTarget";
  public const string PageSchemaComparisonOptionsName = "PageSchemaComparisonOptions";
  public const string PageSchemaComparisonMappingName = "PageSchemaComparisonMapping";
  public const string PageSchemaComparisonObjectsFilterName = "PageSchemaComparisonObjectsFilter";
  public const string PageSchemaSynchronizationOptionsName = "PageSchemaSynchronizationOptions";
  public const string PageDataSynchronizationOptionsName = "PageDataSynchronizationOptions";
  public const string PageDatabaseSynchronizationOutputName = "PageDatabaseSynchronizationOutput";
  public const string PageDatabaseSynchronizationSummaryName = "PageDatabaseSynchronizationSummary";
  public const string PageDatabaseSynchronizationOptionsName = "PageDatabaseSynchronizationOptions";
  public const string PageSchemaSynchronizationDependenciesName = "PageSchemaSynchronizationDependencies";
  public const string PageSchemaSynchronizationIssuesName = "PageSchemaSynchronizationIssues";
  public const string PageProjectNameName = "PageProjectName";
  public const string PageProjectImportName = "PageProjectImport";
  public const string PageProjectOptionsName = "PageProjectOptions";
  public const string PageSchemaConnectionName = "PageSchemaConnection";
  public const string PageSchemaModeName = "PageSchemaMode";
  public const string PageSchemaDataName = "PageSchemaData";
  public const string PageChooseSourceName = "PageChooseSource";
  public const string PageChooseItemsDirectoryName = "PageChooseItemsDirectory";
  public const string PageChooseItemsFileName = "PageChooseItemsFile";
  public const string PageExecuteScriptFileName = "PageExecuteScriptFile";
  public const string DestinationControlName = "DestinationControl";
  public const string PageObjectDebugName = "PageObjectDebug";
  public const string PageBackupGeneralName = "PageBackupGeneral";
  public const string PageBackupMediaName = "PageBackupMedia";
  public const string PageBackupOptionsName = "PageBackupOptions";
  public const string PageRestoreSourceTargetName = "PageRestoreSourceTarget";
  public const string PageRestoreFilesName = "PageRestoreFiles";
  public const string PageRestoreOptionsName = "PageRestoreOptions";
  /// <summary>
  /// The command names are all lowercase with no separators, as in "transferdatabase". An input
  /// like "DataExport" matches only under OrdinalIgnoreCase or after ToLowerInvariant.
  /// </summary>
  public const string ExecuteCommandName = "execute";
  public const string DataExportCommandName = "dataexport";
  public const string BackupCommandName = "backup";
  public const string RestoreCommandName = "restore";
  public const string TransferDatabaseCommandName = "transferdatabase";
  public const int Constant1125 = 1125;
  /// <summary>
  /// DiagramLeftKey, DiagramTopKey, DiagramWidthKey and DiagramHeightKey equal LeftKey, TopKey,
  /// WidthKey and HeightKey. TableNameKey is yet another "Name".
  /// </summary>
  public const string LocationXKey = "LocationX";
  public const string LocationYKey = "LocationY";
  public const string ScaleKey = "Scale";
  public const string DiagramTablesKey = "Tables";
  public const string DiagramTableKey = "Table";
  public const string TableNameKey = "Name";
  public const string DiagramLeftKey = "Left";
  public const string DiagramTopKey = "Top";
  public const string DiagramWidthKey = "Width";
  public const string DiagramHeightKey = "Height";
  public const string CollapsedKey = "Collapsed";
  public const string ComponentGuidTextF9B3F7CC = "F9B3F7CC-8A9E-497C-8672-D3F890F74686";
  /// <summary>
  /// These two clipboard names share the "CF_CODE_SNIPPET" prefix. StartsWith cannot tell them
  /// apart, but equality can.
  /// </summary>
  public const string CodeSnippetFormatName = "CF_CODE_SNIPPET";
  public const string CodeSnippetNodeFormatName = "CF_CODE_SNIPPET_NODE";
  public const string NavigableSnippetMarkerName = "NavigableSnippetMarker";
  public const string DependentSnippetMarkerName = "DependentSnippetMarker";
  public const string HighlightOccurrencesMarkerName = "HighlightOccurrencesMarker";
  /// <summary>
  /// In an internal class, a public member is already limited to the assembly, so the internal
  /// modifier here gives the same reach as public on the members above. "General" is also held by
  /// GeneralName, GeneralCategoryName, GeneralSettingsKey and GeneralPageName.
  /// </summary>
  internal const string GeneralSectionName = "General";
  /// <summary>
  /// These two texts differ only in the last digit of their first group, "3" and "0". A comparison
  /// that checks only the tail would treat them as the same.
  /// </summary>
  internal const string ComponentGuidText7651A703 = "7651A703-06E5-11D1-8EBD-00A0C90F26EA";
  internal const string ComponentGuidText7651A700 = "7651A700-06E5-11D1-8EBD-00A0C90F26EA";
  internal const string ComponentGuidText0D492B0B = "0D492B0B-6167-4770-9E86-56D1B91F3143";
  internal const string ComponentGuidText0DE17B81 = "0DE17B81-2A39-45a5-8D91-101C7D2C3419";
  internal const string ComponentGuidText0EE8C8B6 = "0EE8C8B6-2F29-468e-8B62-CEF1AD1F428F";
  internal const string ComponentGuidText7925B3BF = "7925B3BF-7917-47a7-ABC1-1516B2A8A81C";
  internal const string ComponentGuidText0E9A8A36 = "0E9A8A36-F705-4DD9-9054-CE272A70CB2B";
  internal const string ComponentGuidText0E6EEAD3 = "0E6EEAD3-DCCE-40F9-A9A3-9C0EB47A0944";
  internal const string ComponentGuidText0E658D65 = "0E658D65-04B9-4a8b-9A42-8F346C6A1116";
  internal const string ComponentGuidTextCC2FED63 = "CC2FED63-B947-4BB1-BD27-40B257A2728D";
  internal const string ComponentGuidText0CE289DA = "0CE289DA-75B1-429c-8FB7-EC46015C2CFE";
  /// <summary>
  /// These internal Guids are parsed in the same type initializer as the public ones, so a bad
  /// literal here would also make the whole class unusable.
  /// </summary>
  internal static readonly Guid ComponentGuid2A69E870 = new Guid("2A69E870-D835-4d97-9C0E-E45C0F09C863");
  internal static readonly Guid ComponentGuid601E39AB = new Guid("601E39AB-065B-4b6a-8F72-F268BE02BB2A");
  internal static readonly Guid ComponentGuidC0414359 = new Guid("C0414359-4197-4f96-B7A4-3BF14B733267");
  internal static readonly Guid ComponentGuid4D5C3021 = new Guid("4D5C3021-D45E-4b66-B754-F8BD71B2E1C6");
  internal static readonly Guid ComponentGuid1D139553 = new Guid("1D139553-F40E-4feb-B19D-74778CFCEEAD");
  internal static readonly Guid ComponentGuidCB35EC5A = new Guid("CB35EC5A-9FB2-4cb6-BB0B-A21451569A37");
  /// <summary>
  /// Lowercase hex parses to the same value as the uppercase form, but ToString() returns lowercase
  /// for every Guid anyway.
  /// </summary>
  internal static readonly Guid ComponentGuidF6819A78 = new Guid("f6819a78-a205-47b5-be1c-675b3c7f0b8e");
  internal static readonly Guid ComponentGuid115C9714 = new Guid("115C9714-2545-4144-9D1A-ED01FE7ECCB0");
  /// <summary>
  /// "--" opens a SQL line comment. StartsWith(DoubleDashText) is true for "-- x" but also for any
  /// text that begins with two hyphens.
  /// </summary>
  public const string DoubleDashText = "--";
  public const string CodeTemplateFormatName = "CF_CODE_TEMPLATE";
  public const string DataObjectsFormatName = "CF_DATA_OBJECTS";
  public const string DataObjectIdFormatName = "CF_DATA_OBJECT_ID";
  public const string DataObjectIdsFormatName = "CF_DATA_OBJECT_IDS";
  public const string FileSystemObjectFormatName = "CF_FILESYSTEM_OBJECT";
  public const string AllowRenameKey = "AllowRename";
  public const string AllowDeleteKey = "AllowDelete";
  public const string AllowRefreshKey = "AllowRefresh";
  public const string AllowPropertiesKey = "AllowProperties";
  /// <summary>
  /// This holds nine characters: backslash, pipe, slash, colon, asterisk, question mark, double
  /// quote, less-than and greater-than. "a:b".IndexOfAny(InvalidFileNameChars) returns 1, while a
  /// name without any of them returns -1.
  /// </summary>
  public static readonly char[] InvalidFileNameChars = new char[] { '\\', '|', '/', ':', '*', '?', '"', '<', '>' };
  public const string ShortcutsName = "Shortcuts";
  public const string ToolbarCustomizationName = "ToolbarCustomization";
  public const string ProjectCustomizationName = "ProjectCustomization";
  public const string FindAndReplaceName = "FindAndReplace";
  public const string WindowLayoutsName = "WindowLayouts";
  public const string WizardsName = "Wizards";
  /// <summary>
  /// "General" once more, the same interned string as GeneralName and GeneralSectionName.
  /// </summary>
  public const string GeneralPageName = "General";
  public const string DebugName = "Debug";
  public const string TextCategoryName = "Text";
  public const string CodeName = "Code";
  public const string DesignName = "Design";
  /// <summary>
  /// This uses the same two-level layout as DataEditorGeneralFolder, with no trailing backslash.
  /// </summary>
  public const string TextEditorGeneralFolder = "TextEditor\\General";
  /// <summary>
  /// The three image names share the "Images." prefix and the "32.png" suffix and differ only in
  /// the middle word, separated by dots rather than path slashes.
  /// </summary>
  public const string ErrorIconImage = "Images.error32.png";
  public const string WarningIconImage = "Images.warning32.png";
  public const string SuccessIconImage = "Images.success32.png";
  public const string DebuggerPathKey = "DebuggerPath";
  public const string SelectedPathKey = "SelectedPath";
  public const string IsInitializingKey = "IsInitializing";
  public const string ThirtyTwoBitName = "32-bit";
  public const int Constant117 = 117;
  public const int Constant40 = 40;
  public const char SeparatorChar = '\u0001';
  /// <summary>
  /// "&lt;name&gt;" contains '&lt;' and '&gt;', which are both in InvalidFileNameChars, so text
  /// still holding the placeholder is rejected by that set. "Copy of
  /// &lt;name&gt;".Replace(NamePlaceholder, "T") gives "Copy of T".
  /// </summary>
  internal const string NamePlaceholder = "<name>";
  /// <summary>
  /// These four strings are static readonly, not const. They are read from the field at run time
  /// and cannot appear in case labels, attribute arguments or default parameter values.
  /// </summary>
  internal static readonly string SelectedProjectItemsCountKey = "SelectedProjectItemsCount";
  internal static readonly string ServiceProviderKey = "ServiceProvider";
  internal static readonly string EnvDteObjectKey = "EnvDTEObject";
  internal static readonly string LastDebugDocumentMonikerKey = "LastDebugDocumentMoniker";
  /// <summary>
  /// The error codes are negative. -4010, -4011 and -4012 are consecutive, and -4015 stands apart
  /// from them.
  /// </summary>
  internal const int ErrorCode4010 = -4010;
  internal const int ErrorCode4011 = -4011;
  internal const int ErrorCode4012 = -4012;
  internal const int ErrorCode4015 = -4015;
  internal const string VsCoreEditorName = "VsCoreEditor";
  internal const string VsDocumentName = "VsDocument";
  internal const int VersionOne = 1;
  /// <summary>
  /// 256u is 0x100, so only bit 8 is set. OR-ing it with other flags adds that one bit. Being
  /// static readonly, it is read at run time rather than inlined.
  /// </summary>
  internal static readonly uint ComponentFlagsValue256 = 256u;
  public const string ZalbeLiaName = "ZalbeLia";
  /// <summary>
  /// The value is "BarName" followed by the text of ZalbeLiaName, and ZalbeLiaPopupName is
  /// "CmdName" followed by the same text. Const concatenation such as "BarName" + ZalbeLiaName
  /// would produce the same string at compile time.
  /// </summary>
  public const string ZalbeLiaBarName = "BarNameZalbeLiaBar";
  public const string ZalbeLiaPopupName = "CmdNameZalbeLiaPopup";
  public const string CmdBarMenuTraceName = "CmdBarMenuTrace";
  /// <summary>
  /// The braced text twin of ComponentGuid52692960. Guid.Parse accepts the braces and returns a
  /// value equal to that field.
  /// </summary>
  public const string ComponentGuidText52692960 = "{52692960-56BC-4989-B5D3-94C47A513E8D}";
  public const string ComponentGuidText9B4D11B1 = "{9B4D11B1-130A-4852-94E1-C147491101F6}";
  public const string ComponentGuidText09E21035 = "{09E21035-245E-4FFE-AE74-105773C29CC7}";

  /// <summary>
  /// Builds a DataFormats.Format for "sytaTor.DataEditor" and returns its Name.
  /// DataFormats.GetFormat looks the name up among the known formats and, if it is new, registers
  /// it with the Windows clipboard, so later calls in the process receive the same format id. The
  /// lookup runs again on every call, because nothing is cached here.
  /// </summary>
  public static string GetDataEditorFormatName()
  {
    // For a format registered under a text name, Name is that same text, so the result equals the
    // literal passed in. Its Id is the number the clipboard assigned.
    return DataFormats.GetFormat("sytaTor.DataEditor").Name;
  }
}
