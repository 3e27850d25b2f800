/*
 * Immutable carrier of an OrderType, which the order actions create as ByAscending, ByDescending
 * or NoOrder; the private setter keeps the order fixed after construction.
 */
using Devart.Diagram;
using System.Windows.Forms;
using Devart.SytaTor;

namespace Ghlo
{
    internal class OrderCommand : Command
    {
        private OrderType order;

        public OrderCommand(OrderType order)
        {
            Order = order;
        }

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
    }
}
