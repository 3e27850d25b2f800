/*
 * Registers commands and command bar layouts with the shell for the query builder, diagram layout,
 * code analysis, code completion, SQL documents and the query profiler.
 * RegisterQueryBuilderCommands defines commands in a "QueryBuilder" group through the integration
 * object it is given. The other five methods each fetch the command bar service from
 * ServiceManager and place controls onto bars. Each control is named by a command name and a
 * group, and each bar is referred to only by a string. Several bars are named before the
 * AddCommandBar call that creates them, and some, such as "CRMainMenu", "PopupCodeEditor" and
 * "CRQueryMenu", are never created by these methods. The class keeps no state, and no method reads
 * anything that another one sets up.
 */
using System;
using Devart.Shell;

namespace Devart.SytaTor.QueryBuilder.Registration
{
	/// <summary>
	/// Holder for the registration routines. It has no fields and only static methods, so each
	/// method can be called on its own. A repeated call issues the same sequence of service calls
	/// again; what the services do with a repeat is up to them.
	/// </summary>
	internal sealed class CommandBarRegistration
	{
		/// <summary>
		/// Every Add call passes the same kinds of argument in the same order: a command name, the
		/// group "QueryBuilder", the string "Query", a text and a tooltip from resource classes, a
		/// number, and a CommandBehaviour cast from an integer. The number is -1 in several calls.
		/// A null c fails with NullReferenceException at the first call, before anything is
		/// registered.
		/// </summary>
		internal static void RegisterQueryBuilderCommands(Devart.Shell.Integration.Interfaces.ICommandsIntegration c)
		{
			// The group is added before any command that names it. Moving this call below the Add
			// calls would make them name the group before it has been added.
			c.AddGroup("QueryBuilder");
			// DesignType is the only DesignType* command passed -1 in the number slot. Its five
			// variants below each get their own value between 1903 and 1907, and their behaviour
			// values are not all alike (0 for most, 8 for InsertResults).
			c.Add("DesignType", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.ChangeTypeCmdText, Devart.SytaTor.QueryBuilderSR.ChangeTypeCmdTooltip, -1, (Devart.Shell.CommandBehaviour)1);
			c.Add("DesignTypeSelect", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeSelectCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeSelectCmdTooltip, 1903, (Devart.Shell.CommandBehaviour)0);
			c.Add("DesignTypeInsertResults", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeInsertResultsCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeInsertResultsCmdTooltip, 1907, (Devart.Shell.CommandBehaviour)8);
			c.Add("DesignTypeInsertValues", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeInsertValuesCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeInsertValuesCmdTooltip, 1904, (Devart.Shell.CommandBehaviour)0);
			c.Add("DesignTypeUpdate", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeUpdateCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeUpdateCmdTooltip, 1905, (Devart.Shell.CommandBehaviour)0);
			c.Add("DesignTypeDelete", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeDeleteCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeDeleteCmdTooltip, 1906, (Devart.Shell.CommandBehaviour)0);
			c.Add("AddToOutput", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.AddToOutputCmdText, Devart.SytaTor.QueryBuilderSR.AddToOutputCmdToolTip, -1, (Devart.Shell.CommandBehaviour)1);
			// SortAsc and SortDesc take their text and tooltip from DbStringsRes rather than
			// QueryBuilderSR. Editing the QueryBuilderSR strings does not change their wording.
			c.Add("SortAsc", "QueryBuilder", "Query", Devart.SytaTor.DbStringsRes.SortAscCmdText, Devart.SytaTor.DbStringsRes.SortAscCmdToolTip, 1101, (Devart.Shell.CommandBehaviour)1);
			c.Add("SortDesc", "QueryBuilder", "Query", Devart.SytaTor.DbStringsRes.SortDescCmdText, Devart.SytaTor.DbStringsRes.SortDescCmdToolTip, 1100, (Devart.Shell.CommandBehaviour)1);
			c.Add("GroupBy", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.GroupByCmdText, Devart.SytaTor.QueryBuilderSR.GroupByCmdToolTip, 827, (Devart.Shell.CommandBehaviour)1);
			// QueryBuilderUtils.GetJoinCmdText builds each join text once from the bracketed left
			// or right table resource. The result is then passed as both text and tooltip, so
			// LeftJoin and RightJoin show the same string in both places.
			string leftJoinText = Devart.SytaTor.QueryBuilder.QueryBuilderUtils.GetJoinCmdText(Devart.SytaTor.QueryBuilderSR.TableInBracketsLeft);
			string rightJoinText = Devart.SytaTor.QueryBuilder.QueryBuilderUtils.GetJoinCmdText(Devart.SytaTor.QueryBuilderSR.TableInBracketsRight);
			c.Add("LeftJoin", "QueryBuilder", "Query", leftJoinText, leftJoinText, 1908, (Devart.Shell.CommandBehaviour)9);
			c.Add("RightJoin", "QueryBuilder", "Query", rightJoinText, rightJoinText, 1909, (Devart.Shell.CommandBehaviour)9);
			c.Add("SelectAllColumns", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.SelectAllColumnsCmdText, Devart.SytaTor.QueryBuilderSR.SelectAllColumnsCmdToolTip, 830, (Devart.Shell.CommandBehaviour)1);
			c.Add("UnselectAllColumns", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.UnSelectAllCmdText, Devart.SytaTor.QueryBuilderSR.UnSelectAllCmdToolTip, 831, (Devart.Shell.CommandBehaviour)1);
			c.Add("ShowTabbedEditor", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.ShowTabbedEditorCmdText, Devart.SytaTor.QueryBuilderSR.ShowTabbedEditorCmdToolTip, 1902, (Devart.Shell.CommandBehaviour)5);
			c.Add("SwitchTabbed", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.SwitchTabbedEditorCmdText, string.Empty, -1, (Devart.Shell.CommandBehaviour)0);
			c.Add("RemoveFilter", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.RemoveFilterCmdText, Devart.SytaTor.QueryBuilderSR.RemoveFilterToolTip, -1, (Devart.Shell.CommandBehaviour)1);
			c.Add("ShowOptions", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.OptionsCmdText, Devart.SytaTor.QueryBuilderSR.OptionsCmdToolTip, 18, (Devart.Shell.CommandBehaviour)0);
			// The six sub-query commands below are registered only when the
			// "QueryBuilderSubQueries" feature reports available. The check runs once, at the
			// moment this method runs. A feature that becomes available later has no effect on the
			// registration until the method is called again.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				c.Add("ParentQuery", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.ParentQueryCmdText, Devart.SytaTor.QueryBuilderSR.ParentQueryCmdToolTip, 1914, (Devart.Shell.CommandBehaviour)1);
				c.Add("CreateSubquery", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.CreateSubqueryCmdText, Devart.SytaTor.QueryBuilderSR.CreateSubqueryCmdToolTip, 1912, (Devart.Shell.CommandBehaviour)1);
				// EditSubQuery and ExecuteSubQuery are the two sub-query commands passed -1 and
				// behaviour 0. The other four get their own numbers or a different behaviour
				// value.
				c.Add("EditSubQuery", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.EditSubQueryCmdText, Devart.SytaTor.QueryBuilderSR.EditSubQueryCmdToolTip, -1, (Devart.Shell.CommandBehaviour)0);
				c.Add("ExecuteSubQuery", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.ExecuteSubQueryCmdText, Devart.SytaTor.QueryBuilderSR.ExecuteSubQueryCmdToolTip, -1, (Devart.Shell.CommandBehaviour)0);
				c.Add("WrapToSubQuery", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.WrapToSubQueryCmdText, Devart.SytaTor.QueryBuilderSR.WrapToSubQueryCmdToolTip, 1913, (Devart.Shell.CommandBehaviour)1);
				c.Add("WrapToInsert", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.WrapToInsertCmdText, Devart.SytaTor.QueryBuilderSR.WrapToInsertCmdToolTop, -1, (Devart.Shell.CommandBehaviour)2);
			}
			// Refresh here belongs to the "QueryBuilder" group. The "Refresh" placed on the "Text"
			// bar in RegisterCodeCompletionCommandBars is registered under "ZalbeLia", so the
			// two do not share a command.
			c.Add("Refresh", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.RefreshCmdText, Devart.SytaTor.QueryBuilderSR.RefreshCmdToolTip, 43, (Devart.Shell.CommandBehaviour)1);
			// Like Refresh, StopRefresh comes after the feature-gated block but sits outside it,
			// so both are registered on every run whatever the feature check returns.
			c.Add("StopRefresh", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.StopRefreshCmdText, Devart.SytaTor.QueryBuilderSR.StopRefreshCmdToolTip, 44, (Devart.Shell.CommandBehaviour)1);
		}

		/// <summary>
		/// Builds the diagram layout UI in four stages. First, 21 commands go onto the "Layout"
		/// bar. Next, five submenus are created under "CRLayoutMenu" and the same commands are
		/// regrouped into them. Then zoom and view controls go onto "Diagram". Last, the bars
		/// themselves are created: "PopupLayout", "Layout", "CRLayoutMenu" and "Diagram". Every
		/// control here uses the group "Diagram". The controls are attached by bar name before the
		/// calls that create those bars.
		/// </summary>
		internal static void RegisterDiagramCommandBars()
		{
			Devart.Shell.ICommandBarService commandBars = Devart.Shell.ServiceManager.CommandBars;
			// Numbers on the "Layout" bar change their hundreds between kinds of operation.
			// BestFit is 510 and ToGrid 610. Horizontal alignment uses 7xx and vertical alignment
			// 8xx. Sizing uses 9xx, horizontal spacing 10xx, vertical spacing 1101–1104 and
			// ordering 1301–1302. A new entry fits the scheme by taking a free number inside its
			// kind's range.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "BestFit", "Diagram", "Layout", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ToGrid", "Diagram", "Layout", 610, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignLefts", "Diagram", "Layout", 710, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignCenters", "Diagram", "Layout", 720, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignRights", "Diagram", "Layout", 730, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignTops", "Diagram", "Layout", 810, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignMiddles", "Diagram", "Layout", 820, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignBottoms", "Diagram", "Layout", 830, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SameWidth", "Diagram", "Layout", 910, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SameHeight", "Diagram", "Layout", 920, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SizeToGrid", "Diagram", "Layout", 930, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "HorizontalSpaceEqually", "Diagram", "Layout", 1010, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "IncreaseHorizontalSpacing", "Diagram", "Layout", 1020, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "DecreaseHorizontalSpacing", "Diagram", "Layout", 1030, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "RemoveHorizontalSpacing", "Diagram", "Layout", 1040, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "VerticalSpaceEqually", "Diagram", "Layout", 1101, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "IncreaseVerticalSpacing", "Diagram", "Layout", 1102, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "DecreaseVerticalSpacing", "Diagram", "Layout", 1103, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "RemoveVerticalSpacing", "Diagram", "Layout", 1104, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "BringToFront", "Diagram", "Layout", 1301, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SendToBack", "Diagram", "Layout", 1302, null, (Devart.Shell.CommandBarItemFlags)0);
			// All five submenus name "CRLayoutMenu" as their parent. That menu is created only by
			// the AddCommandBar call near the end of this method. After the false flag, each
			// submenu also passes its own short name and the group "Diagram".
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "CRAlignMenu", Devart.SytaTor.DiagrammingSR.AlignMenu, "CRLayoutMenu", 10, false, "Align", "Diagram", Guid.Empty);
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "CRSameSizeMenu", Devart.SytaTor.DiagrammingSR.SameSizeMenu, "CRLayoutMenu", 11, false, "SameSize", "Diagram", Guid.Empty);
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "CRHorizontalSpacingMenu", Devart.SytaTor.DiagrammingSR.HorizontalSpacingMenu, "CRLayoutMenu", 20, false, "HorizontalSpacing", "Diagram", Guid.Empty);
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "CRVerticalSpacingMenu", Devart.SytaTor.DiagrammingSR.VerticalSpacingMenu, "CRLayoutMenu", 21, false, "VerticalSpacing", "Diagram", Guid.Empty);
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "CROrderMenu", Devart.SytaTor.DiagrammingSR.OrderMenu, "CRLayoutMenu", 30, false, "Order", "Diagram", Guid.Empty);
			// These are the same command names that were placed on the "Layout" bar, now added to
			// the submenus. Numbering restarts at 510 in each submenu. In CRAlignMenu the hundreds
			// separate left/center/right (5xx), top/middle/bottom (6xx) and ToGrid (710). Adding a
			// command to one place does not add it to the other, so a new layout command needs
			// both calls.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignLefts", "Diagram", "CRAlignMenu", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignCenters", "Diagram", "CRAlignMenu", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignRights", "Diagram", "CRAlignMenu", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignTops", "Diagram", "CRAlignMenu", 610, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignMiddles", "Diagram", "CRAlignMenu", 620, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AlignBottoms", "Diagram", "CRAlignMenu", 630, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ToGrid", "Diagram", "CRAlignMenu", 710, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SameWidth", "Diagram", "CRSameSizeMenu", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SameHeight", "Diagram", "CRSameSizeMenu", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SizeToGrid", "Diagram", "CRSameSizeMenu", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "HorizontalSpaceEqually", "Diagram", "CRHorizontalSpacingMenu", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "IncreaseHorizontalSpacing", "Diagram", "CRHorizontalSpacingMenu", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "DecreaseHorizontalSpacing", "Diagram", "CRHorizontalSpacingMenu", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "RemoveHorizontalSpacing", "Diagram", "CRHorizontalSpacingMenu", 540, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "VerticalSpaceEqually", "Diagram", "CRVerticalSpacingMenu", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "IncreaseVerticalSpacing", "Diagram", "CRVerticalSpacingMenu", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "DecreaseVerticalSpacing", "Diagram", "CRVerticalSpacingMenu", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "RemoveVerticalSpacing", "Diagram", "CRVerticalSpacingMenu", 540, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "BringToFront", "Diagram", "CROrderMenu", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SendToBack", "Diagram", "CROrderMenu", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			// The zoom and view controls use "Diagram" both as their group and as the target bar.
			// Zoom is the only control here registered with control type 3 instead of 1.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ZoomToFit", "Diagram", "Diagram", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ActualZoom", "Diagram", "Diagram", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)3, "Zoom", "Diagram", "Diagram", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ZoomIn", "Diagram", "Diagram", 540, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ZoomOut", "Diagram", "Diagram", 550, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "LayoutDiagram", "Diagram", "Diagram", 560, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "DiagramOverview", "Diagram", "Diagram", 650, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "PrintMarkup", "Diagram", "Diagram", 750, null, (Devart.Shell.CommandBarItemFlags)0);
			// "PopupLayout" is created with control type value 2, with null for caption and parent
			// and -1 in the position slot. This method attaches no controls to it.
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)2, "PopupLayout", null, null, -1, false, null, null, Guid.Empty);
			// The "Layout" bar is created here with the caption GlossaryRes.Layout and the number
			// 256. Its 21 controls were already attached by name above.
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)3, "Layout", Devart.Shell.GlossaryRes.Layout, null, 256, false, null, null, Guid.Empty);
			// The two locals hold the parent "CRMainMenu" and the number 560 for "CRLayoutMenu".
			// They are read only by the next call.
			string crLayoutMenu = "CRMainMenu";
			int ordinalPos = 560;
			// "CRLayoutMenu" is the parent that the five submenus above already named, so the menu
			// hierarchy is complete only once this call has run.
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "CRLayoutMenu", Devart.SytaTor.DiagrammingSR.LayoutMenu, crLayoutMenu, ordinalPos, false, null, null, Guid.Empty);
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)3, "Diagram", Devart.SytaTor.DiagrammingSR.ToolbarDiagram, null, 3, false, null, null, Guid.Empty);
			// DiagramOverview is placed a second time, on "CRViewOtherWindowsMenu", at 545. None
			// of these methods creates that bar.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "DiagramOverview", "Diagram", "CRViewOtherWindowsMenu", 545, null, (Devart.Shell.CommandBarItemFlags)0);
		}

		/// <summary>
		/// Places AnalyzeCode, group "CodeAnalysis", in three places: the "Text" bar at 2120, the
		/// "PopupCodeEditor" bar at 710 and the "CRSqlMenu" bar at 2010. No bar is created here.
		/// "CRSqlMenu" is the menu that RegisterSqlCommandBars creates.
		/// </summary>
		internal static void RegisterCodeAnalysisCommandBars()
		{
			Devart.Shell.ICommandBarService commandBars = Devart.Shell.ServiceManager.CommandBars;
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AnalyzeCode", "CodeAnalysis", "Text", 2120, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AnalyzeCode", "CodeAnalysis", "PopupCodeEditor", 710, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "AnalyzeCode", "CodeAnalysis", "CRSqlMenu", 2010, null, (Devart.Shell.CommandBarItemFlags)0);
		}

		/// <summary>
		/// Creates one submenu under "CREditMenu" and places the commands of group "ZalbeLia".
		/// Seven commands go onto "Text" at 510–570. Six of them are repeated on the new submenu.
		/// CodeCompletionInDocument is left off the submenu and goes onto "PopupCodeEditor" at 410
		/// instead.
		/// </summary>
		internal static void RegisterCodeCompletionCommandBars()
		{
			Devart.Shell.ICommandBarService commandBars = Devart.Shell.ServiceManager.CommandBars;
			// The submenu is created before any control names it. It passes true in the flag slot
			// where most AddCommandBar calls in this class pass false.
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "EditCodeCompletionMenu", Devart.SytaTor.ZalbeLia.ZalbeLiaSR.EditCodeCompletionBar_DisplayName, "CREditMenu", 3040, true, null, null, Guid.Empty);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ListMembers", "ZalbeLia", "Text", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ParameterInfo", "ZalbeLia", "Text", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "QuickInfo", "ZalbeLia", "Text", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "CompleteWord", "ZalbeLia", "Text", 540, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Refresh", "ZalbeLia", "Text", 550, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ClearSuggestions", "ZalbeLia", "Text", 560, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "CodeCompletionInDocument", "ZalbeLia", "Text", 570, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ListMembers", "ZalbeLia", "EditCodeCompletionMenu", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ParameterInfo", "ZalbeLia", "EditCodeCompletionMenu", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "QuickInfo", "ZalbeLia", "EditCodeCompletionMenu", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "CompleteWord", "ZalbeLia", "EditCodeCompletionMenu", 540, null, (Devart.Shell.CommandBarItemFlags)0);
			// On the submenu the numbers jump from 540 to 1020 for Refresh and ClearSuggestions.
			// On "Text" the same two commands continue in steps of ten, at 550 and 560.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Refresh", "ZalbeLia", "EditCodeCompletionMenu", 1020, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ClearSuggestions", "ZalbeLia", "EditCodeCompletionMenu", 1030, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "CodeCompletionInDocument", "ZalbeLia", "PopupCodeEditor", 410, null, (Devart.Shell.CommandBarItemFlags)0);
		}

		/// <summary>
		/// Binds three bar names to the "Sql" UI context. It then creates the "DocumentConnection"
		/// and "SQL" toolbars, the "CRSqlMenu" menu and the "MenuPopupSettings" bar. Connection,
		/// transaction and execution commands of group "Document" are spread across these bars and
		/// also onto "Query", "CRQueryMenu" and "PopupCodeEditor".
		/// </summary>
		internal static void RegisterSqlCommandBars()
		{
			Devart.Shell.ICommandBarService commandBars = Devart.Shell.ServiceManager.CommandBars;
			Devart.Shell.IUIContextsService uiContexts = Devart.Shell.ServiceManager.GetService<Devart.Shell.IUIContextsService>();
			// The bindings name "SQL" and "CRSqlMenu" before the AddCommandBar calls below create
			// them. "Text" is not created by any of these methods. "SQL" is a bar name and "Sql"
			// is a context name, so the two strings differ in case and are not interchangeable.
			uiContexts.BindCommandBar("SQL", "Sql");
			uiContexts.BindCommandBar("CRSqlMenu", "Sql");
			uiContexts.BindCommandBar("Text", "Sql");
			// DocumentConnection and SQL take the adjacent numbers 65536 and 65537.
			// DocumentConnection passes true in the flag slot and SQL passes false.
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)3, "DocumentConnection", Devart.SytaTor.CommonServicesSR.Connection, null, 65536, true, null, null, Guid.Empty);
			// ConnectionList uses control type 9 and passes 150 in the argument that most calls
			// leave null. DatabaseSelector_V2 further down passes 150 in the same place.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)9, "ConnectionList", "Document", "DocumentConnection", 510, 150, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "OpenConnectionCombo", "Document", "DocumentConnection", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "CloseConnectionCombo", "Document", "DocumentConnection", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)3, "SQL", Devart.Shell.GlossaryRes.Sql, null, 65537, false, null, null, Guid.Empty);
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "CRSqlMenu", Devart.SytaTor.CommonServicesSR.SqlMenu, "CRMainMenu", 560, false, null, null, Guid.Empty);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "StartTransaction", "Document", "SQL", 480, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "RollbackTransaction", "Document", "SQL", 490, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "CommitTransaction", "Document", "SQL", 500, null, (Devart.Shell.CommandBarItemFlags)0);
			// Execute on "SQL" passes -1 and item flag 1, where the neighbouring calls pass null
			// and 0. The same pair recurs for Execute on "Query" and "PopupCodeEditor". It does
			// not recur on the menus "CRSqlMenu" and "CRQueryMenu".
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Execute", "Document", "SQL", 510, -1, (Devart.Shell.CommandBarItemFlags)1);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ExecuteCurrent", "Document", "SQL", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "StopExecution", "Document", "SQL", 540, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Parameters", "Document", "SQL", 720, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ResultsAsText", "Document", "SQL", 730, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ResultsAsGrid", "Document", "SQL", 740, null, (Devart.Shell.CommandBarItemFlags)0);
			// IsOptionSupported is tested first, and && short-circuits, so GetValue is reached
			// only for a supported option. The (bool) unboxing throws InvalidCastException if the
			// value is boxed as another type, and NullReferenceException if it is null.
			// DatabaseSelector_V2 is added to "DocumentConnection" only when both conditions hold,
			// and the option is read once per run.
			Devart.Shell.IOptionGroup shellOptions = Devart.Shell.ServiceManager.Options.GetOptionGroup("Shell");
			if (shellOptions.IsOptionSupported("DbSelectorEnabled") && (bool)shellOptions.GetValue("DbSelectorEnabled"))
			{
				commandBars.AddBarControl((Devart.Shell.CommandBarControlType)3, "DatabaseSelector_V2", "Document", "DocumentConnection", 610, 150, (Devart.Shell.CommandBarItemFlags)0);
			}
			// "MenuPopupSettings" is created with "PopupCodeEditor" as its parent at 900. It holds
			// only ExecutionOptions and Options.
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)1, "MenuPopupSettings", Devart.SytaTor.QueryBuilderSR.MenuPopupSettingsText, "PopupCodeEditor", 900, true, null, null, Guid.Empty);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ExecutionOptions", "Document", "MenuPopupSettings", 10, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Options", "Document", "MenuPopupSettings", 20, null, (Devart.Shell.CommandBarItemFlags)0);
			// "CRSqlMenu" gets the same nine commands as the "SQL" toolbar, in the same order but
			// renumbered. The menu uses 510–560 and then 610–630. The toolbar uses 480–540 and
			// then 720–740.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "StartTransaction", "Document", "CRSqlMenu", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "RollbackTransaction", "Document", "CRSqlMenu", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "CommitTransaction", "Document", "CRSqlMenu", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Execute", "Document", "CRSqlMenu", 540, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ExecuteCurrent", "Document", "CRSqlMenu", 550, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "StopExecution", "Document", "CRSqlMenu", 560, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Parameters", "Document", "CRSqlMenu", 610, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ResultsAsText", "Document", "CRSqlMenu", 620, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ResultsAsGrid", "Document", "CRSqlMenu", 630, null, (Devart.Shell.CommandBarItemFlags)0);
			// Execute and StopExecution are also placed at 210 and 215 on "Query" and
			// "CRQueryMenu". Neither of those bars is created by these methods.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Execute", "Document", "Query", 210, -1, (Devart.Shell.CommandBarItemFlags)1);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Execute", "Document", "CRQueryMenu", 210, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "StopExecution", "Document", "Query", 215, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "StopExecution", "Document", "CRQueryMenu", 215, null, (Devart.Shell.CommandBarItemFlags)0);
			// "PopupCodeEditor" gets Execute, ExecuteCurrent and ExecuteToCursor at 310, 311 and
			// 312. ExecuteToCursor is not placed anywhere else.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Execute", "Document", "PopupCodeEditor", 310, -1, (Devart.Shell.CommandBarItemFlags)1);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ExecuteCurrent", "Document", "PopupCodeEditor", 311, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ExecuteToCursor", "Document", "PopupCodeEditor", 312, null, (Devart.Shell.CommandBarItemFlags)0);
		}

		/// <summary>
		/// Creates the "PopupQueryProfiler" bar, with control type value 2 and number 0, and fills
		/// it. The profiler commands of group "Document" are mixed with SelectAll, Copy, Delete and
		/// Print from group "Standard". ProfileMode is then added to "CRSqlMenu" and "SQL", the
		/// menu and toolbar that RegisterSqlCommandBars creates.
		/// </summary>
		internal static void RegisterProfilerCommandBars()
		{
			Devart.Shell.ICommandBarService commandBars = Devart.Shell.ServiceManager.CommandBars;
			Devart.Shell.ServiceManager.GetService<Devart.Shell.IUIContextsService>();
			commandBars.AddCommandBar((Devart.Shell.CommandBarType)2, "PopupQueryProfiler", Devart.SytaTor.CommonServicesSR.ProfilerHistoryMenu, null, 0, false, null, null, Guid.Empty);
			// Items on this bar are numbered in hundreds bands. The 5xx band holds the three
			// profiler history commands and 6xx holds selection and copy. The 7xx band holds the
			// two removal commands, and 8xx holds Print and Options.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ProfilerGetNewResults", "Document", "PopupQueryProfiler", 510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ProfilerCompareHistroryResults", "Document", "PopupQueryProfiler", 520, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ProfilerEditNodeLabel", "Document", "PopupQueryProfiler", 530, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "SelectAll", "Standard", "PopupQueryProfiler", 610, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Copy", "Standard", "PopupQueryProfiler", 620, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Delete", "Standard", "PopupQueryProfiler", 710, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ProfilerRemoveAllHistoryResults", "Document", "PopupQueryProfiler", 720, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Print", "Standard", "PopupQueryProfiler", 810, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "Options", "Document", "PopupQueryProfiler", 820, null, (Devart.Shell.CommandBarItemFlags)0);
			// ProfileMode takes 1510 on both SQL bars, above every number RegisterSqlCommandBars
			// gives on them.
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ProfileMode", "Document", "CRSqlMenu", 1510, null, (Devart.Shell.CommandBarItemFlags)0);
			commandBars.AddBarControl((Devart.Shell.CommandBarControlType)1, "ProfileMode", "Document", "SQL", 1510, null, (Devart.Shell.CommandBarItemFlags)0);
		}
	}
}
