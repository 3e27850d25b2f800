/*
 * Link-drawing handler for join links. It rejects a select table as the link target when the base
 * handler did not process the mouse event.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	public class JoinLinkInteractionHandler : LinkInteractionHandler
	{
		public JoinLinkInteractionHandler(Controller controller, ControllerService controllerService, LinkCommand linkCommand) : 
			base(controller, controllerService, linkCommand, false, true)
		{
		}

		protected override bool ProcessMouseEventArgs(DiagramMouseEventArgs e, out ILinkableModel targetModel, out Port targetPort)
		{
			bool processedTargetLinkableModel = base.ProcessMouseEventArgs(e, out targetModel, out targetPort);
			// The result flag is returned unchanged; only the target is cleared.
			if (!processedTargetLinkableModel && targetModel is SelectTableModel)
			{
				targetModel = null;
			}
			return processedTargetLinkableModel;
		}
	}
}
