using Devart.Diagram;
using Devart.SytaTor;

namespace QueryBuilderSupport
{
	/// <summary>
	/// Toggle for descending sort; Checked starts true, so by default it issues a descending order.
	/// </summary>
	internal class OrderDescendingAction : AggregateAction
	{
		private Command descendingCommand;

		private Command noneCommand;

		public bool Checked = true;

		public override string Name => QueryBuilderSR.ActionOrderDescending;

		public OrderDescendingAction(ControllerService controllerService)
			: base(controllerService)
		{
		}

		/// <summary>
		/// Each command is built once and cached, so repeated calls return the same instance.
		/// </summary>
		protected override Command GetAggregateCommand()
		{
			if (Checked)
			{
				if (descendingCommand == null)
				{
					descendingCommand = new OrderCommand(OrderType.Descending);
				}
				return descendingCommand;
			}
			if (noneCommand == null)
			{
				noneCommand = new OrderCommand(OrderType.None);
			}
			return noneCommand;
		}
	}
}
