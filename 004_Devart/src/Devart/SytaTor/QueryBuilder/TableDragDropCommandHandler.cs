/*
 * Lets the query diagram accept dragged data objects as tables. While dragging, DisplayResponse
 * shows a copy effect only for data the view can accept. On drop, Execute places a new table model
 * at the drop point and hands it to the view.
 */
using System;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Command = Devart.Diagram.Command;
using CommandHandler = Devart.Diagram.CommandHandler;

namespace Devart.SytaTor.QueryBuilder
{
	public class TableDragDropCommandHandler : CommandHandler
	{
		public TableDragDropCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		internal DiagramAdapter View
		{
			// Resolves the query builder control through the model service on every access.
			get { return (ControllerService.ModelService.GetService(typeof (QueryBuilderControl)) as QueryBuilderControl).View; }
		}

		public override void DisplayResponse(Command command)
		{
			DragDropCommand dragDropCommand = command as DragDropCommand;
			if (dragDropCommand != null)
			{
				dragDropCommand.DragEventArgs.Effect = IsSupportedDragData(dragDropCommand.DragEventArgs.Data)
				                                       	? DragDropEffects.Copy
				                                       	: DragDropEffects.None;
			}
			base.DisplayResponse(command);
		}

		public override bool Execute(Command command)
		{
			// Only a drop carrying the single object id format is handled here; any other command
			// or data returns false.
			if (command is DragDropCommand && ((DragDropCommand)command).DragEventArgs.Data.GetDataPresent("CF_DATA_OBJECT_ID"))
			{
				SimpleTableModel table = View.FieldAdapter.CreateTableModel();
				table.Location = ((DragDropCommand)command).Location;
				View.SetDropTable(table);
				return true;
			}
			return false;
		}

		public override Type[] SupportedCommands()
		{
			return new Type[] { typeof(DragDropCommand) };
		}

		bool IsSupportedDragData(IDataObject dataObject)
		{
			return View.CanAcceptDataObject(dataObject);
		}
	}
}
