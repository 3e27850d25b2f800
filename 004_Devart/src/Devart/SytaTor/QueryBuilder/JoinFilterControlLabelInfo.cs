/*
 * Label builder for the join editor. It reuses the criteria label layout but prompts for a table
 * name on join groups and a column name on join clauses. It also treats a value operand as empty
 * when its value is null or renders as an empty string, in addition to whatever the base check
 * reports.
 */
using DevExpress.LegacyFiltering;

namespace Devart.SytaTor.QueryBuilder
{
    public class JoinFilterControlLabelInfo : CriteriaFilterControlLabelInfo
    {
        #region Constructors (1)

        public JoinFilterControlLabelInfo(DevExpress.LegacyFiltering.Node node)
            : base(node)
        {

        }
        #endregion Constructors
        #region Methods (5)

        // Protected Methods (2) 

        protected override string GetEmptyValue(DevExpress.LegacyFiltering.INode node)
        {
            if (node is JoinGroupNode)
            {
                return QueryBuilderSR.EnterTableName;
            }
            else if (node is JoinClauseNode)
            {
                return QueryBuilderSR.EnterColumnName;
            }

            return base.GetEmptyValue(node);
        }

        protected override bool IsEmptyOperand(DevExpress.Data.Filtering.CriteriaOperator op)
        {
            DevExpress.Data.Filtering.OperandValue value = op as DevExpress.Data.Filtering.OperandValue;
            bool result = false;
            if (value != null)
            {
                // A non-value operand leaves result false, so only the base check decides for it.
                result = value.Value == null || string.IsNullOrEmpty(value.Value.ToString());
            }
            return result || base.IsEmptyOperand(op);
        }

        #endregion Methods
    }
}
