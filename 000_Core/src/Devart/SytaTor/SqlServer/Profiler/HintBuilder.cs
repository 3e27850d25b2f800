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

        /// <summary>
        /// The node's name as title, its description, then its estimated figures as name and value rows; every row is one
        /// of the diagram's hint items, which the diagram's super tool tip stretches to one width.
        /// </summary>
        public static SuperToolTip Build(object node)
        {
            var model = (BaseInfoViewModel)node;
            var hint = new SuperToolTip();
            string title = model.StatementValue == null ? string.Empty : model.StatementValue.ToString();
            if (title.Length > 0)
                hint.Items.Add(new ToolTipTitleDiagram(title));
            if (!string.IsNullOrEmpty(model.Description))
                hint.Items.Add(new ToolTipCustomItem(model.Description));
            hint.Items.Add(new ToolTipEmptyItem());
            var operation = model as RelOperationViewModel;
            if (operation != null)
            {
                if (operation.HasActualRows)
                    AddProperty(hint, MsSqlProfilerSR.ActualRows, operation.ActualRows);
                AddProperty(hint, MsSqlProfilerSR.EstimatedRows, operation.Operation.EstimateRows);
                AddProperty(hint, MsSqlProfilerSR.EstimatedOperatorCost, operation.Operation.EstimatedOperatorCost);
            }
            AddProperty(hint, MsSqlProfilerSR.EstimatedTotalSubtreeCost, model.EstTotalCostValue);
            return hint;
        }

        /// <summary>A row of the property's name and value; a property with no value gets no row.</summary>
        private static void AddProperty(SuperToolTip hint, string name, object value)
        {
            string text = value == null ? null : System.Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
            if (!string.IsNullOrEmpty(text))
                hint.Items.Add(new ToolTipPropertyItem(name, text));
        }
    }
}
