/*
 * Renames a table on the query diagram by setting the text of its FROM item. IsCommandSupported
 * first validates the new text against the statement. CreateStatementAction then builds an
 * undoable set-value action on the item found by the table's current identifier. Execute wraps the
 * base execution in a diagram update.
 */
using System;
using Devart.Diagram;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
	public class SetTextTransmitter : Transmitter
	{
		public SetTextTransmitter(Controller controller, ControllerService controllerService) : base(controller, controllerService)
		{
		}

		public override Type[] SupportedCommands()
		{
			return new[] { typeof(SetTextCommand) };
		}

		public override bool IsRequired
		{
			get { return true; }
		}

		public override bool IsCommandSupported(Command command)
		{
			SelectTableModel table = (SelectTableModel)Controller.Model;
			var setTextCommand = command as SetTextCommand;
			if (setTextCommand != null)
			{
				try
				{
					// A validation failure arrives as a MessageException; the last argument is
					// false only for derived tables.
					QueryBuilder.CurrentSelectStatement.CheckFromListItem(setTextCommand.Text, null, table.TableType != TableSourceType.Derived);
				}
				catch (MessageException ex)
				{
					string id = table.Identifier;

                    // The command is marked denied and the reason shown only when the text really
                    // changes and the current identifier is still in the FROM list; in every
                    // failure case the command is reported as unsupported.
                    if (setTextCommand.Text != id && QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(id) != null)
                    {
                        setTextCommand.Denied = true;
                        ServiceManager.StatusBar.SetText(ex.Message, true);
                    }
					return false;
				}
            }

			return base.IsCommandSupported(command);
		}

		public override Type[] SupportedActions()
		{
			return new[] {typeof(EditAction)};
		}

		public override bool Execute(Command command)
		{
            QueryBuilder.View.BeginUpdate();
			var res = base.Execute(command);
			QueryBuilder.View.EndUpdate();
			return res;
		}

		protected override ISelectStatementUndoUnit CreateStatementAction(Command command)
		{
			SelectTableModel tableModel = Controller.Model as SelectTableModel;
			// The FROM item is located by the identifier the table holds before the new text is
			// applied.
			Expression selectedItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(tableModel.Identifier);
			if (selectedItem == null)
			{
				throw new TableNotFoundException(tableModel.Identifier);
			}
			return new Action<string>(ActionType.SetValue, selectedItem, (command as SetTextCommand).Text, QueryBuilder);
		}
	}
}
