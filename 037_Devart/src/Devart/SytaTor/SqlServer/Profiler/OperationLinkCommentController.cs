/*
 * Keeps the label on an operation's link in step with the profiler's line-width mode. The label
 * shows a row count or a data size, using actual figures when the operation has them and estimates
 * otherwise. The constructor styles the comment, sets its caption and subscribes to
 * ProfilerService's mode change, which rewrites the caption; ModelDeleting removes that
 * subscription. LayoutComment places the label, and the public UpdateCaption overload sets the
 * caption from a supplied row count.
 */
using System;
using System.Drawing;
using System.Globalization;
using Devart.Common;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class OperationLinkCommentController : CommentController
	{
		private CommentModel commentModel;
		private OperationModel holderModel;
		private Devart.Diagram.Diagram diagram;
		private LineWidthTypeState lineWidthState;

		public OperationLinkCommentController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
			var typeSerivce = controllerService.GetService<ProfilerService>();
			this.lineWidthState = typeSerivce.LineWidthType;
			typeSerivce.LineWidthTypeChanged += this.profilerTypeService_UpdateLineWidthes;
			this.commentModel = (CommentModel)base.Model;
			this.holderModel = (OperationModel)this.commentModel.HolderModel;
			this.diagram = controllerService.Diagram;
			this.InitializeModel();
		}

		/// <summary>
		/// Centres the label horizontally by shifting it left by half its measured text width, and
		/// places it offsetY below the holder's vertical middle. Text 40 wide, a holder 30 high and
		/// offsetY -10 give the offset (-20, 5).
		/// </summary>
		public void LayoutComment(int offsetY)
		{
			double width = this.diagram.ControllerService.ViewService.FontHelper.MeasureString(this.commentModel.Text, this.commentModel.Font, StringFormat.GenericDefault).Width.ToFloat(this.diagram.ControllerService.MeasureConverter);
			this.commentModel.CommentOffset = new PointD((-width) / 2, (this.holderModel.Size.HeightValue / 2) + offsetY, new PixelUnit());
		}

		/// <summary>
		/// Removes select, delete, move and focus handling so the label cannot be picked, removed
		/// or dragged on its own.
		/// </summary>
		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			base.CommandHandlers.RemoveAll<SelectCommand>();
			base.CommandHandlers.RemoveAll<DeleteCommand>();
			base.CommandHandlers.RemoveAll<MoveCommand>();
			base.CommandHandlers.RemoveAll<FocusCommand>();
		}

		/// <summary>
		/// Unsubscribing first stops the service from rewriting the caption of a deleted comment.
		/// </summary>
		protected override void ModelDeleting(object sender, EventArgs e)
		{
			((ServiceProviderBase)base.ControllerService).GetService<ProfilerService>().LineWidthTypeChanged -= this.profilerTypeService_UpdateLineWidthes;
			base.ModelDeleting(sender, e);
		}

		private void profilerTypeService_UpdateLineWidthes(object sender, Devart.Shell.EventArgs<LineWidthTypeState> e)
		{
			this.lineWidthState = e.Value;
			this.UpdateCaption();
		}

		/// <summary>
		/// The transparent colour leaves only the text visible.
		/// </summary>
		private void InitializeModel()
		{
			ProfilerSkin skin = ((ServiceProviderBase)this.diagram.ViewService).GetService<ProfilerSkin>();
			this.commentModel.Color = Color.Transparent;
			this.commentModel.Font = skin.ItemFont;
			this.UpdateCaption();
		}

		/// <summary>
		/// N0 with the invariant culture groups thousands with commas, so 1234567 shows as
		/// 1,234,567. Operations that are not RelOperationViewModel use the base model's estimates.
		/// A mode other than the two handled leaves the text unchanged.
		/// </summary>
		private void UpdateCaption()
		{
			RelOperationViewModel relOperation = this.holderModel.BaseModel as RelOperationViewModel;
			switch (this.lineWidthState)
			{
				case LineWidthTypeState.LineWidthRows:
					if (relOperation == null)
					{
						this.commentModel.Text = string.Format(CultureInfo.InvariantCulture, "{0:N0}", this.holderModel.BaseModel.EstRows);
					}
					else
					{
						if (relOperation.HasActualRows)
						{
							this.commentModel.Text = string.Format(CultureInfo.InvariantCulture, "{0:N0}", relOperation.ActualRows);
						}
						else
						{
							this.commentModel.Text = string.Format(CultureInfo.InvariantCulture, "{0:N0}", relOperation.EstRows);
						}
					}
					break;
				case LineWidthTypeState.LineWidthDataSize:
					double value = 0;
					if (relOperation == null)
					{
						value = this.holderModel.BaseModel.EstDataSize;
					}
					else
					{
						if (relOperation.HasActualRows)
						{
							value = relOperation.ActualDatafowSize;
						}
						else
						{
							value = relOperation.EstDataSize;
						}
					}
					this.commentModel.Text = ProfilerUtils.ConvertToUnitByte(value).ToString();
					break;
			}
		}

		/// <summary>
		/// Row mode shows rowCount directly. Size mode multiplies it by the operation's average row
		/// size, so 1000 rows of 20 bytes pass 20000 to ConvertToUnitByte. Non-relational
		/// operations keep their estimated size.
		/// </summary>
		public void UpdateCaption(UInt64 rowCount)
		{
			switch (this.lineWidthState)
			{
				case LineWidthTypeState.LineWidthRows:
					this.commentModel.Text = rowCount.ToString("N0", CultureInfo.InvariantCulture);
					break;
				case LineWidthTypeState.LineWidthDataSize:
					RelOperationViewModel relOperation = this.holderModel.BaseModel as RelOperationViewModel;
					double value = 0;
					if (relOperation == null)
					{
						value = this.holderModel.BaseModel.EstDataSize;
					}
					else
					{
						value = relOperation.Operation.AvgRowSize * rowCount;
					}
					this.commentModel.Text = ProfilerUtils.ConvertToUnitByte(value).ToString();
					break;
			}
		}
	}
}
