using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// Makes a command of the query builder's diagram into a change of the statement: a subclass makes the statement
  /// action for the command (CreateStatementAction) and the builder does it, so that its undo manager keeps it.
  /// Written from 004's transmitters (delete, link, join type, order, text, drag and drop).
  /// </summary>
  public abstract class Transmitter : CommandHandler
  {
    protected Transmitter(Controller controller, ControllerService controllerService)
      : base(controller, controllerService)
    {
    }

    /// <summary>The builder whose statement the diagram shows (the diagram's model service holds it).</summary>
    public QueryBuilderControl QueryBuilder
    {
      get { return ControllerService.ModelService.GetService(typeof(QueryBuilderControl)) as QueryBuilderControl; }
    }

    /// <summary>Whether the command is to change the statement now (false: the command is left to the other handlers).</summary>
    public virtual bool IsRequired
    {
      get { return true; }
    }

    protected abstract ISelectStatementUndoUnit CreateStatementAction(Command command);

    public override bool Execute(Command command)
    {
      return IsRequired && InternalExecute(command);
    }

    /// <summary>Does the command's change (by default the statement action that CreateStatementAction makes).</summary>
    protected virtual bool InternalExecute(Command command)
    {
      ISelectStatementUndoUnit action = CreateStatementAction(command);
      if (action == null)
        return false;
      QueryBuilder.DoAction(action);
      return true;
    }
  }
}
