using Devart.Diagram;
using Devart.SytaTor.QueryBuilder;
using System;

namespace QueryBuilderSupport
{
	internal class TableBestFitCommandHandler : CommandHandler
	{
		public TableBestFitCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		public override Type[] SupportedCommands()
		{
			return new Type[1]
			{
				typeof(BestFitCommand)
			};
		}

		public override Type[] SupportedActions()
		{
			return new Type[1]
			{
				typeof(BestFitAction)
			};
		}

		/// <summary>
		/// Best fit expands the table first so the resize measures the full node. The result is
		/// true if either step reports success, and false for controllers that are not
		/// SimpleTableController.
		/// </summary>
		public override bool Execute(Command command)
		{
			SimpleTableController simpleTableController = base.Controller as SimpleTableController;
			bool result = false;
			if (simpleTableController != null)
			{
				result |= base.Controller.Execute(new CollapseCommand(collapsed: false));
				// byFields is false, so the size is not taken from the fields alone.
				result |= simpleTableController.Execute(new ResizeCommand(simpleTableController, simpleTableController.GetAdjustedSize(byFields: false)));
			}
			return result;
		}
	}
}
