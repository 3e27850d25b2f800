/*
 * Sets up the query builder's commands and checks statement expressions for value nodes. SetupUI
 * registers the "QueryBuilder" command group under the GUID of QueryBuilderModule's type, then
 * adds the commands to that group, nearly all under the Query menu. The subquery commands are
 * added only when the QueryBuilderSubQueries feature is available. NeedFormatExpressionText walks
 * an expression and its collection children recursively and answers false as soon as it meets a
 * Value expression.
 */
using System;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder
{
	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	/// <summary>
	/// QueryBuilder UI setup
	/// </summary>
	internal sealed class QueryBuilderUI
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetupUI()
		{
			ICommandService commands = ServiceManager.Commands;

            // The group is keyed by QueryBuilderModule's type GUID, and every AddCommand call
            // below passes this same "QueryBuilder" name as its group argument.
            commands.RegisterCommandGroup("QueryBuilder", typeof(QueryBuilderModule).GUID);

			//Append new commands to Query menu
			commands.AddCommand("DesignType", "QueryBuilder", "Query", QueryBuilderSR.ChangeTypeCmdText, QueryBuilderSR.ChangeTypeCmdTooltip, -1, CommandBehaviour.Menu);
			// Of the five design-type commands from here through DesignTypeDelete, only
			// DesignTypeInsertResults is a RadioItem; the other four use CommandBehaviour.None.
			commands.AddCommand("DesignTypeSelect", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeSelectCmdText, QueryBuilderSR.DesignTypeSelectCmdTooltip, 1903, CommandBehaviour.None);
			commands.AddCommand("DesignTypeInsertResults", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeInsertResultsCmdText, QueryBuilderSR.DesignTypeInsertResultsCmdTooltip, 1907, CommandBehaviour.RadioItem);
			commands.AddCommand("DesignTypeInsertValues", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeInsertValuesCmdText, QueryBuilderSR.DesignTypeInsertValuesCmdTooltip, 1904, CommandBehaviour.None);
			commands.AddCommand("DesignTypeUpdate", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeUpdateCmdText, QueryBuilderSR.DesignTypeUpdateCmdTooltip, 1905, CommandBehaviour.None);
			commands.AddCommand("DesignTypeDelete", "QueryBuilder", "Query", QueryBuilderSR.DesignTypeDeleteCmdText, QueryBuilderSR.DesignTypeDeleteCmdTooltip, 1906, CommandBehaviour.None);
			commands.AddCommand("AddToOutput", "QueryBuilder", "Query", QueryBuilderSR.AddToOutputCmdText, QueryBuilderSR.AddToOutputCmdToolTip, -1, CommandBehaviour.Menu);
            // The two sort commands take their text and tooltips from DbStringsRes rather than
            // QueryBuilderSR.
            commands.AddCommand("SortAsc", "QueryBuilder", "Query", DbStringsRes.SortAscCmdText, DbStringsRes.SortAscCmdToolTip, 1101, CommandBehaviour.Menu);
            commands.AddCommand("SortDesc", "QueryBuilder", "Query", DbStringsRes.SortDescCmdText, DbStringsRes.SortDescCmdToolTip, 1100, CommandBehaviour.Menu);
            commands.AddCommand("GroupBy", "QueryBuilder", "Query", QueryBuilderSR.GroupByCmdText, QueryBuilderSR.GroupByCmdToolTip, 827, CommandBehaviour.Menu);
            // Both join commands are added as CheckItem entries.
            commands.AddCommand("LeftJoin", "QueryBuilder", "Query", QueryBuilderSR.LeftJoinCmdText, QueryBuilderSR.LeftJoinCmdToolTip, 1908, CommandBehaviour.CheckItem);
			commands.AddCommand("RightJoin", "QueryBuilder", "Query", QueryBuilderSR.RightJoinCmdText, QueryBuilderSR.RightJoinCmdToolTip, 1909, CommandBehaviour.CheckItem);
			commands.AddCommand("SelectAllColumns", "QueryBuilder", "Query", QueryBuilderSR.SelectAllColumnsCmdText, QueryBuilderSR.SelectAllColumnsCmdToolTip, 830, CommandBehaviour.Menu);
			commands.AddCommand("UnselectAllColumns", "QueryBuilder", "Query", QueryBuilderSR.UnSelectAllCmdText, QueryBuilderSR.UnSelectAllCmdToolTip, 831, CommandBehaviour.Menu);
			// ShowTabbedEditor is Checkable, while SwitchTabbed on the next line passes
			// String.Empty as its tooltip.
			commands.AddCommand("ShowTabbedEditor", "QueryBuilder", "Query", QueryBuilderSR.ShowTabbedEditorCmdText, QueryBuilderSR.ShowTabbedEditorCmdToolTip, 1902, CommandBehaviour.Checkable);
            commands.AddCommand("SwitchTabbed", "QueryBuilder", "Query", QueryBuilderSR.SwitchTabbedEditorCmdText, String.Empty, -1, CommandBehaviour.None);
            commands.AddCommand("RemoveFilter", "QueryBuilder", "Query", QueryBuilderSR.RemoveFilterCmdText, QueryBuilderSR.RemoveFilterToolTip, -1 , CommandBehaviour.Menu);
			commands.AddCommand("ShowOptions", "QueryBuilder", "Query", QueryBuilderSR.OptionsCmdText, QueryBuilderSR.OptionsCmdToolTip, 18, CommandBehaviour.None);

			// When the feature is unavailable, none of these six subquery commands is registered,
			// so code that looks them up must allow for their absence.
			if( ServiceManager.Features.IsAvailable("QueryBuilderSubQueries") )
			{
                commands.AddCommand("ParentQuery", "QueryBuilder", "Query", QueryBuilderSR.ParentQueryCmdText, QueryBuilderSR.ParentQueryCmdToolTip, 1914, CommandBehaviour.Menu);
                commands.AddCommand("CreateSubquery", "QueryBuilder", "Query", QueryBuilderSR.CreateSubqueryCmdText, QueryBuilderSR.CreateSubqueryCmdToolTip, 1912, CommandBehaviour.Menu);
                commands.AddCommand("EditSubQuery", "QueryBuilder", "Query", QueryBuilderSR.EditSubQueryCmdText, QueryBuilderSR.EditSubQueryCmdToolTip, -1, CommandBehaviour.None);
				commands.AddCommand("ExecuteSubQuery", "QueryBuilder", "Query", QueryBuilderSR.ExecuteSubQueryCmdText, QueryBuilderSR.ExecuteSubQueryCmdToolTip, -1, CommandBehaviour.None);
                commands.AddCommand("WrapToSubQuery", "QueryBuilder", "Query", QueryBuilderSR.WrapToSubQueryCmdText, QueryBuilderSR.WrapToSubQueryCmdToolTip, 1913, CommandBehaviour.Menu);
				commands.AddCommand("WrapToInsert", "QueryBuilder", "Query", QueryBuilderSR.WrapToInsertCmdText, QueryBuilderSR.WrapToInsertCmdToolTop, -1, CommandBehaviour.CheckItem);
			}
            // InsertObjects is the only command here that passes null instead of "Query" for the
            // menu argument, and it has an empty tooltip.
            commands.AddCommand("InsertObjects", "QueryBuilder", null, QueryBuilderSR.InsertObjectsCmdText, String.Empty, -1, CommandBehaviour.Menu);

            // These two commands come after the feature-gated block, so they are registered
            // whether or not subqueries are available.
            commands.AddCommand("Refresh", "QueryBuilder", "Query", QueryBuilderSR.RefreshCmdText, QueryBuilderSR.RefreshCmdToolTip, 43, CommandBehaviour.Menu);
            commands.AddCommand("StopRefresh", "QueryBuilder", "Query", QueryBuilderSR.StopRefreshCmdText, QueryBuilderSR.StopRefreshCmdToolTip, 44, CommandBehaviour.Menu);
        }

        /// <summary>
        /// Returns false if the expression is a Value expression, or if a Value expression is
        /// reached by descending through IExpressionCollection children; otherwise it returns true.
        /// An empty collection, or a non-value expression that is not a collection, gives true.
        /// Example: a collection whose first child is a non-value leaf and whose second child is a
        /// Value gives true, then false, and the loop stops. A null argument throws
        /// NullReferenceException when ExpressionType is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool NeedFormatExpressionText(Expression expression)
		{
			bool retVal = true;

			if ( expression.ExpressionType == ExpressionType.Value )
				retVal = false;
            else
            {
                IExpressionCollection collectionExpression = expression as IExpressionCollection;

                if (collectionExpression != null)
                {
                    foreach (Expression childExpression in collectionExpression)
                    {
                        // Together with the break, the &= ends the walk at the first false, so
                        // later children are never visited.
                        retVal &= NeedFormatExpressionText(childExpression);

                        if (!retVal)
                            break;
                    }
                }
            }

			return retVal;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QueryBuilderUI()
        {
        }
	}
}
