/*
 * Root controller of the query-builder canvas. It adds an export-to-image action, replaces the
 * base add-child handler with a query-builder one, and adds handlers and transmitters for dragging
 * tables onto the canvas and for paste.
 */
using System;
using System.Collections.Generic;

using Devart.Diagram;


namespace Devart.SytaTor.QueryBuilder
{
	public class QBRootController : FreeFormRootController
	{
		public QBRootController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
			this.RegisterAdditionalActions(new System.Type[] { typeof(ExportToImageAction) });
		}

		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			// Must follow base registration, since it removes the first AddChildCommand handler
			// the base added so QBAddChildCommandHandler takes its place.
			CommandHandlers.Remove(
				CommandHandlers.GetHandlers(typeof(AddChildCommand))[0]);

			CommandHandlers.Add(new QBAddChildCommandHandler(this, base.ControllerService));
			CommandHandlers.Add(new TableDragDropCommandHandler(this, base.ControllerService));
			CommandHandlers.Add(new TableDragDropTransmitter(this, base.ControllerService));

			CommandHandlers.Add(new PasteCommandHandler(this, base.ControllerService));
			CommandHandlers.Add(new PasteTransmitter(this, base.ControllerService));
		}
	}
}
