// The base of 037/038's statement view models (a statement of a plan: its text, cost and the operators under it), written from its subclasses and callers.
using System.Collections.Generic;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    internal abstract class StmtInfoViewModel : BaseInfoViewModel
    {
        protected StmtInfoViewModel(BaseStmtInfoType statement)
        {
            Statement = statement;
        }

        public BaseStmtInfoType Statement { get; }

        /// <summary>The statement's estimated cost; NaN where the plan gives none.</summary>
        public double SubtreeCost => Statement.StatementSubTreeCostSpecified ? Statement.StatementSubTreeCost : double.NaN;

        public override object StatementValue => Statement.StatementText;

        public override string Description => Statement.StatementText;

        public override double EstTotalCostValue => Statement.StatementSubTreeCostSpecified ? Statement.StatementSubTreeCost : 0;

        public override ulong EstRows => Statement.StatementEstRowsSpecified ? (ulong)System.Math.Round(Statement.StatementEstRows) : 0;

        /// <summary>How far a running statement has come: its top operator's progress, while the plan is live.</summary>
        public double? ExecutionProgress
        {
            get
            {
                List<BaseInfoViewModel> children = GetChildNodes();
                if (children == null)
                    return null;
                foreach (var child in children)
                    if (child is RelOperationViewModel operation)
                        return operation.Operation.ExecutionProgress;
                return null;
            }
        }
    }
}
