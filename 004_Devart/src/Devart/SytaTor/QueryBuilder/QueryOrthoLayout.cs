/*
 * Runs the base orthogonal layout on the given models and then fixes the routes of any link models
 * among them. Both steps happen inside one transaction labeled OpLayout.
 */
using System;
using Devart.Diagram;
using Devart.Diagram.Layout;

namespace Devart.SytaTor.QueryBuilder
{
	internal class QueryOrthoLayout : NativeOrthoLayout, ILayout
	{
		private readonly ControllerService controllerService;

		public QueryOrthoLayout(ControllerService c)
			: base(c)
		{
			this.controllerService = c;
		}

		void ILayout.Layout(IModel[] c)
		{
			OperationHelper.ExecuteInTransaction(this.controllerService, Devart.Diagram.Localization.OpLayout, new BoolMethodInvoker(() =>
			{
				base.Layout(c);
				// Links that have a controller are re-routed with the AutoRouteAction.
				AutoRouteAction action = this.controllerService.InteractionService.ActionService.GetAction<AutoRouteAction>();
				IModel[] array = c;
				for (int i = 0; i < array.Length; i++)
				{
					ILinkModel ilinkModel = array[i] as ILinkModel;
					if (ilinkModel != null)
					{
						Controller controllerForModel = this.controllerService.GetControllerForModel(ilinkModel);
						if (controllerForModel != null)
						{
							((Devart.Diagram.Action)action).Execute(controllerForModel);
						}
						else
						{
							// Links without a controller cannot run the action, so their route is
							// reset instead. The manual-routing flag is cleared and the bend
							// points are dropped.
							ilinkModel.IsManuallyRouted = false;
							ilinkModel.BendPoints = null;
						}
					}
				}
				return true;
			}));
		}
	}
}
