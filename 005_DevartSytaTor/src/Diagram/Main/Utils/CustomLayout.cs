/*
 * Runs the base orthogonal layout and then re-routes each link among the given models, all inside
 * one transaction started through OperationHelper.
 */
using Devart.Diagram;
using Devart.Diagram.Layout;

namespace Devart.SytaTor.Diagram.Main.Utils
{
	internal class CustomLayout : NativeOrthoLayout, ILayout
	{
		readonly ControllerService _controllerService;

		public CustomLayout(ControllerService service) : base(service)
		{
			_controllerService = service;
		}

		void ILayout.Layout(IModel[] models)
		{
			OperationHelper.ExecuteInTransaction(_controllerService, Localization.OpLayout,
				delegate
				{
					base.Layout(models);
					AutoRouteAction action = _controllerService.InteractionService.ActionService.GetAction<AutoRouteAction>();
					foreach (IModel model in models)
					{
						ILinkModel linkModel = model as ILinkModel;
						if (linkModel != null)
						{
							// A link that has a controller is routed by AutoRouteAction; one
							// without a controller is set back to not manually routed and has its
							// bend points cleared.
							Controller controller = _controllerService.GetControllerForModel(linkModel);
							if (controller != null)
								action.Execute(controller);
							else
							{
								linkModel.IsManuallyRouted = false;
								linkModel.BendPoints = null;
							}
						}
					}
					// Tells ExecuteInTransaction that the operation succeeded.
					return true;
				});
		}
	}
}
