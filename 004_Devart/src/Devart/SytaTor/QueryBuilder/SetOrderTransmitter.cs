/*
 * Builds an undoable ORDER BY action for a field of a table on the diagram. The table identifier
 * comes from the grandparent controller's model, and its FROM item is looked up by alias. The
 * column whose statement name matches the field becomes the reference of the order expression.
 */
using System;
using System.Linq;
using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Expression=Devart.SytaTor.LanguageService.StatementExpressions.Expression;

namespace Devart.SytaTor.QueryBuilder
{
	public class SetOrderTransmitter : Transmitter
	{
		public SetOrderTransmitter(Controller controller, ControllerService controllerService) : base(controller, controllerService)
		{
		}

		/// <summary>
		/// Adds nothing to the base Execute.
		/// </summary>
		public override bool Execute(Command command)
		{
			return base.Execute(command);
		}

		public override System.Type[] SupportedCommands()
		{
			return new[] { typeof(SetOrderCommand) };
		}

		public override Type[] SupportedActions()
		{
			return new []{typeof(OrderAscFieldAction), typeof(OrderDescFieldAction)};
		}

		protected override ISelectStatementUndoUnit CreateStatementAction(Command command)
		{
			var sourceTable = (Controller.Parent.Parent.Model as SelectTableModel).Identifier;
			var columnName = (Controller.Model as SelectFieldModel).Name;
			Expression order = new Expression();

			FromListItem fromItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(sourceTable);
			if (fromItem == null)
				throw new TableNotFoundException(sourceTable);

			order.ParentExpression = fromItem;

			// The loop has no break, so if several columns share the field's name the last one
			// wins; with no match, Reference is left unset.
			foreach (var column in fromItem.Columns)
			{
				if (QueryBuilder.CurrentSelectStatement.GetName(column) == columnName)
					order.Reference = column;
			}

			// The sort direction comes from the command.
			return new Action<OrderType>(ActionType.AddToOrder, order, ((SetOrderCommand)command).Order, QueryBuilder);
		}
	}
}
