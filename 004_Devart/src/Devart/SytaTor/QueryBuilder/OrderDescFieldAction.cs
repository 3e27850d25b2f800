using System;
using Devart.Diagram;
using OrderType = Devart.SytaTor.LanguageService.StatementExpressions.OrderType;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Represents an action that sets the current field ordering by descending for field. Executing this action results
	/// to toggling between ordering states starting from NoOrder.
	/// </summary>
	internal class OrderDescFieldAction : AggregateAction
	{
		/// <summary>
		/// Creates a new instance of <b>OrderDescFieldAction</b>.
		/// </summary>
		/// <param name="controllerService">Controller's which this action will belong to. The <see cref="Action.ControllerService"/> property will be set to this value.</param>
		public OrderDescFieldAction(ControllerService controllerService)
			: base(controllerService)
		{
			// Unlike the ascending action, this one starts with TurnOn true, so by default it
			// yields the descending command.
			TurnOn = true;
		}

		/// <summary>
		/// Name of the action.
		/// </summary>
		public override string Name
		{
			get
			{
				return Devart.SytaTor.QueryBuilderSR.ActionOrderDescending;
			}
		}

		/// <summary>
		/// Option to control when to return a ordering toggle command (with Desc on) from GetAggregateCommand.
		/// </summary>
		/// <remarks>
		/// Value True means command with Desc on, value False means regular SetOrderCommand.
		/// </remarks>
		public bool TurnOn;

		/// <summary>
		/// Created lazily and cached, so repeated executions with the same TurnOn value return the
		/// same command instance.
		/// </summary>
		Command orderDescCommand = null;
		Command noOrderCommand = null;

		/// <summary>
		/// Get next command for toggling between NoOrder, DescOnly
		/// { SetOrderCommand(NoOrder) -> SetOrderCommand(DescOnly)  }
		/// </summary>
		protected override Command GetAggregateCommand()
		{
			if (TurnOn)
			{
				if (orderDescCommand == null)
				{
					orderDescCommand = new SetOrderCommand(OrderType.Desc);
				}
				return orderDescCommand;
			}
			else
			{
				if (noOrderCommand == null)
				{
					noOrderCommand = new SetOrderCommand(OrderType.None);
				}
				return noOrderCommand;
			}
		}
	}
}
