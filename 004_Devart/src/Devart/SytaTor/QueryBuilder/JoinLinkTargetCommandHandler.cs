/*
 * Decides whether a link command may target this link, and draws a translucent hover panel over
 * the link while it does. DisplayResponse creates the panel on its first call and adds it to the
 * dynamic response layer once. Later calls only refresh its geometry and colors. EraseResponse
 * removes the panel and clears the field, so the next display builds a new one.
 */
using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    public class JoinLinkTargetCommandHandler : LinkTargetCommandHandler
    {
        public JoinLinkTargetCommandHandler( Controller controller, ControllerService controllerService )
            : base( controller, controllerService, new Type[] { typeof( LinkModel ), typeof( JoinLinkModel ) } )
        {
        }

        /// <summary>
        /// Null while no panel is shown; DisplayResponse uses that to tell whether the panel is
        /// already in the layer.
        /// </summary>
        PanelShape response;
        private void UpdateResponse()
        {
            response.Location = Controller.Shape.GetWorldLocation();
            // The panel is 2 pixels narrower than the controller's shape and placed at its world
            // location.
            response.Size = Controller.Shape.Size - new SizeD( 2, 0, MeasurementUnits.PixelUnit );
            response.Color = System.Drawing.Color.FromArgb( 100, 202, 216, 253 );
            response.Pen = ControllerService.ViewService.Palette.GetInsetPenPx( System.Drawing.Color.FromArgb( 49, 106, 197 ), 1.0f );
        }

        public override void DisplayResponse( Command command )
        {
            if( !IsCommandSupported( command ) )
                return;

            bool exists = ( response != null );
            if( !exists )
                response = new PanelShape( ControllerService.ViewService, Response.Hover, null );

            // The property changes in UpdateResponse are grouped between BeginUpdate and
            // EndUpdate.
            response.BeginUpdate();
            UpdateResponse();
            response.EndUpdate();

            // The panel is added only when it was just created, so the layer never holds it twice.
            if( !exists )
                ControllerService.ViewService.DynamicResponseLayer.AddChild( response );
        }

        public override void EraseResponse( Command command )
        {
            if( !IsCommandSupported( command ) )
                return;

            if( response != null )
            {
                ControllerService.ViewService.DynamicResponseLayer.RemoveChild( response, true );
                response = null;
            }
        }

        /// <summary>
        /// The checks run in this order. An asterisk field model is rejected. An incomplete link
        /// command gets the base result. Two ends with the same parent are rejected. A model that
        /// is not a join link gets the base result. Otherwise the base result must hold and each
        /// new end must match the link's current end on that side.
        /// </summary>
        public override bool IsCommandSupported( Command command )
        {
            if( ( ( SelectFieldModel )Controller.Model ).IsAsterisk )
                return false;

            bool commandSupported = base.IsCommandSupported( command );
            LinkCommand linkCommand = command as LinkCommand;
            JoinLinkModel joinModel = Controller.Model as JoinLinkModel;

            if( linkCommand == null || linkCommand.OutModel == null || linkCommand.InModel == null )
                return commandSupported;

            if( linkCommand.InModel.Parent == linkCommand.OutModel.Parent )
                return false;

            if( joinModel == null )
                return commandSupported;

            commandSupported &= IsChildOrSelfModel( linkCommand.InModel, joinModel.InModel );
            commandSupported &= IsChildOrSelfModel( linkCommand.OutModel, joinModel.OutModel );

            return commandSupported;
        }

        /// <summary>
        /// The same model matches. Otherwise the remote model must be a non-asterisk
        /// SelectFieldModel. A null local model then accepts it. A local SelectFieldModel matches
        /// only when both share a parent.
        /// </summary>
        private bool IsChildOrSelfModel( IModel remoteModel, IModel localModel )
        {
            if( remoteModel == localModel )
                return true;

            SelectFieldModel selectFieldModel = remoteModel as SelectFieldModel;
            if( selectFieldModel == null )
                return false;

            if( selectFieldModel.IsAsterisk )
                return false;

            if( localModel == null )
                return true;

            SelectFieldModel localSelectFieldModel = localModel as SelectFieldModel;
            if( localSelectFieldModel == null )
                return false;

            return ( selectFieldModel.Parent == localSelectFieldModel.Parent );
        }
    }
}
