using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.Diagram;
using System.Collections.Generic;
using Devart.SytaTor.QueryProfiler.MySql.Internal;

namespace Devart.SytaTor.QueryProfiler.MySql.Diagram
{
	internal class MySqlPlanOperationModel : PlanOperationModel
	{
		public MySqlPlanOperationModel(IPlanViewModel baseModel, bool isRoot)
			: base(baseModel, isRoot)
		{
		}

		protected override void AddExtraComments(IDictionary<CommentType, global::Devart.Diagram.CommentModel> comments)
		{
			// Comments stack below the shape: the first gets 17 and the next gets 13 more, so the
			// access type gets 30 after a source line, otherwise 17.
			int num = 17;
			string property = base.BaseModel.GetProperty<string>("ObjectInfoColumn");
			if (!string.IsNullOrEmpty(property))
			{
				comments.Add(CommentType.ObjectInfoText, new PlanOperationCommentModel(this, ShapeAlignStyle.BottomCenter, num)
				{
					Text = property
				});
				num += 13;
			}
			string costName = ((PlanNode)base.BaseModel).GetAccessTypeDisplayName();
			// An empty cost name adds no comment.
			if (!string.IsNullOrEmpty(costName))
			{
				comments.Add(CommentType.Additional, new PlanOperationCommentModel(this, ShapeAlignStyle.BottomCenter, num)
				{
					Text = "(" + costName + ")"
				});
			}
		}
	}
}
