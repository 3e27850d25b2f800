/*
 * Aggregate action whose command orders descending or, once IsDescending is cleared, ascending.
 * One OrderCommand per direction is created on first request and reused afterwards, so toggling
 * IsDescending switches between two cached instances. The name is the descending-order label
 * whatever IsDescending holds.
 */
namespace OrderingActions {
    using Devart.SytaTor;
    using Devart.Diagram;
    using PUFBNTjNn6egR4KxBsw;

    internal class DescendingOrderAction : AggregateAction {
        private Command orderDescendingCommand;
        private Command orderAscendingCommand;
        
        public bool IsDescending;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DescendingOrderAction(ControllerService controllerService) : base(controllerService) {
            // Descending is the default; callers clear this public field to get the ascending
            // command from GetAggregateCommand.
            this.IsDescending = true;
        }

        public override string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return Devart.SytaTor.QueryBuilderSR.ActionOrderDescending;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Command GetAggregateCommand() {
            if (IsDescending) {
                if (orderDescendingCommand == null) {
                    orderDescendingCommand = new OrderCommand(OrderType.Descending);
                }
                return orderDescendingCommand;
            }
            if (orderAscendingCommand == null) {
                orderAscendingCommand = new OrderCommand(OrderType.Ascending);
            }
            return orderAscendingCommand;
        }
    }
}
