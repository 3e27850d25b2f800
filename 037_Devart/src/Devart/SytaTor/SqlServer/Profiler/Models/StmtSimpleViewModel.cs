/*
 * A view model for a simple statement node in a profiled SQL Server query plan. It picks an icon
 * from the statement's type text, reports warnings from its query plan, and builds a script of
 * suggested missing indexes. It also lists child nodes for the plan's root operator, any called
 * user-defined functions and a stored procedure. ViewModelBuider creates each child from the
 * object's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    internal class StmtSimpleViewModel : StmtInfoViewModel
    {
        private StmtSimpleType statement;

        public StmtSimpleViewModel(StmtSimpleType statement) : base(statement)
        {
            this.statement = statement;
        }

        public override int ImageIndex
        {
            get
            {
                // StatementType text is matched exactly and case-sensitively. SELECT WITHOUT QUERY
                // shares the SELECT icon, and any unlisted type falls back to the EXECUTE PROC
                // icon.
                switch (statement.StatementType)
                {
                    case "SELECT":
                        return 10263;
                    case "RETURN":
                        return 10264;
                    case "EXECUTE PROC":
                        return 10277;
                    case "SELECT WITHOUT QUERY":
                        return 10263;
                    case "SET ON/OFF":
                        return 10266;
                    case "ASSIGN":
                        return 10268;
                    case "COND WITH QUERY":
                        return 10260;
                    case "FETCH CURSOR":
                        return 10270;
                    default:
                        return 10277;
                }
            }
        }

        public override bool HasWarnings
        {
            // Warnings come only from the query plan; the base helper receives null when there is
            // no plan.
            get { return HasWarningsInternal(statement.QueryPlan); }
        }

        public string GetMissingIndexesSql()
        {
            var plan = statement.QueryPlan;
            // Returning null rather than an empty string means there is nothing to suggest.
            if (plan == null || plan.MissingIndexes == null || plan.MissingIndexes.Length == 0)
                return null;

            var scriptGenerator = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IDbObjectEditHelper>();
            var builder = new StringBuilder();
            for (int i = 0; i < plan.MissingIndexes.Length; i++)
            {
                var group = plan.MissingIndexes[i];
                // Each group gets a header comment with its estimated impact. For example, an
                // Impact of 42.5 gives "...improve the query cost by 42.5 %.", then a blank line,
                // then the statement that BuildCreateStatement appends.
                builder.Append("-- The Query Processor estimates that implementing the following index could improve the query cost by ").Append(group.Impact).Append(' ').Append('%').Append('.').AppendLine().AppendLine();
                group.BuildCreateStatement(builder, scriptGenerator);
                builder.AppendLine().AppendLine();
            }
            // Each group ends with two line breaks. Removing the last two leaves groups separated
            // by a blank line and no trailing newline.
            if (builder.Length > 0)
                builder.Remove(builder.Length - Environment.NewLine.Length * 2, Environment.NewLine.Length * 2);
            return builder.ToString();
        }

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            var list = new List<BaseInfoViewModel>();
            // The root operator comes first and is given its EstimatedTotalSubtreeCost; a non-null
            // plan is expected to carry a RelOp.
            if (statement.QueryPlan != null)
                list.Add(ViewModelBuider.CreateViewModel(statement.QueryPlan.RelOp.GetType(), statement.QueryPlan.RelOp, statement.QueryPlan.RelOp.EstimatedTotalSubtreeCost));

            // Functions follow in array order and then the stored procedure, so the child order is
            // plan, UDFs, procedure.
            if (statement.UDF != null)
                for (int i = 0; i < statement.UDF.Length; i++)
                    list.Add(ViewModelBuider.CreateViewModel(statement.UDF[i].GetType(), statement.UDF[i], true));

            if (statement.StoredProc != null)
                list.Add(ViewModelBuider.CreateViewModel(statement.StoredProc.GetType(), statement.StoredProc, false));

            return list;
        }
    }
}
