/*
 * Sets the caption on MySQL plan links: the Ok5a value with thousands separators, plus data_size
 * in parentheses when the view model has that property.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.Diagram;

namespace Tk1e
{
    internal class MySqlPlanOperationLinkCommentController : PlanOperationLinkCommentController
	{
		public MySqlPlanOperationLinkCommentController(ControllerService controllerService, IModel model) : base(controllerService, model)
		{
		}

		protected override string UpdateCaption(IPlanViewModel viewModel)
		{
			return this.GetLinkCaption(viewModel as wk5w);
		}

		private string GetLinkCaption(wk5w viewModel)
		{
			// When Ik57 is false, the caption is null.
			if (!viewModel.Ik57())
			{
				return null;
			}
			if (!viewModel.HasProperty("data_size"))
			{
				// N0 rounds to a whole number and groups digits, so 12345 gives "12,345" in an
				// invariant culture.
				return string.Format("{0:N0}", viewModel.Ok5a());
			}
			// With data_size "x", the caption reads "12,345 (x)".
			return string.Format("{0:N0} ({1})", viewModel.Ok5a(), viewModel.GetProperty<string>("data_size"));
		}
	}
}
