/*
 * Before a join link is copied to the clipboard, fills the link model's meta fields. These are the
 * identifiers of the two joined sources and, when needed, the SQL text of the condition. Execute
 * returns false for any command that is not a ClipboardCopyCommand.
 */
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    public class JoinLinkCopyCommandHandler : CopyCommandHandler
    {
        public JoinLinkCopyCommandHandler( Controller controller, ControllerService controllerService )
            : base( controller, controllerService )
        {
            
        }

        public override bool Execute( Command command )
        {
            if( !( command is ClipboardCopyCommand ) )
                return false;

            JoinLinkModel model = ( JoinLinkModel )Controller.Model;
            // Prefers the join that owns the model's condition, and falls back to model.Join when
            // no such join is found.
            JoinItem join = StatementManipulations.FindJoinByCondition( model.Condition );
            if( join == null )
                join = model.Join;

            model.MetaLeft = join.LeftJoinItem.GetIdentifier( IdentifierOptions.PreserveQuotation );
            model.MetaRight = join.RightJoinItem.GetIdentifier( IdentifierOptions.PreserveQuotation );
            // True when statement support reports NullOperand for this join type; no condition
            // text is generated in that case.
            bool isFunction = ( join.Statement.Analyzer.StatementSupport.GetJoinCondition( join.JoinType ) == JoinCondition.NullOperand );
            // Text is generated only if at least one end is a SelectTableModel; otherwise
            // MetaCondition keeps its previous value.
            if( ( model.InModel is SelectTableModel || model.OutModel is SelectTableModel ) && !isFunction )
            {
                SqlGenerator sqlGenerator = ControllerService.ModelService.GetService< QueryBuilderControl >().SqlGenerator;
                model.MetaCondition = sqlGenerator.Generate( model.Condition, false );
            }

            return true;
        }
    }
}
