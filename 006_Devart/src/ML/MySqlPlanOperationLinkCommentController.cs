using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.Diagram;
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
			// A view model that is not rG arrives here as null, and GetLinkCaption dereferences it
			// without a check.
			return GetLinkCaption(viewModel as rG);
		}

		private string GetLinkCaption(rG viewModel)
		{
			// Links whose xZQ check fails get no caption at all, not an empty one.
			if (!viewModel.xZQ())
			{
				return null;
			}
			if (!viewModel.HasProperty("data_size"))
			{
				// N0 groups thousands with no decimals, e.g. 1234567 shows as "1,234,567" in an
				// en-US culture.
				return $"{viewModel.MZM():N0}";
			}
			return $"{viewModel.MZM():N0} ({viewModel.GetProperty<string>("data_size")})";
		}
	}
}
