/*
 * A criteria clause node that defaults to an equality clause and supplies criteria-specific view
 * and label info. The copy constructor turns any ClauseNode into this type by copying its operands
 * and operation, then attaching it to the same owner control and parent.
 */
using System.Collections;
using DevExpress.Data.Filtering;
using DevExpress.LegacyFiltering;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
    using ClauseType = DevExpress.LegacyFiltering.ClauseType;
    public class WhereClauseNode : CriteriaClauseNode
    {
        public WhereClauseNode()
        {
        }

        /// <summary>
        /// The parent must be a GroupNode or the cast throws. AdditionalSqlFunctions starts empty
        /// instead of being copied.
        /// </summary>
        public WhereClauseNode(ClauseNode node)
        {
            FirstOperand = node.FirstOperand;
            foreach (CriteriaOperator operand in node.AdditionalOperands) AdditionalOperands.Add(operand);
            Operation = node.Operation;
            AdditionalSqlFunctions = new ArrayList();
            SetOwner(node.OwnerControl, (GroupNode)node.ParentNode);
        }

        /// <summary>
        /// Additional operands are allowed only when the operation's text is a comparison operator
        /// in the given Operators set.
        /// </summary>
        public override bool ValidateAdditionalOperandsFunction(Operators operators)
        {
            return operators.IsComparisonOperator(Operation.ToString());
        }

        protected override ClauseType CreateClauseType()
        {
            return new CriteriaClauseType("Equality");
        }

        protected override NodeViewInfo CreateViewInfo()
        {
            return new ClauseNodeViewInfo(this);
        }

        protected override FilterControlLabelInfo CreateLabelInfo()
        {
            return new CriteriaFilterControlLabelInfo(this);
        }
    }
}
