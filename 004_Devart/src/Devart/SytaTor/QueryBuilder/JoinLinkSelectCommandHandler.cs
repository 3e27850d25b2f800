/*
 * Extends the link selection response so that the join link's end handles appear only when both
 * ends are DML fields.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    public class JoinLinkSelectCommandHandler : SimpleLinkSelectCommandHandler
    {
        public JoinLinkSelectCommandHandler( Controller controller, ControllerService controllerService )
            : base( controller, controllerService )
        {

        }

        protected override void ValidateResponse( Command command )
        {
            base.ValidateResponse( command );

            ILinkModel model = ( ILinkModel )Controller.Model;
            // If either end is not a DmlFieldModel, both handles are hidden; the in-handle copies
            // the out-handle's visibility.
            outHandleController.Shape.Visible = model.OutModel is DmlFieldModel && model.InModel is DmlFieldModel;
            inHandleController.Shape.Visible = outHandleController.Shape.Visible;
        }
    }
}
