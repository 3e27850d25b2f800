/*
 * Updates the caption of a MySQL plan operation shape. It centres the general comment across the
 * shape. When RktL holds, the comment shows the cost share, coloured by cost. Otherwise it is
 * blanked.
 */
using System;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.Diagram;
using System.Drawing;

namespace Tk1e
{
    /// <summary>
    /// Shows the cost share of a MySQL plan operation in its caption.
    /// </summary>
	internal class MySqlPlanOperationModelController : PlanOperationModelController
	{
		public MySqlPlanOperationModelController(ControllerService controllerService, IModel model) : base(controllerService, model)
		{
		}

		protected override void UpdateCaption()
		{
			CommentModel comment = base.OperationModel.GetComment(CommentType.General);
			comment.ForeColor = base.Skin.ModelForeColor;
            // Only X changes: the comment is centred across the shape's width and keeps its Y.
            comment.Location = new PointD((base.Model.Size.Width - comment.Size.Width) / 2d, comment.Location.Y);
			Tk1e.wk5w wk5W = base.OperationModel.BaseModel as Tk1e.wk5w;
            if (wk5W.RktL())
            {
				comment.Color = PlanOperationModelController.GetCostColor(wk5W.PercentCost);
				// PercentCost is on a 0–100 scale and P multiplies by 100, so it is divided first:
				// 25 becomes 0.25, then "25.00 %".
				comment.Text = String.Format("{0:P}", wk5W.PercentCost / 100.0);
				return;
			}
            // A transparent colour and null text clear any earlier cost caption.
            comment.Color = Color.Transparent;
            comment.Text = null;
		}
	}
}
