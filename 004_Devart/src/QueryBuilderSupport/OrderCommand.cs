using Devart.Diagram;
using Devart.SytaTor;

namespace QueryBuilderSupport
{
	/// <summary>
	/// Immutable carrier for the requested sort direction.
	/// </summary>
	internal class OrderCommand : Command
	{
		private OrderType order;

		public OrderType Order
		{
			get
			{
				return order;
			}
			private set
			{
				order = value;
			}
		}

		public OrderCommand(OrderType orderType)
		{
			Order = orderType;
		}
	}
}
