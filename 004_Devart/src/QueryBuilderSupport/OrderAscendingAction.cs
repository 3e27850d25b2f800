using Devart.Diagram;
using Devart.SytaTor;

namespace QueryBuilderSupport
{
	/// <summary>
	/// Toggle action for ascending sort: when Checked it issues an ascending order command,
	/// otherwise one that clears the sort.
	/// </summary>
	internal class OrderAscendingAction : AggregateAction
	{
		private Command ascendingCommand;

		private Command noneCommand;

		private bool isChecked;

		public override string Name => QueryBuilderSR.ActionOrderAscending;

		public OrderAscendingAction(ControllerService controllerService)
			: base(controllerService)
		{
		}

		public bool Checked
		{
			get
			{
				return isChecked;
			}
			set
			{
				isChecked = value;
			}
		}

		/// <summary>
		/// Commands are created once per state and reused on later calls.
		/// </summary>
		protected override Command GetAggregateCommand()
		{
			if (Checked)
			{
				if (ascendingCommand == null)
				{
					ascendingCommand = new OrderCommand(OrderType.Ascending);
				}
				return ascendingCommand;
			}
			if (noneCommand == null)
			{
				noneCommand = new OrderCommand(OrderType.None);
			}
			return noneCommand;
		}
	}
}
