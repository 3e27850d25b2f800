using Devart.Diagram;
using Devart.SytaTor.QueryBuilder;

namespace QueryBuilderSupport
{
	internal class FieldAddChildCommandHandler : AddChildCommandHandler
	{
		public FieldAddChildCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		/// <summary>
		/// Only children that are field models are accepted; the cast assumes the base check has
		/// already confirmed an AddChildCommand.
		/// </summary>
		public override bool IsCommandSupported(Command command)
		{
			return base.IsCommandSupported(command) && ((AddChildCommand)command).Child is IFieldModel;
		}
	}
}
