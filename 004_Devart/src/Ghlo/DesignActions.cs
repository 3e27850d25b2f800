/*
 * Aggregate actions that each give one command through GetAggregateCommand; the command is built
 * on the first request and the same cached instance is returned afterwards. The two order actions
 * choose between a direction-specific OrderCommand and a NoOrder one based on an active flag. The
 * select and unselect actions always yield an InSelectCommand set to true or false, and
 * FieldController's checkbox click picks between these two.
 */
using Devart.Diagram;
using System.Windows.Forms;
using Devart.SytaTor;

namespace Ghlo
{
    internal class OrderAscendingAction : AggregateAction
    {
        private Command orderCommand;
        private Command noOrderCommand;

        /// <summary>
        /// Defaults to false, so GetAggregateCommand returns the NoOrder command until
        /// SetActive(true) is called.
        /// </summary>
        private bool active;

        public OrderAscendingAction(ControllerService controllerService)
            : base(controllerService)
        {
        }

        public override string Name
        {
            get
            {
                return Devart.SytaTor.QueryBuilderSR.ActionOrderAscending;
            }
        }

        public bool IsActive()
        {
            return active;
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        /// <summary>
        /// Each of the two commands is cached in its own field, so toggling the flag switches
        /// between two stable instances instead of creating a new command on each call.
        /// </summary>
        protected override Command GetAggregateCommand()
        {
            if (IsActive())
            {
                if (orderCommand == null)
                {
                    orderCommand = new OrderCommand(Devart.SytaTor.OrderType.ByAscending);
                }
                return orderCommand;
            }
            else
            {
                if (noOrderCommand == null)
                {
                    noOrderCommand = new OrderCommand(OrderType.NoOrder);
                }
                return noOrderCommand;
            }
        }
    }

    internal class OrderDescendingAction : AggregateAction
    {
        public OrderDescendingAction(ControllerService controllerService)
            : base(controllerService)
        {
            // Unlike the ascending action, this one starts active, so its first command is
            // ByDescending unless Active is cleared first.
            Active = true;
        }

        public override string Name
        {
            get
            {
                return Devart.SytaTor.QueryBuilderSR.ActionOrderDescending;
            }
        }

        protected override Command GetAggregateCommand()
        {
            if (Active)
            {
                if (orderCommand == null)
                {
                    orderCommand = new OrderCommand(OrderType.ByDescending);
                }
                return orderCommand;
            }
            else
            {
                if (noOrderCommand == null)
                {
                    noOrderCommand = new OrderCommand(OrderType.NoOrder);
                }
                return noOrderCommand;
            }
        }

        /// <summary>
        /// Public field read on every GetAggregateCommand call; changing it decides which of the
        /// two cached commands is returned next.
        /// </summary>
        public bool Active;
        private Command orderCommand;
        private Command noOrderCommand;
    }

    internal class SelectFieldAction : AggregateAction
    {
        private Command command;

        public SelectFieldAction(ControllerService controllerService)
            : base(controllerService)
        {
        }

        public override string Name
        {
            get
            {
                return Devart.SytaTor.QueryBuilderSR.ActionSelectField;
            }
        }

        /// <summary>
        /// Created once per action instance with InSelect set to true, then reused for every later
        /// request.
        /// </summary>
        protected override Command GetAggregateCommand()
        {
            if (command == null)
            {
                command = new InSelectCommand(true);
            }
            return command;
        }
    }

    internal class UnselectFieldAction : AggregateAction
    {
        private Command command;

        public UnselectFieldAction(ControllerService controllerService)
            : base(controllerService)
        {
        }

        public override string Name
        {
            get
            {
                return Devart.SytaTor.QueryBuilderSR.ActionUnselectField;
            }
        }

        protected override Command GetAggregateCommand()
        {
            if (command == null)
            {
                command = new InSelectCommand(false);
            }
            return command;
        }
    }
}
