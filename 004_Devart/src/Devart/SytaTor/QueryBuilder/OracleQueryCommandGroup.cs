/*
 * Registers the query builder's UI commands with the shell's command service, and checks whether a
 * parsed statement expression tree contains no subquery. RegisterCommands first creates the
 * "QueryBuilder" group keyed by the QueryBuilderModule type's GUID, then adds each command to that
 * group. Six subquery commands are added only when the "QueryBuilderSubQueries" feature is
 * available. IsSupportedExpression walks an expression and its nested children depth-first and
 * stops at the first subquery it meets.
 */
using System;
using System.Collections;
using Devart.Shell;
using Expression = Devart.SytaTor.LanguageService.StatementExpressions.Expression;

namespace Devart.SytaTor.QueryBuilder
{

	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	using IExpressionCollection = Devart.SytaTor.LanguageService.StatementExpressions.IExpressionCollection;
	#region OracleQueryCommandGroup

	internal sealed class OracleQueryCommandGroup
	{
		/// <summary>
		/// Reads ServiceManager.Commands at once, so the shell's command service must already
		/// exist. Each AddCommand call passes a command name, group, category, text, tooltip, an
		/// integer argument and a behaviour.
		/// </summary>
		public static void RegisterCommands()
		{
			ICommandService commandService = ServiceManager.Commands;
			// The group is registered before any command, under the same "QueryBuilder" name that
			// every AddCommand call below refers to.
			commandService.RegisterCommandGroup("QueryBuilder", typeof(QueryBuilderModule).GUID);

			commandService.AddCommand("DesignType", "QueryBuilder", "Query", 
				QueryBuilderSR.ChangeTypeCmdText, QueryBuilderSR.ChangeTypeCmdTooltip, -1, CommandBehaviour.ButtonCheck);
            commandService.AddCommand("DesignTypeSelect", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeSelectCmdText, QueryBuilderSR.DesignTypeSelectCmdTooltip, 1903, CommandBehaviour.Default);
            // Among the design-type commands, only the insert-results one uses NotSupported;
            // select, insert-values, update and delete use Default.
            commandService.AddCommand("DesignTypeInsertResults", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeInsertResultsCmdText, QueryBuilderSR.DesignTypeInsertResultsCmdTooltip, 1907, CommandBehaviour.NotSupported);
			commandService.AddCommand("DesignTypeInsertValues", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeInsertValuesCmdText, QueryBuilderSR.DesignTypeInsertValuesCmdTooltip, 1904, CommandBehaviour.Default);
			commandService.AddCommand("DesignTypeUpdate", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeUpdateCmdText, QueryBuilderSR.DesignTypeUpdateCmdTooltip, 1905, CommandBehaviour.Default);
			commandService.AddCommand("DesignTypeDelete", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeDeleteCmdText, QueryBuilderSR.DesignTypeDeleteCmdTooltip, 1906, CommandBehaviour.Default);
			
			commandService.AddCommand("AddToOutput", "QueryBuilder", "Query", QueryBuilderSR.AddToOutputCmdText, QueryBuilderSR.AddToOutputCmdToolTip, -1, CommandBehaviour.ButtonCheck);
			commandService.AddCommand("SortAsc", "QueryBuilder", "Query", DbStringsRes.SortAscCmdText, DbStringsRes.SortAscCmdToolTip, 1101, CommandBehaviour.ButtonCheck);
			commandService.AddCommand("SortDesc", "QueryBuilder", "Query", DbStringsRes.SortDescCmdText, DbStringsRes.SortDescCmdToolTip, 1100, CommandBehaviour.ButtonCheck);
			commandService.AddCommand("GroupBy", "QueryBuilder", "Query", QueryBuilderSR.GroupByCmdText, QueryBuilderSR.GroupByCmdToolTip, 827, CommandBehaviour.ButtonCheck);
			commandService.AddCommand("LeftJoin", "QueryBuilder", "Query", QueryBuilderSR.LeftJoinCmdText, QueryBuilderSR.LeftJoinCmdToolTip, 1908, CommandBehaviour.ButtonRadioCheck);
			commandService.AddCommand("RightJoin", "QueryBuilder", "Query", QueryBuilderSR.RightJoinCmdText, QueryBuilderSR.RightJoinCmdToolTip, 1909, CommandBehaviour.ButtonRadioCheck);
			commandService.AddCommand("SelectAllColumns", "QueryBuilder", "Query", QueryBuilderSR.SelectAllColumnsCmdText, QueryBuilderSR.SelectAllColumnsCmdToolTip, 830, CommandBehaviour.ButtonCheck);
			commandService.AddCommand("UnselectAllColumns", "QueryBuilder", "Query", QueryBuilderSR.UnSelectAllCmdText, QueryBuilderSR.UnSelectAllCmdToolTip, 831, CommandBehaviour.ButtonCheck);

			commandService.AddCommand("ShowTabbedEditor", "QueryBuilder", "Query", QueryBuilderSR.ShowTabbedEditorCmdText, QueryBuilderSR.ShowTabbedEditorCmdToolTip, 1902, CommandBehaviour.ButtonToggle);
			commandService.AddCommand("SwitchTabbed", "QueryBuilder", "Query", QueryBuilderSR.SwitchTabbedEditorCmdText, String.Empty, -1, CommandBehaviour.Default); 

			commandService.AddCommand("RemoveFilter", "QueryBuilder", "Query", QueryBuilderSR.RemoveFilterCmdText, QueryBuilderSR.RemoveFilterToolTip, -1, CommandBehaviour.ButtonCheck);
			commandService.AddCommand("ShowOptions", "QueryBuilder", "Query", QueryBuilderSR.OptionsCmdText, QueryBuilderSR.OptionsCmdToolTip, 18, CommandBehaviour.Default);

			// When this feature is off at registration time, the six commands in this block are
			// never added.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				commandService.AddCommand("ParentQuery", "QueryBuilder", "Query", QueryBuilderSR.ParentQueryCmdText, QueryBuilderSR.ParentQueryCmdToolTip, 1914, CommandBehaviour.ButtonCheck);
				commandService.AddCommand("CreateSubquery", "QueryBuilder", "Query", QueryBuilderSR.CreateSubqueryCmdText, QueryBuilderSR.CreateSubqueryCmdToolTip, 1912, CommandBehaviour.ButtonCheck);
				commandService.AddCommand("EditSubQuery", "QueryBuilder", "Query", QueryBuilderSR.EditSubQueryCmdText, QueryBuilderSR.EditSubQueryCmdToolTip, -1, CommandBehaviour.Default);
				commandService.AddCommand("ExecuteSubQuery", "QueryBuilder", "Query", QueryBuilderSR.ExecuteSubQueryCmdText, QueryBuilderSR.ExecuteSubQueryCmdToolTip, -1, CommandBehaviour.Default);
				commandService.AddCommand("WrapToSubQuery", "QueryBuilder", "Query", QueryBuilderSR.WrapToSubQueryCmdText, QueryBuilderSR.WrapToSubQueryCmdToolTip, 1913, CommandBehaviour.ButtonCheck);
				commandService.AddCommand("WrapToInsert", "QueryBuilder", "Query", QueryBuilderSR.WrapToInsertCmdText, QueryBuilderSR.WrapToInsertCmdToolTop, -1, CommandBehaviour.ButtonDropDownList);
			}

			// InsertObjects is the one command with no category: the null is typed as string, and
			// it has an empty tooltip.
			commandService.AddCommand("InsertObjects", "QueryBuilder", (string)null, QueryBuilderSR.InsertObjectsCmdText, String.Empty, -1, CommandBehaviour.ButtonCheck);

			commandService.AddCommand("Refresh", "QueryBuilder", "Query", QueryBuilderSR.RefreshCmdText, QueryBuilderSR.RefreshCmdToolTip, 43, CommandBehaviour.ButtonCheck);
			commandService.AddCommand("StopRefresh", "QueryBuilder", "Query", QueryBuilderSR.StopRefreshCmdText, QueryBuilderSR.StopRefreshCmdToolTip, 44, CommandBehaviour.ButtonCheck);
		}

		/// <summary>
		/// Returns false if the expression or any expression nested under it is a SubQuery, and
		/// true otherwise, including for a leaf or an empty collection. A null expression throws on
		/// the ExpressionType read. Example: A has children B and C, and C holds a SubQuery; B
		/// yields true, C recurses to false, and the loop over A stops there, returning false.
		/// </summary>
		internal static bool IsSupportedExpression(Expression expression)
		{
			bool supported = true;
			if (expression.ExpressionType == ExpressionType.SubQuery)
			{
				supported = false;
			}
			else
			{
				// Only expressions that also implement IExpressionCollection have children to
				// visit; any other non-subquery expression counts as supported.
				IExpressionCollection children = expression as IExpressionCollection;
				if (children != null)
				{
					// Enumerates through the non-generic IEnumerable, so each element is cast to
					// Expression and a non-Expression element throws InvalidCastException.
					foreach (Expression child in (IEnumerable)children)
					{
						supported &= IsSupportedExpression(child);
						// Once a child is unsupported the result cannot become true again, so the
						// remaining children are skipped.
						if (!supported)
							break;
					}
				}
			}
			return supported;
		}
	}

    #endregion OracleQueryCommandGroup
}
