/*
 * Controls a link between two operation nodes in the profiler diagram. CreateShape builds an
 * animated shape for real-time links and a plain one otherwise. UpdatePenOfShape sets the pen
 * width from rows or data size, makes the line dotted for zero active time or early cancellation,
 * and colours it when actual and estimated rows differ. Line-width and cost-type changes from
 * ProfilerService redo the pen and move the link's comment. Deleting the model drops both
 * subscriptions and disposes an animated shape. Animation start and stop reach the shape only for
 * real-time links.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Devart.Common;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.Diagram;
using Command = Devart.Diagram.Command;
using EventArgs = Devart.Shell.EventArgs<Devart.SytaTor.SqlServer.Profiler.LineWidthTypeState>;


namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class OperationLinkController : LinkController
	{
		/// <summary>
		/// Assigned only in CreateShape. The animation methods cast it to AnimatedLinkShape, which
		/// matches because real-time links always get that type there.
		/// </summary>
		private LinkShape shape;
		private LineWidthTypeState lineWidthState;

		public OperationLinkController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
			var typeSerivce = controllerService.GetService<ProfilerService>();
			this.lineWidthState = typeSerivce.LineWidthType;
			typeSerivce.LineWidthTypeChanged += this.OnUpdateLineWidthes;
			typeSerivce.CostTypeChanged += this.OnCostTypeChanged;
		}

		private OperationLinkModel LinkModel
		{
			get
			{
				return (OperationLinkModel)this.Model;
			}
		}
		
		private OperationModel OperationInModel
		{
			get
			{
				if (this.LinkModel != null)
				{
					return this.LinkModel.InModel as OperationModel;
				}
				return null;
			}
		}

		/// <summary>
		/// Requires CreateShape to have run first, because shape is null until then.
		/// </summary>
		public void StartAnimation()
		{
			if (LinkModel.RealTime)
			{
				((AnimatedLinkShape)this.shape).StartAnimation();
			}
		}

		public void StopAnimation()
		{
			if (LinkModel.RealTime)
			{
				AnimatedLinkShape animatedShape = (AnimatedLinkShape)this.shape;
				if (animatedShape.State != AnimatedLinkStates.Stopped)
				{
					animatedShape.StopAnimation();
				}
			}
		}

		/// <summary>
		/// Does nothing until the target operation and the shape exist. A horizontal link, whose in
		/// and out points share a Y, gets offset -10, and any other link gets +10.
		/// </summary>
		public void LayoutLinkComment()
		{
			if (this.OperationInModel == null || this.shape == null)
			{
				return;
			}

			CommentModel commentModel;
			if (this.OperationInModel.TryGetComment(CommentType.Link, out commentModel))
			{
				if (!this.shape.InPoint.IsEmpty || !this.shape.OutPoint.IsEmpty)
				{
					OperationLinkCommentController controller = (OperationLinkCommentController)base.ControllerService.GetControllerForModel(commentModel);
					if (this.shape.InPoint.Y == this.shape.OutPoint.Y)
					{
						controller.LayoutComment(-10);
					}
					else
					{
						controller.LayoutComment(10);
					}
				}
			}
		}

		/// <summary>
		/// When the mouse enters the link, its model's tooltip is shown and the command still goes
		/// through normal handling.
		/// </summary>
		public override bool Execute(Command command)
		{
			if (command is MouseEnterCommand)
			{
				((ServiceProviderBase)base.ControllerService).GetService<ProfilerDiagramToolTipService>().ShowModelTooltip(new DiagramHintEventArgs(base.Model));
			}
			return base.Execute(command);
		}

		/// <summary>
		/// Disposing the animated shape stops its timer. Unsubscribing keeps the service from
		/// calling into a deleted link.
		/// </summary>
		protected override void ModelDeleting(object sender, System.EventArgs e)
		{
			if (this.LinkModel.RealTime)
			{
				Devart.Shell.ObjectExtensions.TryDispose(shape);
			}
			ProfilerService profilerService = ((ServiceProviderBase)base.ControllerService).GetService<ProfilerService>();
			profilerService.LineWidthTypeChanged -= this.OnUpdateLineWidthes;
			profilerService.CostTypeChanged -= this.OnCostTypeChanged;
			base.ModelDeleting(sender, e);
		}

		/// <summary>
		/// StaticLinkSelectCommandHandler replaces the default selection, and deletion is removed.
		/// </summary>
		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			base.CommandHandlers.RemoveAll<SelectCommand>();
			base.CommandHandlers.RemoveAll<DeleteCommand>();
			base.CommandHandlers.Add(new StaticLinkSelectCommandHandler(this, base.ControllerService));
		}

		protected override IShape CreateShape()
		{
			this.shape = this.LinkModel.RealTime 
				? new AnimatedLinkShape(this.ControllerService.Diagram.ViewService, this) 
				: new LinkShape(this.ControllerService.Diagram.ViewService, this);
			this.UpdatePenOfShape(shape);
			// A link joined at both ends gets no hint text.
			if (this.LinkModel.InModel != null && this.LinkModel.OutModel != null)
			{
				shape.HintText = null;
			}
			return shape;
		}

		/// <summary>
		/// Base filling runs first, then the pen is reapplied to the stored shape.
		/// </summary>
		protected override void FillShape(IShape shapeToFill)
		{
			base.FillShape(shapeToFill);
			UpdatePenOfShape(shape);
		}

		/// <summary>
		/// Width starts at 2. Otherwise it is the base-20 log of rows or data size, rounded and
		/// kept at 2 or more. 8000 rows give 3 and 100 rows give 2. A zero value next to a nonzero
		/// one gives negative infinity, so the width stays 2.
		/// </summary>
		private void UpdatePenOfShape(LinkShape shape)
		{

			Int32 penWidth = 2;

			bool IsParallel;
			bool LiveCanceled;
			double? ProgressValue = default(Nullable<double>);

			if (OperationInModel == null) {
				LiveCanceled = IsParallel = false;
			} else {
				var ActiveTime = OperationInModel.ActiveTime;

				// A null active time also counts as active; only exactly zero marks the operation
				// inactive.
				IsParallel = ActiveTime == null
					|| (ActiveTime != TimeSpan.Zero);
				LiveCanceled = OperationInModel.LiveCanceled;
				ProgressValue = OperationInModel.ExecutionProgress;
			}

			if (OperationInModel != null)
			{
				RelOperationViewModel relOperation = OperationInModel.BaseModel as RelOperationViewModel;
				UInt64 rows;
				double computeValue;
				if (relOperation == null || !relOperation.HasActualRows)
				{
					rows = OperationInModel.BaseModel.EstRows;
					computeValue = OperationInModel.BaseModel.EstDataSize;
				}
				else
				{
					rows = relOperation.ActualRows;
					computeValue = relOperation.ActualDatafowSize;
				}
				if (computeValue != 0 || rows != 0)
				{
					// The mode is read from the link model here, replacing any value stored from
					// the change event.
					this.lineWidthState = this.LinkModel.LineWidthState;
					penWidth = Convert.ToInt32(Math.Max(Math.Round(Math.Log(this.lineWidthState == LineWidthTypeState.LineWidthRows ? rows : computeValue, 20)), 2));
				}
			}
			
			ProfilerSkin skin = ((ServiceProviderBase)base.ControllerService.Diagram.ViewService).GetService<ProfilerSkin>();

			// Real-time links are never dotted. Other links are dotted when active time is zero,
			// or when the operation was cancelled before progress reached 1.
			bool dotted = !this.LinkModel.RealTime && (!IsParallel || (LiveCanceled && (ProgressValue == null || ProgressValue < 1)));

			// The pen is rebuilt only when its colour, width or dash style no longer matches.
			if (shape.Pen.Color != skin.LinkColor || shape.Pen.Width != penWidth || (shape.Pen.DashStyle == DashStyle.Dot) != dotted)
			{
				if (this.LinkModel.RealTime)
				{
					// Cloned so that the animated shape's in-place dash changes do not alter the
					// pen the skin returned.
					shape.Pen = (Pen)skin.GetLinkPen(penWidth).Clone();
				}
				else if (IsParallel) {
					
					// Uses the same condition as dotted; the clone takes the dot style without
					// touching the skin's pen.
					if (LiveCanceled && (ProgressValue == null || ProgressValue < 1)) {
						shape.Pen = (Pen)skin.GetLinkPen(penWidth).Clone();
						shape.Pen.DashStyle = DashStyle.Dot;
						shape.Pen.DashCap = DashCap.Round;
					} else {
						shape.Pen = skin.GetLinkPen(penWidth);
					}
				}
				else
				{
					shape.Pen = (Pen)skin.GetLinkPen(penWidth).Clone();
					shape.Pen.DashStyle = DashStyle.Dot;
					shape.Pen.DashCap = DashCap.Round;
				}
				shape.Pen.Color = skin.LinkColor;
			}

			Color estColor;
			// When ProfilerUtils reports a gap between actual and estimated rows, a clone of the
			// pen takes the colour it returns.
			if (OperationInModel != null && ProfilerUtils.IsDifferenceBetweenActualAndEstRows(this.OperationInModel.BaseModel, out estColor))
			{
				Pen pen = shape.Pen;
				pen = (Pen)pen.Clone();
				pen.Color = estColor;
				shape.Pen = pen;
			}

			// Every call ends by putting an arrow anchor at the pen's start.
			shape.Pen.StartCap = LineCap.ArrowAnchor;
		}

		/// <summary>
		/// Redoes the pen, then re-centres the comment.
		/// </summary>
		private void OnUpdateLineWidthes(object sender, EventArgs e)
		{
			this.lineWidthState = e.Value;
			if (this.shape != null)
			{
				this.UpdatePenOfShape(this.shape);
			}
			this.LayoutLinkComment();
		}

		private void OnCostTypeChanged(object sender, Shell.EventArgs<CostTypeState> e)
		{
			this.LayoutLinkComment();
		}
	}
}
