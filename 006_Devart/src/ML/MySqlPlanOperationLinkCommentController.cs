using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.MySql.Internal;
using Devart.Diagram;

namespace ML
{
	internal class MySqlPlanOperationLinkCommentController : PlanOperationLinkCommentController
	{
		public MySqlPlanOperationLinkCommentController(ControllerService service, IModel model) : base(service, model)
		{
		}

		protected override string UpdateCaption(IPlanViewModel viewModel)
		{
			// A view model that is not a PlanNode arrives here as null, and GetLinkCaption dereferences it
			// without a check.
			return GetLinkCaption(viewModel as PlanNode);
		}

		private string GetLinkCaption(PlanNode viewModel)
		{
			// Links into a node without rows get no caption at all, not an empty one.
			if (!viewModel.HasActualRows())
			{
				return null;
			}
			if (!viewModel.HasProperty("data_size"))
			{
				// N0 groups thousands with no decimals, e.g. 1234567 shows as "1,234,567" in an
				// en-US culture.
				return $"{viewModel.GetActualRows():N0}";
			}
			return $"{viewModel.GetActualRows():N0} ({viewModel.GetProperty<string>("data_size")})";
		}
	}
}
