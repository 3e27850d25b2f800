using System;
using System.Linq;
using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// Puts a column of a table on the query diagram in the select list (its check box checked) or takes it out:
  /// the toggle command is made into the builder's action on the column's qualified name. Written from 004's
  /// field controller, which registers it beside its select and unselect actions.
  /// </summary>
  public class ToggleInSelectTransmitter : Transmitter
  {
    public ToggleInSelectTransmitter(Controller controller, ControllerService controllerService)
      : base(controller, controllerService)
    {
    }

    public override Type[] SupportedCommands()
    {
      return new[] { typeof(ToggleInSelectCommand) };
    }

    public override Type[] SupportedActions()
    {
      return new[] { typeof(SelectFieldAction), typeof(UnselectFieldAction) };
    }

    protected override ISelectStatementUndoUnit CreateStatementAction(Command command)
    {
      var field = (SelectFieldModel)Controller.Model;
      var table = (SimpleTableModel)field.Parent.Parent;
      var names = QueryBuilder.RootStatement.NameConverter;
      const ValidateOptions options = ValidateOptions.UseSquareBracketsWithoutCheckSpecial | ValidateOptions.AddEscapeSymbols;
      string name = names.Build(names.Validate(table.Identifier, options), field.IsAsterisk ? "*" : names.Validate(field.Name, options));
      if (((ToggleInSelectCommand)command).InSelect)
        return new Action<string>(ActionType.SelectField, null, name, QueryBuilder);
      SelectListItem item = QueryBuilder.CurrentSelectStatement.SelectList.FirstOrDefault(i => string.Equals(QueryBuilder.SqlGenerator.Generate(i, false), name, StringComparison.OrdinalIgnoreCase)); // the item as written (its text is cleared once it is analysed)
      return item == null ? null : new Action<string>(ActionType.RemoveFromSelectList, item, null, QueryBuilder);
    }
  }
}
