/*
 * Specializes the query-plan diagram for MySQL: it creates MySQL operation models, points their
 * diagram controllers at the MySQL classes, and builds the total cost text, with the hint builder
 * handed to the base for tooltips.
 */
using System.Collections.Generic;
using Devart.SytaTor.MySql;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.MySql.Diagram;
using Devart.SytaTor.QueryProfiler.MySql.Diagram.Hints;
using Devart.SytaTor.QueryProfiler.MySql.Internal;
using Devart.SytaTor;
using Devart.SytaTor.QueryProfiler.Diagram.Hints;
using DevExpress.Utils;
using Devart.Diagram;

namespace ML
{
	internal class MySqlPlanDiagramView : PlanDiagramView
	{
		public MySqlPlanDiagramView(IQueryProfilerControl control, MySqlHintBuilder hintBuilder) : base(control, hintBuilder)
		{
		}

		protected override PlanOperationModel CreatePlanOperationModel(IPlanViewModel viewModel, bool isRoot)
		{
			return new MySqlPlanOperationModel(viewModel, isRoot);
		}

		protected override void RegisterModels(ControllerFactoryRegistry registry)
		{
			// Base registrations run first so the following calls can replace two of them:
			// operation models get the MySQL operation controller, and link comments keep their
			// model type but get the MySQL caption controller.
			base.RegisterModels(registry);
			registry.Remove(typeof(PlanOperationModel));
			registry.Add(typeof(MySqlPlanOperationModel), typeof(MySqlPlanOperationModelController));
			registry.Remove(typeof(PlanOperationLinkCommentModel));
			registry.Add(typeof(PlanOperationLinkCommentModel), typeof(MySqlPlanOperationLinkCommentController));
		}

		protected override string GetTotalCostText()
		{
			// Only when the root's total cost is summed from its operations is the total cost shown
			// through the exact-cost-unknown format; otherwise the base text is used.
			if (!((PlanNode)PlanViewModel).IsTotalCostInexact())
			{
				return base.GetTotalCostText();
			}
			return string.Format(MySqlPlanSR.ExactTotalCostUnknown, PlanViewModel.GetProperty<double>("TotalCost"));
		}
	}
}
