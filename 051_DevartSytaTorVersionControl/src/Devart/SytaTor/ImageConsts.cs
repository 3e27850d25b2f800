/*
 * Defines integer constants that name images, grouped into numeric ranges. Each StripId constant
 * marks the start of a range and equals the first image value in its region. For example, NewSql
 * and StripIdSytaTor are both 1000, and Join and StripIdListMembers are both 50000. The regions
 * appear in the file out of numeric order, so only the values matter when placing a new entry.
 * Gaps inside a range are simply unassigned numbers. The class holds no state and no methods, only
 * compile-time constants.
 */
namespace Devart.SytaTor
{
	internal static class ImageConsts
	{
        #region Strip IDs
        /// <summary>
        /// Each strip ID equals the lowest value of the region it heads, so an image's offset
        /// within its range is its value minus the strip ID; for example, SqlDocument 1001 minus
        /// StripIdSytaTor 1000 gives 1.
        /// </summary>
        internal const int StripIdSytaTor = 1000;
        /// <summary>
        /// Heads the tool-window values 1100, 1101, 1105 and 1106; 1102 to 1104 are unassigned.
        /// </summary>
        internal const int StripIdToolWindows = 1100;
        /// <summary>
        /// Heads the node values, which run from Unknown at 1200 up to UsedBy at 1265.
        /// </summary>
        internal const int StripIdNodes = 1200;
        /// <summary>
        /// Heads the region titled Different editors, with values 1300 to 1356 starting at
        /// SortAscending.
        /// </summary>
        internal const int StripIdEditors = 1300;
        /// <summary>
        /// Heads the region titled Output window, whose values run from OutlineDocument at 1400 to
        /// SystemVariable at 1420.
        /// </summary>
        internal const int StripIdOutline = 1400;
        /// <summary>
        /// Heads the region titled Tools, 1500 to 1514, whose first value is NewDatabase.
        /// </summary>
        internal const int StripIdDatabase = 1500;
        /// <summary>
        /// Heads the security values, which run without gaps from 1600 to 1618.
        /// </summary>
        internal const int StripIdSecurity = 1600;
        /// <summary>
        /// Heads the region titled Infos, 1700 to 1706, which starts at SessionManager.
        /// </summary>
        internal const int StripIdAdminTools = 1700;
        /// <summary>
        /// Heads the view values, 1800 to 1806.
        /// </summary>
        internal const int StripIdViews = 1800;
        /// <summary>
        /// Heads the compare-schema filter values 2000 to 2020; StripIdCompareResults starts 100
        /// higher, so the two ranges do not overlap.
        /// </summary>
        internal const int StripIdFilters = 2000;
        /// <summary>
        /// Heads the region titled Filters and Results, 2100 to 2142, in which 2110 is unassigned.
        /// </summary>
        internal const int StripIdCompareResults = 2100;
        /// <summary>
        /// Only ShowGrid, at 2600, is assigned in this range.
        /// </summary>
        internal const int StripIdQueryBuilder = 2600;
        /// <summary>
        /// Heads the criteria values 2700 to 2707.
        /// </summary>
        internal const int StripIdCriteriaControls = 2700;
        /// <summary>
        /// Heads the profiler values 2800 to 2807, in which 2803 is unassigned.
        /// </summary>
        internal const int StripIdProfiler = 2800;
		/// <summary>
		/// A second node range, 3300 to 3369, kept separate from the 1200 to 1299 node range.
		/// </summary>
		internal const int StripIdNodesExtended = 3300;
        /// <summary>
        /// Heads the four operation-status values, 3400 to 3403.
        /// </summary>
        internal const int StripIdOperationsStatuses = 3400;
		/// <summary>
		/// Heads the object-search values 3500 to 3503.
		/// </summary>
		internal const int StripIdObjectSearch = 3500;
		/// <summary>
		/// Sits far above every other range; its members run from 50000 to 50016.
		/// </summary>
		internal const int StripIdListMembers = 50000;

		#endregion

		#region Images (1000-1999)

		/// <summary>
		/// Shares the value 1000 with StripIdSytaTor, so the two names cannot both be case labels
		/// in one switch statement.
		/// </summary>
		public const int NewSql = 1000;
		public const int SqlDocument = 1001;
		public const int NewQuery = 1002;
		public const int QueryDocument = 1003;
		public const int NewObject = 1004;
		public const int DataDocument = 1005;
		public const int TableIconSmall = 1006;
		public const int OutputSql = 1007;
		public const int OutputDatabase = 1008;
		public const int AddConnection = 1009;
		public const int BeginTrans = 1010;
		public const int Commit = 1011;
		public const int Rollback = 1012;
		public const int ShowAllObjects = 1013;
		public const int ConnectedTables = 1014;
		public const int GotoSourceCode = 1015;
		public const int ConnectionManager = 1016;
		public const int ExecuteScript = 1017;
		public const int NewDatabaseDiagram = 1018;
		public const int DbDiagramDocument = 1019;
		public const int SynchronizeProject = 1020;
		/// <summary>
		/// Numbering jumps from 1020 to 1024 and from 1026 to 1029, so 1021 to 1023 and 1027 to
		/// 1028 are unassigned.
		/// </summary>
		public const int NewPivotGrid = 1024;
		public const int PivotGridDocument = 1025;
		public const int SynchronizeWith = 1026;
		public const int ClosedConnectionButton = 1029;
		public const int MasterDetailDocument = 1030;
		public const int RemoteDatabase = 1031;
		public const int ResultsAsText = 1032;
		public const int ResultsAsGrid = 1033;
		public const int AnalyzeCode = 1034;
		public const int ZalbeLia = 1035;
		/// <summary>
		/// Highest value in this region; nothing in the class uses 1037 to 1099.
		/// </summary>
		public const int CollapseAll = 1036;
		//Empty slots

		#endregion

		#region Tool windows

		public const int Explorer = 1100;
		public const int SummaryWindow = 1101;
		/// <summary>
		/// Numbering skips 1102 to 1104, so ComparisonPreviewWindow is 1105 and not 1102.
		/// </summary>
		public const int ComparisonPreviewWindow = 1105;
		public const int DataSource = 1106;
		//Empty slots

		#endregion

		#region Different nodes (1200-1299)

		public const int Unknown = 1200;
		public const int InvalidNode = 1201;
		public const int Server = 1202;
		public const int OpenConnection = 1203;
		public const int ClosedConnection = 1204;
		public const int InvalidConnection = 1205;
		public const int Storage = 1206;
		/// <summary>
		/// Database reuses 1206 from Storage, so both names yield the same integer and cannot both
		/// be case labels in one switch; numbering then resumes at 1207 with Partition.
		/// </summary>
		public const int Database = 1206;
		public const int Partition = 1207;
		public const int TableSpace = 1208;
		public const int TableCollection = 1209;
		public const int Table = 1210;
		public const int ObjectTable = 1211;
		public const int XmlTable = 1212;
		public const int PartitionedTable = 1213;
		public const int ColumnCollection = 1214;
		public const int ClusteredColumn = 1215;
		public const int ConstraintCollection = 1216;
		public const int PrimaryKey = 1217;
		public const int ForeignKey = 1218;
		public const int UniqueKey = 1219;
		public const int CheckConstraint = 1220;
		public const int IndexCollection = 1221;
		public const int Index = 1222;
		public const int ViewCollection = 1223;
		public const int View = 1224;
		public const int MViewCollection = 1225;
		public const int MaterializedView = 1226;
		public const int MViewLogCollection = 1227;
		public const int MaterializedViewLog = 1228;
		public const int PackageCollection = 1229;
		public const int Package = 1230;
		public const int PackageBody = 1231;
		public const int ProcedureCollection = 1232;
		public const int StoredProcedure = 1233;
		public const int FunctionCollection = 1234;
		public const int Function = 1235;
		public const int InputParameter = 1236;
		public const int OutputParameter = 1237;
		public const int ReturnValue = 1238;
		public const int TriggerCollection = 1239;
		public const int Trigger = 1240;
		public const int TypeCollection = 1241;
		public const int UserDefinedType = 1242;
		public const int TypeBody = 1243;
		public const int SequenceCollection = 1244;
		public const int Sequence = 1245;
		public const int SynonymCollection = 1246;
		public const int Synonym = 1247;
		public const int ClusterCollection = 1248;
		public const int Cluster = 1249;
		public const int DbLinkCollection = 1250;
		public const int DbLink = 1251;
		public const int XmlSchemaCollection = 1252;
		public const int XmlSchema = 1253;
		public const int JobCollection = 1254;
		public const int Job = 1255;
		public const int DependsOn = 1256;
		public const int InputOutputParameter = 1257;
		public const int Schema = 1258;
		public const int DdlTrigger = 1259;
		public const int Column = 1260;
		/// <summary>
		/// XmlSchemaCollections (1261) is a different value from XmlSchemaCollection (1252),
		/// although the two names differ only by a trailing s.
		/// </summary>
		public const int XmlSchemaCollections = 1261;
		public const int DdlTriggerCollection = 1262;
		public const int DatabaseStandby = 1263;
		public const int DatabaseEmergency = 1264;
		/// <summary>
		/// Highest node value; 1266 to 1299 are unassigned.
		/// </summary>
		public const int UsedBy = 1265;

		//empty slots

		#endregion

		#region Different nodes extended (3300-3399)

		public const int BrokerPriority = 3300;
		public const int OverlayLocked = 3301;
		public const int Rule = 3302;
		public const int Default = 3303;
		public const int FullTextCatalog = 3304;
		public const int Assembly = 3305;
		public const int AsymmetricKey = 3306;
		public const int Certificate = 3307;
		public const int Contract = 3308;
		public const int EventNotification = 3309;
		public const int MessageType = 3310;
		public const int PartitionFunction = 3311;
		public const int PartitionScheme = 3312;
		public const int Queue = 3313;
		public const int Route = 3314;
		public const int Service = 3315;
		public const int RemoteServiceBinding = 3316;
		public const int SymmetricKey = 3317;
		public const int FullTextStoplist = 3318;
		public const int SearchPropertyList = 3319;

		/// <summary>
		/// Collection values start at 3320; blank lines split the region into blocks at 3320, 3340,
		/// 3350 and 3360.
		/// </summary>
		public const int AssemblyCollection = 3320;
		public const int BrokerPriorityCollection = 3321;
		public const int ContractCollection = 3322;
		public const int DefaultCollection = 3323;
		public const int EventNotificationsCollection = 3324;
		public const int FtextCatalogCollection = 3325;
		public const int MessageTypeCollection = 3326;
		/// <summary>
		/// PartitionsFx (3327) and PartitionFunctionCollection (3369) are separate values.
		/// </summary>
		public const int PartitionsFx = 3327;
		public const int PartitionSchemaCollection = 3328;
		public const int ProgrammabilityCollection = 3329;
		public const int QueueCollection = 3330;
		public const int RemoteServiceCollection = 3331;
		public const int RoleCollection = 3332;
		public const int RouteCollection = 3333;
		public const int RuleCollection = 3334;
		public const int SchemaCollection = 3335;
		public const int ServiceCollection = 3336;
		public const int StopListCollection = 3337;
		public const int StorageCollection = 3338;
		public const int UserCollection = 3339;

		public const int SecurityCollection = 3340;
		public const int SymmetricKeyCollection = 3341;
		public const int AsymmetricKeyCollection = 3342;
		public const int CertificateCollection = 3343;
		public const int ApplicationRoleCollection = 3344;
		public const int Statistics = 3345;
		public const int StatisticsCollection = 3346;
		public const int SearchPropertyListCollection = 3347;
		public const int TableFunctionCollection = 3348;
		/// <summary>
		/// The block that began at 3340 ends here at 3349; 3350 starts the next block.
		/// </summary>
		public const int ScalarFunctionCollection = 3349;

		public const int QueueOff = 3350;
		public const int ClrType = 3351;
		public const int ClrTypeCollection = 3352;
		public const int UserTableType = 3353;
		public const int TableTypeCollection = 3354;
		public const int ArrayType = 3355;
		public const int ArrayTypeCollection = 3356;
		public const int CursorType = 3357;
		public const int RecordType = 3358;
		/// <summary>
		/// Last value of the 3350 block; the next block begins at 3360.
		/// </summary>
		public const int OverlayScriptObject = 3359;

		public const int OverlayDisabled = 3360;
		public const int OverlayOffline = 3361;
		public const int OverlayRestoring = 3362;
		public const int ColumnStoreIndex = 3363;
		public const int AddColumnStoreIndex = 3364;
		public const int Fragmentation = 3365;
		public const int SpatialIndex = 3366;
		public const int XmlIndex = 3367;
		public const int Identity = 3368;
		/// <summary>
		/// Appended after the 3360 block as 3369; it does not sit next to the other collection
		/// values near 3320.
		/// </summary>
		public const int PartitionFunctionCollection = 3369;

		#endregion

		#region Progress (3400 - 3499)

		/// <summary>
		/// The four progress values follow each other without gaps, from 3400 to 3403.
		/// </summary>
		public const int OperationSuccess = 3400;
		public const int OperationPending = 3401;
		public const int OperationExecuting = 3402;
		public const int OperationFailed = 3403;

		#endregion

		#region Tools (1500-1599)

		/// <summary>
		/// Shares 1500 with StripIdDatabase, even though this region is titled Tools.
		/// </summary>
		public const int NewDatabase = 1500;
		public const int ImportUtility = 1501;
		public const int ExportUtility = 1502;
		public const int FindObject = 1503;
		public const int FindObjectResults = 1504;
		public const int SecurityManager = 1505;
		public const int SchemaImport = 1506;
		public const int SchemaExport = 1507;
		public const int SchemaCompare = 1508;
		public const int DataCompare = 1509;
		public const int Snapshot = 1510;
		public const int FlushTables = 1511;
		public const int Maintenance = 1512;
		public const int Filegroup = 1513;
		/// <summary>
		/// Highest value in the Tools region; 1515 to 1599 are unassigned.
		/// </summary>
		public const int ScriptsFolder = 1514;
		//Empty slots

		#endregion

		#region Different editors (1300-1399)

		public const int SortAscending = 1300;
		/// <summary>
		/// Continues consecutively from SortAscending at 1300, with no gaps up to 1356.
		/// </summary>
		public const int SortDescending = 1301;
		public const int Group = 1302;
		public const int History = 1303;
		public const int HistorySuccess = 1304;
		public const int HistoryError = 1305;
		public const int Execute = 1306;
		public const int StopExecution = 1307;
		public const int AddColumn = 1308;
		public const int DeleteColumn = 1309;
		public const int AddIndex = 1310;
		public const int DeleteIndex = 1311;
		public const int NextSql = 1312;
		public const int PrevSql = 1313;
		public const int NewCheckConstraint = 1314;
		public const int NewPrimaryKey = 1315;
		public const int NewForeignKey = 1316;
		public const int NewUniqueKey = 1317;
		public const int PlanOperation = 1318;
		public const int PlanDescription = 1319;
		public const int FirstStep = 1320;
		public const int NextStep = 1321;
		public const int PrevStep = 1322;
		public const int SelectCommand = 1323;
		public const int InsertCommand = 1324;
		public const int UpdateCommand = 1325;
		public const int DeleteCommand = 1326;
		public const int InsertSelectCommand = 1327;
		public const int SelectAllItems = 1328;
		public const int DeselectAllItems = 1329;
		public const int LeftOuterJoin = 1330;
		public const int RightOuterJoin = 1331;
		public const int Parameters = 1332;
		public const int Aggregate = 1333;
		public const int AddExpression = 1334;
		public const int CreateSubquery = 1335;
		public const int ExecuteCurrent = 1336;
		public const int WrapToSubquery = 1337;
		public const int ParentQuery = 1338;
		public const int ChartWizard = 1339;
		public const int Chart = 1340;
		public const int BrowseData = 1341;
		public const int ShowAllData = 1342;
		public const int DesignReport = 1343;
		public const int PreviewReport = 1344;
		public const int ExecutionPlan = 1345;
		public const int AddParameter = 1346;
		public const int UpdateDatabase = 1347;
		public const int ScriptChanges = 1348;
		public const int ChangesToClipboard = 1349;
		public const int ChangesToQuery = 1350;
		public const int EditColumn = 1351;
		public const int AddFilegroup = 1352;
		public const int AddFile = 1353;
		public const int NewSpatialIndex = 1354;
		public const int NewXmlIndex = 1355;
		/// <summary>
		/// Highest editor value; 1357 to 1399 are unassigned.
		/// </summary>
		public const int InvalidObjectManager = 1356;

		//Empty slots

		#endregion

		#region Query Builder (2600-2699)

		public const int ShowGrid = 2600;

		//Empty slots

		#endregion

		#region Security (1600-1699)

		public const int User = 1600;
		/// <summary>
		/// Continues from User at 1600, which shares its value with StripIdSecurity; the run ends
		/// at 1618.
		/// </summary>
		public const int Privilege = 1601;
		public const int Quota = 1602;
		public const int Role = 1603;
		public const int RolePrivilege = 1604;
		public const int UserLocked = 1605;
		public const int ObjectPrivilege = 1606;
		public const int Password = 1607;
		public const int Profile = 1608;
		public const int NewUser = 1609;
		public const int NewRole = 1610;
		public const int NewProfile = 1611;
		public const int Cipher = 1612;
		public const int Host = 1613;
		public const int Login = 1614;
		public const int NewLogin = 1615;
		public const int ApplicationRole = 1616;
		public const int NewApplicationRole = 1617;
		public const int ProxyPrivilege = 1618;
		//Empty slots

		#endregion

		#region Views (1800-1899)

		public const int TextView = 1800;
		/// <summary>
		/// Continues from TextView at 1800, which equals StripIdViews.
		/// </summary>
		public const int SqlDesignView = 1801;
		public const int DataView = 1802;
		public const int ProfilerView = 1803;
		public const int FormDesignView = 1804;
		public const int TreeView = 1805;
		public const int MasterDetailView = 1806;
		//Empty slots

		#endregion

		#region Infos (1700-1799)

		public const int SessionManager = 1700;
		/// <summary>
		/// Continues from SessionManager at 1700, which equals StripIdAdminTools; the run ends at
		/// Tick, 1706.
		/// </summary>
		public const int KillSession = 1701;
		public const int DisconnectSession = 1702;
		public const int CustomizeColumns = 1703;
		public const int KillQuery = 1704;
		public const int KillUser = 1705;
		public const int Tick = 1706;

		//Empty slots

		#endregion

		#region Output window (1400-1499)

		public const int OutlineDocument = 1400;
		/// <summary>
		/// Continues from OutlineDocument at 1400, which equals StripIdOutline; values reach 1420
		/// without gaps.
		/// </summary>
		public const int OutlineObjectDoc = 1401;
		public const int OutlineComment = 1402;
		public const int OutlineSelect = 1403;
		public const int OutlineInsert = 1404;
		public const int OutlineUpdate = 1405;
		public const int OutlineDelete = 1406;
		public const int OutlineCreate = 1407;
		public const int OutlineAlter = 1408;
		public const int OutlineDrop = 1409;
		public const int OutlineSqlStatement = 1410;
		public const int OutlineMethod = 1411;
		public const int Variable = 1412;
		public const int SqlFunction = 1413;
		public const int BuiltInType = 1414;
		public const int OutlineCode = 1415;
		public const int OutlineNestedCode = 1416;
		public const int Keyword = 1417;
		public const int OutlineSqlPlusStatement = 1418;
		public const int Constant = 1419;
		public const int SystemVariable = 1420;
		//Empty slots

		#endregion

		#region Filters and Results (2100-2199)

		public const int CompareSourceForward = 2100;
		/// <summary>
		/// Continues from CompareSourceForward at 2100, which equals StripIdCompareResults.
		/// </summary>
		public const int CompareTargetForward = 2101;
		public const int CompareSourceNTarget = 2102;
		public const int CompareUpdate = 2103;
		public const int CompareCreate = 2104;
		public const int CompareDrop = 2105;
		public const int CompareSkip = 2106;
		public const int ScaleUp = 2107;
		public const int ScaleDown = 2108;
		public const int ScaleNo = 2109;
		/// <summary>
		/// WriteUpdates is 2111 because 2110 is skipped after ScaleNo at 2109.
		/// </summary>
		public const int WriteUpdates = 2111;
		public const int ExportScriptFile = 2112;
		public const int ExportScriptEditor = 2113;
		public const int IncludeSelected = 2114;
		public const int ExcludeSelected = 2115;
		public const int CompareGroupBy = 2116;
		public const int MapObjects = 2117;
		public const int UnmapObjects = 2118;
		public const int MapOwners = 2119;
		public const int Success = 2120;
		public const int EqualStatus = 2121;
		public const int DifferentStatus = 2122;
		public const int UnknownStatus = 2123;
		public const int InconsistentStatus = 2124;
		public const int InTargetStatus = 2125;
		public const int InSourceStatus = 2126;
		public const int Backup = 2127;
		public const int VersionControl = 2128;
		/// <summary>
		/// CompareSourceBackward and CompareTargetBackward (2129, 2130) are far from their forward
		/// counterparts at 2100 and 2101.
		/// </summary>
		public const int CompareSourceBackward = 2129;
		public const int CompareTargetBackward = 2130;
		public const int ComparisonReport = 2131;
		public const int SqlFilter = 2132;
		public const int CustomQuery = 2133;
		public const int NewCustomQuery = 2134;
		public const int NavigateLeft = 2135;
		public const int NavigateRight = 2136;
		public const int NavigateTop = 2137;
		public const int NavigateBottom = 2138;
		public const int LockKeyColumns = 2139;
		/// <summary>
		/// TableSpace2 (2140) is a different value from TableSpace (1208) in the node range.
		/// </summary>
		public const int TableSpace2 = 2140;
		public const int HideUnmodifiedColumns = 2141;
		public const int TextCompareToolWindow = 2142;
		//Empty slots

		#endregion

		#region Criteria controls (2700 - 2799)

		public const int Xor = 2700;
		/// <summary>
		/// Continues from Xor at 2700, which equals StripIdCriteriaControls.
		/// </summary>
		public const int Exists = 2701;
		public const int NotExists = 2702;
		public const int Not = 2703;
		public const int FunctionGrayed = 2704;
		public const int FunctionSelected = 2705;
		public const int NotGreater = 2706;
		public const int NotLesser = 2707;

		#endregion

		#region Filters for Compare Schemas(2000-2099)

		/// <summary>
		/// Equals StripIdFilters; the filter values that follow run without gaps up to 2020.
		/// </summary>
		public const int Filter = 2000;
		public const int FilterAll = 2001;
		public const int FilterDifferentObjects = 2002;
		public const int FilterEqualObjects = 2003;
		public const int FilterOnlyInSource = 2004;
		public const int FilterOnlyInTarget = 2005;
		public const int FilterConflict = 2006;
		public const int FilterInconsistent = 2007;
		public const int FilterUnknown = 2008;
		public const int FilterSelected = 2009;
		public const int FilterSkipped = 2010;
		public const int FilterInvalid = 2011;
		public const int FilterEqual = 2012;
		public const int FilterDifferent = 2013;
		public const int FilterGreater = 2014;
		public const int FilterGreaterAndEqual = 2015;
		public const int FilterLess = 2016;
		public const int FilterLessAndEqual = 2017;
		public const int FilterConstructor = 2018;
		public const int FilterDisabled = 2019;
		public const int FilterDelete = 2020;

		#endregion

		#region Profiler (2800-2899)

		/// <summary>
		/// Equals StripIdProfiler.
		/// </summary>
		public const int ProfilerPlan = 2800;
		public const int ProfilerMode = 2801;
		public const int CompareResults = 2802;
		/// <summary>
		/// 2803 is skipped, so ProfilerGetResults is 2804.
		/// </summary>
		public const int ProfilerGetResults = 2804;
		public const int ProfileElement = 2805;
		public const int ProfilerHistoryNode = 2806;
		public const int ProfilerResultsRoot = 2807;

		//Empty slots

		#endregion

		#region Query Builder Members and list's

		public const int Join = 50000;
		/// <summary>
		/// Continues from Join at 50000, which equals StripIdListMembers.
		/// </summary>
		public const int JoinByKey = 50001;
		public const int ColumnPrimaryKey = 50002;
		public const int ColumnForeignKey = 50003;
		public const int ColumnUniqueKey = 50004;
		public const int ForeignPrimaryKeys = 50005;
		public const int ForeignUniqueKeys = 50006;
		public const int Parameter = 50007;
		public const int ServerTrigger = 50008;
		public const int ScalarFunction = 50009;
		public const int TableValuedFunction = 50010;
		public const int Collation = 50011;
		public const int Cursor = 50012;
		public const int Language = 50013;
		public const int ProgramLabel = 50014;
		public const int Alias = 50015;
		/// <summary>
		/// Highest value in the class.
		/// </summary>
		public const int TableVariable = 50016;
		
		#endregion

		#region Querying    (3500-3599)

		/// <summary>
		/// Equals StripIdObjectSearch; the search values end at 3503.
		/// </summary>
		public const int ObjectSearchByData = 3500;
		public const int ObjectSearchByName = 3501;
		public const int ObjectSearchOptions = 3502;
		public const int ObjectSearchGroupByType = 3503;

		#endregion



	}
}
