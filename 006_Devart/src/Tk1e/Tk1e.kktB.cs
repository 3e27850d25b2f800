/*
 * Sets up the diagram view for MySQL plans. Every operation shape is built as a
 * MySqlPlanOperationModel. The view then swaps the base controller registrations so that these
 * shapes and their link comments use the MySQL controllers.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.Diagram.Hints;
using Devart.SytaTor.QueryProfiler.MySql.Diagram;
using Devart.Diagram;

namespace Tk1e
{
    /// <summary>
    /// Plan diagram view for MySQL execution plans.
    /// </summary>
	internal class MySqlPlanDiagramView : PlanDiagramView
    {
        public MySqlPlanDiagramView(IQueryProfilerControl control, Kkt8 hintBuilder) : base(control, (IHintBuilder)hintBuilder)
        {
        }

        /// <summary>
        /// Creates the PlanOperationModel
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="isRoot"></param>
        protected override PlanOperationModel CreatePlanOperationModel(IPlanViewModel viewModel, bool isRoot)
        {
            // MySqlPlanOperationModel is the type registered with
            // MySqlPlanOperationModelController below.
            return new MySqlPlanOperationModel(viewModel, isRoot);
        }

        protected override void RegisterModels(ControllerFactoryRegistry registry)
        {
            // The base call runs first so that its entries exist and can be replaced below.
            base.RegisterModels(registry);
            registry.Remove(typeof(PlanOperationModel));
            registry.Add(typeof(MySqlPlanOperationModel), typeof(MySqlPlanOperationModelController));
            // The link comment model keeps its base type, and only its controller is changed to
            // the MySQL one.
            registry.Remove(typeof(PlanOperationLinkCommentModel));
            registry.Add(typeof(PlanOperationLinkCommentModel), typeof(MySqlPlanOperationLinkCommentController));
        }
    }
}
