/*
 * Presents one operation of a receive plan as a tree node labelled with the display name of its
 * operation type. It has at most one child: the root relational operator of the operation's query
 * plan, created through ViewModelBuider.
 */
using System;
using System.Collections.Generic;

using DevExpress.XtraTreeList;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    internal class ReceivePlanOperationViewModel : BaseInfoViewModel
    {
        private ReceivePlanTypeOperation operation;

        public ReceivePlanOperationViewModel(ReceivePlanTypeOperation operation)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            this.operation = operation;
        }

        #region Properties

        public override object StatementValue => BasePropertyDescriptor.GetDisplayName(operation.OperationType.ToString(), false);

        public override void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            switch (info.Column.Name)
            {
                case "Statement":
                    info.CellData = StatementValue;
                    break;
            }
        }

        /// <summary>
        /// Warnings are judged from the attached query plan through the base class helper, not from
        /// the child node.
        /// </summary>
        public override bool HasWarnings => HasWarningsInternal(operation.QueryPlan);

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            if (operation.QueryPlan == null)
                return null;

            RelOpType rel = operation.QueryPlan.RelOp; // Only one
            // The root operator's own subtree cost is passed as the plan total, so its
            // EstSubtreeCostValue is that cost divided by itself, and every descendant's share is
            // measured against this plan alone.
            return new List<BaseInfoViewModel>(new BaseInfoViewModel[] { ViewModelBuider.CreateViewModel(rel.GetType(), rel, rel.EstimatedTotalSubtreeCost) });
        }

        #endregion
    }
}
