/*
 * Presents a conditional statement as a tree node whose children appear in fixed order: the
 * condition's query plan root, then any user-defined functions the condition uses, then the THEN
 * branch, then the ELSE branch when it holds statements. The icon and label come from the
 * statement type string, where exact matches on COND and COND WITH QUERY select their own icons.
 */
namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    using System.Collections.Generic;

    using DevExpress.XtraTreeList;

    internal class StmtCondViewModel : StmtInfoViewModel
    {
        private StmtCondType statement;

        public StmtCondViewModel(StmtCondType condition)
            : base(condition)
        {
            statement = condition;
        }

        public override int ImageIndex
        {
            get
            {
                switch (statement.StatementType)
                {
                    case "COND":
                        return 10261;
                    case "COND WITH QUERY":
                        return 10260;
                    default:
                        return 10277;
                }
            }
        }

        public override object StatementValue => BasePropertyDescriptor.GetDisplayName(statement.StatementType, false);

        /// <summary>
        /// Warnings are taken only from the condition's query plan, not from the branches or the
        /// functions.
        /// </summary>
        public override bool HasWarnings => HasWarningsInternal(statement.Condition.QueryPlan);

        /// <summary>
        /// An ELSE whose item array is null is left out of the children, the same as an absent
        /// ELSE.
        /// </summary>
        private bool HasElse => statement.Else != null && statement.Else.Statements.Items != null;

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            List<BaseInfoViewModel> nodes = new List<BaseInfoViewModel>();

            StmtCondTypeCondition condition = statement.Condition;
            if (condition.QueryPlan != null)
            {
                RelOpType rel = condition.QueryPlan.RelOp;
                // The plan root's own subtree cost is passed as the total, so cost shares under
                // the condition are relative to that plan alone.
                nodes.Add(ViewModelBuider.CreateViewModel(rel.GetType(), rel, rel.EstimatedTotalSubtreeCost));
            }

            if (condition.UDF != null)
            {
                for (int i = 0; i < condition.UDF.Length; i++)
                    nodes.Add(ViewModelBuider.CreateViewModel(condition.UDF[i].GetType(), condition.UDF[i], true));
            }

            // The THEN branch is added on every call, after the plan root and the functions.
            nodes.Add(ViewModelBuider.CreateViewModel(statement.Then.GetType(), statement.Then));
            if (HasElse)
                nodes.Add(ViewModelBuider.CreateViewModel(statement.Else.GetType(), statement.Else));

            return nodes;
        }

        public override void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            switch (info.Column.Name)
            {
                case "Statement":
                    info.CellData = StatementValue;
                    break;
            }
        }
    }
}
