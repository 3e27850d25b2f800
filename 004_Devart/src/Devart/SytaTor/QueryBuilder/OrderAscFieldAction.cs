using System;
using Devart.Diagram;
using OrderType = Devart.SytaTor.LanguageService.StatementExpressions.OrderType;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Represents an action that sets the current field ordering by ascending for field. Executing this action results
	/// to toggling between ordering states starting from NoOrder.
	/// </summary>
	internal class OrderAscFieldAction : AggregateAction
	{
		/// <summary>
		/// Creates a new instance of <b>OrderAscFieldAction</b>.
		/// </summary>
		/// <param name="controllerService">Controller's which this action will belong to. The <see cref="Action.ControllerService"/> property will be set to this value.</param>
		public OrderAscFieldAction(ControllerService controllerService)
			: base(controllerService)
		{
		}

		/// <summary>
		/// Name of the action.
		/// </summary>
		public override string Name
		{
			get
			{
				return Devart.SytaTor.QueryBuilderSR.ActionOrderAscending;
			}
		}

		/// <summary>
		/// Starts false, so until a caller sets it the action yields the no-order command rather
		/// than the ascending one.
		/// </summary>
		private bool turnOn;
		/// <summary>
		/// Option to control when to return a ordering toggle command (with Asc on) from GetAggregateCommand.
		/// </summary>
		/// <remarks>
		/// Value True means command with Asc on, value False means regular SetOrderCommand.
		/// </remarks>
		public bool TurnOn
		{
			get { return turnOn; }
			set { turnOn = value; }
		}

		/// <summary>
		/// Both commands are created lazily on first use and then reused, so every later call for
		/// the same state returns the same instance.
		/// </summary>
		Command orderAscCommand = null;
		Command noOrderCommand = null;

		/// <summary>
		/// Get next command for toggling between NoOrder, AscOnly,
		///  { SetOrderCommand(NoOrder) -> SetOrderCommand(AscOnly)  }
		/// </summary>
		protected override Command GetAggregateCommand()
		{
			// The result depends only on TurnOn at call time; nothing here flips it, so toggling
			// between the two states is up to the caller.
			if (TurnOn)
			{
				if (orderAscCommand == null)
				{
					orderAscCommand = new SetOrderCommand(OrderType.Asc);
				}
				return orderAscCommand;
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
