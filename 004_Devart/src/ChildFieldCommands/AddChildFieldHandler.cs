/*
 * Narrows add-child handling to field children: a command is accepted only when the base handler
 * accepts it and its child implements IFieldModel.
 */
using Devart.SytaTor.QueryBuilder;
using Devart.Diagram;
using System.Runtime.CompilerServices;

namespace ChildFieldCommands
{
  internal class AddChildFieldHandler : AddChildCommandHandler
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AddChildFieldHandler(Controller controller, ControllerService service)
      : base(controller, service)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool IsCommandSupported(Command command)
    {
      // The cast to AddChildCommand runs only after the base check succeeds.
      if (base.IsCommandSupported(command))
        return ((AddChildCommand) command).Child is IFieldModel;
      else
        return false;
    }
  }
}
