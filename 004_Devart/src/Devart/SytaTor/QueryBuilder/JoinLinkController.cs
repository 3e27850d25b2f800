/*
 * Controls one join link in the query-builder diagram. It registers its command handlers, swapping
 * the base select handler for a join-specific one, and builds a JoinLinkShape that asks this
 * controller for hint text. Each fill adds a center decoration for the join type and an arrow
 * decoration, both colored from the theme's link element. A double-click opens the current page at
 * the join's condition, or at the join itself when there is no condition.
 */
using System;
using System.Collections.Generic;

using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;
using AkRO;

namespace Devart.SytaTor.QueryBuilder
{
	public class JoinLinkController : LinkController
	{
		public JoinLinkController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		private LinkTheme GetLinkTheme()
		{
			// The `as` cast gives null when the theme element under the link type name is not a
			// LinkTheme.
			return ControllerService.ViewService.GetService<IDiagramTheme>().
				GetElement(DiagramThemeApplier.LinkTypeName) as LinkTheme;
		}

		protected override void RegisterCommandHandlers()
		{
			// These two transmitters are added before the base handlers, so they come earlier in
			// the handler list.
			CommandHandlers.Add(new DeleteTransmitter(this, ControllerService));
			CommandHandlers.Add(new LinkTransmitter(this, ControllerService));
			base.RegisterCommandHandlers();
			// Runs after base registration because it removes the first SelectCommand handler the
			// base added, leaving JoinLinkSelectCommandHandler below to handle selection.
			CommandHandlers.Remove(CommandHandlers.GetHandlers(typeof(SelectCommand))[0]);

			// add new command handlers
			CommandHandlers.Add(new JoinLinkSelectCommandHandler(this, base.ControllerService));
			CommandHandlers.Add(new JoinLinkCopyCommandHandler(this, base.ControllerService));
			CommandHandlers.Add(new SetJoinTypeTransmitter(this, base.ControllerService));
			// Handles only MouseDoubleClickCommand; its work is done by OnLinkDoubleClick,
			// attached below.
			AnonymousCommandHandler invokeHandler = new AnonymousCommandHandler(this, base.ControllerService, new Type[] { typeof(MouseDoubleClickCommand) }, null);
			CommandHandlers.Add(invokeHandler);
			invokeHandler.CommandExecute += new CommandExecuteEventHandler(OnLinkDoubleClick);
		}
		public override InteractionHandler GetInteractionHandler(Devart.Diagram.Command command)
		{
			LinkCommand cmd = command as LinkCommand;
			if (cmd != null)
			{
				// The command copies this link's data only when a model exists; the join
				// interaction handler is returned either way.
				if (Model != null)
					cmd.FillFrom(this);
				return new JoinLinkInteractionHandler(this, base.ControllerService, cmd);
			}
			else
				return base.GetInteractionHandler(command);
		}
		protected override void FillShape(Devart.Diagram.IShape shapeToFill)
		{
			base.FillShape(shapeToFill);
			JoinLinkModel model = (JoinLinkModel)Model;
			LinkShape shape = (LinkShape)shapeToFill;
			if (model != null)
			{
				// Rebuilds the center decoration when there is none or its join type differs from
				// the model's, so a join type change redraws the glyph.
				if (shape.CenterDecoration == null || (shape.CenterDecoration as JoinDecoration).JoinType != model.JoinType)
				{
					shape.CenterDecoration = new JoinDecoration(ControllerService.ViewService, model.JoinType);
					// Works on a clone so that setting LineJoin does not change the shape's own
					// pen.
					shape.CenterDecoration.Pen = (System.Drawing.Pen)shape.Pen.Clone();
					shape.CenterDecoration.Pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
					shape.CenterDecoration.Brush = ControllerService.ViewService.Palette.GetSolidBrush(this.GetLinkTheme().LineColor);
				}

				// The arrow is created once and kept on later fills.
				if (shape.InDecoration == null)
				{
					shape.InDecoration = new ArrowDecoration(ControllerService.ViewService);
					shape.InDecoration.Pen = (System.Drawing.Pen)shape.Pen.Clone();
					shape.InDecoration.Brush = ControllerService.ViewService.Palette.GetSolidBrush(this.GetLinkTheme().ArrowColor);
				}
				// Clears the hint text once both ends of the link are connected.
				if (model.InModel != null && model.OutModel != null)
          shape.HintText = null;
			}
		}
		protected override Devart.Diagram.IShape CreateShape()
		{
			JoinLinkShape shape = new JoinLinkShape(ControllerService.ViewService, this);
			shape.Pen = ControllerService.ViewService.Palette.CenteredPen;
			shape.HintRequested += new EventHandler<JoinLinkShapeEventArgs>(OnHintRequested);
			return shape;
		}

		private void OnHintRequested(object sender, JoinLinkShapeEventArgs e)
		{
			JoinLinkModel model = (JoinLinkModel)Model;
			e.Hint = model.JoinConditionAndType;
		}

		private void OnLinkDoubleClick(object sender, CommandExecuteEventArgs e)
		{
			JoinLinkModel model = (JoinLinkModel)Model;
			// Navigation falls back to the join expression when the join has no condition.
			LanguageService.StatementExpressions.Expression expression = model.Condition;
			if (expression == null)
				expression = model.Join;
			((ServiceProviderBase)ControllerService.ModelService).GetService<QueryBuilderControl>().CurrentPage.Navigate(expression);
		}
	}
}
