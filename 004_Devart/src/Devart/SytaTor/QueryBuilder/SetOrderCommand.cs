using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Represents a command that sets ordering type for field.
	/// </summary>
	internal class SetOrderCommand : Command
	{
		readonly OrderType order;

		/// <summary>
		/// Creates a new instance of <b>SetOrderCommand</b>.
		/// </summary>
		public SetOrderCommand(OrderType order)
		{
			// The value is fixed at construction, so cached instances always carry the same order.
			this.order = order;
		}

		/// <summary>
		/// Ordering type for field that will be set.
		/// </summary>
		public OrderType Order
		{
			get { return order; }
		}
	}
}
