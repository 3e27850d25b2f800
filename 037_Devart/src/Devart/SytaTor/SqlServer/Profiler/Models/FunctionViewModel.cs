/*
 * Wraps one stored procedure or user-defined function entry of a plan as a tree node. A flag set
 * by the creator decides which of the two it is shown as. The same flag routes the name to either
 * ProcedureName or FunctionName. Its children are built by handing each item of the function's
 * statement list to ViewModelBuider, which picks the view model registered for that item's runtime
 * type.
 */
namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    using System;
    using System.Collections.Generic;

    using DevExpress.XtraTreeList;

    internal class FunctionViewModel : BaseInfoViewModel
    {
        private FunctionType functionType;
        private bool isFunction;

        public FunctionViewModel(FunctionType function, bool isFunction)
        {
            functionType = function;
            this.isFunction = isFunction;
        }

        public override int ImageIndex
        {
            get
            {
                // The flag is fixed at construction, so the icon, title, cell label and name
                // properties all stay consistent for the life of the node.
                if (!isFunction)
                    return 10277;
                else
                    return 10265;
            }
        }

        public override string Description => string.Empty;

        public override object StatementValue => functionType.ProcName;

        /// <summary>
        /// ProcedureName and FunctionName read the same flag in opposite sense, so for any instance
        /// one returns the name and the other returns null.
        /// </summary>
        public string ProcedureName => !isFunction ? StatementValue.ToString() : null;

        public string FunctionName => isFunction ? StatementValue.ToString() : null;

        public string Title => !isFunction ? MsSqlProfilerSR.StoredProc : MsSqlProfilerSR.UDF;

        public override void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // Only the Statement and Object columns are filled; for any other column CellData is
            // left as it came in.
            switch (info.Column.Name)
            {
                case "Statement":
                    info.CellData = isFunction ? MsSqlProfilerSR.UDF : MsSqlProfilerSR.StoredProc;
                    break;
                case "Object":
                    info.CellData = functionType.ProcName;
                    break;
            }
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            throw new NotSupportedException();
        }

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            // A missing statement container or item array yields null rather than an empty list,
            // so the node shows no children.
            if (functionType.Statements == null || functionType.Statements.Items == null)
                return null;

            List<BaseInfoViewModel> result = new List<BaseInfoViewModel>();

            for (int i = 0; i < functionType.Statements.Items.Length; i++)
                result.Add(ViewModelBuider.CreateViewModel(functionType.Statements.Items[i].GetType(), functionType.Statements.Items[i]));

            return result;
        }
    }
}
