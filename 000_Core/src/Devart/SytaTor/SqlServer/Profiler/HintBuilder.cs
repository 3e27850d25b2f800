using DevExpress.Utils;
using Devart.SytaTor.SqlServer.Profiler.Models;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// Builds the hint of a plan node (an operator, a statement, a called function), written from 037's callers: the plan diagram shows it over a node, and the profiler's totals count the nodes it builds hints for.
    /// </summary>
    internal static class HintBuilder
    {
        public static bool CanBuild(object node)
        {
            return node is RelOperationViewModel || node is StmtInfoViewModel || node is FunctionViewModel;
        }

        /// <summary>The node's name as title, its description, then its estimated figures.</summary>
        public static SuperToolTip Build(object node)
        {
            var model = (BaseInfoViewModel)node;
            var hint = new SuperToolTip();
            hint.Items.AddTitle(model.StatementValue == null ? string.Empty : model.StatementValue.ToString());
            if (!string.IsNullOrEmpty(model.Description))
                hint.Items.Add(model.Description);
            hint.Items.AddSeparator();
            var operation = model as RelOperationViewModel;
            if (operation != null)
            {
                if (operation.HasActualRows)
                    hint.Items.Add(MsSqlProfilerSR.ActualRows + ": " + operation.ActualRows);
                hint.Items.Add(MsSqlProfilerSR.EstimatedRows + ": " + operation.Operation.EstimateRows);
                hint.Items.Add(MsSqlProfilerSR.EstimatedOperatorCost + ": " + operation.Operation.EstimatedOperatorCost);
            }
            hint.Items.Add(MsSqlProfilerSR.EstimatedTotalSubtreeCost + ": " + model.EstTotalCostValue);
            return hint;
        }
    }
}
