/*
 * Turns a delete request on a diagram element into an undo unit that removes the matching part of
 * the query. It handles DeleteCommand and DeleteAction. The action depends on the controller. A
 * join link removes either its condition or the whole join. A table removes its FROM-list item, or
 * the DML statement's target table.
 */
using System;
using Devart.Shell;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Diagram;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
    public class DeleteTransmitter : Transmitter
    {
        public DeleteTransmitter( Controller controller, ControllerService controllerService )
            : base( controller, controllerService )
        {

        }

        public override Type[] SupportedCommands()
        {
            return new Type[] { typeof( DeleteCommand ) };
        }

        public override Type[] SupportedActions()
        {
            return new Type[] { typeof( DeleteAction ) };
        }

        /// <summary>
        /// Returns null when the controller is neither a join link nor a simple table, or when a
        /// join link has no join. A link with a condition removes only that condition; a link
        /// without one (Condition null) removes the join itself.
        /// </summary>
        protected override ISelectStatementUndoUnit CreateStatementAction( Command command )
        {
            ISelectStatementUndoUnit action = null;
            if( Controller is JoinLinkController )
            {
                JoinItem join = ( ( JoinLinkModel )Controller.Model ).Join;
                if( join == null )
                    return null;

                Expression expression = ( Controller.Model as JoinLinkModel ).Condition;
                if( expression == null )
                    action = new Action<string>( ActionType.RemoveJoin, join, null, QueryBuilder );
                else
                    action = new Action<string>( ActionType.RemoveCondition, expression, null, QueryBuilder );
            }
            else if( Controller is SimpleTableController )
            {
                // For SELECT or UNION, the table's identifier is used as an alias into the current
                // SELECT's FROM list. Any other statement is treated as a DmlStatement, whose
                // target table is removed instead.
                if( QueryBuilder.CurrentStatementType == DesignStatementType.Select || QueryBuilder.StatementType == DesignStatementType.Union )
                {
                    string name = ( ( SimpleTableModel )Controller.Model ).Identifier;
                    FromListItem fromListItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias( name );
                    // A missing alias throws rather than returning null.
                    if( fromListItem == null )
                        throw new SourceNotFoundException( name );

                    action = new Action<string>( ActionType.RemoveFromListItem, fromListItem, null, QueryBuilder );
                }
                else
                    action = new Action<string>( ActionType.RemoveFromListItem, ( ( DmlStatement )QueryBuilder.CurrentStatement ).TargetTable, null, QueryBuilder );
            }

            return action;
        }
    }
}
