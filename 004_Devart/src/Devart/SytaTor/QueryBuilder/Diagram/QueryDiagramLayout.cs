/*
 * Runs the orthogonal base layout inside one transaction, then reroutes every link model passed
 * in: those with a controller through the auto-route action, the rest by clearing manual routing
 * and bend points.
 */
using System.Runtime.CompilerServices;
using Devart.Diagram;
using Devart.Diagram.Layout;

namespace Devart.SytaTor.QueryBuilder.Diagram
{
	internal class QueryDiagramLayout : NativeOrthoLayout, ILayout
	{
		private readonly ControllerService controllerService;

		public QueryDiagramLayout(ControllerService c)
			: base(c)
		{
			controllerService = c;
		}

		void ILayout.Layout(IModel[] c)
		{
			OperationHelper.ExecuteInTransaction(controllerService, Localization.OpLayout, delegate
			{
				base.Layout(c);
				AutoRouteAction action = controllerService.InteractionService.ActionService.GetAction<AutoRouteAction>();
				foreach (IModel model in c)
				{
					ILinkModel linkModel = model as ILinkModel;
					if (linkModel != null)
					{
						Controller controllerForModel = controllerService.GetControllerForModel(linkModel);
						if (controllerForModel != null)
						{
							action.Execute(controllerForModel);
						}
						else
						{
							// Without a controller the auto-route action has nothing to run on, so
							// the link's manual route is reset instead.
							linkModel.IsManuallyRouted = false;
							linkModel.BendPoints = null;
						}
					}
				}
				return true;
			});
		}
	}
}
