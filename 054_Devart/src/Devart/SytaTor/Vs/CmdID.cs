/*
 * Holds integer identifiers as public constants grouped in blocks: the lower blocks span 6 to 116,
 * the blocks from View onward span 256 to 1053, and the IDM_TLB_, IDM_MNU_ and IDM_POPUP ids span
 * 1 to 83. Being const, each value is compiled into every caller, so renumbering one means
 * rebuilding the code that reads it. The blocks are not in numeric order, so a new value must be
 * checked against the whole class and not only its neighbours.
 */
namespace Devart.SytaTor.Vs
{
	public class CmdID
	{

		/// <summary>
		/// First block: 6 to 9, then 12; 10 and 11 are not declared in this class.
		/// </summary>
		public const int NewSqlEditor					= 6;
		public const int NewQueryBuilder				= 7;
		public const int NewObject						= 8;
        public const int NewDbDiagram                   = 9;

		public const int AddConnection					= 12;

		/// <summary>
		/// 16 to 19, that is 0x10 to 0x13.
		/// </summary>
		public const int ConnectionCombo				= 16;
		public const int BeginTransaction				= 17;
		public const int Commit							= 18;
		public const int Rollback						= 19;

		public const int FreezeView						= 21;

		/// <summary>
		/// 22 to 25 follow FreezeView's 21 directly; 26 and 27 are skipped before 28.
		/// </summary>
		public const int NewReportWizard				= 22;
		public const int NewReport						= 23;
		public const int NewMasterDetailBrowser			= 24;
		public const int NewPivotTable					= 25;

		public const int PasteAsNewRecords				= 28;


		/// <summary>
		/// 29 to 46 run without a gap, eighteen values in all.
		/// </summary>
		public const int EmptyCell					    = 29;
		public const int NewRow						    = 30;
		public const int DelRow						    = 31;
		public const int RefreshData					= 32;
		public const int ClearResults					= 33;
		public const int ExportData						= 34;
		public const int EndEdit						= 35;
		public const int ApplyChanges					= 36;
		public const int CancelChanges					= 37;
		public const int CancelEdit					    = 38;
		public const int VisibleColumns					= 39;
		public const int ClearSorting					= 40;
		public const int PageLengthCombo				= 41;
		public const int CopyWithHeader					= 42;
		public const int CardViewMode					= 43;
		public const int GridViewMode					= 44;
		public const int AutoSearchMode					= 45;
		public const int ShowFindObjects				= 46;

		/// <summary>
		/// 65 to 68 here and 69 to 75 in the next block form one unbroken run from 65 to 75.
		/// </summary>
		public const int SetToNull						= 65;
		public const int SetToEmptyString				= 66;
		public const int SetToNow						= 67;
		public const int SetToZero						= 68;

		public const int FilterEqual					= 69;
		public const int FilterNotEqual					= 70;
		public const int FilterMore						= 71;
		public const int FilterMoreOrEqual				= 72;
		public const int FilterLess						= 73;
		public const int FilterLessOrEqual				= 74;
		public const int FilterCondition				= 75;

		/// <summary>
		/// 48 to 60 are declared after 65 to 75, so source order is not numeric order; 47, between
		/// ShowFindObjects and this block, is not declared.
		/// </summary>
		public const int Execute						= 48;
		public const int StopExecution					= 49;
		public const int Parameters						= 50;
		public const int PrevSql						= 51;
		public const int NextSql						= 52;
		public const int History						= 53;
		public const int ProfilerMode					= 54;
		public const int ViewTextResults				= 55;
		public const int RefactorRename					= 56;
		public const int DatabaseSelector				= 57;
		public const int CreateDataReport				= 58;
		public const int DebugRun						= 59;
		public const int GenerateExecutionPlan			= 60;

		/// <summary>
		/// 63 follows GenerateExecutionPlan's 60, with 61 and 62 left out.
		/// </summary>
		public const int CreateSubquery					= 63;

		/// <summary>
		/// 80 to 87 are 0x50 to 0x57; the same 80, 82 and 83 reappear as IDM_MNU_ values further
		/// down.
		/// </summary>
		public const int SortAsc						= 80;
		public const int SortDesc                       = 81;
        public const int GroupBy                        = 82;
        public const int LeftJoin                       = 83;
        public const int RightJoin                      = 84;
        public const int ShowTabbedEditor               = 85;
        public const int SelectAllColumns               = 86;
        public const int UnselectAllColumns             = 87;

        /// <summary>
        /// 98 to 105 run unbroken; QueryTypeMenuController's 96, declared a few lines below, sits
        /// just under this range.
        /// </summary>
        public const int ParentQuery                    = 98;
        public const int WrapToSubQuery                 = 99;
        public const int ChangeToSelect                 = 100;
        public const int ChangeToInsertResults          = 101;
        public const int ChangeToInsertValues           = 102;
        public const int ChangeToUpdate                 = 103;
        public const int ChangeToDelete                 = 104;
        public const int DesignQueryType                = 105;

        /// <summary>
        /// 116 is declared ahead of 96, another place where source order and numeric order differ.
        /// </summary>
        public const int QueryExecute                   = 116;
        public const int QueryTypeMenuController        = 96;

		/// <summary>
		/// 256 is 0x100; this block runs to 273 (0x111) and leaves 263, 264, 270 and 271
		/// undeclared.
		/// </summary>
		public const int ViewDesign						= 256;
		public const int ViewTriggerEvent				= 257;
		public const int ViewCode						= 258;
		public const int ViewData						= 259;
		public const int ViewProfiler					= 260;
		public const int ViewPivotTable					= 261;
		public const int SnippetsManager				= 262;
		public const int ViewMergeOptions				= 265;
		public const int ViewConstraints				= 266;
		public const int ViewIndexes					= 267;
		public const int ViewOptions					= 268;
		public const int ViewPartitioning				= 269;
		public const int ViewMain						= 272;
		public const int ViewColumns					= 273;

		/// <summary>
		/// 289 is 0x121; the block covers 289 to 301 with 293 skipped.
		/// </summary>
		public const int ShowDbExplorer					= 289;
		public const int ShowDbData						= 290;
		public const int ShowDataViewer					= 291;
		public const int ShowObjResults					= 292;
		public const int ShowSummary					= 294;
		public const int ShowObjectView					= 295;
		public const int ShowVRManage					= 296;
		public const int ShowToolbox					= 297;
		public const int ShowDataSource					= 298;
		public const int ShowGroupSort					= 299;
		public const int ShowCodeSnippets				= 300;
		public const int ShowScriptErrors				= 301;

		/// <summary>
		/// 304 is 0x130; the column and index ids take 304 to 312, 313 is skipped, and the
		/// constraint ids take 314 to 317.
		/// </summary>
		public const int EditColumn						= 304;
		public const int NewColumn						= 305;
		public const int InsertColumn					= 306;
		public const int DeleteColumn					= 307;
		public const int MoveUpColumn					= 308;
		public const int MoveDownColumn					= 309;
		public const int EditIndex						= 310;
		public const int NewIndex						= 311;
		public const int DeleteIndex					= 312;

		public const int EditConstraint					= 314;
		public const int NewForeignKey					= 315;
		public const int NewPrimaryKey					= 316;
		public const int DeleteConstraint				= 317;

		/// <summary>
		/// 336 is 0x150; six values, 336 to 341.
		/// </summary>
		public const int SessionManager					= 336;
		public const int SecurityManager				= 337;
		public const int DatabaseExport				    = 338;
		public const int DatabaseImport				    = 339;
		public const int DatabaseDdl        			= 340;
        public const int DatabaseFind        			= 341;

		/// <summary>
		/// 352 is 0x160; one unbroken run of 22 values, 352 to 373.
		/// </summary>
		public const int ChangeCompare					= 352;
		public const int Syncronize						= 353;
		public const int StopComparison					= 354;
		public const int CompareFilter					= 355;
		public const int CompareFilterAll				= 356;
		public const int CompareFilterDifferent			= 357;
		public const int CompareFilterEqual				= 358;
		public const int CompareFilterConflict			= 359;
		public const int CompareFilterValid				= 360;
		public const int CompareFilterInvalid			= 361;
        public const int CompareFilterInconsistent      = 362;
        public const int CompareFilterUnknown           = 363;
        public const int CompareFilterInTarget          = 364;
        public const int CompareFilterInSource          = 365;
        public const int CompareFilterSelected          = 366;
        public const int CompareFilterUnSelected        = 367;
        public const int CompareRefresh                 = 368;
        public const int SchemaCompareScriptPreview     = 369;
        public const int SchemaCompareGroupBy           = 370;
        public const int GenerateComparisonReport       = 371;
        public const int DataComparer                   = 372;
        public const int SchemaComparer                 = 373;

		/// <summary>
		/// 384 is 0x180.
		/// </summary>
		public const int SyncDocOutline					= 384;


		/// <summary>
		/// 390 to 396, with 393 left out.
		/// </summary>
		public const int InsertSql						= 390;
		public const int DesignSql						= 391;
		public const int ExecuteSelection				= 392;
		public const int ExecCurStatement				= 394;
		public const int FormatStatement				= 395;
		public const int ConvertExec					= 396;

		/// <summary>
		/// 513 is 0x201; 515 to 517 are skipped between ProjectCancelDeploy and
		/// ProjectAssignConnection.
		/// </summary>
		public const int ProjectDeploy					= 513;
		public const int ProjectCancelDeploy			= 514;
		public const int ProjectAssignConnection		= 518;
		public const int ProjectAddNewFolder			= 519;
		public const int ProjectExclude					= 520;
		public const int ProjectSynchronize				= 521;


		/// <summary>
		/// 544 is 0x220.
		/// </summary>
		public const int CompileObject					= 544;
		public const int CompileObjectDebug				= 545;

		/// <summary>
		/// 560 is 0x230.
		/// </summary>
		public const int Refresh						= 560;
		public const int StopRefresh					= 561;
		public const int NextDocView					= 562;
		public const int PrevDocView					= 562;

		/// <summary>
		/// 576 is 0x240; eight values, 576 to 583.
		/// </summary>
		public const int ZoomToFit						= 576;
		public const int ActualZoom						= 577;
		public const int Zoom							= 578;
		public const int ZoomIn							= 579;
		public const int ZoomOut						= 580;
		public const int LayoutDiagram					= 581;
		public const int DiagramOverview				= 582;
		public const int PrintMarkup					= 583;

        /// <summary>
        /// 592 is 0x250.
        /// </summary>
        public const int PivotGridRefresh               = 592;


		/// <summary>
		/// 768 is 0x300; 768 to 782 run without a gap.
		/// </summary>
		public const int DesignInReportWizard           = 768;
		public const int FontName                       = 769;
		public const int FontSize                       = 770;
		public const int BoldFont                       = 771;
		public const int ItalicFont                     = 772;
		public const int UnderlineFont                  = 773;
		public const int ForegroundColor                = 774;
		public const int BackgroundColor                = 775;
		public const int JustifyLeft                    = 776;
		public const int JustifyCenter                  = 777;
		public const int JustifyRight                   = 778;
		public const int JustifyJustify                 = 779;
        public const int ReportZoom                     = 780;
        public const int ReportZoomIn                   = 781;
        public const int ReportZoomOut                  = 782;

		/// <summary>
		/// 1024 is 0x400.
		/// </summary>
		public const int RefreshSuggestions				= 1024;
		public const int ClearSuggestionsCache			= 1025;

		/// <summary>
		/// 1040 is 0x410; 1040 to 1053 run without a gap, fourteen values.
		/// </summary>
		public const int SelectTool						= 1040;
		public const int TableTool						= 1041;
		public const int ViewTool						= 1042;
		public const int ProcedureTool					= 1043;
		public const int FunctionTool					= 1044;
		public const int RelationTool					= 1045;
		public const int VirtualRelationTool			= 1046;
		public const int ContainerTool					= 1047;
		public const int NoteTool						= 1048;
		public const int StampTool						= 1049;
		public const int ImageTool						= 1050;
		public const int ShowComments					= 1051;
		public const int DiagramRefresh					= 1052;
		public const int DiagramStopRefresh				= 1053;

		/// <summary>
		/// These ids reuse numbers already taken above: IDM_TLB_SQL and NewSqlEditor are both 6,
		/// and IDM_TLB_COMPARE and ConnectionCombo are both 16. A value alone therefore does not
		/// say which set it belongs to.
		/// </summary>
		public const int IDM_TLB_MAIN					= 4;
		public const int IDM_TLB_DATA					= 5;
		public const int IDM_TLB_SQL					= 6;
		public const int IDM_TLB_QUERY					= 8;
		public const int IDM_TLB_CODE					= 9;
		public const int IDM_TLB_COMPARE				= 16;
		public const int IDM_TLB_LAYOUT					= 17;
		public const int IDM_TLB_DIAGRAM				= 18;

		/// <summary>
		/// 80, 82 and 83 equal SortAsc, GroupBy and LeftJoin.
		/// </summary>
		public const int IDM_MNU_TOOLWINDOWS			= 80;
		public const int IDM_MNU_SQL					= 82;
		public const int IDM_MNU_TABLE					= 83;

		/// <summary>
		/// 1 is the smallest value declared in the class.
		/// </summary>
		public const int IDM_POPUP						= 1;
	}
}
