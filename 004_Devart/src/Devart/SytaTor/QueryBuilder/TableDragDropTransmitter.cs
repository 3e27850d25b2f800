/*
 * Adds dropped database objects to the query as tables. A single object id is pasted directly.
 * Otherwise the id of each object in the dropped list is collected, and all are pasted together.
 * The diagram update is ended in the finally block, including on the early false return.
 */
using Devart.Diagram;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
	public class TableDragDropTransmitter : Transmitter
	{
		public TableDragDropTransmitter(Controller controller, ControllerService controllerService) : base(controller, controllerService)
		{
		}

		public override bool Execute(Command command)
		{
			DiagramAdapter diagram = this.QueryBuilder.View;
			DragDropCommand cmd = command as DragDropCommand;

			if (cmd == null || !diagram.CanAcceptDataObject(cmd.DragEventArgs.Data)) return false;
			// The query builder takes focus only for data the diagram accepts.
			this.QueryBuilder.Focus();
			bool res = false;
			
			string table = cmd.DragEventArgs.Data.GetData("CF_DATA_OBJECT_ID") as string;
			diagram.BeginUpdate();
			try
			{
				if (null == table)
				{
					// Read before pasting, so aliases are refreshed only if the view was already
					// updating its meta statement.
					bool needUpdateAliases = this.QueryBuilder.View.MetaStatementUpdating;
					IList<IDataObject> tables = cmd.DragEventArgs.Data.GetData("CF_DATA_OBJECTS") as IList<IDataObject>;
					string[] tablesNames = new string[tables.Count];
					for (int i = 0; i < tables.Count; i++)
					{
						tablesNames[i] = tables[i].GetData("CF_DATA_OBJECT_ID") as string;
					}
					if (!this.QueryBuilder.View.PasteTables(tablesNames))
						return false;
					if (needUpdateAliases)
					{
						this.QueryBuilder.View.UpdateDialogTablesAliases(true);
					}
					res = true;
				}
				else
					res = this.QueryBuilder.View.PasteTable(table) != null;

			}
			finally 
			{
				diagram.EndUpdate();
			}

			return res;
		}

		protected override ISelectStatementUndoUnit CreateStatementAction(Command command)
		{
			return null;
		}

		public override Type[] SupportedCommands()
		{
			return new Type[] { typeof(DragDropCommand) };
		}
	}
}
