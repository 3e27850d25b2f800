/*
 * Refreshes the cost badge above a plan operation shape: centred, in the skin's text colour,
 * showing the node's cost share or nothing.
 */
using Devart.Diagram;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.MySql.Internal;

namespace ML
{
	internal class MySqlPlanOperationModelController : PlanOperationModelController
	{
		public MySqlPlanOperationModelController(ControllerService service, IModel model) : base(service, model)
		{
		}

		protected override void UpdateCaption()
		{
			CommentModel comment = base.OperationModel.GetComment(CommentType.Cost);
			comment.TextColor = base.Skin.ModelForeColor;
			// Example: a shape 120 wide and a badge 40 wide put the badge at x = 40, keeping its
			// Y.
			comment.Location = new PointD((base.Model.Size.Width - comment.Size.Width) / 2.0, comment.Location.Y);
			PlanNode obj = base.OperationModel.BaseModel as PlanNode;
			if (obj.HasCost())
			{
				comment.Color = PlanOperationModelController.GetCostColor(obj.PercentCost);
				// PercentCost 25 becomes 0.25, which P formats as 25 percent with two decimals.
				comment.Text = $"{obj.PercentCost / 100.0:P}";
			}
			else
			{
				// Without a cost, the badge is hidden by clearing both colour and
				// text.
				comment.Color = System.Drawing.Color.Transparent;
				comment.Text = null;
			}
		}
	}
}
