/*
 * Turns creating or rewiring a join link into a statement change. The change either replaces an
 * existing condition, adds a join with a new condition, or adds an inner join whose condition the
 * statement editor generates. Execute wraps base execution in one undo group, so the applied
 * action and the later join-type sync undo together. temporaryCondition carries a generated
 * condition from CreateStatementAction to Execute. The transmitter is not required for UPDATE
 * statements.
 */
using System;
using Devart.Shell;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Diagram;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
    public class LinkTransmitter : Transmitter
    {
        /// <summary>
        /// CreateStatementAction resets this to null on every call and sets it only in the
        /// no-condition case; Execute reads it after base.Execute.
        /// </summary>
        private MultiOperation temporaryCondition;

        public LinkTransmitter( Controller controller, ControllerService controllerService )
            : base( controller, controllerService )
        {

        }

        public override bool IsRequired
        {
            get { return !QueryBuilder.GetStatementEditor().IsUpdateStatement(); }
        }

        public override Type[] SupportedCommands()
        {
            return new Type[] { typeof( LinkCommand ) };
        }

        public override bool Execute( Command command )
        {
            LinkCommand linkCommand = command as LinkCommand;
            // The try/finally closes the undo group even when base.Execute or the join update
            // throws.
            QueryBuilder.GetStatementEditor().BeginUndo();
            try
            {
                bool result = base.Execute( command );
                // A set ParentExpression is taken as a sign that the generated condition is now in
                // the statement. Only then is its join found, and the link model's join type
                // synced with it.
                if( temporaryCondition != null && temporaryCondition.ParentExpression != null )
                {
                    JoinItem join = StatementManipulations.FindJoinByCondition( temporaryCondition );
                    ( ( JoinLinkModel )Controller.Model ).JoinType = join.JoinType;
                    ILinkableModel outModel = linkCommand.OutModel;
                    ILinkableModel inModel = linkCommand.InModel;
                    // The editor may replace the out and in models through the ref parameters, and
                    // the command receives the possibly changed ends.
                    QueryBuilder.GetStatementEditor().UpdateJoinType( join, temporaryCondition, ref outModel, ref inModel );
                    linkCommand.OutModel = outModel;
                    linkCommand.InModel = inModel;
                }

                return result;
            }
            finally
            {
                QueryBuilder.GetStatementEditor().EndUndo();
            }
        }

        /// <summary>
        /// No action is returned in four cases: a command that is not a LinkCommand, a link that is
        /// not a JoinLinkModel, ends that are unchanged, or an end that is not a SelectFieldModel.
        /// </summary>
        protected override ISelectStatementUndoUnit CreateStatementAction( Command command )
        {
            temporaryCondition = null;
            LinkCommand linkCommand = command as LinkCommand;
            if( linkCommand == null )
                return null;
            JoinLinkModel link = linkCommand.LinkModel as JoinLinkModel;
            if( link == null )
                return null;
            if( link.OutModel == linkCommand.OutModel && link.InModel == linkCommand.InModel )
                return null;
            ISelectStatementUndoUnit action = null;
            Expression condition = link.Condition;
            SelectFieldModel outFieldModel = linkCommand.OutModel as SelectFieldModel;
            SelectFieldModel inFieldModel = linkCommand.InModel as SelectFieldModel;
            if( outFieldModel == null || inFieldModel == null )
                return null;

            // Each field's grandparent is taken as its table model, and its Identifier is used as
            // the FROM-list alias; an unknown alias throws SourceNotFoundException.
            string outTableAlias = ( ( SelectTableModel )outFieldModel.Parent.Parent ).Identifier;
            string inTableAlias = ( ( SelectTableModel )inFieldModel.Parent.Parent ).Identifier;

            FromListItem outListItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias( outTableAlias );

            if( outListItem == null )
                throw new SourceNotFoundException( outTableAlias );

            FromListItem inListItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias( inTableAlias );

            if( inListItem == null )
                throw new SourceNotFoundException( inTableAlias );


            // The link already has a condition, so an equality between the two qualified fields is
            // built. For example, alias "o" with field "Id" and alias "c" with field "OrderId"
            // give the operands "o.Id" and "c.OrderId", joined by the "Equality" operator.
            if( condition != null )
            {
                MultiOperation newCondition = new MultiOperation();
                newCondition.Add( new Expression( outListItem.GetIdentifier( IdentifierOptions.OmitQuotation ) + '.' + QueryBuilder.CurrentStatement.NameConverter.Validate( outFieldModel.Name, ValidateOptions.NullFree | ValidateOptions.OmitWhitespace | ValidateOptions.OmitParenthesis ) ) );
                newCondition.Add( new Expression( inListItem.GetIdentifier( IdentifierOptions.OmitQuotation ) + '.' + QueryBuilder.CurrentStatement.NameConverter.Validate( inFieldModel.Name, ValidateOptions.NullFree | ValidateOptions.OmitWhitespace | ValidateOptions.OmitParenthesis ) ) );
                newCondition.Operators.Add( "Equality" );
                JoinItem originalJoin = StatementManipulations.FindJoinByCondition( condition );

                // If both new ends are the original join's two sources, in either order, the
                // condition is replaced in place. Otherwise a new join from the out item to the in
                // item is added, and the original join is left as it is.
                if ( ( outListItem == originalJoin.LeftJoinItem || outListItem == originalJoin.RightJoinItem ) && ( inListItem == originalJoin.LeftJoinItem || inListItem == originalJoin.RightJoinItem ) )
                    action = new Action<Expression>( ActionType.ChangeCondition, condition, newCondition, QueryBuilder );
                else
                {
                    JoinItem newJoin = new JoinItem();
                    newJoin.LeftJoinItem = outListItem;
                    newJoin.RightJoinItem = inListItem;
                    newJoin.Condition = newCondition;
                    action = new Action<Expression>( ActionType.AddJoin, newJoin, newCondition, QueryBuilder );
                }
            }
            else
                if( !QueryBuilder.UnionModeOn() )
                {
                    JoinItem joinItem = new JoinItem();
                    joinItem.LeftJoinItem = outListItem;
                    joinItem.RightJoinItem = inListItem;
                    joinItem.JoinType = JoinType.InnerJoin;
                    MultiOperation mo = QueryBuilder.GetStatementEditor().CreateJoinCondition( outFieldModel, inFieldModel );
                    temporaryCondition = mo;
                    action = new Action<Expression>( ActionType.AddJoinWithoutCondition, joinItem, mo, QueryBuilder );
                }
            
            return action;
        }
    }
}
