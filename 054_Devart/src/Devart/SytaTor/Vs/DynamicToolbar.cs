/*
 * Registers the package's named commands in one pass with the command service taken from
 * ServiceManager.Commands. Each AddCommand call pairs a command set guid and a numeric id with a
 * command name and a category string. Three guids are used: the 97 standard set for the diagram
 * and go-to commands, the VSStd2K set for several editor commands, and the package's DbTools set
 * for everything else. The method keeps no state of its own, so calling it again repeats every
 * registration with whatever effect AddCommand gives repeats. Ids are written as a mix of decimal
 * and hex literals, so compare them after converting.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Devart.Shell.Utils;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
	/// <summary>
	/// Registers the named commands of the package.
	/// </summary>
	internal sealed class DynamicToolbar
	{
		/// <summary>
		/// Runs every registration in source order with no guard. If ServiceManager.Commands does
		/// not implement IVsCommandService, the cast throws InvalidCastException before any command
		/// is added. If it is null, the first AddCommand call throws NullReferenceException. Calls
		/// made before a failure are not rolled back here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitDynamicCommands()
		{
			// Gets a command service 
			IVsCommandService cmdService = (IVsCommandService)ServiceManager.Commands;

			// Commands guids:
			Guid cMDGIDGEditor = VSConstants.GUID_VSStandardCommandSet97;
			// VSStd2K is the Visual Studio 2000 standard command set. The same number means a
			// different command there than in the 97 set, because a command is identified by guid
			// and id together.
			Guid cMDGIDGStandard = VSConstants.VSStd2K;
			// Most registrations below use this guid, so an id is only meaningful together with
			// the guid passed beside it.
			Guid cMDGIDVSDBMain = GuidList.guidDbToolsCmdSet;

			#region Standart Editor
			#region Diagram
			// The diagram layout commands take the CommandsDiagram constants under the 97 set. The
			// registered name does not always match the constant name, so look up a command by its
			// string rather than by the constant.
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.AlignToGrid, "AlignToGrid", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.AlignLefts, "AlignLefts", "Diagram");
			// AlignHCenters is registered as AlignCenters, and AlignVCenters below is registered
			// as AlignMiddles.
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.AlignHCenters, "AlignCenters", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.AlignRights, "AlignRights", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.AlignTops, "AlignTops", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.AlignVCenters, "AlignMiddles", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.AlignBottoms, "AlignBottoms", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.MakeSameWidth, "SameWidth", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.MakeSameHeight, "SameHeight", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.SizeToGrid, "SizeToGrid", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.HorizSpaceEqual, "HorizontalSpaceEqually", "Diagram");
			// HorizSpaceConcatenate is registered as IncreaseHorizontalSpacing and
			// HorizSpaceMakeEqual as DecreaseHorizontalSpacing. The vertical pair below follows
			// the same mapping.
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.HorizSpaceConcatenate, "IncreaseHorizontalSpacing", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.HorizSpaceMakeEqual, "DecreaseHorizontalSpacing", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.HorizSpaceRemove, "RemoveHorizontalSpacing", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.VertSpaceEqual, "VerticalSpaceEqually", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.VertSpaceConcatenate, "IncreaseVerticalSpacing", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.VertSpaceMakeEqual, "DecreaseVerticalSpacing", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.VertSpaceRemove, "RemoveVerticalSpacing", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.BringToFront, "BringToFront", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.SendToBack, "SendToBack", "Diagram");
			cmdService.AddCommand(cMDGIDGEditor, CommandsDiagram.LayoutDiagram, "LayoutDiagram", "Diagram");
			#endregion

			#endregion
			#region TSQLEditor
			// ZalbeLia Commands
			cmdService.AddCommand(cMDGIDGStandard, 108, "ListMembers", "ZalbeLia");
			// These editor commands take their ids from the VSStd2K set. FormatDocument and
			// FormatSelection below are filed under TextEditor and Language instead of ZalbeLia.
			cmdService.AddCommand(cMDGIDGStandard, 104, "ParameterInfo", "ZalbeLia");
			cmdService.AddCommand(cMDGIDGStandard, 116, "QuickInfo", "ZalbeLia");
			cmdService.AddCommand(cMDGIDGStandard, 107, "CompleteWord", "ZalbeLia");
			cmdService.AddCommand(cMDGIDGStandard, 143, "FormatDocument", "TextEditor");
			cmdService.AddCommand(cMDGIDGStandard, 112, "FormatSelection", "Language");
			// Go to definition and declaration are registered with the 97 set guid, unlike the
			// other ZalbeLia commands around them.
			cmdService.AddCommand(cMDGIDGEditor, 935, "GotoDefinition", "ZalbeLia");
			cmdService.AddCommand(cMDGIDGEditor, 936, "GotoDeclaration", "ZalbeLia");

			// IntellisenseCommands
			cmdService.AddCommand(cMDGIDVSDBMain, 1024, "Refresh", "ZalbeLia");
			// Refresh and ClearSuggestions use the consecutive ids 1024 and 1025 in the package
			// set. The name Refresh is registered again later under Standard, QueryBuilder,
			// DocumentCompare and PivotGrid with other ids.
			cmdService.AddCommand(cMDGIDVSDBMain, 1025, "ClearSuggestions", "ZalbeLia");
			// InsertSnippet is the only command in this group taken from the VSStd2K set instead
			// of the package set.
			cmdService.AddCommand(cMDGIDGStandard, 323, "InsertSnippet", "ZalbeLia");
			cmdService.AddCommand(cMDGIDVSDBMain, 56, "RefactorRename", "ZalbeLia");

			// Other commands
			cmdService.AddCommand(cMDGIDVSDBMain, 396, "ConvertExecToScript", "Language");
			// CompileObject and CompileObjectDebug use the adjacent ids 544 and 545 and sit in the
			// Debugger category, like Run further down.
			cmdService.AddCommand(cMDGIDVSDBMain, 544, "CompileObject", "Debugger");
			cmdService.AddCommand(cMDGIDVSDBMain, 545, "CompileObjectDebug", "Debugger");
			// Navigation commands
			cmdService.AddCommand(cMDGIDVSDBMain, 562, "NextDocView", "Standard");
			cmdService.AddCommand(cMDGIDVSDBMain, 562, "PrevDocView", "Standard");
			// 0x180 is 384 in decimal. As an example of mixed literals, 0x186 is 390, the id
			// InsertSql is given in decimal further down.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x180, "SyncDocOutline", "Standard");
			#endregion
			#region Toolbar			
			// Common commands
			cmdService.AddCommand(cMDGIDVSDBMain, 12, "NewConnection", "SytaTor");
			// Most toolbar commands sit in the SytaTorVs category, while connection and
			// transaction commands sit in SytaTor; the category is part of the command name, so
			// moving one breaks bindings that use it.
			cmdService.AddCommand(cMDGIDVSDBMain, 6, "NewSql", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 7, "NewQuery", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 9, "NewDatabaseDiagram", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 8, "NewObject", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 23, "NewReport", "SytaTorVs");
			// The report wizard, pivot grid and master-detail commands each go into their own
			// category instead of SytaTorVs, although their ids 22 to 25 sit next to NewReport at
			// 23.
			cmdService.AddCommand(cMDGIDVSDBMain, 22, "NewReportWizard", "DataReport");
			cmdService.AddCommand(cMDGIDVSDBMain, 25, "NewPivotGrid", "PivotGrid");
			cmdService.AddCommand(cMDGIDVSDBMain, 24, "NewMasterDetail", "MasterDetail");
			cmdService.AddCommand(cMDGIDVSDBMain, 16, "ConnectionList", "SytaTor");
			cmdService.AddCommand(cMDGIDVSDBMain, 17, "BeginTransaction", "SytaTor");
			cmdService.AddCommand(cMDGIDVSDBMain, 18, "Commit", "SytaTor");
			// 0x13 is 19, so ConnectionList, BeginTransaction, Commit and Rollback take the ids 16
			// to 19 in a row.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x13, "Rollback", "SytaTor");
			// 0x230 and 0x231 are 560 and 561. The QueryBuilder category registers the same two
			// ids again under the same names further down.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x230, "Refresh", "Standard");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x231, "StopRefresh", "Standard");

			// Document
			cmdService.AddCommand(cMDGIDVSDBMain, 54, "ProfileMode", "Document");
			// The document toolbar ids run from 0x30 (48) to 0x3c (60), with decimal literals
			// mixed in: Execute 48, StopExecution 49, Parameters 50, Previous 51, Next 52, History
			// 53, ProfileMode 54, RedirectDataToOutput 55, DatabaseSelector 57, CreateReport 58,
			// Run 59, ExecPlan 60.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x30, "Execute", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x35, "History", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x34, "Next", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 50, "Parameters", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x33, "Previous", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x31, "StopExecution", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x37, "RedirectDataToOutput", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x39, "DatabaseSelector", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x3a, "CreateReport", "Document");
			// Run is filed under Debugger although its id lies inside the Document range.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x3b, "Run", "Debugger");
			// The name Design is registered again under SytaTorVs with id 0x100 in the options
			// block; the two differ by both category and id.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x187, "Design", "Document");
			// 0x186 to 0x18b (390 to 395) hold InsertSql 390, Design 391, ExecuteSelection 392,
			// ExecuteCurrent 394 and FormatCurrentStatement 395. The last of these sits in the
			// Language category.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x18a, "ExecuteCurrent", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x188, "ExecuteSelection", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 390, "InsertSql", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x3c, "ExecPlan", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x18b, "FormatCurrentStatement", "Language");

			// FindObject is 0x2e (46) and SnippetManager is 0x106 (262); both go into SytaTorVs.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x2e, "FindObject", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x106, "SnippetManager", "SytaTorVs");
			// Common
			cmdService.AddCommand(cMDGIDVSDBMain, 0x230, "Refresh", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x231, "StopRefresh", "QueryBuilder");
			// dropdown
			cmdService.AddCommand(cMDGIDVSDBMain, 0x69, "DesignType", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 100, "DesignTypeSelect", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x65, "DesignTypeInsertResults", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x66, "DesignTypeInsertValues", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x67, "DesignTypeUpdate", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x68, "DesignTypeDelete", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x74, "Execute", "Document");
			// Popup menu
			cmdService.AddCommand(cMDGIDVSDBMain, 0x3f, "CreateSubquery", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x62, "ParentQuery", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x63, "WrapToSubQuery", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x52, "GroupBy", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 80, "SortAsc", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x51, "SortDesc", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x56, "SelectAllColumns", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x57, "UnselectAllColumns", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x53, "LeftJoin", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x54, "RightJoin", "QueryBuilder");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x55, "ShowTabbedEditor", "QueryBuilder");
			// Diagram
			cmdService.AddCommand(cMDGIDVSDBMain, 0x240, "ZoomToFit", "Diagram");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x241, "ActualZoom", "Diagram");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x242, "Zoom", "Diagram");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x243, "ZoomIn", "Diagram");
			cmdService.AddCommand(cMDGIDVSDBMain, 580, "ZoomOut", "Diagram");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x245, "LayoutDiagram", "Diagram");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x246, "DiagramOverview", "Diagram");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x247, "PrintMarkup", "Diagram");
			// Grid
			cmdService.AddCommand(cMDGIDVSDBMain, 0x128, "ViewVRManager", "Diagram");
			// Data Editor
			cmdService.AddCommand(cMDGIDVSDBMain, 36, "ApplyChanges", "DataEditor");
			// Data editor toolbar ids are 0x1c (28) and 30 to 0x2d (45), apart from SetToNull at
			// 0x41 (65). For example, 0x23 is 35 and 0x25 is 37, on either side of ApplyChanges at
			// 36.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x23, "EndEdit", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x25, "CancelChanges", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x2b, "CardViewMode", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x1f, "DeleteRow", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x41, "SetToNull", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x22, "ExportData", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x27, "VisibleColumns", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x2c, "GridViewMode", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 30, "NewRow", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x29, "PageLengthCombo", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x26, "CancelEdit", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 40, "ClearSorting", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 32, "RefreshData", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x2a, "CopyWithHeader", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x2d, "AutoSearchMode", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x1c, "PasteAsNewRecords", "DataEditor");
			// popup menu
			cmdService.AddCommand(cMDGIDVSDBMain, 0x41, "SetToNull", "DataEditor");
			// The cell popup commands take 0x41 to 0x44 (65 to 68). The filter commands continue
			// without a gap from 0x45 to 0x4b (69 to 75).
			cmdService.AddCommand(cMDGIDVSDBMain, 0x42, "SetToEmptyString", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x43, "SetToNow", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x44, "SetToZero", "DataEditor");
			//  - filter popup
			cmdService.AddCommand(cMDGIDVSDBMain, 0x45, "FilterEqual", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x46, "FilterNotEqual", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x47, "FilterMore", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x48, "FilterMoreOrEqual", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x49, "FilterLess", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x4a, "FilterLessOrEqual", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x4b, "FilterCondition", "DataEditor");

			// The table-designer commands are listed by name, not by id. Sorted by id they fill
			// 0x130 (304) to 0x13d (317) except 0x139: EditColumn 0x130, NewColumn 0x131,
			// InsertColumn 0x132, and so on.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x133, "DeleteColumn", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x13d, "DeleteConstraint", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x138, "DeleteIndex", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x130, "EditColumn", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x13a, "EditConstraint", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x136, "EditIndex", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x132, "InsertColumn", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x135, "MoveDownColumn", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x134, "MoveUpColumn", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x131, "NewColumn", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x13b, "NewForeignKey", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x137, "NewIndex", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x13c, "NewPrimaryKey", "Document");
			// The Project commands use 0x201, 0x202 and 0x208 (513, 514, 520). AddConnection at
			// 0x206 and SynchronizeWithDB at 0x209 share that range but sit in the SytaTor
			// category.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x208, "Exclude", "Project");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x201, "Deploy", "Project");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x202, "CancelDeploy", "Project");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x206, "AddConnection", "SytaTor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x209, "SynchronizeWithDB", "SytaTor");
			#region Comparison
			// Document
			cmdService.AddCommand(cMDGIDVSDBMain, 0x160, "ChangeComparison", "DocumentCompare");
			// The comparison ids form one run from 0x160 (352) to 0x175 (373). Refresh at 368 is
			// 0x170 and SchemaComparisonGroupBy at 370 is 0x172, written in decimal.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x161, "Synchronize", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 368, "Refresh", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x162, "StopComparison", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 370, "SchemaComparisonGroupBy", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x171, "ScriptPreview", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x173, "GenerateComparisonReport", "DocumentCompare");
			// Tool Window
			cmdService.AddCommand(cMDGIDVSDBMain, 0x174, "DataComparison", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x175, "SchemaComparison", "SytaTorVs");
			// popup menu
			cmdService.AddCommand(cMDGIDVSDBMain, 0x163, "ComparisonFilter", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x164, "ComparisonFilterAll", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x165, "ComparisonFilterDifferent", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x166, "ComparisonFilterEqual", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x167, "ComparisonFilterConflict", "DocumentCompare");
			// 360 is 0x168, which fills the gap between ComparisonFilterConflict at 0x167 and
			// ComparisonFilterInValid at 0x169.
			cmdService.AddCommand(cMDGIDVSDBMain, 360, "ComparisonFilterValid", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x169, "ComparisonFilterInValid", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x16a, "ComparisonFilterInconsistent", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x16b, "ComparisonFilterUnknown", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x16c, "ComparisonFilterInTarget", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x16d, "ComparisonFilterInSource", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x16e, "ComparisonFilterSelected", "DocumentCompare");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x16f, "ComparisonFilterUnSelected", "DocumentCompare");
			#endregion Comparison

			#region other
			// PivotGrid gets its own Refresh at 0x250 (592), apart from the other Refresh
			// registrations.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x250, "Refresh", "PivotGrid");
			// Data Reports
			cmdService.AddCommand(cMDGIDVSDBMain, 0x129, "Toolbox", "DataReport");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x12b, "GroupAndSort", "DataReport");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x12d, "ScriptErrors", "DataReport");
			// PinDocument at 0x15 (21) stands apart from the window commands around it. Those lie
			// in 0x121 to 0x12d (289 to 301) and spread over the SytaTor, DataEditor, Project,
			// DataReport and CodeSnippets categories.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x15, "PinDocument", "Document");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x121, "ShowExplorer", "SytaTor");
			// 290 is 0x122, between ShowExplorer at 0x121 and ShowDataViewer at 0x123.
			cmdService.AddCommand(cMDGIDVSDBMain, 290, "ShowDataWindow", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x123, "ShowDataViewer", "DataEditor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x124, "ShowObjectResults", "SytaTor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x126, "ShowSummary", "SytaTor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x127, "ShowObjectView", "Project");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x12a, "ShowDataSource", "SytaTor");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x12c, "ShowCodeSnippets", "CodeSnippets");

			// Options
			cmdService.AddCommand(cMDGIDVSDBMain, 272, "General", "SytaTorVs");
			// The option page ids lie in 0x100 to 0x111 (256 to 273): 272 is 0x110 for General and
			// 260 is 0x104 for Profiler. 0x106 to 0x108 and 0x10e to 0x10f are not among them;
			// 0x106 is already used by SnippetManager above.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x101, "PageTriggerOptions", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x100, "Design", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x109, "Merge", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x10a, "Constraints", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x10b, "Indexes", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x10c, "PageOptions", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x10d, "PartitionClause", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x102, "Code", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x103, "Data", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 260, "Profiler", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x105, "PivotGrid", "SytaTorVs");
			cmdService.AddCommand(cMDGIDVSDBMain, 0x111, "Columns", "SytaTorVs");
			// Data Reports
			string DataReport = "DataReport";
			// The local DataReport holds the category for these fifteen report-designer calls. The
			// earlier DataReport registrations spell the literal out instead, so renaming the
			// category means changing both.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x300, "DesignInReportWizard", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x301, "FontName", DataReport);
			// 770 is 0x302, so the designer ids run without a gap from 0x300 to 0x30e (768 to
			// 782).
			cmdService.AddCommand(cMDGIDVSDBMain, 770, "FontSize", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x303, "BoldFont", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x304, "ItalicFont", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x305, "UnderlineFont", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x306, "ForegroundColor", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x307, "BackgroundColor", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x308, "JustifyLeft", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x309, "JustifyCenter", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x30a, "JustifyRight", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x30b, "JustifyJustify", DataReport);
			// Zoom, ZoomIn and ZoomOut reuse the names of the Diagram zoom commands. Only the
			// category and the ids 0x30c to 0x30e tell them apart.
			cmdService.AddCommand(cMDGIDVSDBMain, 0x30c, "Zoom", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x30d, "ZoomIn", DataReport);
			cmdService.AddCommand(cMDGIDVSDBMain, 0x30e, "ZoomOut", DataReport);
			#endregion
			#endregion
		}
	}
}
