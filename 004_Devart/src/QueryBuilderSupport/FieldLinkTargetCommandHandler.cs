using Devart.Diagram;
using System;

namespace QueryBuilderSupport
{
	internal class FieldLinkTargetCommandHandler : CommandHandler
	{
		public FieldLinkTargetCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		public override Type[] SupportedCommands()
		{
			return new Type[1]
			{
				typeof(nip)
			};
		}

		/// <summary>
		/// Assumes the command is an nip; the field takes the state of the field returned by Eif.
		/// </summary>
		protected override Operation CreateOperation(Command command)
		{
			nip linkTargetCommand = command as nip;
			return new FieldAssignOperation(base.Controller.Model, linkTargetCommand.Eif());
		}
	}
}
