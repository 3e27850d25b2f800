/*
 * Defines aggregate actions, each of which maps to one diagram command: set ascending or
 * descending order, clear the order, add a field to the select list, remove one, or set a join
 * type. Each action overrides Name with a resource string and GetAggregateCommand with its
 * command. The order and select actions create their commands lazily and return the same instance
 * on later calls. SetJoinTypeAction builds a fresh command on every call from its public fields.
 */
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Diagram;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
    #region OrderAscendingAction

    internal class OrderAscendingAction : AggregateAction
    {
        #region Class Fields
        private Command ascendingCommand;
        private Command noOrderCommand;
        /// <summary>
        /// A bool defaults to false, so a new instance yields the no-order command until Set is
        /// assigned true.
        /// </summary>
        private bool isSet;

        #endregion

        public OrderAscendingAction( ControllerService controllerService ) : base( controllerService )
        {

        }

        #region Public Properties
        public bool Set
        {
            get { return isSet; }
            set { isSet = value; }
        }
        #endregion

        #region Overriden Members
        #region Public Properties
        public override string Name
        {
            get { return QueryBuilderSR.ActionOrderAscending; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Set true gives an Ascending command and false gives OrderType.None. Each is cached in
        /// its own field, so switching Set back and forth never recreates either one.
        /// </summary>
        protected override Command GetAggregateCommand()
        {
            if( Set )
            {
                if( ascendingCommand == null )
                    ascendingCommand = new SetOrderCommand( OrderType.Ascending );
                return ascendingCommand;
            }

            if( noOrderCommand == null )
                noOrderCommand = new SetOrderCommand( OrderType.None );
            return noOrderCommand;
        }
        #endregion
        #endregion
    }
    #endregion

    #region OrderDescendingAction

    internal class OrderDescendingAction : AggregateAction
    {
        #region Class Fields
        private Command descendingCommand;
        private Command noOrderCommand;
        /// <summary>
        /// Defaults to true, unlike the ascending action, so a fresh instance asks for descending
        /// order.
        /// </summary>
        public bool Set = true;

        #endregion

        public OrderDescendingAction( ControllerService controllerService ) : base( controllerService )
        {

        }

        #region Overriden Members
        #region Public Properties
        public override string Name
        {
            get { return QueryBuilderSR.ActionOrderDescending; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Same scheme as the ascending action: Set true gives Descending, false gives None, and
        /// each command is cached separately.
        /// </summary>
        protected override Command GetAggregateCommand()
        {
            if( Set )
            {
                if( descendingCommand == null )
                    descendingCommand = new SetOrderCommand( OrderType.Descending );
                return descendingCommand;
            }

            if( noOrderCommand == null )
                noOrderCommand = new SetOrderCommand( OrderType.None );
            return noOrderCommand;
        }
        #endregion
        #endregion
    }
    #endregion

    #region SelectFieldAction

    internal class SelectFieldAction : AggregateAction
    {
        #region Class Fields
        private Command selectCommand;

        #endregion

        public SelectFieldAction( ControllerService controllerService ) : base( controllerService )
        {

        }

        #region Overriden Members
        #region Public Properties
        public override string Name
        {
            get { return QueryBuilderSR.ActionSelectField; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// One ToggleInSelectCommand with true is created on first use and reused on every call.
        /// </summary>
        protected override Command GetAggregateCommand()
        {
            if( selectCommand == null )
                selectCommand = new ToggleInSelectCommand( true );
            return selectCommand;
        }
        #endregion
        #endregion
    }
    #endregion

    #region SetJoinTypeAction

    public class SetJoinTypeAction : AggregateAction
    {
        #region Class Fields
        /// <summary>
        /// Null unless assigned; it is passed unchanged into each SetJoinTypeCommand.
        /// </summary>
        public IList<JoinType> SupportedJoins = null;
        public JoinType JoinType = JoinType.InnerJoin;
        public bool Set = true;

        #endregion

        public SetJoinTypeAction( ControllerService controllerService ) : base( controllerService )
        {

        }

        #region Overriden Members
        #region Public Properties
        public override string Name
        {
            get { return QueryBuilderSR.ActionSetJoinType; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// No caching here, so changes to JoinType, SupportedJoins or Set between calls reach the
        /// next command.
        /// </summary>
        protected override Command GetAggregateCommand()
        {
            return new SetJoinTypeCommand( JoinType, SupportedJoins, Set );
        }
        #endregion
        #endregion
    }
    #endregion

    #region UnselectFieldAction

    internal class UnselectFieldAction : AggregateAction
    {
        #region Class Fields
        private Command unselectCommand;

        #endregion

        public UnselectFieldAction( ControllerService controllerService ) : base( controllerService )
        {

        }

        #region Overriden Members
        #region Public Properties
        public override string Name
        {
            get { return QueryBuilderSR.ActionUnselectField; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Mirrors SelectFieldAction, but with false, and its cached command is kept separately.
        /// </summary>
        protected override Command GetAggregateCommand()
        {
            if( unselectCommand == null )
                unselectCommand = new ToggleInSelectCommand( false );
            return unselectCommand;
        }
        #endregion
        #endregion
    }
    #endregion
}
