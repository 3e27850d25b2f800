/*
 * Extends NativeOrthoLayout so that a call through ILayout runs the inherited orthogonal layout
 * and then re-routes every link among the given models. The layout and all the re-routing share
 * one transaction, labelled with Localization.OpLayout.
 */
using Devart.Diagram;
using Devart.Diagram.Layout;

namespace DiagramLayout
{
    /// <summary>
    /// Orthogonal layout that re-routes the links once the layout has been applied.
    /// </summary>
    internal class OrthoAutoRouteLayout : NativeOrthoLayout, ILayout
    {
        #region Fields

        private readonly ControllerService service;

        #endregion

        #region Constructors

        public OrthoAutoRouteLayout(ControllerService service)
            : base(service)
        {
            this.service = service;
        }

        #endregion

        #region ILayout Members

        /// <summary>
        /// Explicit implementation: only calls made through an ILayout reference reach this method.
        /// </summary>
        void ILayout.Layout(IModel[] models)
        {
            OperationHelper.ExecuteInTransaction(this.service, Localization.OpLayout, delegate
            {
                // An explicit interface member can't be reached through this.Layout, so this line
                // runs the inherited layout rather than recursing.
                this.Layout(models);

                // Fetched once and reused for every link in the loop.
                AutoRouteAction action = this.service.InteractionService.ActionService.GetAction<AutoRouteAction>();

                foreach (IModel model in models)
                {
                    ILinkModel link = model as ILinkModel;
                    if (link != null)
                    {
                        Controller controller = this.service.GetControllerForModel(link);
                        if (controller != null)
                        {
                            action.Execute(controller);
                        }
                        else
                        {
                            // Links that have no controller can't be auto-routed, so they lose
                            // their manual-routing flag and their bend points instead.
                            link.IsManuallyRouted = false;
                            link.BendPoints = null;
                        }
                    }
                }

                return true;
            });
        }

        #endregion
    }
}
