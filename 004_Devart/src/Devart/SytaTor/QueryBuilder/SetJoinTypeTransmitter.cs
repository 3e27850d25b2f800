/*
 * Turns a join-type command on a join link into an undoable action on the link's join. When the
 * command sets a type, that type is merged into the link's current type, limited to the command's
 * supported joins. Otherwise it is subtracted, and the result replaces the join's type.
 */
using System;
using System.Linq;
using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	public class SetJoinTypeTransmitter : Transmitter
	{
		public SetJoinTypeTransmitter(Controller controller, ControllerService controllerService) : base(controller, controllerService)
		{
		}

		public override Type[] SupportedCommands()
		{
			return new []{ typeof(SetJoinTypeCommand) };
		}

		public override Type[] SupportedActions()
		{
			return new[] { typeof(SetJoinTypeAction) };
		}

		protected override ISelectStatementUndoUnit CreateStatementAction(Command command)
		{
			SetJoinTypeCommand cmd = (SetJoinTypeCommand) command;
			JoinLinkModel linkModel = Controller.Model as JoinLinkModel;

			JoinType newJoinType = cmd.JoinType;
			JoinType joinType = linkModel.JoinType;
			joinType = !cmd.Set ? QueryBuilderSupport.JoinTypeHelper.Subtract(joinType, newJoinType) : QueryBuilderSupport.JoinTypeHelper.Merge(joinType, newJoinType, cmd.SupportedJoins);

			return new Action<JoinType>(ActionType.SetJoinType, linkModel.Join, joinType, QueryBuilder);
		}
	}
}
