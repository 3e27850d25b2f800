/*
 * Handles a paste onto a table on the query diagram. If every pasted model can be added to the
 * table's field list, the models become fields and are selected. Otherwise the paste goes to the
 * parent controller. A table claims paste commands its parent rejects only when it is a stored
 * select result.
 */
using System;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
    public class TablePasteCommandHandler : PasteCommandHandler
	{
		public TablePasteCommandHandler(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		SimpleTableModel SimpleTable
		{
			get { return (SimpleTableModel) Controller.Model; }
		}

		public override bool Execute(Command command)
		{
			ClipboardPasteCommand pasteCommand = command as ClipboardPasteCommand;

			if (pasteCommand == null)  return false;
			if (CanPasteToFields(pasteCommand))
			{
				// A selected field controller receives the fields; otherwise the controller of the
				// table's fields model does.
				Controller fieldsController = ControllerService.SelectionService.PrimarySelection is SelectFieldController
	                                          	? ControllerService.SelectionService.PrimarySelection
	                                          	: ControllerService.GetControllerForModel(SimpleTable.FieldsModel);

				// Array.TrueForAll stops at the first model whose add fails, so later models are
				// not added and the result is false.
				bool pasteToFields = Array.TrueForAll(pasteCommand.Models,
					                                  current =>
					                                  fieldsController.Execute(new AddChildCommand(current, true)));
				if (pasteToFields)
				{
					// Selection is synced to the operation service only after every model was
					// added.
					SelectHelper.SelectInsertedModels(ControllerService, pasteCommand.Models);
					ControllerService.ModelService.OperationService.SetSelections(ControllerService.SelectionService.
						                                                              ModelSelections);
				}
				
				return pasteToFields;
			}
			else
				return Controller.Parent.Execute(command);
		}

		public override  bool IsCommandSupported(Command command)
		{
			// The parent controller gets the first chance to support the command.
			bool handled = Controller.Parent.IsCommandSupported(command);
			if (!handled && SimpleTable.TableType == TableSourceType.StoredSelectResult)
			{
				ClipboardPasteCommand pasteCommand = command as ClipboardPasteCommand;
				if (pasteCommand != null)
					handled = CanPasteToFields(pasteCommand);
			}
			return handled;
		}

		private bool CanPasteToFields(ClipboardPasteCommand pasteCommand)
		{
			// Checks against the fields model controller, even when Execute later adds to a
			// selected field controller.
			Controller fieldsController = ControllerService.GetControllerForModel(SimpleTable.FieldsModel);
			return Array.TrueForAll(pasteCommand.Models,
				                    current => fieldsController.IsCommandSupported(new AddChildCommand(current, true)));
		}
	}
}
