/*
 * Handles FieldCommand by building a FieldAssignOperation on the controller's model from the field
 * that the command's CLfWTrwUwd returns, so the assignment can run and be undone as an operation.
 */
using FieldOperations;
using C3hMfTyAwmd1cRH02cv;
using Devart.Diagram;
using System;
using System.Runtime.CompilerServices;

namespace CommandOperations
{
  internal class FieldOperationHandler : CommandHandler
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FieldOperationHandler(Controller controller, ControllerService service)
      : base(controller, service)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override System.Type[] SupportedCommands()
    {
      // Declares FieldCommand as the single command type handled here.
      return new System.Type[1] { typeof (FieldCommand) };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Operation CreateOperation(Command command)
    {
      FieldCommand fieldCommand = command as FieldCommand;
      return (Operation) new FieldAssignOperation(this.Controller.Model, fieldCommand.CLfWTrwUwd());
    }
  }
}
