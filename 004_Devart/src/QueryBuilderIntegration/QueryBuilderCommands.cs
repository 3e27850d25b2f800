/*
 * Registers the query builder's command group and its commands with the shell's command service.
 * It also decides, by recursion, whether a statement expression tree can be handled, and rejects
 * any tree that contains an operand. RegisterCommands first creates the "QueryBuilder" group,
 * keyed by the type GUID of QueryBuilderModule, and then adds each command under that same group
 * name. IsSupportedExpression does not touch the registry and keeps no state.
 */
namespace QueryBuilderIntegration
{
    using System.Collections;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.LanguageService.StatementExpressions;
    using Devart.SytaTor.QueryBuilder;
    using Devart.Shell;

    /// <summary>
    /// Only static helpers live here; the public constructor does nothing and the class holds no
    /// instance state.
    /// </summary>
    internal sealed class QueryBuilderCommands
    {
        // Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterCommands()
        {
            // The service is fetched once and reused for every registration below.
            ICommandService commands = ServiceManager.Commands;
            // Every AddCommand call below passes this same "QueryBuilder" string as its group, so
            // renaming the group here without changing those calls would separate the commands
            // from it.
            commands.RegisterCommandGroup("QueryBuilder", typeof(QueryBuilderModule).GUID);
            // Each call passes a command name, group, category, resource-based text and tooltip,
            // an integer that differs between commands (-1 for several), and CommandBehaviour
            // flags.
            commands.AddCommand("DesignType", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.ChangeTypeCmdText, Devart.SytaTor.QueryBuilderSR.ChangeTypeCmdTooltip, -1, CommandBehaviour.ChangesDocument);
            commands.AddCommand("DesignTypeSelect", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeSelectCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeSelectCmdTooltip, 1323, CommandBehaviour.NoBehaviour);
            commands.AddCommand("DesignTypeInsertResults", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeInsertResultsCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeInsertResultsCmdTooltip, 1327, CommandBehaviour.ChecksOnlyDocumentCanEdit);
            commands.AddCommand("DesignTypeInsertValues", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeInsertValuesCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeInsertValuesCmdTooltip, 1324, CommandBehaviour.NoBehaviour);
            commands.AddCommand("DesignTypeUpdate", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeUpdateCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeUpdateCmdTooltip, 1325, CommandBehaviour.NoBehaviour);
            commands.AddCommand("DesignTypeDelete", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.DesignTypeDeleteCmdText, Devart.SytaTor.QueryBuilderSR.DesignTypeDeleteCmdTooltip, 1326, CommandBehaviour.NoBehaviour);
            commands.AddCommand("AddToOutput", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.AddToOutputCmdText, Devart.SytaTor.QueryBuilderSR.AddToOutputCmdToolTip, -1, CommandBehaviour.ChangesDocument);
            commands.AddCommand("SortAsc", "QueryBuilder", "Query", Devart.SytaTor.DbStringsRes.SortAscCmdText, Devart.SytaTor.DbStringsRes.SortAscCmdToolTip, 1300, CommandBehaviour.ChangesDocument);
            commands.AddCommand("SortDesc", "QueryBuilder", "Query", Devart.SytaTor.DbStringsRes.SortDescCmdText, Devart.SytaTor.DbStringsRes.SortDescCmdToolTip, 1301, CommandBehaviour.ChangesDocument);
            commands.AddCommand("GroupBy", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.GroupByCmdText, Devart.SytaTor.QueryBuilderSR.GroupByCmdToolTip, 1302, CommandBehaviour.ChangesDocument);
            // The join commands combine two flags with a bitwise OR, so they carry both the edit
            // check and the document-change flag.
            commands.AddCommand("LeftJoin", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.LeftJoinCmdText, Devart.SytaTor.QueryBuilderSR.LeftJoinCmdToolTip, 1330, CommandBehaviour.ChecksOnlyDocumentCanEdit | CommandBehaviour.ChangesDocument);
            commands.AddCommand("RightJoin", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.RightJoinCmdText, Devart.SytaTor.QueryBuilderSR.RightJoinCmdToolTip, 1331, CommandBehaviour.ChecksOnlyDocumentCanEdit | CommandBehaviour.ChangesDocument);
            commands.AddCommand("SelectAllColumns", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.SelectAllColumnsCmdText, Devart.SytaTor.QueryBuilderSR.SelectAllColumnsCmdToolTip, 1328, CommandBehaviour.ChangesDocument);
            commands.AddCommand("UnselectAllColumns", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.UnSelectAllCmdText, Devart.SytaTor.QueryBuilderSR.UnSelectAllCmdToolTip, 1329, CommandBehaviour.ChangesDocument);
            // ShowTabbedEditor is the only command that also carries ClearsDocumentCache.
            commands.AddCommand("ShowTabbedEditor", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.ShowTabbedEditorCmdText, Devart.SytaTor.QueryBuilderSR.ShowTabbedEditorCmdToolTip, 2600, CommandBehaviour.ClearsDocumentCache | CommandBehaviour.ChangesDocument);
            // SwitchTabbed passes string.Empty instead of a tooltip resource and has no behaviour
            // flags.
            commands.AddCommand("SwitchTabbed", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.SwitchTabbedEditorCmdText, string.Empty, -1, CommandBehaviour.NoBehaviour);
            commands.AddCommand("RemoveFilter", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.RemoveFilterCmdText, Devart.SytaTor.QueryBuilderSR.RemoveFilterToolTip, -1, CommandBehaviour.ChangesDocument);
            commands.AddCommand("ShowOptions", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.OptionsCmdText, Devart.SytaTor.QueryBuilderSR.OptionsCmdToolTip, 20, CommandBehaviour.NoBehaviour);
            // InsertObjects is the only command registered with a null category, and like
            // SwitchTabbed it has an empty tooltip.
            commands.AddCommand("InsertObjects", "QueryBuilder", null, Devart.SytaTor.QueryBuilderSR.InsertObjectsCmdText, string.Empty, -1, CommandBehaviour.ChangesDocument);
            commands.AddCommand("Refresh", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.RefreshCmdText, Devart.SytaTor.QueryBuilderSR.RefreshCmdToolTip, 53, CommandBehaviour.ChangesDocument);
            commands.AddCommand("StopRefresh", "QueryBuilder", "Query", Devart.SytaTor.QueryBuilderSR.StopRefreshCmdText, Devart.SytaTor.QueryBuilderSR.StopRefreshCmdToolTip, 54, CommandBehaviour.ChangesDocument);
        }

        /// <summary>
        /// Returns false when e, or any expression nested below it through IExpressionCollection,
        /// is an Operand, and true otherwise. A non-collection non-operand and an empty collection
        /// both yield true. Since e.ExpressionType is read first, e must not be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSupportedExpression(Expression e)
        {
            bool flag = true;
            // The operand test runs before the collection test, so an operand that is also a
            // collection is rejected without visiting its children.
            if (e.ExpressionType == ExpressionType.Operand)
            {
                return false;
            }
            IExpressionCollection collection = e as IExpressionCollection;
            if (collection != null)
            {
                foreach (Expression expression in (IEnumerable)collection)
                {
                    // Recursion goes one level deeper for each nested collection. For example,
                    // with children [non-operand, operand], flag stays true, then true & false
                    // gives false, and the loop stops before any later child.
                    flag &= IsSupportedExpression(expression);
                    if (!flag)
                    {
                        break;
                    }
                }
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QueryBuilderCommands()
        {
        }
    }
}
